/*
 * Times named operations with one stopwatch per key and keeps every elapsed duration, so repeated
 * runs of the same operation can be summarized later. Start must come before End for a key: End
 * stops that key's watch, adds the milliseconds to the key's list and can print a line.
 * ReportResult and ReportAll print the count, average, minimum and maximum to the Rhino command
 * line. Each method returns at once while _Enabled is false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace BellaNex.Utilities
{
    public class Benchmark
    {
        public bool _Enabled = false; // Can be controlled via UI later
        /// <summary>
        /// Both dictionaries are keyed by operation name with the default case-sensitive string
        /// comparison.
        /// </summary>
        private readonly Dictionary<string, Stopwatch> _timers = new Dictionary<string, Stopwatch>();
        private readonly Dictionary<string, List<double>> _measurements = new Dictionary<string, List<double>>();

        /// <summary>
        /// Start timing operation
        /// </summary>
        /// <param name="key"></param>
        internal void Start(string key)
        {
            if (!_Enabled) return;

            if (!_timers.ContainsKey(key))
                _timers[key] = new Stopwatch();

            // Restart resets the elapsed time to zero, so a reused key measures only its latest
            // interval.
            _timers[key].Restart();
        }

        /// <summary>
        /// End timing operation and record measurement
        /// </summary>
        /// <param name="key"></param>
        /// <param name="printMessage"></param>
        internal void End(string key, bool printMessage = true)
        {
            // End without an earlier Start for the key records nothing, and a run is lost if
            // _Enabled turns off between Start and End.
            if (!_Enabled || !_timers.ContainsKey(key)) return;

            _timers[key].Stop();
            TimeSpan elapsed = _timers[key].Elapsed;
            double milliseconds = elapsed.TotalMilliseconds;

            // Record measurement for averaging
            if (!_measurements.ContainsKey(key))
                _measurements[key] = new List<double>();

            _measurements[key].Add(milliseconds);

            if (printMessage)
                Message($"[{key}] Operation took {milliseconds:F2}ms");
        }

        internal void ReportAll()
        {
            if (!_Enabled) return;
            foreach (string key in _measurements.Keys)
            {
                ReportResult(key);
            }
        }

        /// <summary>
        /// Report average timing for specific key
        /// </summary>
        /// <param name="key"></param>
        internal void ReportResult(string key)
        {
            if (!_Enabled || !_measurements.ContainsKey(key)) return;

            // For example, runs of 2.0, 4.0 and 9.0 ms report an average of 5.00, a minimum of
            // 2.00 and a maximum of 9.00.
            double average = _measurements[key].Count > 0 ? Sum(_measurements[key]) / _measurements[key].Count : 0;
            Message($"[{key}] Operation ran {_measurements[key].Count} times. Average: {average:F2}ms, Min: {Min(_measurements[key]):F2}ms, Max: {Max(_measurements[key]):F2}ms");
        }
        private double Sum(List<double> values)
        {
            return values.Count == 0 ? 0 : values.Sum();
        }

        /// <summary>
        /// An empty list returns 0, because LINQ Min and Max throw on an empty sequence.
        /// </summary>
        private double Min(List<double> values)
        {
            return values.Count == 0 ? 0 : values.Min();
        }

        private double Max(List<double> values)
        {
            return values.Count == 0 ? 0 : values.Max();
        }
        private void Message(string message)
        {
            Rhino.RhinoApp.WriteLine(message);
        }
    }
}
