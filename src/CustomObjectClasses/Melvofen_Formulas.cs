using Rhino.Geometry;
using System;
namespace BellaNex.CustomObjectClasses
{
	/// <summary>
	/// Provides utility methods and formulas for agent-based simulations, including spatial calculations and pedestrian behavior modeling.
	/// </summary>
	public class Melvofen_Formulas
	{
		/// <summary>
		/// Initializes a new instance of the Melvofen_Formulas class.
		/// </summary>
		public Melvofen_Formulas()
		{
		}

		/// <summary>
		/// Calculates a 3D vector parallel to the line connecting two points with a specified magnitude.
		/// </summary>
		/// <param name="pointA">The starting point of the line.</param>
		/// <param name="pointB">The ending point of the line.</param>
		/// <param name="magnitude">The magnitude of the resulting vector.</param>
		/// <returns>A 3D vector parallel to the line connecting the two points.</returns>
		internal static Vector3d CalculateLineVector(Point3d pointA, Point3d pointB, double magnitude)
		{
			// If the points coincide, the difference is zero and Unitize cannot normalize it, so
			// the scaled result stays zero length.
			Vector3d result = new(pointB.X - pointA.X, pointB.Y - pointA.Y, pointB.Z - pointA.Z);
			result.Unitize();
			result *= magnitude;

			Vector3d returnResult = result;

			return returnResult;
		}

		/// <summary>
		/// Calculates a 3D vector pointing from point B towards point A with a magnitude determined by an exponential decay of the distance between the points.
		/// </summary>
		/// <param name="pointA">The point the vector points towards.</param>
		/// <param name="pointB">The point the vector points away from.</param>
		/// <param name="maxMagnitude">The maximum magnitude of the vector.</param>
		/// <param name="distanceMidpoint">The distance up to which the magnitude stays at its maximum.</param>
		/// <returns>A 3D vector pointing from B towards A with magnitude determined by the decay function.</returns>
		internal static Vector3d CalculateSigmoidVector(Point3d pointA, Point3d pointB, double maxMagnitude, double distanceMidpoint)
		{
			// Points from B towards A, so a positive magnitude moves B's agent towards A.
			Vector3d result = new(pointA.X - pointB.X, pointA.Y - pointB.Y, pointA.Z - pointB.Z);
			double distance = pointA.DistanceTo(pointB);

			// Coincident points leave a zero vector that cannot be unitized, so the result stays
			// zero length whatever the magnitude.
			result.Unitize();
			double lineMagnitude = CalculateSigmoidMagnitude(maxMagnitude, distance, distanceMidpoint);
			result *= lineMagnitude;

			return result;
		}

		/// <summary>
		/// Calculates a probability weight for moving forward from the number of pedestrians nearby, using a bell-shaped curve.
		/// </summary>
		/// <param name="maxProbability">The probability value the curve is scaled by.</param>
		/// <param name="localDensity">The number of pedestrians around the individual.</param>
		/// <returns>The scaled probability of moving forward.</returns>
		internal static double CalculateMoveForwardProbability(double maxProbability, int localDensity)
		{
			double densityMean = aa.d(72);
			double densitySpread = aa.d(44);
			double exponent = -Math.Pow(localDensity - densityMean, aa.d(3)) / (aa.d(3) * Math.Pow(densitySpread, aa.d(3)));
			double curve = Math.Exp(exponent);
			double factor = aa.d(2) + aa.d(2) * curve;
			// The result can exceed maxProbability whenever factor is above 1.
			double result = maxProbability * factor;
			double returnResult = result;

			return returnResult;
		}

		/// <summary>
		/// Calculates the magnitude of a vector using an exponential decay function based on distance.
		/// </summary>
		/// <param name="maxMagnitude">The maximum possible magnitude value.</param>
		/// <param name="distance">The actual distance between two points measured along a straight line.</param>
		/// <param name="distanceMidpoint">The distance up to which the magnitude stays at maxMagnitude; beyond it the magnitude decays exponentially.</param>
		/// <returns>Magnitude value. Maximal at short distances, gradually decreasing with distance.</returns>
		private static double CalculateSigmoidMagnitude(double maxMagnitude, double distance, double distanceMidpoint)
		{
			// The exponent is positive below the midpoint, so Min clamps those distances to
			// maxMagnitude. With midpoint 2, distance 4 gives exp(-1) ≈ 0.37 × maxMagnitude. A
			// zero midpoint gives NaN at distance 0, and 0 beyond it.
			double decay = maxMagnitude * Math.Exp((distanceMidpoint - distance) / distanceMidpoint);
			double result = Math.Min(decay, maxMagnitude);
			double returnResult = result;

			return returnResult;
		}
	}
}
