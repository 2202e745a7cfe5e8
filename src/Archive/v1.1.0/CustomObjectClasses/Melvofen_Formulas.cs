using Rhino.Geometry;
using System;
using BellaNex.Defaults.Network;
namespace BellaNex.Archive.v1._1._0.CustomObjectClasses
{
    /// <summary>
    /// Provides vector and force formulas used by the simulation.
    /// </summary>
    public class Melvofen_Formulas
    {
        /// <summary>
        /// Calculates the direction of a vector between two points with a given magnitude.
        /// </summary>
        /// <param name="a">The starting point of the vector.</param>
        /// <param name="b">The ending point of the vector.</param>
        /// <param name="magnitude">The magnitude of the vector.</param>
        /// <returns>A Vector3d object representing the calculated vector.</returns>
        internal static Vector3d ScaledDirection(Point3d a, Point3d b, double magnitude)
        {
            // Create a new Vector3d object between the two points.
            Vector3d vector = new Vector3d(b.X - a.X, b.Y - a.Y, b.Z - a.Z);
            // Normalize the vector to a unit vector.
            vector.Unitize();
            // Scale the vector to the given magnitude.
            vector *= magnitude;
            // Return the calculated vector.
            return vector;
        }

        /// <summary>
        /// Calculates the proximity force between two points.
        /// </summary>
        /// <param name="a">The first point.</param>
        /// <param name="b">The second point.</param>
        /// <param name="W1">The weight of the force.</param>
        /// <param name="W2">The falloff distance of the force.</param>
        /// <returns>The calculated force vector.</returns>
        internal static Vector3d ScaledReverseDirection(Point3d a, Point3d b, double W1, double W2)
        {
            // Get the distance between the two points
            double distance = a.DistanceTo(b);

            // Create a vector representing the direction from point B to point A
            Vector3d vector = new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

            // Normalize the vector to get a unit vector
            vector.Unitize();

            // Calculate the force from the weight, the distance and the falloff distance
            double force = ExponentialFalloff(W1, distance, W2);

            // Scale the vector by the force
            vector *= force;

            // Return the resultant vector
            return vector;
        }

        /// <summary>
        /// Calculates an exponential falloff capped at the given weight.
        /// </summary>
        /// <param name="a">The weight.</param>
        /// <param name="b">The distance.</param>
        /// <param name="c">The falloff distance.</param>
        /// <returns>The falloff value.</returns>
        private static double ExponentialFalloff(double a, double b, double c)
        {
            // Declare variables for the falloff distance and weight
            double stdev = c;
            // Returns a * exp((c - b) / c) capped at a, so any distance b up to c gives exactly a.
            // Beyond c it decays: a = 2, c = 10, b = 20 gives 2 * e^-1 ≈ 0.74.
            double weight = a;
            // With a negative weight, Min picks the uncapped term, so the cap only holds for a at
            // or above zero.
            double w;

            // Calculate the falloff term
            w = weight * Math.Exp((c - b) / stdev);

            // Return the minimum of the falloff term and the weight
            return Math.Min(w, a);
        }

        /// <summary>
        /// Calculates a Gaussian weighted factor for the given value.
        /// </summary>
        /// <param name="count">The multiplier of the result.</param>
        /// <param name="step">The value the Gaussian function is evaluated at.</param>
        /// <returns>The calculated factor.</returns>
        internal static double ComputeDecayFactor(double count, int step)
        {
            // Declare variables for mean, standard deviation, exponent, result, and regularized result
            double mean = ValueHelper.d(50);
            // The peak position and width of the curve come from ValueHelper.d entries, so they
            // change only through those entries.
            double stdev = ValueHelper.d(51);
            // d(19) serves as both the power and the denominator factor, so changing that entry
            // changes both together.
            double exponent;
            // result is d(3) * (1 + exp(exponent)). At step equal to mean with a positive power,
            // the exponent is zero and result is 2 * d(3).
            double result;
            // The factor scales linearly with count, so a count of zero gives zero for any finite
            // result.
            double regularized_Result;

            // Calculate the exponent using the Gaussian formula
            exponent = -Math.Pow(step - mean, ValueHelper.d(19)) / (ValueHelper.d(19) * Math.Pow(stdev, ValueHelper.d(19)));

            // Calculate the result using the adjusted force formula
            result = ValueHelper.d(3) + ValueHelper.d(3) * Math.Exp(exponent);

            // Scale the result by the multiplier
            regularized_Result = count * result;

            // Return the regularized result
            return regularized_Result;
        }
    }
}
