using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

/// <summary>
/// Represents a k-d tree for efficient spatial queries in 3D space.
/// </summary>
internal class PointKdTree
{
    /// <summary>
    /// The root node of the k-d tree.
    /// </summary>
    private KdNode root;

    /// <summary>
    /// Initializes a new, empty instance of the <see cref="PointKdTree"/> class.
    /// </summary>
    internal PointKdTree()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PointKdTree"/> class with the specified points.
    /// </summary>
    /// <param name="points">The points to be added to the k-d tree.</param>
    internal PointKdTree(List<Point3d> points)
    {
        // A null or empty list leaves the tree empty, so nearest queries return Point3d.Unset and
        // radius queries return empty lists.
        if (points == null || points.Count == 0)
        {
            this.root = null;
            return;
        }

        var items = new List<IndexedPoint>(points.Count);
        // Each point keeps its position in the source list, so queries can report indices into the
        // caller's list.
        for (int i = 0; i < points.Count; i++) items.Add(new IndexedPoint(points[i], i));
        this.root = this.BuildTree(items, 0);
    }

    /// <summary>
    /// Returns the nearest neighbor to the specified point in the k-d tree.
    /// </summary>
    /// <param name="target">The point to find the nearest neighbor for.</param>
    /// <returns>The nearest neighbor point.</returns>
    internal Point3d NearestPoint(Point3d target)
    {
        return this.NearestWithIndex(target, out _);
    }

    /// <summary>
    /// Returns the nearest neighbor to the specified point in the k-d tree.
    /// </summary>
    /// <param name="target">The point to find the nearest neighbor for.</param>
    /// <param name="index">The index of the nearest neighbor, or -1 if the tree is empty.</param>
    /// <returns>The nearest neighbor point.</returns>
    internal Point3d NearestWithIndex(Point3d target, out int index)
    {
        index = -1;
        if (this.root == null) return Point3d.Unset;
        // Seeding the search with the root and its distance means best is never null, which the
        // dereference of best.Location in FindNearest relies on.
        KdNode nearest = this.FindNearest(this.root, target, this.root, this.root.Location.DistanceTo(target));
        index = nearest.Axis;
        return nearest.Location;
    }

    /// <summary>
    /// Returns the list of points within the specified radius of the given point.
    /// </summary>
    /// <param name="target">The point to search around.</param>
    /// <param name="radius">The search radius.</param>
    /// <returns>The list of points within the radius.</returns>
    internal List<Point3d> PointsWithinRadius(Point3d target, double radius)
    {
        return this.CollectWithinRadius(target, radius, out _);
    }

    /// <summary>
    /// Returns the list of points within the specified radius of the given point.
    /// </summary>
    /// <param name="target">The point to search around.</param>
    /// <param name="radius">The search radius.</param>
    /// <param name="indices">The list of indices of the points found.</param>
    /// <returns>The list of points within the radius.</returns>
    internal List<Point3d> CollectWithinRadius(Point3d target, double radius, out List<int> indices)
    {
        List<Point3d> found = new();
        indices = new();
        this.SearchRadius(this.root, target, radius, found, indices);
        return found;
    }

    /// <summary>
    /// Returns the specified number of points nearest to the given point.
    /// </summary>
    /// <param name="target">The point to search around.</param>
    /// <param name="count">The number of points to return.</param>
    /// <returns>The nearest points.</returns>
    internal List<Point3d> KNearestPoints(Point3d target, int count)
    {
        return this.KNearestWithIndices(target, count, out _);
    }

    /// <summary>
    /// Returns the specified number of points nearest to the given point.
    /// </summary>
    /// <param name="target">The point to search around.</param>
    /// <param name="count">The number of points to return.</param>
    /// <param name="indices">The list of indices of the points found.</param>
    /// <returns>The nearest points, farthest first.</returns>
    internal List<Point3d> KNearestWithIndices(Point3d target, int count, out List<int> indices)
    {
        // Negating the distance sorts the set farthest first, so First() is always the worst
        // candidate kept. Ties on distance fall back to the index, so two equidistant points are
        // not merged as duplicates by the SortedSet.
        var found = new SortedSet<(double distance, int index, Point3d point)>(Comparer<(double distance, int index, Point3d point)>.Create((x, y) =>
        {
            int result = -x.distance.CompareTo(y.distance);
            return result != 0 ? result : x.index.CompareTo(y.index);
        }));

        this.SearchNearest(this.root, target, count, found);
        // Both output lists are read from the same set, so they share one order, farthest first.
        indices = found.Select(item => item.index).ToList();
        return found.Select(item => item.point).ToList();
    }

    /// <summary>
    /// Recursively constructs the k-d tree.
    /// </summary>
    /// <param name="items">The list of items.</param>
    /// <param name="depth">The depth of the current node.</param>
    /// <returns>The root node of the constructed k-d tree.</returns>
    private KdNode BuildTree(List<IndexedPoint> items, int depth)
    {
        if (items == null || items.Count == 0) return null;

        // The splitting coordinate cycles with depth: 0 is X, 1 is Y, 2 is Z, and 3 is X again.
        int axis = depth % 3;
        // Sorting reorders the list in place. This only touches the constructor's own list and the
        // copies made by GetRange, never the caller's list.
        items.Sort((x, y) => (axis == 0 ? x.Point.X.CompareTo(y.Point.X) : axis == 1 ? x.Point.Y.CompareTo(y.Point.Y) : x.Point.Z.CompareTo(y.Point.Z)));
        // For 5 items the median is index 2, with 2 items on each side. For 4 items it is index 2,
        // with 2 items on the left and 1 on the right.
        int median = items.Count / 2;
        KdNode node = new(items[median].Point, items[median].Index, axis);
        node.Left = this.BuildTree(items.GetRange(0, median), depth + 1);
        node.Right = this.BuildTree(items.GetRange(median + 1, items.Count - median - 1), depth + 1);
        return node;
    }

    /// <summary>
    /// Recursively searches for the nearest neighbor in the k-d tree.
    /// </summary>
    /// <param name="node">The current node of the k-d tree.</param>
    /// <param name="target">The point to search for.</param>
    /// <param name="best">The current nearest neighbor.</param>
    /// <param name="bestDistance">The distance to the current nearest neighbor.</param>
    /// <returns>The nearest neighbor node.</returns>
    private KdNode FindNearest(KdNode node, Point3d target, KdNode best, double bestDistance)
    {
        double distance;
        double delta;
        KdNode near, far;
        if (node == null) return best;

        if ((distance = node.Location.DistanceTo(target)) < bestDistance)
        {
            best = node;
            bestDistance = distance;
        }

        // The branch on node.Depth picks which coordinate to compare. A negative delta leads to
        // Left, and zero or positive leads to Right.
        if (node.Depth == 0)
        {
            delta = target.X - node.Location.X;
            near = delta < 0 ? node.Left : node.Right;
            far = delta < 0 ? node.Right : node.Left;
        }
        else if (node.Depth == 1)
        {
            delta = target.Y - node.Location.Y;
            near = delta < 0 ? node.Left : node.Right;
            far = delta < 0 ? node.Right : node.Left;
        }
        else
        {
            delta = target.Z - node.Location.Z;
            near = delta < 0 ? node.Left : node.Right;
            far = delta < 0 ? node.Right : node.Left;
        }

        best = this.FindNearest(near, target, best, bestDistance);

        // |delta| is the distance from the target to the splitting plane, so no point beyond it
        // can be closer. For example, with delta 3 and a best distance of 2, the far side is
        // skipped.
        if (Math.Abs(delta) < best.Location.DistanceTo(target))
        {
            // The distance is recomputed because the recursive call returns only the node and not
            // its distance.
            best = this.FindNearest(far, target, best, best.Location.DistanceTo(target));
        }

        return best;
    }

    /// <summary>
    /// Recursively finds all points within a given radius from a point.
    /// </summary>
    /// <param name="node">The current node of the k-d tree.</param>
    /// <param name="target">The point from which to search.</param>
    /// <param name="radius">The radius within which to search.</param>
    /// <param name="found">The list to store the found points.</param>
    /// <param name="indices">The list to store the indices of the found points.</param>
    private void SearchRadius(KdNode node, Point3d target, double radius, List<Point3d> found, List<int> indices)
    {
        if (node == null) return;

        var distance = node.Location.DistanceTo(target);

        if (distance <= radius)
        {
            indices.Add(node.Axis);
            found.Add(node.Location);
        }

        double delta;
        if (node.Depth == 0)
        {
            delta = target.X - node.Location.X;
        }
        else if (node.Depth == 1)
        {
            delta = target.Y - node.Location.Y;
        }
        else
        {
            delta = target.Z - node.Location.Z;
        }

        var near = delta < 0 ? node.Left : node.Right;
        var far = delta < 0 ? node.Right : node.Left;

        this.SearchRadius(near, target, radius, found, indices);

        // This uses <= to match the inclusive radius test above. A point lying exactly on the
        // splitting plane at distance radius must still be reached.
        if (Math.Abs(delta) <= radius)
        {
            this.SearchRadius(far, target, radius, found, indices);
        }
    }

    /// <summary>
    /// Recursively collects the specified number of items nearest to a point.
    /// </summary>
    /// <param name="node">The current node of the k-d tree.</param>
    /// <param name="target">The point to search from.</param>
    /// <param name="count">The number of items to keep.</param>
    /// <param name="found">The set to store the results, farthest first.</param>
    private void SearchNearest(KdNode node, Point3d target, int count, SortedSet<(double distance, int index, Point3d point)> found)
    {
        if (node == null) return;

        var distance = node.Location.DistanceTo(target);
        // The node is added before trimming, so the set briefly holds count + 1 entries and the
        // farthest one is dropped.
        found.Add((distance, node.Axis, node.Location));

        if (found.Count > count)
        {
            found.Remove(found.First());
        }

        double delta;
        if (node.Depth == 0)
        {
            delta = target.X - node.Location.X;
        }
        else if (node.Depth == 1)
        {
            delta = target.Y - node.Location.Y;
        }
        else
        {
            delta = target.Z - node.Location.Z;
        }

        var near = delta < 0 ? node.Left : node.Right;
        var far = delta < 0 ? node.Right : node.Left;

        this.SearchNearest(near, target, count, found);

        // Until count items are held, the far side must always be searched. After that, it is
        // searched only if the splitting plane is closer than the current worst candidate.
        if (found.Count < count || Math.Abs(delta) < found.First().distance)
        {
            this.SearchNearest(far, target, count, found);
        }
    }

    /// <summary>
    /// Represents an item in the k-d tree.
    /// </summary>
    private struct IndexedPoint
    {
        /// <summary>
        /// Represents a point in 3D space.
        /// </summary>
        internal Point3d Point;

        /// <summary>
        /// Represents the index of the point in the source list.
        /// </summary>
        internal int Index;

        /// <summary>
        /// Initializes a new instance of the <see cref="IndexedPoint"/> structure.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="index">The index.</param>
        internal IndexedPoint(Point3d point, int index)
        {
            this.Point = point;
            this.Index = index;
        }
    }
}
