using System.Collections.Generic;
using System.Linq;

namespace BellaNex.Utilities
{
    public class DataHandling
    {
        internal DataHandling() { }

        internal static void AddOrUpdateDictionary<K, L>(Dictionary<K, L> list, K key, L value)
        {
            if (!list.ContainsKey(key))
            {
                // Add a new entry if the key doesn't exist
                list.Add(key, value);
            }
            else
            {
                // Update the existing entry if the key exists
                list[key] = value;
            }
        }
        internal static void AddOrUpdate<K, L>(System.Collections.Concurrent.ConcurrentDictionary<K, L> list, K key, L value)
        {
            list[key] = value;
        }
        internal static string SanitizeInput(string input)
        {
            if (string.IsNullOrEmpty(input))
                return input;

            // Remove any characters that could be used for command injection
            string sanitized = input.Replace("\"", "");

            // Only allow alphanumeric characters and basic punctuation
            return System.Text.RegularExpressions.Regex.Replace(sanitized, @"[^a-zA-Z0-9\.\-_]", "").Trim();
        }
        internal static string SanitizeFileName(string fileName)
        {
            // Keep only letters and digits
            string sanitized = new string(fileName.Where(char.IsLetterOrDigit).ToArray());

            // Remove reserved tokens
            sanitized = sanitized.Replace("REMOVED_TOKEN_1", "");
            sanitized = sanitized.Replace("REMOVED_TOKEN_2", "");

            // Make lowercase for consistency
            return sanitized.ToLowerInvariant();
        }
    }
}
