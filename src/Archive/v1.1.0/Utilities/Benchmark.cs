using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace BellaNex.Archive.v1._1._0.Utilities;

/// <summary>
/// A class used for logging the performance of various operations
/// such as the simulation steps.
/// </summary>
public class Benchmark
{
    /// <summary>
    /// A flag indicating whether the benchmarking process is
    /// activated or not.
    /// </summary>
    public bool _Enabled;

    /// <summary>
    /// A dictionary of stopwatches used for accurately measuring
    /// the execution time of various pieces of logic in the codebase.
    /// </summary>
    private readonly Dictionary<string, Stopwatch> stopwatches;

    /// <summary>
    /// A dictionary of lists of measurements retrieved from the
    /// stopwatches, saved by key.
    /// </summary>
    private readonly Dictionary<string, List<double>> measurements;

    internal void StartTimer(string log)
    {
        if (!_Enabled) return;

        if (!stopwatches.ContainsKey(log))
        {
            stopwatches[log] = new Stopwatch();
        }

        stopwatches[log].Restart();
    }

    internal void StopTimer(string log, bool record = true)
    {
        if (!_Enabled) return;

        if (!stopwatches.ContainsKey(log))
        {
            return;
        }

        stopwatches[log].Stop();

        var elapsed = stopwatches[log].Elapsed;

        var ms = elapsed.TotalMilliseconds;

        if (record)
        {
            if (!measurements.ContainsKey(log))
            {
                measurements[log] = new List<double>();
            }

            measurements[log].Add(ms);
        }
        else
        {
            Print($"{log} took {ms}ms to execute.");
        }

    }

    internal void ReportTimings(string log)
    {
        if (!_Enabled) return;

        if (!measurements.ContainsKey(log))
        {
            return;
        }

        var times = measurements[log];

        double avg = 0.0;

        if (times.Count > 0)
        {
            avg = GetSum(times) / times.Count;
        }

        Print($"Print of {log} [{times.Count}]:" +
            $"\n\tAVG: {avg:0.00000} ms" +
            $"\n\tMIN: {GetMin(times):0.00000} ms" +
            $"\n\tMAX: {GetMax(times):0.00000}");
    }

    internal void ReportAllTimings()
    {
        if (!_Enabled) return;

        foreach (var key in measurements.Keys)
        {
            ReportTimings(key);
        }
    }

    private double GetSum(List<double> list)
    {
        return list.Count == 0 ? 0.0 : list.Sum();
    }

    private double GetMin(List<double> list)
    {
        return list.Count == 0 ? 0.0 : list.Min();
    }

    private double GetMax(List<double> list)
    {
        return list.Count == 0 ? 0.0 : list.Max();
    }

    private void Print(string str)
    {
        Rhino.RhinoApp.WriteLine(str);
    }

    public Benchmark()
    {
#if PERSONAL_BUILD && MELVOFEN_BENCHMARKING
        _Enabled = true;
#else
        _Enabled = false;
#endif

        stopwatches = new Dictionary<string, Stopwatch>();
        measurements = new Dictionary<string, List<double>>();
    }
}
