/*
 * Holds a graph of points joined by weighted segments and finds routes across it. The constructor
 * turns a point-to-points dictionary into symmetric adjacency, a length per direction and one line
 * curve per undirected segment. ApplyProgramInfluence and ValidateExternalData then rescale those
 * lengths from nearby programs or sampled external values. FindPath and FindPathSimple search the
 * point dictionaries directly, while FindWeightedPath and FindPathWithSampling run an A* over
 * (point, previous point) states built from integer lookups, so turns can carry a penalty.
 * BuildGraph builds those lookups on first use and copies the lengths at that moment, so a later
 * reweighting reaches the indexed searches only after BuildGraph runs again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Rhino.Geometry;

using BellaNex.Domain.Physics;

namespace BellaNex.Domain.Common;

/// <summary>
/// Represents what is sometimes referred to as the environment or medium in which the simulation is happening.
/// This medium may serve as the habitat of multiple route generation strategies.
/// Algorithms tend to be more efficient when data about the medium is pre-processed and available in an optimized data structure like those provided by this class.
/// </summary>
public partial class Melvofen_PathNetwork
{
    /// <summary>
    /// One line curve per undirected segment made by the constructor. Their end points double as
    /// keys into EdgeLengths.
    /// </summary>
    [FieldKey(PersistMode2.Default2)]
    internal List<Curve> _PathNetworkCurves;
    /// <summary>
    /// Distinct points, sources and targets alike, in the order first met in the input dictionary.
    /// </summary>
    [FieldKey(PersistMode2.Default2)]
    internal List<Point3d> _PathNetworkPoints;

    /// <summary>
    /// Represents path network connectivity. Upon reading a key, its associated value is a collection of points which are directly connected to the path network node the key represents.
    /// </summary>
    internal Dictionary<Point3d, List<Point3d>> Adjacency;

    /// <summary>
    /// Represents the weighted length of each path segment, stored for both directions.
    /// </summary>
    internal Dictionary<Tuple<Point3d, Point3d>, double> EdgeLengths;

    /// <summary>The array for lookups from id to point.</summary>
    internal List<Point3d> Points;

    /// <summary>Dictionary for lookups from point to id.</summary>
    internal Dictionary<Point3d, int> PointIndex;

    // Per-node neighbor weighting and lookup table.
    internal int[][] NeighborIndices;
    /// <summary>
    /// Weighted length of each entry in NeighborIndices, copied from EdgeLengths when BuildGraph
    /// runs.
    /// </summary>
    internal double[][] NeighborLengths;

    /// <summary>
    /// Unit vector from the point toward each neighbour, used for turn alignment.
    /// </summary>
    internal Vector3d[][] NeighborDirections;

    /// <summary>
    /// Mean of the positive entries in NeighborLengths, where each segment appears once from each
    /// end.
    /// </summary>
    internal double AverageInfluence;

    /// <summary>Represents the search states (point, previous point) of the indexed search.</summary>
    private PointSlot[] states;

    /// <summary>Represents links between search states and their indices.</summary>
    private Dictionary<PointSlot, int> statesLinker;

    // Per-state structures for fast A*.
    private int[][] pointStateIndices;
    /// <summary>
    /// For each state and move k, the point index that move enters.
    /// </summary>
    private int[][] parentGenIndices;
    /// <summary>
    /// Cost of move k, which is the weighted segment length.
    /// </summary>
    private double[][] gScores;
    /// <summary>
    /// Turn alignment of move k: the absolute cosine between the incoming and outgoing directions,
    /// or 1 when the state has no previous point.
    /// </summary>
    private double[][] fScores;
    /// <summary>
    /// Heuristic per state, valid only while gen holds the current run.
    /// </summary>
    private double[] heuristics;
    /// <summary>
    /// Back pointer to the state each state was reached from, with -1 marking the start.
    /// </summary>
    private int[] parentGens;
    /// <summary>
    /// Set to the run token once a state is settled, so stale queue entries can be skipped.
    /// </summary>
    private int[] active;
    /// <summary>
    /// Set to the run token once a state has a cost in this run. These stamps avoid clearing arrays
    /// between searches.
    /// </summary>
    private int[] gen;
    /// <summary>
    /// Last token handed out by NextToken.
    /// </summary>
    private int token;

    /// <summary>
    /// Leaves every field unset.
    /// </summary>
    public Melvofen_PathNetwork()
    {

    }

    /// <summary>
    /// Constructs a new path network from an existing dictionary of points and point connections.
    /// </summary>
    /// <param name="pathDict"></param>
    public Melvofen_PathNetwork(Dictionary<Point3d, List<Point3d>> pathDict)
    {
        _PathNetworkPoints = [];
        _PathNetworkCurves = [];
        Adjacency = [];
        EdgeLengths = [];

        HashSet<Point3d> seenPoints = [];
        HashSet<PointPair> seenPairs = [];

        // Each source is added to the points once. Connections are treated as undirected, so a
        // pair listed under both A and B yields a single edge and curve.
        foreach (var source in pathDict.Keys)
        {
            if (seenPoints.Add(source))
            {
                _PathNetworkPoints.Add(source);
            }

            for (int index = 0; index < pathDict[source].Count; index++)
            {
                Point3d target = pathDict[source][index];

                // Targets within 0.01 of the source are skipped when this is true, which drops
                // self-connections and near-coincident points. For example, a target 0.005 away
                // adds no edge.
                var isValidConnection = source.DistanceTo(target) <= 0.01;

                if (isValidConnection == false)
                {
                    if (seenPoints.Add(target))
                    {
                        _PathNetworkPoints.Add(target);
                    }

                    var elem = new PointPair(source, target);


                    // PointPair ignores order, so each undirected pair is admitted once even when
                    // both ends list each other.
                    if (seenPairs.Add(elem))
                    {
                        // The straight distance is the initial weight; the reweighting methods
                        // later scale the value in EdgeLengths.
                        AddEdge(source, target, source.DistanceTo(target));


                        this._PathNetworkCurves.Add(new LineCurve(source, target));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Records the segment in both adjacency lists and stores its length in both directions.
    /// Repeated calls for the same pair add the neighbour to the lists again but keep the first
    /// stored length.
    /// </summary>
    internal void AddEdge(Point3d a, Point3d b, double distance)
    {
        if (!Adjacency.ContainsKey(a))
        {
            Adjacency[a] = [b];
        }
        else
        {
            Adjacency[a].Add(b);
        }

        if (!Adjacency.ContainsKey(b))
        {
            Adjacency[b] = [a];
        }
        else
        {
            Adjacency[b].Add(a);
        }

        var tupAb = new Tuple<Point3d, Point3d>(a, b);
        if (!EdgeLengths.ContainsKey(tupAb))
        {
            EdgeLengths.Add(tupAb, distance);
        }

        var tupBA = new Tuple<Point3d, Point3d>(b, a);
        if (!EdgeLengths.ContainsKey(tupBA))
        {
            EdgeLengths.Add(tupBA, distance);
        }
    }

    /// <summary>
    /// Bidirectional shortest path search between the network points closest to the source and the destination.
    /// </summary>
    /// <param name="source">source</param>
    /// <param name="destination">destination</param>
    /// <returns></returns>
    internal List<Point3d> FindPath(Point3d source, Point3d destination)
    {
        // Source and destination are snapped to the nearest graph points, and the search runs
        // between those.
        List<Point3d> cloud = [.. Adjacency.Keys];
        PointCloud pc = new(cloud);

        Point3d cloudPointStart = cloud[pc.ClosestPoint(source)];
        Point3d cloudPointEnd = cloud[pc.ClosestPoint(destination)];

        Dictionary<Point3d, double> g = [];
        Dictionary<Point3d, Point3d> cameFrom = [];

        HashSet<Point3d> opened = [];

        Dictionary<Point3d, double> f = [];
        Dictionary<Point3d, Point3d> cameFromR = [];

        HashSet<Point3d> openedR = [];

        // Every point starts unreached, with infinite cost and no predecessor. g holds costs from
        // the start and f costs from the end.
        foreach (var point in Adjacency.Keys)
        {
            cameFrom[point] = Point3d.Unset;
            g[point] = double.PositiveInfinity;
            cameFromR[point] = Point3d.Unset;
            f[point] = double.PositiveInfinity;
        }

        g[cloudPointStart] = 0.0;
        f[cloudPointEnd] = 0.0;

        // Alternates one Dijkstra step from each side. FindClosest returns Unset once every
        // remaining point is unreachable, which ends the loop when the two sides cannot meet.
        while (opened.Count < Adjacency.Count && openedR.Count < Adjacency.Count)
        {
            Point3d cur = FindClosest(g, opened);

            if (cur == Point3d.Unset) break;

            opened.Add(cur);

            // A point settled by both sides is the meeting point, so the search stops.
            if (openedR.Contains(cur))
            {
                break;
            }

            var path1 = GetNeighbors(cur);

            foreach (var neighbor in path1)
            {
                double d = GetEdgeWeight(cur, neighbor);
                double tentative_g = g[cur] + d;

                // Relaxation keeps the cheaper way in and remembers the point it came from.
                if (tentative_g < g[neighbor])
                {
                    g[neighbor] = tentative_g;
                    cameFrom[neighbor] = cur;
                }

            }

            Point3d curR = FindClosest(f, openedR);
            if (curR == Point3d.Unset) break;
            openedR.Add(curR);

            if (opened.Contains(curR))
            {
                break;
            }

            var path2 = GetNeighbors(curR);

            foreach (var neighbor in path2)
            {
                double d = GetEdgeWeight(curR, neighbor);
                double tentative_g = f[curR] + d;

                if (tentative_g < f[neighbor])
                {
                    f[neighbor] = tentative_g;
                    cameFromR[neighbor] = curR;
                }
            }
        }

        List<Tuple<double, Point3d>> path = [];

        // The meeting point is the first point settled by both sides; if there is none, the route
        // is empty.
        var closestPoint = opened.Intersect(openedR).DefaultIfEmpty(Point3d.Unset).First();
        bool isValidClosestPoint = closestPoint != Point3d.Unset;

        if (isValidClosestPoint)
        {
            var curP = closestPoint;
            // Walks back toward the start. The start's cameFrom stays Unset because its zero cost
            // is never beaten, which ends the walk. The points are then reversed into
            // start-to-meeting order.
            while (!curP.Equals(Point3d.Unset))
            {
                if (!curP.Equals(source))
                {
                    path.Add(new Tuple<double, Point3d>(g[curP], curP));
                    curP = cameFrom[curP];
                }
                else
                {
                    break;
                }
            }

            path.Reverse();

            // Continues from the point after the meeting point toward the end, following the
            // reverse predecessors and appending the end point itself.
            curP = cameFromR[closestPoint];
            while (!curP.Equals(Point3d.Unset))
            {
                if (!curP.Equals(cloudPointEnd))
                {
                    path.Add(new Tuple<double, Point3d>(f[curP], curP));
                    curP = cameFromR[curP];
                }
                else
                {
                    path.Add(new Tuple<double, Point3d>(f[curP], curP));
                    break;
                }
            }


        }

        // Only the points are returned; the costs stored alongside them are dropped.
        List<Point3d> finalPath = [];

        foreach (var tuple in path)
        {
            finalPath.Add(tuple.Item2);
        }

        return finalPath;
    }

    /// <summary>
    /// Runs a one-sided Dijkstra from the point nearest source, stops once the point nearest
    /// destination is settled, then walks the predecessors back from there.
    /// </summary>
    internal List<Point3d> FindPathSimple(Point3d source, Point3d destination)
    {
        List<Point3d> cloud = [.. Adjacency.Keys];
        PointCloud pc = new(cloud);

        Point3d cloudPointStart = cloud[pc.ClosestPoint(source)];
        Point3d cloudPointEnd = cloud[pc.ClosestPoint(destination)];

        Dictionary<Point3d, double> g = [];
        Dictionary<Point3d, Point3d> cameFrom = [];

        HashSet<Point3d> opened = [];

        foreach (var point in Adjacency.Keys)
        {
            g[point] = double.PositiveInfinity;
            cameFrom[point] = Point3d.Unset;
        }

        g[cloudPointStart] = 0.0;

        // Ends when the end point is settled, or when FindClosest finds no reachable unsettled
        // point.
        while (opened.Count < Adjacency.Count)
        {
            Point3d cur = FindClosest(g, opened);

            if (cur == Point3d.Unset) break;

            opened.Add(cur);

            if (cur.Equals(cloudPointEnd))
            {
                break;
            }

            var successors = GetNeighbors(cur);

            foreach (var neighbor in successors)
            {
                double d = GetEdgeWeight(cur, neighbor);
                double tentative_g = g[cur] + d;

                if (tentative_g < g[neighbor])
                {
                    g[neighbor] = tentative_g;
                    cameFrom[neighbor] = cur;
                }
            }
        }

        List<Tuple<double, Point3d>> path = [];

        // If the end was never reached, its cameFrom stays Unset and the result holds only the end
        // point.
        var cloudPoint = cloudPointEnd;
        while (!cloudPoint.Equals(Point3d.Unset))
        {
            if (!cloudPoint.Equals(source))
            {
                path.Add(new Tuple<double, Point3d>(g[cloudPoint], cloudPoint));
                cloudPoint = cameFrom[cloudPoint];
            }
            else
            {
                break;
            }
        }

        // Predecessors were collected end first, so reversing gives start-to-end order.
        path.Reverse();

        List<Point3d> finalPath = [];

        foreach (var tuple in path)
        {
            finalPath.Add(tuple.Item2);
        }

        return finalPath;
    }

    /// <summary>
    /// Snaps both points to the graph and runs the indexed A* with no blocked points or segments.
    /// radius is the penalty for a turn whose alignment is under heuristicCoefficient, and the
    /// default 0 makes turns free. An unreachable target yields an empty list.
    /// </summary>
    internal List<Point3d> FindWeightedPath(Point3d source, Point3d destination, double radius = 0.0d, double heuristicCoefficient = 0.95)
    {
        EnsureGraph();

        PointCloud pc = new(Points);

        int cloudSource = pc.ClosestPoint(source);
        int cloudTarget = pc.ClosestPoint(destination);

        IndexedPath path = SearchIndexedPath(cloudSource, cloudTarget, radius, heuristicCoefficient, null, null, -1);

        return MapPathPointIndex(path.Indices);
    }

    /// <summary>
    /// Finds a first route, blocks requiredPoints of its segments in both directions, and searches
    /// again so the second route must leave the first one at those places. axis chooses which
    /// segments are blocked. The first route is returned when requiredPoints is 0 or less, or when
    /// no alternative exists.
    /// </summary>
    internal List<Point3d> FindPathWithSampling(Point3d source, Point3d destination, int requiredPoints, double radius = 0.0d, double heuristicCoefficient = 0.95, PathCategory axis = PathCategory.ZeroOne)
    {
        EnsureGraph();

        PointCloud pc = new(Points);

        int cloudSource = pc.ClosestPoint(source);
        int cloudTarget = pc.ClosestPoint(destination);

        IndexedPath path = SearchIndexedPath(cloudSource, cloudTarget, radius, heuristicCoefficient, null, null, -1);

        if (path.Indices.Count == 0 || requiredPoints <= 0)
        {
            return MapPathPointIndex(path.Indices);
        }

        HashSet<EdgeKey> blockedEdges = ProduceScorePoints(path.Indices, requiredPoints, axis);

        IndexedPath alternative = SearchIndexedPath(cloudSource, cloudTarget, radius, heuristicCoefficient, null, blockedEdges, -1);

        return alternative.Indices.Count == 0 ? MapPathPointIndex(path.Indices) : MapPathPointIndex(alternative.Indices);
    }

    /// <summary>
    /// Picks segment positions along the path, where position i joins points i and i+1, and turns
    /// them into blocked segments. At most one per segment is requested: 10 required points on a
    /// 4-point path block 3 segments.
    /// </summary>
    private HashSet<EdgeKey> ProduceScorePoints(List<int> points, int count, PathCategory axis)
    {
        HashSet<EdgeKey> results = [];

        var numPoints = points.Count - 1;

        if (numPoints <= 0 || count <= 0)
        {
            return results;
        }

        var actualCount = Math.Min(count, numPoints);

        List<int> indices = ProducePathPointsContinuous(numPoints, actualCount, axis);

        foreach (int index in indices)
        {
            RemapScorePoints(points, index, numPoints, results);
        }

        return results;
    }

    /// <summary>
    /// Returns count segment positions in 0 to upper_bound - 1, chosen by axis. count must not
    /// exceed upper_bound, which ProduceScorePoints ensures; the Half branch relies on this to
    /// finish.
    /// </summary>
    private List<int> ProducePathPointsContinuous(int upper_bound, int count, PathCategory axis)
    {
        List<int> path = new(count);

        switch (axis)
        {
            case PathCategory.Half:
            {
                // Half works outward from the middle, alternating sides. With upper_bound 5 and
                // count 3 the middle is 2 and the result is 2, 3, 1.
                int middle = (upper_bound - 1) / 2;
                int offset = 0;

                while (path.Count < count)
                {
                    int before = middle - offset;

                    if (before >= 0)
                    {
                        path.Add(before);
                    }

                    if (path.Count >= count)
                    {
                        break;
                    }

                    int after = middle + offset + 1;

                    if (after < upper_bound)
                    {
                        path.Add(after);
                    }

                    offset += 1;
                }

                break;
            }
            // Zero takes the first count segments from the path start.
            case PathCategory.Zero:
                for (int i = 0; i < count; i++)
                {
                    path.Add(i);
                }

                break;
            // One takes the last count segments, counting back from the end.
            case PathCategory.One:
                for (int i = 0; i < count; i++)
                {
                    path.Add(upper_bound - 1 - i);
                }

                break;
            // Any other axis spreads the positions evenly. With upper_bound 10 and count 3 the
            // step is 2.5, giving 2.5, 5 and 7.5, which Math.Round (to even) turns into 2, 5 and
            // 8. Rounding can produce the same position twice, and RemapScorePoints then moves the
            // later one.
            default:
                double scoreInc = (double)upper_bound / (count + 1);

                for (int i = 1; i <= count; i++)
                {
                    int elem = (int)Math.Round(scoreInc * i);

                    path.Add(Math.Max(0, Math.Min(upper_bound - 1, elem)));
                }

                break;
        }

        return path;
    }

    /// <summary>
    /// Blocks the segment at index. If that one is already blocked, it blocks the next free one
    /// after it, or else the nearest free one before it. Both directions are added so the search
    /// cannot cross the segment either way. When every segment is already blocked, segment 0 is
    /// re-added, which changes nothing.
    /// </summary>
    private void RemapScorePoints(List<int> points, int index, int numPoints, HashSet<EdgeKey> results)
    {
        index = Math.Max(0, Math.Min(numPoints - 1, index));

        while (ContainsBlockedEdge(results, points[index], points[index + 1]) && index < numPoints - 1)
        {
            index += 1;
        }

        while (ContainsBlockedEdge(results, points[index], points[index + 1]) && index > 0)
        {
            index -= 1;
        }

        int start = points[index];
        int end = points[index + 1];

        results.Add(new EdgeKey(start, end));
        results.Add(new EdgeKey(end, start));
    }

    /// <summary>
    /// A* search over the search states (point, previous point) from the source point to the target point.
    /// A move costs the weighted segment length, plus the turn penalty <paramref name="radius"/> when the turn
    /// alignment falls under <paramref name="heuristicCoefficient"/>; blocked points and blocked segments are not entered.
    /// </summary>
    /// <param name="previous">The point the search arrives from at the source (-1 for none).</param>
    /// <returns>The point indices of the cheapest path and its cost, or an empty path when the target cannot be reached.</returns>
    private IndexedPath SearchIndexedPath(int source, int target, double radius, double heuristicCoefficient, HashSet<int> blockedPoints, HashSet<EdgeKey> blockedEdges, int previous)
    {
        // Builds the graph and the state tables on first use.
        this.IndexOptimisable();

        if (source < 0 || target < 0 || source >= this.Points.Count || target >= this.Points.Count)
        {
            return IndexedPath.Empty;
        }

        // The start state is (source, previous). When that pair does not exist, the (source, -1)
        // state is used, whose first move counts as fully aligned and takes no turn penalty.
        if (!this.statesLinker.TryGetValue(new PointSlot(source, previous), out int start))
        {
            start = this.statesLinker[new PointSlot(source, -1)];
        }

        // A new run token marks which entries in gen and active belong to this search, so those
        // arrays need no clearing. best is allocated fresh and is read only for states stamped
        // with this run.
        int run = this.NextToken();
        // Scaling the straight distance by the smallest length-to-distance ratio keeps the
        // estimate from exceeding the remaining cost after segments have been shortened.
        double scale = this.HeuristicScale();
        Point3d goal = this.Points[target];
        double[] best = new double[this.states.Length];
        // A SortedDictionary serves as the priority queue. The order counter makes every key
        // unique and breaks ties first in, first out.
        SortedDictionary<DistanceEntry, int> open = [];
        int order = 0;

        best[start] = 0.0d;
        this.gen[start] = run;
        this.parentGens[start] = -1;
        this.heuristics[start] = scale * this.Points[source].DistanceTo(goal);
        open.Add(new DistanceEntry(this.heuristics[start], order++), start);

        while (open.Count > 0)
        {
            KeyValuePair<DistanceEntry, int> first = open.First();
            open.Remove(first.Key);

            int state = first.Value;

            // A state can be queued several times with falling costs. Only its first, cheapest
            // removal is expanded; later copies are skipped.
            if (this.active[state] == run)
            {
                continue;
            }

            this.active[state] = run;

            int point = this.states[state].PointIndex;

            // Any state of the target point ends the search, whatever point it arrived from.
            if (point == target)
            {
                return this.ReconstructPath(state, best[state]);
            }

            int[] nextStates = this.pointStateIndices[state];

            for (int k = 0; k < nextStates.Length; k++)
            {
                // parentGenIndices gives the point that move k enters, and pointStateIndices gives
                // the matching (neighbour, point) state.
                int neighbor = this.parentGenIndices[state][k];
                int nextState = nextStates[k];

                if (this.active[nextState] == run || (blockedPoints is not null && blockedPoints.Contains(neighbor)) || ContainsBlockedEdge(blockedEdges, point, neighbor))
                {
                    continue;
                }

                // The move costs the weighted segment length plus radius when the turn alignment
                // is below heuristicCoefficient. With a coefficient of 0.95, going straight gives
                // alignment 1 and no penalty. A right-angle turn gives 0 and a 30-degree bend
                // about 0.87, and both add radius.
                double tentative = best[state] + this.gScores[state][k] + (this.fScores[state][k] < heuristicCoefficient ? radius : 0.0d);

                // Only a strictly cheaper cost replaces one already found in this run.
                if (this.gen[nextState] == run && tentative >= best[nextState])
                {
                    continue;
                }

                // The heuristic is computed once per state per run, on first discovery.
                if (this.gen[nextState] != run)
                {
                    this.gen[nextState] = run;
                    this.heuristics[nextState] = scale * this.Points[neighbor].DistanceTo(goal);
                }

                best[nextState] = tentative;
                this.parentGens[nextState] = state;
                open.Add(new DistanceEntry(tentative + this.heuristics[nextState], order++), nextState);
            }
        }

        // The queue ran dry without reaching the target point.
        return IndexedPath.Empty;
    }

    /// <summary>
    /// A null set blocks nothing.
    /// </summary>
    private static bool ContainsBlockedEdge(HashSet<EdgeKey> blockedEdges, int start, int end)
    {
        return blockedEdges is not null && blockedEdges.Contains(new EdgeKey(start, end));
    }

    /// <summary>
    /// The smallest ratio of weighted to straight segment length (at most 1), so that the straight distance
    /// times this ratio never overestimates the remaining cost.
    /// </summary>
    private double HeuristicScale()
    {
        double scale = 1.0d;

        for (int from = 0; from < this.Points.Count; from++)
        {
            for (int k = 0; k < this.NeighborIndices[from].Length; k++)
            {
                double straight = this.Points[from].DistanceTo(this.Points[this.NeighborIndices[from][k]]);

                if (straight > 0.0d)
                {
                    // A negative weight counts as 0, which gives a scale of 0 and turns the search
                    // into plain Dijkstra. A 10-unit segment reweighted to 6 gives 0.6.
                    scale = Math.Min(scale, Math.Max(0.0d, this.NeighborLengths[from][k]) / straight);
                }
            }
        }

        return scale;
    }

    /// <summary>
    /// Follows parentGens from the reached state back to the start, whose parent is -1, collecting
    /// point indices. It then reverses them into start-to-target order.
    /// </summary>
    private IndexedPath ReconstructPath(int state, double cost)
    {
        List<int> indices = [];

        int current = state;

        while (current >= 0)
        {
            indices.Add(this.states[current].PointIndex);
            current = this.parentGens[current];
        }

        indices.Reverse();

        return new IndexedPath(indices, cost);
    }

    /// <summary>
    /// Recomputes a path's cost from the indexed lengths: segment lengths plus a turn penalty at
    /// each interior point, using the same alignment test as SearchIndexedPath. Throws if two
    /// consecutive indices are not neighbours.
    /// </summary>
    private double PathCost(List<int> path, double penalty, double threshold)
    {
        double cost = 0.0d;

        for (int i = 0; i < path.Count - 1; i++)
        {
            int from = path[i];
            int to = path[i + 1];

            cost += GetIndexedEdgeLength(from, to);

            if (i > 0)
            {
                Vector3d direction = GetIndexedDirection(from, to);
                cost += TurnPenalty(path[i - 1], from, direction, penalty, threshold);
            }
        }

        return cost;
    }

    /// <summary>
    /// Returns penalty when the absolute cosine between the incoming and outgoing unit directions
    /// is under threshold. A negative previous means there is no incoming direction and no penalty.
    /// </summary>
    private double TurnPenalty(int previous, int current, Vector3d direction, double penalty, double threshold)
    {
        if (previous < 0)
        {
            return 0.0d;
        }

        Vector3d incoming = this.Points[current] - this.Points[previous];
        incoming.Unitize();

        double alignment = Math.Abs(incoming * direction);

        return alignment < threshold ? penalty : 0.0d;
    }

    /// <summary>
    /// Searches the neighbour list of from linearly and throws InvalidOperationException when to is
    /// not a neighbour.
    /// </summary>
    private double GetIndexedEdgeLength(int from, int to)
    {
        int[] neighbors = this.NeighborIndices[from];
        double[] lengths = this.NeighborLengths[from];

        for (int i = 0; i < neighbors.Length; i++)
        {
            if (neighbors[i] == to)
            {
                return lengths[i];
            }
        }

        throw new InvalidOperationException();
    }

    /// <summary>
    /// Performs the same lookup as GetIndexedEdgeLength but returns the unit direction.
    /// </summary>
    private Vector3d GetIndexedDirection(int from, int to)
    {
        int[] neighbors = this.NeighborIndices[from];
        Vector3d[] directions = this.NeighborDirections[from];

        for (int i = 0; i < neighbors.Length; i++)
        {
            if (neighbors[i] == to)
            {
                return directions[i];
            }
        }

        throw new InvalidOperationException();
    }

    private List<Point3d> MapPathPointIndex(List<int> indices)
    {
        List<Point3d> points = new(indices.Count);

        foreach (int index in indices)
        {
            points.Add(this.Points[index]);
        }

        return points;
    }

    /// <summary>
    /// A path that contains a point twice yields a smaller set than list.
    /// </summary>
    private static bool IsDistinctPathPoints(List<int> points) => new HashSet<int>(points).Count == points.Count;

    private static string FormatPathPoints(List<int> points) => string.Join(", ", points);

    /// <summary>
    /// Builds the indexed graph if any of its lookups is missing.
    /// </summary>
    private void EnsureGraph()
    {
        // Only a missing lookup triggers a rebuild, so reweighting EdgeLengths leaves existing
        // lookups as they are.
        if (this.Points is null || this.NeighborIndices is null || this.NeighborLengths is null || this.NeighborDirections is null)
        {
            this.BuildGraph();
        }
    }

    /// <summary>
    /// If required, size our search states correctly.
    /// </summary>
    private void IndexOptimisable()
    {
        this.EnsureGraph();

        // BuildGraph sets these to null, so the state tables are rebuilt whenever the graph is.
        if (this.states is null || this.pointStateIndices is null || this.heuristics is null)
        {
            this.IndexReady();
        }
    }

    /// <summary>
    /// Prepare all per-state data to reduce per-iteration overhead and avoid any dictionary allocations in the hot loop.
    /// </summary>
    private void IndexReady()
    {
        List<PointSlot> slots = [];
        this.statesLinker = [];

        // Each point gets one state with no previous point (-1), plus one state per neighbour it
        // can be entered from.
        for (int pointIndex = 0; pointIndex < this.Points.Count; pointIndex++)
        {
            this.AddState(slots, pointIndex, -1);

            int[] neighbors = this.NeighborIndices[pointIndex];

            for (int i = 0; i < neighbors.Length; i++)
            {
                this.AddState(slots, pointIndex, neighbors[i]);
            }
        }

        this.states = slots.ToArray();

        int stateCount = this.states.Length;

        this.pointStateIndices = new int[stateCount][];
        this.parentGenIndices = new int[stateCount][];
        this.gScores = new double[stateCount][];
        this.fScores = new double[stateCount][];

        for (int stateIndex = 0; stateIndex < stateCount; stateIndex++)
        {
            PointSlot state = this.states[stateIndex];

            int[] neighbors = this.NeighborIndices[state.PointIndex];
            double[] lengths = this.NeighborLengths[state.PointIndex];
            Vector3d[] directions = this.NeighborDirections[state.PointIndex];

            int count = neighbors.Length;

            this.pointStateIndices[stateIndex] = new int[count];
            this.parentGenIndices[stateIndex] = new int[count];
            this.gScores[stateIndex] = new double[count];
            this.fScores[stateIndex] = new double[count];

            for (int neighborIndex = 0; neighborIndex < count; neighborIndex++)
            {
                int neighbor = neighbors[neighborIndex];

                // Moving from this state's point to a neighbour lands in the state (neighbour,
                // this point). That state exists because adjacency is kept symmetric, so this
                // point appears in the neighbour's list.
                this.pointStateIndices[stateIndex][neighborIndex] = this.statesLinker[new PointSlot(neighbor, state.PointIndex)];
                this.parentGenIndices[stateIndex][neighborIndex] = neighbor;
                this.gScores[stateIndex][neighborIndex] = lengths[neighborIndex];
                // Alignment depends on where this state came from, which is why costs are kept per
                // state rather than per point.
                this.fScores[stateIndex][neighborIndex] = this.TurnAlignment(state.NeighborIndex, state.PointIndex, directions[neighborIndex]);
            }
        }

        this.heuristics = new double[stateCount];
        this.parentGens = new int[stateCount];
        this.active = new int[stateCount];
        this.gen = new int[stateCount];
        this.token = 0;
    }

    /// <summary>
    /// Duplicate pairs, such as a neighbour listed twice, get a single state.
    /// </summary>
    private void AddState(List<PointSlot> slots, int pointIndex, int neighborIndex)
    {
        var slot = new PointSlot(pointIndex, neighborIndex);

        if (this.statesLinker.ContainsKey(slot))
        {
            return;
        }

        this.statesLinker[slot] = slots.Count;
        slots.Add(slot);
    }

    /// <summary>
    /// Tokens grow by one per search. Just before overflow, both stamp arrays are cleared and
    /// counting restarts at 1, so no old stamp can match.
    /// </summary>
    private int NextToken()
    {
        this.token += 1;

        if (this.token == int.MaxValue)
        {
            Array.Clear(this.active, 0, this.active.Length);
            Array.Clear(this.gen, 0, this.gen.Length);

            this.token = 1;
        }

        return this.token;
    }

    /// <summary>
    /// Returns the absolute cosine between the unit incoming direction and direction. A U-turn
    /// counts like going straight (both give 1), a right angle gives 0, and no previous point gives
    /// 1.
    /// </summary>
    private double TurnAlignment(int previous, int current, Vector3d direction)
    {
        if (previous < 0)
        {
            return 1.0d;
        }

        Vector3d incoming = this.Points[current] - this.Points[previous];
        incoming.Unitize();

        return Math.Abs(incoming * direction);
    }

    /// <summary>
    /// Reweights each path segment by the programs found within their sociability radius.
    /// </summary>
    internal void ApplyProgramInfluence(List<Melvofen_Physics_Program> programs, double influence, double subtract = 3.0)
    {
        // Programs are indexed by location so each segment examines only programs near it.
        RTree pointCurveRTree = new RTree();

        for (int j = 0; j < programs.Count; j++)
        {
            pointCurveRTree.Insert(programs[j]._Location, j);
        }

        // The largest sociability radius bounds every program's reach, so each segment's box is
        // inflated by it. programs must not be empty, because Max throws on an empty sequence.
        double searchRadius = programs.Max(program => program._AttributesDefaults._ProgramSociabilityRadius);

        var syncRoot = new object();

        double[] weights = new double[this._PathNetworkCurves.Count];
        // NaN marks segments with no computed weight, and those keep their current lengths.
        for (int i = 0; i < weights.Length; i++) weights[i] = double.NaN;

        // Segments are weighed in parallel, each writing only its own slot. EdgeLengths is only
        // read until the loop below.
        Parallel.For(0, this._PathNetworkCurves.Count, edgeId =>
        {
            weights[edgeId] = this.ComputeCurveInfluence(edgeId, pointCurveRTree, searchRadius, syncRoot, programs, influence, subtract);
        });

        for (int edgeId = 0; edgeId < this._PathNetworkCurves.Count; edgeId++)
        {
            if (double.IsNaN(weights[edgeId]))
            {
                continue;
            }

            // The new weight replaces the stored value in both directions. Because it was derived
            // from the stored value, repeated calls compound.
            Curve edge = this._PathNetworkCurves[edgeId];

            var forward = new Tuple<Point3d, Point3d>(edge.PointAtStart, edge.PointAtEnd);
            var backward = new Tuple<Point3d, Point3d>(edge.PointAtEnd, edge.PointAtStart);

            if (this.EdgeLengths.ContainsKey(forward))
            {
                this.EdgeLengths[forward] = weights[edgeId];
            }

            if (this.EdgeLengths.ContainsKey(backward))
            {
                this.EdgeLengths[backward] = weights[edgeId];
            }
        }
    }

    /// <summary>
    /// Sums a Gaussian falloff from every program within its own radius of the segment, then
    /// shortens the segment through a logistic of that sum. For example, length 10, influence 0.5,
    /// subtract 3 and one program of sociability 1 on the segment give sum 1.5, logistic 1/(1 +
    /// e^1.5) ≈ 0.18, and weight ≈ 10 × (1 − 0.09) ≈ 9.09.
    /// </summary>
    private double ComputeCurveInfluence(int edgeId, RTree pointCurveRTree, double searchRadius, object syncRoot, List<Melvofen_Physics_Program> programs, double influence, double subtract)
    {
        Curve edge = this._PathNetworkCurves[edgeId];
        if (edge is null || edge.IsValid == false)
        {
            return double.NaN;
        }

        BoundingBox pathBound = edge.GetBoundingBox(true);
        pathBound.Inflate(searchRadius);

        var intersectingPointIDs = new List<int>();

        pointCurveRTree.Search(pathBound, (sender, e) =>
        {
            lock (syncRoot)
            {
                intersectingPointIDs.Add(e.Id);
            }
        });

        double sum = 0.0d;

        foreach (var pointId in intersectingPointIDs)
        {
            var program = programs[pointId];
            Point3d location = program._Location;
            double sociability = Math.Max(0.0d, Math.Min(1.0d, program._Sociability));
            double radius = program._AttributesDefaults._ProgramSociabilityRadius;

            if (edge.ClosestPoint(location, out double t) == false)
            {
                continue;
            }

            Point3d closestPoint = edge.PointAt(t);

            var distance = location.DistanceTo(closestPoint);

            if (!(distance <= radius))
            {
                continue;
            }

            // A more sociable program spreads wider: sigma is half the radius at sociability 0 and
            // the full radius at 1.
            double sigma = radius * 0.5 * (1.0d + sociability);
            double gaussian = Math.Exp(-(distance * distance) / (2.0d * sigma * sigma));

            sum += gaussian * (1.0d + influence * sociability);
        }

        // Throws, as Dictionary does for a missing key, if the curve's end points are not an exact
        // key of EdgeLengths.
        double length = this.EdgeLengths[new Tuple<Point3d, Point3d>(edge.PointAtStart, edge.PointAtEnd)];
        double weighted = length;

        if (sum > 0.0d)
        {
            // subtract shifts the logistic so that a small sum barely changes the length.
            double logistic = 1.0d / (1.0d + Math.Exp(-sum + subtract));
            double attraction = logistic;

            weighted = length * (1.0d - attraction * influence);
        }

        // Since the logistic stays under 1, weighted never drops below length × (1 − influence)
        // for influence between 0 and 1. The floor matters when that product is 0 or less; it then
        // holds the weight at 1e-6 so the weight stays positive.
        double floor = length * (1.0d - influence);

        if (floor <= 0.0d)
        {
            floor = 1e-6;
        }

        return Math.Max(weighted, floor);
    }


    /// <summary>
    /// Besides checking each context, it rescales EdgeLengths. Each valid context spreads its point
    /// values onto nearby segments and multiplies those segments by 1 + average × context influence
    /// × influence, which lengthens them. Invalid contexts, and contexts that reach no segment, add
    /// a message to the returned list. Unmet preconditions return an empty list and change nothing.
    /// </summary>
    internal List<string> ValidateExternalData(
       List<Melvofen_ExternalData> points, double influence = 0.5,
       double cellSize = 3.0, double sigmaFraction = 0.33)
    {
        var errors = new List<string>();

        if (points is null || points.Count == 0) { return errors; }
        if (this._PathNetworkCurves is null || this._PathNetworkCurves.Count == 0
            || this.EdgeLengths is null) { return errors; }
        if (!ValueChecks.IsInDoubleRange(influence, 0.0, 1.0)) { return errors; }

        // sigma is the mean segment length times cellSize and serves as the distance cutoff;
        // window, a fraction of it, is the Gaussian width. A mean length of 4 with cellSize 3
        // gives sigma 12, and with 0.33 a window of 3.96.
        double sigma = CalculateSigma(cellSize);
        double window = sigma * sigmaFraction;

        if (!ValueChecks.IsAboveThreshold(sigma) || !ValueChecks.IsAboveThreshold(window)) { return errors; }

        // Curve boxes are inflated by sigma so that a point query finds every segment that could
        // lie within the cutoff.
        var points_spatial_index = this.BuildRTreeFromCurves(sigma);

        foreach (var points_context in points)
        {
            if (TryCheckPointsValid(points_context, out string error) == false)
            {
                errors.Add(error);
                continue;
            }

            // Sums are keyed by undirected segment and reset for each context, so each context is
            // averaged on its own while the contexts' multipliers compound.
            Dictionary<PointPair, double> sumIndexed = [];
            Dictionary<PointPair, double> countsIndexed = [];

            for (int i = 0; i < points_context._Points.Count; i++)
            {
                this.Precalculate(points_context._Points[i], points_context._Values[i], sigma, window, points_spatial_index, sumIndexed, countsIndexed);
            }

            string points_identity = this.IdentityForContextOrEmpty(points_context);
            if (sumIndexed.Count == 0)
            {
                errors.Add(string.Concat(
                "External data `", points_identity,
                "` did not produce spatial influence for the path network."));
                continue;
            }

            foreach (var key in sumIndexed.Keys)
            {
                // Weighted mean of the sampled values that reached this segment; it stays within 0
                // to 1 because each value was checked to be in that range.
                double average = sumIndexed[key] / countsIndexed[key];
                // An average of 0.8 with context influence 0.5 and influence 0.5 gives 1.2, a
                // segment 20 % longer.
                double tourism = 1.0d + (average * points_context._Influence * influence);

                this.MultiplyIndexedWeighting(key, tourism);
            }
        }

        return errors;
    }

    /// <summary>
    /// Invalid curves and boxes are left out, and each tree id is the curve index.
    /// </summary>
    private RTree BuildRTreeFromCurves(double sigma)
    {
        var tree = new RTree();

        for (int i = 0; i < this._PathNetworkCurves.Count; i++)
        {
            var curve = this._PathNetworkCurves[i];

            if (curve is null || curve.IsValid == false)
            {
                continue;
            }

            BoundingBox bbox = curve.GetBoundingBox(true);

            if (bbox.IsValid == false)
            {
                continue;
            }

            bbox.Inflate(sigma);
            tree.Insert(bbox, i);
        }

        return tree;
    }

    /// <summary>
    /// For every segment whose inflated box contains the point and whose closest point lies within
    /// cutoff, adds value × weight to sum and weight to counts. weight is a Gaussian of that
    /// distance with width window: with window 3.96, a point 3.96 away weighs e^(-0.5) ≈ 0.61.
    /// </summary>
    private void Precalculate(
        Point3d locationPoint, double value, double cutoff, double window, RTree curvesRTree,
        Dictionary<PointPair, double> sum,
        Dictionary<PointPair, double> counts)
    {
        var curveIndices = new List<int>();

        curvesRTree.Search(
            new BoundingBox(locationPoint, locationPoint),
            (sender, args) => curveIndices.Add(args.Id));

        foreach (int curveIndex in curveIndices)
        {
            if (curveIndex < 0 || curveIndex >= this._PathNetworkCurves.Count)
            {
                continue;
            }

            var curve = this._PathNetworkCurves[curveIndex];

            if (curve is null || curve.IsValid == false)
            {
                continue;
            }

            if (curve.ClosestPoint(locationPoint, out double t) == false)
            {
                continue;
            }

            Point3d closestPoint = curve.PointAt(t);
            double dist = locationPoint.DistanceTo(closestPoint);

            if (dist > cutoff)
            {
                continue;
            }

            double weight = Math.Exp(-(dist * dist) / (2.0d * window * window));

            // Weights that fail the threshold are dropped, which keeps segments that would
            // contribute almost nothing out of the counts.
            if (ValueChecks.IsAboveThreshold(weight) == false)
            {
                continue;
            }

            // PointPair ignores order, so a segment gets one key whichever way its curve runs.
            var edgeKey = new PointPair(curve.PointAtStart, curve.PointAtEnd);

            if (sum.ContainsKey(edgeKey) == false)
            {
                sum.Add(edgeKey, 0.0d);
                counts.Add(edgeKey, 0.0d);
            }

            sum[edgeKey] += value * weight;
            counts[edgeKey] += weight;
        }
    }

    /// <summary>
    /// Validates <see cref="Melvofen_ExternalData"/>: a finite, non-degenerate value domain,
    /// non-empty point/value arrays of equal length, valid points, values and influence between 0 and 1.
    /// </summary>
    private bool TryCheckPointsValid(Melvofen_ExternalData points_context, out string reason)
    {
        reason = null;

        // The checks run in this order, and the first failure supplies the message.
        if (points_context is null)
        {
            reason = "External data is missing.";
            return false;
        }

        string name = this.IdentityForContextOrEmpty(points_context);

        Interval domain = points_context._ValueDomain;

        // The domain must be valid, with distinct finite ends.
        if (!(domain.IsValid
            && ValueChecks.IsFinite(domain.T0)
            && ValueChecks.IsFinite(domain.T1)
            && domain.T0 != domain.T1))
        {
            reason = string.Concat(
                "External data `", name,
                "` has an invalid value domain.");
            return false;
        }

        if (points_context._Points is null || points_context._Values is null
            || points_context._Points.Count == 0 || points_context._Values.Count == 0)
        {
            reason = string.Concat(
                "External data `", name,
                "` does not have any points (or Melvofen.Layers.PointRating).");
            return false;
        }

        if (points_context._Points.Count != points_context._Values.Count)
        {
            reason = string.Concat(
                "External data `", name,
                "` Point/value counts differ.");
            return false;
        }

        foreach (var point in points_context._Points)
        {
            if (ValueChecks.IsValidPoint(point) == false)
            {
                reason = string.Concat(
                    "External data `", name,
                    "` contains a non-finite point Z coordinate.");
                return false;
            }
        }

        foreach (double value in points_context._Values)
        {
            if (ValueChecks.IsFinite(value) == false || ValueChecks.IsInDoubleRange(value, 0.0d, 1.0d) == false)
            {
                reason = string.Concat(
                    "External data `", name,
                    "` sampled value must be between 0 and 1.");
                return false;
            }
        }

        if (ValueChecks.IsInDoubleRange(points_context._Influence, 0.0d, 1.0d) == false)
        {
            reason = string.Concat(
                "External data `", name,
                "` influence must be a non-NaN number between 0 and 1.");
            return false;
        }

        return true;
    }

    /// <summary>
    /// A blank or missing name is reported as "unknown".
    /// </summary>
    private string IdentityForContextOrEmpty(Melvofen_ExternalData points_context) => string.IsNullOrWhiteSpace(points_context._Name) ? "unknown" : points_context._Name;

    /// <summary>
    /// Returns the mean length of valid curves whose length passes the threshold, times cellSize.
    /// The result is 0 when no curve qualifies, which then fails the threshold check in
    /// ValidateExternalData.
    /// </summary>
    private double CalculateSigma(double cellSize)
    {
        double meanCurveLen = 0.0d;
        int curveCount = 0;

        foreach (var curve in this._PathNetworkCurves)
        {
            if (curve is null || curve.IsValid == false)
            {
                continue;
            }

            double len = curve.GetLength();

            if (ValueChecks.IsAboveThreshold(len) == false)
            {
                continue;
            }

            meanCurveLen += len;
            curveCount += 1;
        }

        if (curveCount == 0)
        {
            meanCurveLen = 0.0d;
        }
        else
        {
            meanCurveLen = meanCurveLen / curveCount * cellSize;
        }

        return meanCurveLen;
    }

    /// <summary>
    /// Multiplies the weighted length of a specific path segment in both directions.
    /// </summary>
    private void MultiplyIndexedWeighting(PointPair linker, double multiple)
    {
        // A multiplier that fails IsAboveThreshold leaves the lengths unchanged.
        if (ValueChecks.IsAboveThreshold(multiple) == false)
        {
            return;
        }

        // PointPair holds its points sorted, so both orders are tried to reach the keys stored in
        // EdgeLengths.
        var key = new Tuple<Point3d, Point3d>(linker.FirstPoint, linker.SecondPoint);
        var reverseKey = new Tuple<Point3d, Point3d>(linker.SecondPoint, linker.FirstPoint);

        if (this.EdgeLengths.ContainsKey(key))
        {
            EdgeLengths[key] = EdgeLengths[key] * multiple;
        }

        if (this.EdgeLengths.ContainsKey(reverseKey))
        {
            EdgeLengths[reverseKey] = EdgeLengths[reverseKey] * multiple;
        }
    }

    /// <exception cref="InvalidOperationException"></exception>
    internal double GetEdgeWeight(Point3d from, Point3d to)
    {
        // Looks up the directed length first and falls back to the reverse direction, throwing
        // when neither exists. FindPath and FindPathSimple read EdgeLengths through this method,
        // so they see reweighting at once.
        var tup1 = new Tuple<Point3d, Point3d>(from, to);

        if (!this.EdgeLengths.ContainsKey(tup1))
        {
            var tup2 = new Tuple<Point3d, Point3d>(to, from);

            if (!this.EdgeLengths.ContainsKey(tup2))
            {
                throw new InvalidOperationException();
            }

            return this.EdgeLengths[tup2];
        }

        return this.EdgeLengths[tup1];
    }

    /// <summary>
    /// Returns the stored list itself, so changes to the returned list change the adjacency. Throws
    /// when the point is not in the graph.
    /// </summary>
    internal List<Point3d> GetNeighbors(Point3d point3D)
    {
        bool keyError = !this.Adjacency.ContainsKey(point3D);

        if (keyError)
        {
            throw new InvalidOperationException();
        }

        return this.Adjacency[point3D];
    }

    /// <summary>
    /// Scans linearly for the unsettled point with the smallest cost, and ties go to the first in
    /// dictionary order. An infinite cost is never below double.MaxValue, so once only unreachable
    /// points remain it returns Unset.
    /// </summary>
    private Point3d FindClosest(Dictionary<Point3d, double> dict, HashSet<Point3d> set)
    {
        Point3d closest = Point3d.Unset;
        double min = double.MaxValue;

        foreach (var point in dict.Keys)
        {
            if (!set.Contains(point) && dict[point] < min)
            {
                closest = point;
                min = dict[point];
            }
        }

        return closest;
    }

    /// <summary>
    /// Builds the indexed lookups (ids, neighbor ids, lengths and directions) from the point connections.
    /// </summary>
    internal void BuildGraph()
    {
        // Ids follow Adjacency key order. The indexed searches build their point cloud from this
        // same list, so cloud indices equal point ids.
        this.Points = [.. this.Adjacency.Keys];

        int count = this.Points.Count;

        this.PointIndex = new Dictionary<Point3d, int>(count);

        for (int i = 0; i < count; i++)
        {
            this.PointIndex[this.Points[i]] = i;
        }

        this.NeighborIndices = new int[count][];
        this.NeighborLengths = new double[count][];
        this.NeighborDirections = new Vector3d[count][];

        for (int pointIndex = 0; pointIndex < count; pointIndex++)
        {
            Point3d from = this.Points[pointIndex];

            List<Point3d> neighbors = this.Adjacency[from];

            int neighborCount = neighbors.Count;

            this.NeighborIndices[pointIndex] = new int[neighborCount];
            this.NeighborLengths[pointIndex] = new double[neighborCount];
            this.NeighborDirections[pointIndex] = new Vector3d[neighborCount];

            for (int neighborIndex = 0; neighborIndex < neighborCount; neighborIndex++)
            {
                Point3d to = neighbors[neighborIndex];

                this.NeighborIndices[pointIndex][neighborIndex] = this.PointIndex[to];

                Vector3d direction = to - from;

                direction.Unitize();

                this.NeighborDirections[pointIndex][neighborIndex] = direction;
                // Every edge made by AddEdge has a length stored in both directions, so each
                // neighbour has a directed entry here.
                this.NeighborLengths[pointIndex][neighborIndex] = this.EdgeLengths[new Tuple<Point3d, Point3d>(from, to)];
            }
        }

        // Average throws on an empty sequence, so the network needs at least one segment of
        // positive length.
        this.AverageInfluence = this.NeighborLengths.SelectMany(lengths => lengths).Where(length => length > 0.0d).Average();

        // Rebuilding the ids invalidates the state tables, which IndexOptimisable recreates on the
        // next search.
        this.ClearCache();
    }

    /// <summary>
    /// Clear the per-state data of IndexReady.
    /// </summary>
    private void ClearCache()
    {
        this.states = null;
        this.statesLinker = null;
        this.pointStateIndices = null;
        this.parentGenIndices = null;
        this.gScores = null;
        this.fScores = null;
        this.heuristics = null;
        this.parentGens = null;
        this.active = null;
        this.gen = null;

        this.token = 0;
    }

    public override string ToString()
    {
        return "Path Network";
    }

    /// <summary>
    /// Holds the point indices of a found path and its cost. Empty has no indices and infinite
    /// cost.
    /// </summary>
    private struct IndexedPath
    {
        internal readonly List<int> Indices;
        internal readonly double Cost;

        internal IndexedPath(List<int> indices, double cost)
        {
            this.Indices = indices;
            this.Cost = cost;
        }

        internal static readonly IndexedPath Empty = new IndexedPath(new List<int>(), double.PositiveInfinity);
    }

    /// <summary>
    /// A search state is a point plus the point it was entered from, with -1 for none. States are
    /// directed: (a, b) and (b, a) are different states.
    /// </summary>
    private struct PointSlot : IEquatable<PointSlot>
    {
        internal readonly int PointIndex;
        internal readonly int NeighborIndex;

        internal PointSlot(int pointIndex, int neighborIndex)
        {
            this.PointIndex = pointIndex;
            this.NeighborIndex = neighborIndex;
        }

        public bool Equals(PointSlot other)
        {
            return this.PointIndex == other.PointIndex && this.NeighborIndex == other.NeighborIndex;
        }

        public override int GetHashCode()
        {
            return unchecked(this.PointIndex * 397 ^ this.NeighborIndex);
        }
    }

    /// <summary>
    /// A directed segment between point ids, so blocking both directions takes two keys.
    /// </summary>
    private struct EdgeKey : IEquatable<EdgeKey>
    {
        internal readonly int StartIndex;
        internal readonly int EndIndex;

        internal EdgeKey(int startIndex, int endIndex)
        {
            this.StartIndex = startIndex;
            this.EndIndex = endIndex;
        }

        public bool Equals(EdgeKey other)
        {
            return this.StartIndex == other.StartIndex && this.EndIndex == other.EndIndex;
        }

        public override int GetHashCode()
        {
            return unchecked(this.StartIndex * 397 ^ this.EndIndex);
        }
    }

    /// <summary>
    /// Orders queue entries by estimated total cost and then by insertion number, so no two entries
    /// compare equal and SortedDictionary accepts each one.
    /// </summary>
    private struct DistanceEntry : IComparable<DistanceEntry>
    {
        internal readonly double Distance;
        private readonly int Order;

        internal DistanceEntry(double distance, int order)
        {
            this.Distance = distance;
            this.Order = order;
        }

        public int CompareTo(DistanceEntry other)
        {
            int result = this.Distance.CompareTo(other.Distance);
            return result != 0 ? result : this.Order.CompareTo(other.Order);
        }
    }

    /// <summary>
    /// An undirected pair of points, stored in a canonical (sorted) order.
    /// </summary>
    private partial struct PointPair : IEquatable<PointPair>
    {
        internal readonly Point3d FirstPoint;
        internal readonly Point3d SecondPoint;

        /// <summary>
        /// Sorting by X, then Y, then Z makes (a, b) and (b, a) produce the same pair. Equality
        /// compares exact coordinates.
        /// </summary>
        internal PointPair(Point3d a, Point3d b)
        {
            if (Compare(a, b) <= 0)
            {
                FirstPoint = a;
                SecondPoint = b;
            }
            else
            {
                FirstPoint = b;
                SecondPoint = a;
            }
        }

        public bool Equals(PointPair other)
        {
            return FirstPoint == other.FirstPoint && SecondPoint == other.SecondPoint;
        }

        public override int GetHashCode()
        {
            return unchecked(FirstPoint.GetHashCode() * 397 ^ SecondPoint.GetHashCode());
        }

        private static int Compare(Point3d a, Point3d b)
        {
            int x = a.X.CompareTo(b.X);
            if (x != 0)
            {
                return x;
            }

            int y = a.Y.CompareTo(b.Y);
            if (y != 0)
            {
                return y;
            }

            return a.Z.CompareTo(b.Z);
        }
    }
}
