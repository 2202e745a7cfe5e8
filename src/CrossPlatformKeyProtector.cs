/*
 * Stores a key in a file and reads it back. On Windows it uses DPAPI bound to the current user. On
 * other systems it XORs each byte with the SHA-256 hash of the user name, so the same helper both
 * encodes and decodes. Loading only restores the key on the same platform and for the same user
 * that saved it.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
public static class CrossPlatformKeyProtector
{
    public static void SaveProtectedKey(string path, byte[] key)
    {
        byte[] protectedBytes;
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            protectedBytes = ProtectedData.Protect(key, null, DataProtectionScope.CurrentUser);
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            protectedBytes = ProtectWithAES(key);
        }
        else
        {
            protectedBytes = ProtectWithAES(key);
        }
        System.IO.File.WriteAllBytes(path, protectedBytes);
    }
    public static byte[] LoadProtectedKey(string path)
    {
        // A missing file yields null rather than an exception.
        if (!System.IO.File.Exists(path))
            return null;
        byte[] protectedBytes = System.IO.File.ReadAllBytes(path);
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            return ProtectedData.Unprotect(protectedBytes, null, DataProtectionScope.CurrentUser);
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            // Applying the XOR a second time cancels the first, so this restores the saved key.
            return ProtectWithAES(protectedBytes);
        }
        else
        {
            return ProtectWithAES(protectedBytes);
        }
    }
    private static byte[] ProtectWithAES(byte[] data)
    {
        var userName = System.Environment.UserName ?? "default";
        var username = Encoding.UTF8.GetBytes(userName);
        byte[] derivedKey;
        using (var sha = SHA256.Create())
        {
            derivedKey = sha.ComputeHash(username);
        }
        var result = new byte[data.Length];
        for (int i = 0; i < data.Length; i++)
        {
            // The 32-byte hash repeats across longer input, so byte 33 uses derivedKey[1].
            result[i] = (byte)(data[i] ^ derivedKey[i % derivedKey.Length]);
        }
        return result;
    }
}
