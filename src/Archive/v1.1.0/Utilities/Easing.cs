/*
 * Maps a number from one range into another by turning it into a clamped 0 to 1 fraction,
 * reshaping that fraction with a chosen easing curve, then scaling it onto the output range.
 */
using System;

namespace BellaNex.Archive.v1._1._0.Utilities
{
    public static class EasingMapper
    {
        // Maps a value from one range to another using an easing function
        public static double Map(
            double value, 
            double inputMin, 
            double inputMax, 
            double outputMin, 
            double outputMax,
            Func<double, double> easingFunction)
        {
            // For example, value 5 in 0..10 gives t = 0.5; QuadIn turns that into 0.25, so an
            // output range of 100..200 yields 125.
            double t = (value - inputMin) / (inputMax - inputMin);
            t = t < 0 ? 0 : t;
            t = t > 1 ? 1 : t;
            double easedT = easingFunction(t);
            return outputMin + easedT * (outputMax - outputMin);
        }

        // Built-in easing functions
        public static double Linear(double t) => t;

        public static double QuadIn(double t) => t * t;
        public static double QuadOut(double t) => 1 - (1 - t) * (1 - t);

        public static double CubicIn(double t) => t * t * t;
        public static double CubicOut(double t) => 1 - Math.Pow(1 - t, 3);

        public static double SineIn(double t) => 1 - Math.Cos(t * Math.PI / 2);
        public static double SineOut(double t) => Math.Sin(t * Math.PI / 2);
        public static double SineInOut(double t) => 0.5 * (1 - Math.Cos(Math.PI * t));

        public static double SmoothStep(double t) => t * t * (3 - 2 * t);
        public static double SmootherStep(double t) => t * t * t * (t * (6 * t - 15) + 10);

        /// <summary>
        /// Without the special case, t = 0 would give 2^-10, about 0.001, instead of exactly 0;
        /// ExpOut does the same at t = 1.
        /// </summary>
        public static double ExpIn(double t) => t == 0 ? 0 : Math.Pow(2, 10 * (t - 1));
        public static double ExpOut(double t) => t == 1 ? 1 : 1 - Math.Pow(2, -10 * t);
    }

}
