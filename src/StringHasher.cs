/// <summary>
/// Contains logic for hashing tools, to keep them consistent across different tools
/// </summary>
internal sealed class StringHasher
{
    /// <summary>
    /// Creates a FNV-1a 32-bit hash from a string
    /// </summary>
    internal static uint ComputeHash(string data)
    {
        uint hash = 0;
        const uint prime = 0x01000193;

        // Null yields 0 instead of an FNV hash.
        if (data != null)
        {
            hash = 0x811C9DC5;
            for (int i = 0; i < data.Length; i++)
            {
                // Whole UTF-16 chars are XORed, not bytes; relies on uint multiplication wrapping.
                hash = (data[i] ^ hash) * prime;
            }
        }

        return hash;
    }
}
