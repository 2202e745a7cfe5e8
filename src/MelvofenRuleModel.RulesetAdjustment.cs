using System;
using BellaNex.Domain.Common;
using BellaNex.Infrastructure.Algorithms;

// The simulation parts a ruleset can name as the one it affects (Melvofen_Ruleset._AffectedSimulationPart).
internal static class Melvofen_SimulationPart
{
    internal const string WarningPersistence = "WarningPersistence";
}

internal static partial class ResponseCalculator
{
    /// <summary>
    /// The adjustment one ruleset gives: its value's eased distance from the optimal value towards the end of its
    /// value range on that side, in the direction its response profile gives for that side, scaled by its influence.
    /// </summary>
    private static bool TryConvert(Melvofen_Ruleset ruleset, int index, out double delta, out string? rejectionReason)
    {
        // A null or disabled ruleset counts as accepted with a zero adjustment, so it neither
        // blocks nor shifts the result.
        delta = 0.0;
        rejectionReason = null;
        if (ruleset == null || !ruleset.IsEnabled)
            return true;

        if (!EasingMapper.TryGetEasing(ruleset._EasingFunction, out var easing))
        {
            rejectionReason = $"Ruleset {index} ({ruleset._Name}): easing function '{ruleset._EasingFunction}' is not valid.";
            return false;
        }

        var range = ruleset._ValueRange;
        double value = ruleset._Value;
        double optimal = ruleset._OptimalValue;
        // Below the optimal value the T0 side is used; at or above it, the T1 side. A value equal
        // to the optimal value is therefore mapped on the T1 side.
        double eased = value < optimal
            ? EasingMapper.Map(value, optimal, range.T0, 0.0, 1.0, easing) * LowResponseDirection(ruleset._ResponseProfile)
            : EasingMapper.Map(value, optimal, range.T1, 0.0, 1.0, easing) * HighResponseDirection(ruleset._ResponseProfile);
        delta = eased * ruleset._Influence;
        // A non-finite result makes the ruleset a rejection, and the caller gets false with a
        // reason.
        if (double.IsNaN(delta) || double.IsInfinity(delta))
        {
            rejectionReason = $"Ruleset {index} ({ruleset._Name}) gives no finite adjustment.";
            return false;
        }
        return true;
    }
}
