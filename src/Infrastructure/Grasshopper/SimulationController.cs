using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using BellaNex.Infrastructure.Diagnostics;

namespace BellaNex.Infrastructure.Grasshopper
{
    /// <summary>
    /// Times a compile or run of a simulation: one stopwatch over the whole run, named scopes inside it
    /// (kept in the Benchmark's measurements), and a report of both.
    /// </summary>
    public class SimulationController : Benchmark
    {
        private readonly Stopwatch _runClock = new Stopwatch();
        private string _label = "";
        private string _status = "";
        private string _lastError = "";

        /// <summary>
        /// Enabled and IsEnabled are two names for the same flag.
        /// </summary>
        internal bool Enabled { get => _Enabled; set => _Enabled = value; }
        internal bool IsEnabled { get => _Enabled; set => _Enabled = value; }

        internal void Start() => Start("");

        internal void Start(string label)
        {
            _lastError = "";
            _label = label ?? "";
            // Restart zeroes the elapsed time, so each Start begins a new run measurement.
            _runClock.Restart();
        }

        internal void Stop() => Stop(_label);

        internal void Stop(string label)
        {
            // Stopping an idle clock records an error instead of throwing and keeps the old label.
            if (!_runClock.IsRunning)
            {
                _lastError = "The timer was stopped before it was started.";
                return;
            }
            _runClock.Stop();
            _label = label ?? "";
        }

        internal void Reset()
        {
            _runClock.Reset();
            // Also empties the base Benchmark's timers and measurements, so the next report holds
            // only the new run.
            activeTimers.Clear();
            measurements.Clear();
            _label = "";
            _status = "";
            _lastError = "";
        }

        internal void SetStatus(string status) => _status = status ?? "";

        internal string GetLastError() => _lastError;

        /// <summary>
        /// Meant for a using block: disposing the returned scope stops the timer of the same name.
        /// </summary>
        internal IDisposable StartScope(string name)
        {
            StartTimer(name);
            return new Scope_(this, name);
        }

        internal IDisposable Scope(string name) => StartScope(name);

        internal string GetReport()
        {
            // Disabled gives an empty report, not a partial one.
            if (!_Enabled)
                return "";

            var report = new StringBuilder();
            // If the clock is still running, this shows the time so far. Sample output: "solve:
            // 12.345 ms (done)\n  step: 3.000 ms in 2".
            report.Append($"{_label}: {_runClock.Elapsed.TotalMilliseconds:F3} ms");
            if (_status.Length > 0)
                report.Append($" ({_status})");
            foreach (var pair in measurements)
                report.Append($"\n  {pair.Key}: {pair.Value.Sum():F3} ms in {pair.Value.Count}");
            return report.ToString();
        }

        internal string GetSummary() => GetReport();

        internal string BuildReport() => GetReport();

        private sealed class Scope_ : IDisposable
        {
            private readonly SimulationController _owner;
            private readonly string _name;

            internal Scope_(SimulationController owner, string name)
            {
                _owner = owner;
                _name = name;
            }

            public void Dispose() => _owner.StopTimer(_name, false);
        }
    }
}
