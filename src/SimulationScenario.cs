/*
 * Holds one simulation scenario's settings, counters and key/value text pairs as mutable
 * properties, along with two derived counts and a copy method.
 */
using System;
using System.Collections.Generic;

internal sealed class SimulationScenario
{
    internal bool Enabled { get; set; }

    internal SimulationState Kind { get; set; }

    internal DashboardView Motion { get; set; }

    internal string Title { get; set; } = "";

    internal string Description { get; set; } = "";

    internal string Tag { get; set; } = "";

    internal int AgentCount { get; set; }

    internal int SpawnRate { get; set; }

    internal int MaxSpeed { get; set; }

    internal int MinSpeed { get; set; }

    internal TimeSpan Duration { get; set; }

    internal int Entered { get; set; }

    internal int Exited { get; set; }

    internal int Waiting { get; set; }

    internal int Capacity { get; set; }

    internal int Radius { get; set; }

    internal int Width { get; set; }

    internal bool Looping { get; set; }

    internal int Priority { get; set; }

    internal int Seed { get; set; }

    internal List<TextPair> Pairs { get; set; } = new List<TextPair>();

    /// <summary>
    /// Clamped at zero: Entered 5 and Exited 8 give 0, not -3.
    /// </summary>
    internal int ActiveCount => Math.Max(0, Entered - Exited);

    /// <summary>
    /// Also clamped at zero: Exited 7 and Waiting 3 give 4, while Exited 2 and Waiting 5 give 0.
    /// </summary>
    internal int ExitBacklog => Math.Max(0, Exited - Waiting);

    internal SimulationScenario Clone()
    {
        // MemberwiseClone leaves the copy sharing the original's Pairs list. The next lines
        // replace it with a new list of cloned pairs, so edits to either scenario's pairs stay
        // separate.
        var copy = (SimulationScenario)MemberwiseClone();
        copy.Pairs = new List<TextPair>(Pairs.Count);
        foreach (var pair in Pairs)
        {
            copy.Pairs.Add(pair.Clone());
        }
        return copy;
    }

    public SimulationScenario()
    {
    }
}
