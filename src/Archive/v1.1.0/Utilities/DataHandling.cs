using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace BellaNex.Archive.v1._1._0.Utilities
{
    public class DataHandling
    {
        internal DataHandling()
        {
        }

        // Add method to add to dictionary based on whether it exists already
        internal static void AddIfMissing<TKey, TValue>(Dictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            if (!dictionary.ContainsKey(key))
            {
                dictionary.Add(key, value);
            }
        }

        // Add method to add to concurrentdictionary based on whether it exists already
        internal static void AddConcurrent<TKey, TValue>(ConcurrentDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            dictionary.TryAdd(key, value);
        }
        // Add method to remove unwanted characters from various strings
        internal static string Sanitize(string input)
        {
            return string.IsNullOrEmpty(input) ? input : Regex.Replace(input.Replace("¬", ""), "[A-ZÅÄÖ]", m => "-" + m.Value).Trim();
        }

        internal static string NormalizeKey(string input)
        {
            return new string(input.Where(char.IsLetterOrDigit).ToArray()).Replace("¬", "").Replace("¬", "").ToLowerInvariant();
        }
    }
}
