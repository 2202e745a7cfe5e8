using System;
using System.Linq;

namespace BellaNex.Utilities
{
    /// <summary>
    /// A static class that provides a flexible mapping function between two ranges
    /// of values, supporting various easing functions for smooth transitions.
    /// This allows for non-linear mapping, giving control over how values
    /// transition between their input and output ranges.
    /// </summary>
    public static class EasingMapper
    {
        /// <summary>
        /// Maps a value from one range [inputMin, inputMax] to another range
        /// [outputMin, outputMax] using a specified easing function.
        /// The input value is first normalized to a [0, 1] space,
        /// then passed through the easing function, and finally denormalized
        /// to the output range.
        /// </summary>
        /// <param name="value">The value to be mapped, in the input range.</param>
        /// <param name="inputMin">The minimum value of the input range.</param>
        /// <param name="inputMax">The maximum value of the input range.</param>
        /// <param name="outputMin">The minimum value of the output range.</param>
        /// <param name="outputMax">The maximum value of the output range.</param>
        /// <param name="easingFunction">
        /// The easing function to apply. This function takes a normalized
        /// progress value (0 to 1) and returns an eased value (0 to 1).
        /// </param>
        /// <returns>The mapped value in the output range.</returns>
        public static double Map(
            double value,
            double inputMin, double inputMax,
            double outputMin, double outputMax,
            Func<double, double> easingFunction)
        {
            // 1. Normalize input value to [0, 1] range
            double normalizedInput = (value - inputMin) / (inputMax - inputMin);

            // Clamp normalized input to ensure it's within [0, 1]
            if (normalizedInput < 0) normalizedInput = 0;
            // If inputMax equals inputMin the division yields NaN or an infinity. Infinities clamp
            // to 0 or 1, but NaN fails both comparisons and passes through. A reversed input range
            // still normalizes, because the negative divisor flips the sign.
            if (normalizedInput > 1) normalizedInput = 1;

            // 2. Apply the easing function
            double easedValue = easingFunction(normalizedInput);

            // 3. Denormalize eased value to the output range
            double outputValue = outputMin + easedValue * (outputMax - outputMin);

            // The eased value is not clamped, so an easing result outside [0, 1] lands outside the
            // output range. Example: value 5 in [0, 10] gives 0.5, QuadIn gives 0.25, and output
            // [100, 200] gives 125.
            return outputValue;
        }

        #region Easing Functions

        // These functions take a normalized progress value 't' (0.0 to 1.0)
        // and return an eased value (0.0 to 1.0).

        /// <summary>
        /// Linear easing: no eased interpolation, value changes uniformly.
        /// </summary>
        public static double Linear(double t) { return t; }

        /// <summary>
        /// Quadratic ease-in: accelerates from zero velocity.
        /// </summary>
        public static double QuadIn(double t) { return t * t; }

        /// <summary>
        /// Quadratic ease-out: decelerates to zero velocity.
        /// </summary>
        public static double QuadOut(double t) { return 1 - (1 - t) * (1 - t); }

        /// <summary>
        /// Cubic ease-in: stronger acceleration from zero velocity.
        /// </summary>
        public static double CubicIn(double t) { return t * t * t; }

        /// <summary>
        /// Cubic ease-out: stronger deceleration to zero velocity.
        /// </summary>
        public static double CubicOut(double t) { return 1 - Math.Pow(1 - t, 3); }


        public static double SineIn(double t) { return 1 - Math.Cos(t * Math.PI / 2); }

        public static double SineOut(double t) { return Math.Sin(t * Math.PI / 2); }
        public static double SineInOut(double t) { return 0.5 * (1 - Math.Cos(Math.PI * t)); }

        /// <summary>
        /// The slope is zero at both ends, and t = 0.5 maps to 0.5.
        /// </summary>
        public static double SmoothStep(double t) { return t * t * (3 - 2 * t); }

        /// <summary>
        /// The first and second derivatives are both zero at t = 0 and t = 1.
        /// </summary>
        public static double SmootherStep(double t) { return t * t * t * (t * (6 * t - 15) + 10); }

        /// <summary>
        /// Without the t == 0 case the formula gives 2^-10 (about 0.000977), not 0.
        /// </summary>
        public static double ExpIn(double t) { return t == 0 ? 0 : Math.Pow(2, 10 * (t - 1)); }

        /// <summary>
        /// Without the t == 1 case the formula gives 1 - 2^-10 (about 0.99902), not 1.
        /// </summary>
        public static double ExpOut(double t) { return t == 1 ? 1 : 1 - Math.Pow(2, -10 * t); }

        #endregion
    }
}
