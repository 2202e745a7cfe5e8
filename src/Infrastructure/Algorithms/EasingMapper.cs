/*
 * Maps a value from an input range onto an output range along a chosen easing curve. A caller
 * looks a curve up by name with TryGetEasing and passes the delegate to Map, which turns the value
 * into a fraction t, clamps it to 0..1, bends it with the curve and scales it into the output
 * range. Every curve here returns 0 at t = 0 and 1 at t = 1.
 */
using System;
using System.Collections.Generic;

namespace BellaNex.Infrastructure.Algorithms
{
    public static class EasingMapper
    {
        /// <summary>
        /// Holds the same twelve names that the TryGetEasing switch accepts, so both must change
        /// together.
        /// </summary>
        internal static readonly List<string> EasingNames = new()
        {
            "Linear", 
            "QuadIn", "QuadOut",                          // Quadratic
            "CubicIn", "CubicOut",                        // Cubic
            "SineIn", "SineOut", "SineInOut",             // Sine
            "SmoothStep", "SmootherStep",                 // Smooth
            "ExpIn", "ExpOut"                             // Exponential
        };
        internal static bool TryGetEasing(string functionName, out Func<double, double> easingFunction)
        {
            // Matching is exact and case-sensitive, and a null name falls to default, so any
            // unlisted name returns false with a null delegate.
            switch (functionName)
            {
                case "Linear":
                    easingFunction = t => Linear(t);
                    return true;
                case "QuadIn":
                    easingFunction = t => QuadIn(t);
                    return true;
                case "QuadOut":
                    easingFunction = t => QuadOut(t);
                    return true;
                case "CubicIn":
                    easingFunction = t => CubicIn(t);
                    return true;
                case "CubicOut":
                    easingFunction = t => CubicOut(t);
                    return true;
                case "SineIn":
                    easingFunction = t => SineIn(t);
                    return true;
                case "SineOut":
                    easingFunction = t => SineOut(t);
                    return true;
                case "SineInOut":
                    easingFunction = t => SineInOut(t);
                    return true;
                case "SmoothStep":
                    easingFunction = t => SmoothStep(t);
                    return true;
                case "SmootherStep":
                    easingFunction = t => SmootherStep(t);
                    return true;
                case "ExpIn":
                    easingFunction = t => ExpIn(t);
                    return true;
                case "ExpOut":
                    easingFunction = t => ExpOut(t);
                    return true;
                default:
                    easingFunction = null;
                    return false;
            }
        }
        public static double Map(
            double value,
            double inputMin, double inputMax,
            double outputMin, double outputMax,
            Func<double, double> easingFunction)
        {
            // Swapped bounds still work because the sign cancels. If inputMax equals inputMin, the
            // division yields an infinity, which clamps to 0 or 1, or NaN when value also equals
            // them, and NaN passes through the clamp.
            double t = (value - inputMin) / (inputMax - inputMin);
            // For example, value 15 in 0..10 gives t = 1.5, which is clamped to 1 and yields
            // outputMax.
            t = Math.Max(0, Math.Min(1, t));
            double easedT = easingFunction(t);
            // For example, Map(5, 0, 10, 100, 200, QuadIn) gives t = 0.5, eased 0.25, result 125.
            return outputMin + easedT * (outputMax - outputMin);
        }

        // Easing Functions
        public static double Linear(double t) => t;
        public static double QuadIn(double t) => t * t;
        public static double QuadOut(double t) => 1 - (1 - t) * (1 - t);
        public static double CubicIn(double t) => t * t * t;
        public static double CubicOut(double t) => 1 - Math.Pow(1 - t, 3);
        public static double SineIn(double t) => 1 - Math.Cos(t * Math.PI / 2);
        public static double SineOut(double t) => Math.Sin(t * Math.PI / 2);
        public static double SineInOut(double t) => 0.5 * (1 - Math.Cos(Math.PI * t));
        /// <summary>
        /// Equals 3t² − 2t³, whose slope is zero at both ends.
        /// </summary>
        public static double SmoothStep(double t) => t * t * (3 - 2 * t);
        public static double SmootherStep(double t) => t * t * t * (t * (6 * t - 15) + 10);
        /// <summary>
        /// The guard is needed because the formula gives 2^-10, not 0, at t = 0.
        /// </summary>
        public static double ExpIn(double t) => t == 0 ? 0 : Math.Pow(2, 10 * (t - 1));
        /// <summary>
        /// Likewise, the formula alone gives 1 − 2^-10 at t = 1, so the guard returns exactly 1.
        /// </summary>
        public static double ExpOut(double t) => t == 1 ? 1 : 1 - Math.Pow(2, -10 * t);
    }
}
