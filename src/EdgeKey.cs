/*
 * Immutable key identifying a directed, weighted edge by its two endpoints and weight, for use in
 * hash-based collections.
 */
using Rhino.Geometry;
using System;

readonly struct EdgeKey : IEquatable<EdgeKey>
{
    private readonly Point3d start;
    private readonly Point3d end;
    private readonly double weight;

    internal EdgeKey(Point3d start, Point3d end, double weight){
        this.start = start;
        this.end = end;
        this.weight = weight;
    }

    internal Point3d Start => start;

    internal Point3d End => end;

    internal double Weight => weight;

    public override int GetHashCode() {
        int hash;
        // Lets the multiply-by-59 mixing wrap on overflow rather than throw.
        unchecked {
            hash = start.GetHashCode();
            hash = (hash * 59) ^ end.GetHashCode();
            hash = (hash * 59) ^ weight.GetHashCode();
        }
        return hash;
    }
    /// <summary>
    /// Exact comparison, so reversed endpoints or slightly different weights make distinct keys.
    /// </summary>
    public bool Equals(EdgeKey other) => start == other.start && end == other.end && weight == other.weight;
    public override bool Equals(object? obj) => obj is EdgeKey edgeKey && Equals(edgeKey);

}
