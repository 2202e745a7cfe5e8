/*
 * Folds a list of rulesets into one two-part adjustment: TryConvert turns each ruleset into a
 * delta, warning-persistence deltas add into Y, all others add into X, and each sum is then
 * clamped to [-1, 3]. The first ruleset that fails to convert rejects the whole list. Helpers
 * scale a weight by a fractional delta and map response profiles to a direction for their low and
 * high ends.
 */
using System;
using System.Collections.Generic;
using BellaNex.Domain.Common;

internal readonly struct Position2D
{
    internal Position2D(double x, double y)
    {
        X = x;
        Y = y;
    }

    internal double X { get; }

    internal double Y { get; }
}

internal static partial class ResponseCalculator
{
    internal const double DefaultWeight = 0.5;

    /// <summary>
    /// Attempts to combine multiple ruleset responses into one adjustment.
    /// </summary>
    internal static bool TryBuildPosition(
        IReadOnlyList<Melvofen_Ruleset>? rulesets,
        out Position2D adjustment,
        out string? rejectionReason)
    {
        double normalDelta = 0.0;
        double warningDelta = 0.0;
        // A null or empty list is a success with (0, 0) and no reason, not a rejection.
        if (rulesets == null || rulesets.Count == 0)
        {
            adjustment = new Position2D(normalDelta, warningDelta);
            rejectionReason = null;
            return true;
        }

        for (var i = 0; i < rulesets.Count; i++)
        {
            var ruleset = rulesets[i];
            // On failure the partial sums are discarded, adjustment is default and the reason from
            // TryConvert is passed out unchanged.
            if (!TryConvert(ruleset, i, out var delta, out rejectionReason)) { adjustment = default; return false; }
            if (ruleset._AffectedSimulationPart == Melvofen_SimulationPart.WarningPersistence) warningDelta += delta;
            else normalDelta += delta;
        }

        // Clamping happens after summing, so deltas 2.5 and 1.0 give 3.5, stored as 3.0.
        adjustment = new Position2D(Normalize(normalDelta), Normalize(warningDelta));
        rejectionReason = null;
        return true;
    }

    /// <summary>
    /// Treats the delta as a fraction of the weight: 0.5 with -0.2 gives 0.4.
    /// </summary>
    internal static double ScaleByWeight(double normal, double deltaFraction) =>
        normal * (1.0 + deltaFraction);

    /// <summary>
    /// 0.8 with 0.5 gives 1.2, stored as 1.0; any delta below -1 turns the result negative, stored
    /// as 0.
    /// </summary>
    internal static double ClampWeight(double normal, double deltaFraction) =>
        Math.Max(0.0, Math.Min(1.0, ScaleByWeight(normal, deltaFraction)));

    /// <summary>
    /// Low end: -1 for decrease, +1 for increase, 0 for neutral or any unlisted value.
    /// </summary>
    private static double LowResponseDirection(Melvofen_RulesetResponseProfile profile) =>
        profile switch
        {
            Melvofen_RulesetResponseProfile.LowDecreaseHighDecrease or
            Melvofen_RulesetResponseProfile.LowDecreaseHighNeutral or
            Melvofen_RulesetResponseProfile.LowDecreaseHighIncrease => -1.0,
            Melvofen_RulesetResponseProfile.LowIncreaseHighDecrease or
            Melvofen_RulesetResponseProfile.LowIncreaseHighNeutral or
            Melvofen_RulesetResponseProfile.LowIncreaseHighIncrease => 1.0,
            _ => 0.0
        };

    private static double HighResponseDirection(Melvofen_RulesetResponseProfile profile) =>
        profile switch
        {
            Melvofen_RulesetResponseProfile.LowDecreaseHighDecrease or
            Melvofen_RulesetResponseProfile.LowNeutralHighDecrease or
            Melvofen_RulesetResponseProfile.LowIncreaseHighDecrease => -1.0,
            Melvofen_RulesetResponseProfile.LowDecreaseHighIncrease or
            Melvofen_RulesetResponseProfile.LowNeutralHighIncrease or
            Melvofen_RulesetResponseProfile.LowIncreaseHighIncrease => 1.0,
            _ => 0.0
        };

    /// <summary>
    /// The range is asymmetric, allowing a rise of up to 3 but a drop of at most 1.
    /// </summary>
    private static double Normalize(double delta) => Math.Max(-1.0, Math.Min(3.0, delta));
}
