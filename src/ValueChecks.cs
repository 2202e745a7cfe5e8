using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

internal class ValueChecks {
  /// <summary>
  /// Asserts the argument is not null and not empty.
  /// </summary>
  /// <param name="argument">The argument to assert.</param>
  internal static bool HasText(string argument) {
    try {
      return !string.IsNullOrEmpty(argument);
    } catch { throw; }
  }

  /// <summary>
  /// Asserts the interval lies within the unit range, i.e., 0 &lt;= Min and Max &lt;= 1.
  /// </summary>
  /// <param name="interval">The interval.</param>
  internal static bool IsWithinUnitRange(Interval interval) {
    return interval.Min >= 0 && interval.Max <= 1;
  }

  /// <summary>
  /// Asserts the interval is ordered, i.e., Min &lt;= Max.
  /// </summary>
  /// <param name="interval">The interval.</param>
  internal static bool IsOrdered(Interval interval) {
    try {
      return interval.Min <= interval.Max;
    } catch { throw; }
  }

  /// <summary>
  /// Asserts the number is greater than zero.
  /// </summary>
  /// <param name="number">The number.</param>
  internal static bool IsPositive(int number) {
    try {
      return number > 0;
    } catch { throw; }
  }

  /// <summary>
  /// Asserts the argument is greater than zero.
  /// </summary>
  /// <param name="argument">The argument to assert.</param>
  internal static bool IsAboveThreshold(double argument) {
    return argument > 0;
  }

  /// <summary>
  /// Asserts the argument is not negative.
  /// </summary>
  /// <param name="number">The argument to assert.</param>
  internal static bool IsNotNegative(int number) {
    return number >= 0;
  }

  /// <summary>
  /// Asserts the argument is not negative.
  /// </summary>
  /// <param name="argument">The argument to assert.</param>
  internal static bool IsBelowThreshold(double argument) {
    try {
      return argument >= 0;
    } catch { throw; }
  }

  /// <summary>
  /// Asserts the argument lies between the bounds, inclusive.
  /// </summary>
  /// <param name="argument">The argument.</param>
  /// <param name="lowerBound">The lower bound.</param>
  /// <param name="upperBound">The upper bound.</param>
  internal static bool IsInIntRange(int argument, int lowerBound, int upperBound) {
    return argument >= lowerBound && argument <= upperBound;
  }

  /// <summary>
  /// Asserts the argument lies between the bounds, inclusive.
  /// </summary>
  /// <param name="argument">The argument.</param>
  /// <param name="lowerBound">The lower bound.</param>
  /// <param name="upperBound">The upper bound.</param>
  internal static bool IsInDoubleRange(double argument, double lowerBound,
                           double upperBound) {
    return argument >= lowerBound && argument <= upperBound;
  }

  /// <summary>
  /// Asserts the condition is neither NaN nor infinity.
  /// </summary>
  /// <param name="condition">The condition.</param>
  internal static bool IsFinite(double condition) {
    return !double.IsNaN(condition) && !double.IsInfinity(condition);
  }

  /// <summary>
  /// Asserts the value does not exceed the threshold.
  /// </summary>
  /// <param name="value">The value.</param>
  /// <param name="threshold">The threshold.</param>
  internal static bool IsGreaterThan(int value, int threshold) {
    try {
      return value <= threshold;
    } catch { throw; }
  }

  /// <summary>
  /// Asserts the argument is not null.
  /// </summary>
  /// <param name="argument">The argument to assert.</param>
  internal static bool IsNotNull<K>(K argument) where K : class {
    try {
      return argument != null;
    } catch { throw; }
  }

  /// <summary>
  /// Asserts the collection is not null and has elements in it.
  /// </summary>
  /// <param name="argument">The collection to assert.</param>
  internal static bool HasItems<K>(ICollection<K> argument) {
    try {
      return argument != null && argument.Count > 0;
    } catch { throw; }
  }

  /// <summary>
  /// Asserts the IEnumerable to be initialized and not to have null items in
  /// it.
  /// </summary>
  /// <param name="collection">The collection to assert.</param>
  internal static bool ContainsNonNull<K>(IEnumerable<K> collection) where K : class {
    if (collection == null) {
      return false;
    }

    foreach (K item in collection) {
      if (item == null) {
        return false;
      }
    }

    return true;
  }

  /// <summary>
  /// Asserts the geometry is a surface, mesh or brep.
  /// </summary>
  /// <param name="g">geometry type to check.</param>
  internal static bool IsSurfaceMeshOrBrep(GeometryBase g) {
    return g is Surface || g is Mesh || g is Brep;
  }

  /// <summary>
  /// Asserts if Point a and Point b match.
  /// </summary>
  /// <param name="a">first Point</param>
  /// <param name="b">second Point</param>
  internal static bool ArePointsEqual(Point3d a, Point3d b) {
    try {
      return a == b;
    } catch { throw; }
  }

  /// <summary>
  /// The provided plane is valid or not.
  /// </summary>
  /// <param name="plane">The plane to check.</param>
  internal static bool IsValidPlane(Plane plane) {
    try {
      return plane.IsValid;
    } catch { throw; }
  }

  /// <summary>
  /// The provided point is valid (finite, not unset) or not.
  /// </summary>
  /// <param name="point">The point to check.</param>
  internal static bool IsValidPoint(Point3d point) {
    return point.IsValid;
  }
}
