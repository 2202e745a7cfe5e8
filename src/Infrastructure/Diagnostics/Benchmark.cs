/*
 * Times named sections of code with a Stopwatch and prints statistics for each name to the Rhino
 * command line. StartTimer starts a stopwatch for a name, and StopTimer stops it and adds the
 * elapsed milliseconds to that name's list of samples. ReportSamples prints the count, average,
 * minimum and maximum for one name, and ReportAll does this for every name. Each public method
 * returns at once unless _Enabled is true, and samples keep adding up across calls because nothing
 * clears them.
 */
using Grasshopper;
using Grasshopper.Kernel;
using BellaNex;
using BellaNex.Components;
using BellaNex.Components.Network;
using BellaNex.Components.Physics;
using Rhino;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace BellaNex.Infrastructure.Diagnostics
{
    /// <summary>
    /// High-resolution performance benchmarking
    /// </summary>
    public class Benchmark
    {
        #region Fields

        public bool _Enabled = false;
        private protected readonly Dictionary<string, Stopwatch> activeTimers = new Dictionary<string, Stopwatch>();
        private protected readonly Dictionary<string, List<double>> measurements = new Dictionary<string, List<double>>();

        #endregion

        #region Public Methods

        internal void StartTimer(string name)
        {
            if (!_Enabled) return;

            // One stopwatch is kept per name and reused, and Restart sets it back to zero, so each
            // StartTimer and StopTimer pair measures only its own interval.
            if (!activeTimers.ContainsKey(name))
            {
                activeTimers[name] = new Stopwatch();
            }

            activeTimers[name].Restart();
        }

        internal void StopTimer(string name, bool skipFirst = true)
        {
            if (!_Enabled) return;

            // Stopping a name that was never started is ignored and records no sample.
            if (!activeTimers.ContainsKey(name))
                return;

            activeTimers[name].Stop();

            var elapsed = activeTimers[name].Elapsed.TotalMilliseconds;

            if (!measurements.ContainsKey(name))
                measurements[name] = new List<double>();

            // Example: two runs of "solve" taking 1.2 ms and 0.8 ms leave [1.2, 0.8], which
            // ReportSamples prints as Count=2, Avg=1.000ms, Min=0.800ms, Max=1.200ms.
            measurements[name].Add(elapsed);
            if(skipFirst)
            {
                Log($"{name}: {elapsed:F3} ms (total: measurement DISCARDED)");
            }
        }

        internal void ReportSamples(string name)
        {
            if (!_Enabled) return;

            if (!measurements.ContainsKey(name))
                return;

            var times = measurements[name];

            var average = CalculateAverage(times);
            var min = CalculateMinimum(times);
            var max = CalculateMaximum(times);

            Log($"{name} STATISTICS: " +
                $"Count={times.Count}, " +
                $"Avg={average:F3}ms, " +
                $"Min={min:F3}ms, " +
                $"Max={max:F3}ms");
        }

        internal void ReportAll()
        {
            if (!_Enabled) return;

            // The loop goes over a copy of the keys, so the loop does not read the live key
            // collection while it reports.
            foreach (var name in measurements.Keys.ToList())
            {
                ReportSamples(name);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// For an empty list this returns 0, where Sum divided by a count of zero would give NaN.
        /// The same 0 result applies to the minimum and maximum helpers, where Min and Max would
        /// throw on an empty list.
        /// </summary>
        private double CalculateAverage(List<double> values)
        {
            if (values.Count == 0) return 0;
            return values.Sum() / values.Count;
        }

        private double CalculateMinimum(List<double> values)
        {
            if (values.Count == 0) return 0;
            return values.Min();
        }

        private double CalculateMaximum(List<double> values)
        {
            if (values.Count == 0) return 0;
            return values.Max();
        }
        private void Log(string message)
        {
            RhinoApp.WriteLine(message);
        }

        #endregion
    }
}
