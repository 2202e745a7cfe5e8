/*
 * Declares the sixteen response profiles a ruleset can take. They are numbered from zero in
 * declaration order, so inserting or moving a member shifts the value of every member after it.
 */
namespace BellaNex.Domain.Common
{
    // How a ruleset's response changes over its value range.
    public enum Melvofen_RulesetResponseProfile
    {
        /// <summary>
        /// Linear is 0, the enum's default value.
        /// </summary>
        Linear,
        Exponential,
        Quadratic,
        Sinusoidal,
        Sinusoidal_v2,
        Logistic,
        VectorArrows,
        ColorRamp,
        LowDecreaseHighDecrease,
        LowDecreaseHighNeutral,
        LowDecreaseHighIncrease,
        LowIncreaseHighDecrease,
        LowIncreaseHighNeutral,
        LowIncreaseHighIncrease,
        LowNeutralHighDecrease,
        /// <summary>
        /// LowNeutralHighIncrease is 15, the highest value.
        /// </summary>
        LowNeutralHighIncrease
    }
}
