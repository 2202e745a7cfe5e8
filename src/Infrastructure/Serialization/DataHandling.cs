/*
 * Static helpers used by the serialization code. They add a dictionary entry only when its key is
 * absent, draw a random parameter inside an interval, tidy text so that a negative zero before
 * ".000" reads as zero, and reduce a string to a lowercase letters-and-digits key for comparisons.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace BellaNex.Infrastructure.Serialization
{
    public class DataHandling
    {
        internal DataHandling()
        {
        }

        /// <summary>
        /// A key that is already present keeps its first value, so a duplicate key never throws
        /// here.
        /// </summary>
        internal static void TryAddIfAbsent<K, V>(Dictionary<K, V> dictionary, K key, V value)
        {
            if (!dictionary.ContainsKey(key)){
                dictionary.Add(key, value);
            }
        }

        internal static void TryAddConcurrent<K, V>(ConcurrentDictionary<K, V> dictionary, K key, V value)
        {
            // TryAdd returns false when the key exists, and that result is discarded, so the first
            // value stays.
            dictionary.TryAdd(key, value);
        }

        internal static double SampleInterval(Interval domain, int seed)
        {
            // A new Random is built on each call, so the same seed always yields the same value.
            double result = SampleIntervalWith(domain, new Random(seed));
            return result;
        }

        internal static double SampleIntervalWith(Interval domain, Random random)
        {
            // Generate a random double within range of source interval
            double result = domain.ParameterAt(random.NextDouble());
            return result;
        }

        internal static string CleanText(string input)
        {
            if (!string.IsNullOrEmpty(input))
            {
                string output = input;
                // Matches "-0" at the start or after whitespace when ".000" follows, so "x -0.000"
                // becomes "x 0.000", while "-0.0001" is left alone.
                string pattern = @"(?<=^|\s)-0(?=\.000\b)";
                output = Regex.Replace(output, pattern, "0");
                return output.Trim();
            }
            else
            {
                // Null and empty input are returned unchanged.
                return input;
            }

        }

        internal static string ToAlphanumericKey(string input)
        {
            // Input must not be null, because LINQ's Where throws on a null source; for example,
            // "Agent Type-1" becomes "agenttype1".
            string sanitizedInput = new string(input.Where(char.IsLetterOrDigit).ToArray());
            string output = sanitizedInput.Replace("\r\n", "").Replace("\n", "").ToLowerInvariant();
            return output;
        }
    }
}
