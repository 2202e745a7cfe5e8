/*
 * Answers nearest-point, fixed-radius and k-nearest queries over a fixed set of 3D points,
 * reporting each hit's position in the input list as well as its coordinates. The list constructor
 * wraps every point with its input index, then BuildTree splits recursively on X, Y and Z in turn.
 * Each query walks the tree recursively. It descends first into the child on the target's side of
 * the splitting plane and visits the other child only when that plane could still hold a closer or
 * in-range point. A tree built empty returns Point3d.Unset, index -1 or empty lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

/// <summary>
/// KD-Tree over 3D points supporting nearest, radius and k-nearest queries.
/// </summary>
internal class KdTree
{
    private PointNode root;

    internal KdTree()
    {
        root = null;
    }

    internal KdTree(List<Point3d> points)
    {
        if (points == null || points.Count == 0)
        {
            root = null;
            return;
        }

        // Indices are captured before building because BuildTree sorts and slices the points,
        // losing their original positions.
        var indexedPoints = new List<IndexedPoint>(points.Count);
        for (var index = 0; index < points.Count; ++index)
        {
            indexedPoints.Add(new IndexedPoint(points[index], index));
        }

        root = BuildTree(indexedPoints, 0);
    }

    internal Point3d NearestPoint(Point3d point)
    {
        return FindNearest(point, out _);
    }

    internal Point3d FindNearest(Point3d point, out int index)
    {
        index = -1;
        if (root == null)
        {
            return Point3d.Unset;
        }

        // The root seeds the search as the current best, so the recursion always has a non-null
        // candidate to compare against.
        var nearest = FindNearestNode(root, point, root, root.Position.DistanceTo(point));
        // The reported input index is read from the node's Level.
        index = nearest.Level;
        return nearest.Position;
    }

    internal List<Point3d> PointsInRadius(Point3d point, double radius)
    {
        return CollectInRadius(point, radius, out _);
    }

    internal List<Point3d> CollectInRadius(Point3d point, double radius, out List<int> indices)
    {
        var points = new List<Point3d>();
        indices = new List<int>();
        SearchRadius(root, point, radius, points, indices);
        return points;
    }

    internal List<Point3d> KNearestPoints(Point3d point, int count)
    {
        return KNearestWithIndices(point, count, out _);
    }

    internal List<Point3d> KNearestWithIndices(Point3d point, int count, out List<int> indices)
    {
        // The comparer orders by descending distance, so First() is always the farthest point kept
        // so far.
        var found = new SortedSet<(double, int, Point3d)>(Comparer<(double, int, Point3d)>.Create(CompareTuples));
        SearchKNearest(root, point, count, found);
        indices = found.Select(item => item.Item2).ToList();
        // Results come back farthest first, and indices line up with points by position.
        return found.Select(item => item.Item3).ToList();
    }

    private static int CompareTuples((double, int, Point3d) first, (double, int, Point3d) second)
    {
        // Negating the comparison sorts larger distances first. Equal distances fall back to
        // ascending index, so ties at one distance are kept as separate entries rather than merged
        // by the set.
        var result = -first.Item1.CompareTo(second.Item1);
        if (result != 0)
        {
            return result;
        }

        return first.Item2.CompareTo(second.Item2);
    }

    private PointNode BuildTree(List<IndexedPoint> points, int depth)
    {
        if (points == null || points.Count == 0)
        {
            return null;
        }

        // The axis cycles X, Y, Z by depth, so the root splits on X, its children on Y and
        // grandchildren on Z.
        var axis = depth % 3;
        points.Sort((first, second) =>
        {
            if (axis == 0)
            {
                return first.Position.X.CompareTo(second.Position.X);
            }

            if (axis == 1)
            {
                return first.Position.Y.CompareTo(second.Position.Y);
            }

            return first.Position.Z.CompareTo(second.Position.Z);
        });

        // This is the upper median. For 4 points the median is 2, so 2 points go to Previous and 1
        // to Next.
        var median = points.Count / 2;
        var node = new PointNode(points[median].Position, points[median].Index, axis);
        // GetRange copies, so the recursive sorts of each half do not disturb this level's
        // ordering.
        node.Previous = BuildTree(points.GetRange(0, median), depth + 1);
        node.Next = BuildTree(points.GetRange(median + 1, points.Count - median - 1), depth + 1);
        return node;
    }

    private PointNode FindNearestNode(PointNode node, Point3d target, PointNode best, double bestDistance)
    {
        if (node == null)
        {
            return best;
        }

        var distance = node.Position.DistanceTo(target);
        if (distance < bestDistance)
        {
            best = node;
            bestDistance = distance;
        }

        double diff;
        PointNode near, far;
        if (node.Order == 0)
        {
            diff = target.X - node.Position.X;
        }
        else if (node.Order == 1)
        {
            diff = target.Y - node.Position.Y;
        }
        else
        {
            diff = target.Z - node.Position.Z;
        }

        // A negative diff means the target lies below the node on the splitting axis. A diff of
        // zero descends into Next first.
        near = diff < 0.0 ? node.Previous : node.Next;
        far = diff < 0.0 ? node.Next : node.Previous;

        best = FindNearestNode(near, target, best, bestDistance);
        // The far side is searched only if the splitting plane is strictly nearer than the current
        // best, so an exact tie keeps the existing best.
        if (Math.Abs(diff) < best.Position.DistanceTo(target))
        {
            best = FindNearestNode(far, target, best, best.Position.DistanceTo(target));
        }

        return best;
    }

    private void SearchRadius(PointNode node, Point3d target, double radius, List<Point3d> points, List<int> indices)
    {
        if (node == null)
        {
            return;
        }

        var distance = node.Position.DistanceTo(target);
        // The test is inclusive, so points exactly at the radius are returned. Results are in
        // traversal order, not sorted by distance.
        if (distance <= radius)
        {
            indices.Add(node.Level);
            points.Add(node.Position);
        }

        double diff;
        if (node.Order == 0)
        {
            diff = target.X - node.Position.X;
        }
        else if (node.Order == 1)
        {
            diff = target.Y - node.Position.Y;
        }
        else
        {
            diff = target.Z - node.Position.Z;
        }

        var near = diff < 0.0 ? node.Previous : node.Next;
        var far = diff < 0.0 ? node.Next : node.Previous;
        // If the plane is within the radius, the sphere around the target reaches across it, so
        // the far subtree may hold hits.
        var crossesPlane = Math.Abs(diff) <= radius;

        SearchRadius(near, target, radius, points, indices);
        if (crossesPlane)
        {
            SearchRadius(far, target, radius, points, indices);
        }
    }

    private void SearchKNearest(PointNode node, Point3d target, int count, SortedSet<(double, int, Point3d)> found)
    {
        if (node == null)
        {
            return;
        }

        var distance = node.Position.DistanceTo(target);
        found.Add((distance, node.Level, node.Position));
        // Dropping First() evicts the farthest entry, keeping at most count nearest points. With
        // count at zero or below, every entry is removed, so the result is empty.
        if (found.Count > count)
        {
            found.Remove(found.First());
        }

        double diff;
        if (node.Order == 0)
        {
            diff = target.X - node.Position.X;
        }
        else if (node.Order == 1)
        {
            diff = target.Y - node.Position.Y;
        }
        else
        {
            diff = target.Z - node.Position.Z;
        }

        var near = diff < 0.0 ? node.Previous : node.Next;
        var far = diff < 0.0 ? node.Next : node.Previous;

        SearchKNearest(near, target, count, found);
        // The far side is explored while fewer than count points are held, or when the plane is
        // closer than the farthest point kept.
        if (found.Count < count || (found.Count > 0 && Math.Abs(diff) < found.First().Item1))
        {
            SearchKNearest(far, target, count, found);
        }
    }

    private struct IndexedPoint
    {
        internal Point3d Position;
        internal int Index;

        internal IndexedPoint(Point3d position, int index)
        {
            Position = position;
            Index = index;
        }
    }
}
