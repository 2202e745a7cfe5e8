/*
 * Turns a map of points to their connected points into an undirected weighted graph. nodes lists
 * neighbors in both directions, pathLengths stores a weight for each ordered point pair, and one
 * LineCurve is kept per connection. Two searches find a route between the network nodes nearest to
 * two arbitrary points: a one-sided Dijkstra search, and a variant that expands from both ends in
 * turn. CacheRoadNetworkInformation rescales each connection's weight from the programs found near
 * its curve, and CacheAdjacentVertexInformation flattens the graph into index-based arrays. The
 * arrays copy weights at the moment they are built, so weighting must run before flattening if the
 * arrays are to reflect it.
 */
using BellaNex.Behavior;
using BellaNex.Constructors.Agents;
using BellaNex.UIUX.Windows;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BellaNex.CustomObjectClasses
{
    /// <summary>
    /// A network of points connected by curves, used for pathfinding and for weighting path segments by nearby agents.
    /// </summary>
    public class Melvofen_PathNetwork
    {
        /// <summary>
        /// The curves connecting the points of the path network
        /// </summary>
        internal List<Curve> _PathNetworkCurves;
        /// <summary>
        /// Holds only the keys of the input map; points that appear only as neighbors are not
        /// included.
        /// </summary>
        internal List<Point3d> _PathNetworkPoints;
        /// <summary>
        /// Keyed by (from, to) in both orders with the same weight, starting as the straight
        /// distance. Points are matched by exact coordinates.
        /// </summary>
        internal Dictionary<Tuple<Point3d, Point3d>, double> pathLengths;
        internal Dictionary<Point3d, List<Point3d>> nodes; // Bidirectional node connectivity
        /// <summary>
        /// allPoints, pointIndexMap and the three adjacent arrays are filled by
        /// CacheAdjacentVertexInformation. Row i of each array describes allPoints[i], and neighbor
        /// entries are indices into allPoints.
        /// </summary>
        internal List<Point3d> allPoints;
        internal Dictionary<Point3d, int> pointIndexMap;
        internal int[][] adjacentVertexIndeces;
        internal double[][] adjacentVertexLengths;
        internal Vector3d[][] adjacentVertexVectors;
        /// <summary>
        /// Mean of all positive adjacency lengths.
        /// </summary>
        internal double avgLength;

        /// <summary>
        /// The default constructor function
        /// </summary>
        public Melvofen_PathNetwork() { }

        /// <summary>
        /// A constructor function that creates a path network from points and their connected points
        /// </summary>
        /// <param name="pathDict">Each point with the points it is connected to</param>
        public Melvofen_PathNetwork(Dictionary<Point3d, List<Point3d>> pathDict)
        {
            // AddUndirectedNode writes into these two collections, so they must exist before it
            // runs; the default constructor leaves them null.
            nodes = new Dictionary<Point3d, List<Point3d>>();
            pathLengths = new Dictionary<Tuple<Point3d, Point3d>, double>();

            foreach (Point3d ps in pathDict.Keys)
            {
                for (int p = 0; p < pathDict[ps].Count; p++)
                {
                    // Each listed pair goes through AddUndirectedNode. A pair listed from both
                    // ends therefore adds each point twice to the other's neighbor list, while
                    // pathLengths keeps the first distance.
                    AddUndirectedNode(ps, pathDict[ps][p], ps.DistanceTo(pathDict[ps][p]));
                }
            }
            _PathNetworkPoints = new List<Point3d>();
            foreach (Point3d ps in pathDict.Keys)
            {
                if (_PathNetworkPoints.Contains(ps) == true)
                {
                    continue;
                }
                _PathNetworkPoints.Add(ps);
            }

            _PathNetworkCurves = new List<Curve>();

            foreach (Point3d ps in pathDict.Keys)
            {
                foreach (Point3d p in pathDict[ps])
                {
                    // Only the reverse orientation is checked. With {A: [B], B: [A]}, the second
                    // visit finds the A-to-B line and no B-to-A curve is added, so each connection
                    // gets one curve.
                    bool alreadyExists = _PathNetworkCurves.Any(curve => curve.PointAtStart == p && curve.PointAtEnd == ps);

                    if (alreadyExists == false)
                    {
                        _PathNetworkCurves.Add(new LineCurve(ps, p));
                    }
                }
            }
        }

        /// <summary>
        /// This is Adding nodes bidirectionally and adding their distances
        /// </summary>
        internal void AddUndirectedNode(Point3d startNode, Point3d endNode, double distance)
        {
            // Both endpoints become keys, so a point that is only ever a neighbor still gets its
            // own neighbor list.
            if (!nodes.ContainsKey(startNode))
                nodes.Add(startNode, new List<Point3d> { endNode });
            else
                nodes[startNode].Add(endNode);

            if (!nodes.ContainsKey(endNode))
                nodes.Add(endNode, new List<Point3d> { startNode });
            else
                nodes[endNode].Add(startNode);

            var key1 = Tuple.Create(startNode, endNode);
            // Existing weights are never overwritten here; the first distance seen for a pair
            // wins.
            if (!pathLengths.ContainsKey(key1))
            {
                pathLengths.Add(key1, distance);
            }

            var key2 = Tuple.Create(endNode, startNode);
            if (!pathLengths.ContainsKey(key2))
            {
                pathLengths.Add(key2, distance);
            }
        }

        /// <summary>
        /// This is for the pathfinding, searching from both ends at once
        /// </summary>
        internal List<Point3d> FindShortestPathBidirectional(Point3d startPoint, Point3d endPoint)
        {
            // This local hides the field of the same name, which stays untouched. The point
            // cloud's indices line up with the list, so the start and end points snap to their
            // nearest network nodes.
            List<Point3d> allPoints = nodes.Keys.ToList();
            PointCloud networkPointSet = new PointCloud(allPoints);

            Point3d start = allPoints[networkPointSet.ClosestPoint(startPoint)];
            Point3d end = allPoints[networkPointSet.ClosestPoint(endPoint)];

            Dictionary<Point3d, double> gScoreForward = new Dictionary<Point3d, double>();
            Dictionary<Point3d, Point3d> cameFromForward = new Dictionary<Point3d, Point3d>();
            HashSet<Point3d> visitedForward = new HashSet<Point3d>();
            Dictionary<Point3d, double> gScoreBackward = new Dictionary<Point3d, double>();
            Dictionary<Point3d, Point3d> cameFromBackward = new Dictionary<Point3d, Point3d>();
            HashSet<Point3d> visitedBackward = new HashSet<Point3d>();

            foreach (var node in nodes.Keys)
            {
                gScoreForward[node] = double.MaxValue;
                gScoreBackward[node] = double.MaxValue;
                cameFromBackward[node] = Point3d.Unset;
                cameFromForward[node] = Point3d.Unset;
            }

            gScoreForward[start] = 0;
            gScoreBackward[end] = 0;

            // The two sides take turns settling their cheapest unvisited node. The loop ends when
            // either side has only unreachable nodes left (GetNodeWithLowestGScore returns Unset),
            // or when a side settles a node the other side already settled.
            while (visitedForward.Count < nodes.Count && visitedBackward.Count < nodes.Count)
            {
                Point3d currentForward = GetNodeWithLowestGScore(gScoreForward, visitedForward);
                if (currentForward == Point3d.Unset) break;
                visitedForward.Add(currentForward);

                if (visitedBackward.Contains(currentForward)) break;

                foreach (var node in GetNeighbors(currentForward))
                {
                    double tentativeGScore = gScoreForward[currentForward] + GetDistance(currentForward, node);

                    if (tentativeGScore < gScoreForward[node])
                    {
                        gScoreForward[node] = tentativeGScore;
                        cameFromForward[node] = currentForward;
                    }
                }

                Point3d currentBackward = GetNodeWithLowestGScore(gScoreBackward, visitedBackward);
                if (currentBackward == Point3d.Unset) break;
                visitedBackward.Add(currentBackward);

                if (visitedForward.Contains(currentBackward)) break;

                foreach (var node in GetNeighbors(currentBackward))
                {
                    double tentativeGScore = gScoreBackward[currentBackward] + GetDistance(currentBackward, node);

                    if (tentativeGScore < gScoreBackward[node])
                    {
                        gScoreBackward[node] = tentativeGScore;
                        cameFromBackward[node] = currentBackward;
                    }
                }
            }

            List<Tuple<double, Point3d>> scoredPath = new List<Tuple<double, Point3d>>();
            // The meeting node is the first node settled by both sides. When there is none, as
            // when start and end lie in separate parts of the network, the method returns an empty
            // list.
            Point3d meetingPoint = visitedForward.Intersect(visitedBackward).DefaultIfEmpty(Point3d.Unset).First();

            if (meetingPoint != Point3d.Unset)
            {
                Point3d crawler = meetingPoint;
                while (!crawler.Equals(Point3d.Unset))
                {
                    if (crawler.Equals(startPoint)) break;
                    scoredPath.Add(new Tuple<double, Point3d>(gScoreForward[crawler], crawler));
                    crawler = cameFromForward[crawler];
                }
                scoredPath.Reverse();

                crawler = meetingPoint;
                while (!crawler.Equals(Point3d.Unset))
                {
                    // The second half walks from the meeting node along the backward links and
                    // stops once it reaches the snapped end.
                    if (crawler.Equals(end)) break;
                    scoredPath.Add(new Tuple<double, Point3d>(gScoreBackward[crawler], crawler));
                    crawler = cameFromBackward[crawler];
                }
            }

            List<Point3d> path = new List<Point3d>();
            foreach (var scoredPoint in scoredPath)
            {
                path.Add(scoredPoint.Item2);
            }

            return path;
        }

        /// <summary>
        /// This is for the pathfinding
        /// </summary>
        internal List<Point3d> FindShortestPath(Point3d startPoint, Point3d endPoint)
        {
            List<Point3d> allPoints = nodes.Keys.ToList();
            PointCloud networkPointSet = new PointCloud(allPoints);

            int index = networkPointSet.ClosestPoint(startPoint);
            Point3d start = allPoints[index];
            index = networkPointSet.ClosestPoint(endPoint);
            Point3d end = allPoints[index];

            Dictionary<Point3d, double> gScore = new Dictionary<Point3d, double>();
            Dictionary<Point3d, Point3d> cameFrom = new Dictionary<Point3d, Point3d>();
            HashSet<Point3d> visited = new HashSet<Point3d>();

            foreach (var node in nodes.Keys)
            {
                gScore[node] = double.MaxValue;
                cameFrom[node] = Point3d.Unset;
            }

            gScore[start] = 0;

            // Plain Dijkstra without a heuristic: every node starts at double.MaxValue and the
            // start at 0. Each pass settles the cheapest unvisited node by a linear scan, so a
            // search costs on the order of the node count squared. It stops as soon as end is
            // settled.
            while (visited.Count < nodes.Count)
            {
                Point3d current = GetNodeWithLowestGScore(gScore, visited);
                if (current == Point3d.Unset) break;
                visited.Add(current);

                if (current.Equals(end)) break;

                foreach (var node in GetNeighbors(current))
                {
                    // For example, if current has score 4 and a neighbor is 3 away, the tentative
                    // score is 7, which replaces the neighbor's score only if it is lower.
                    double tentativeGScore = gScore[current] + GetDistance(current, node);

                    if (tentativeGScore < gScore[node])
                    {
                        gScore[node] = tentativeGScore;
                        cameFrom[node] = current;
                    }
                }
            }

            List<Tuple<double, Point3d>> scoredPath = new List<Tuple<double, Point3d>>();
            // The route is read backwards from end through cameFrom and then reversed. If end was
            // never reached, cameFrom[end] is Unset and the result is just [end].
            Point3d crawler = end;
            while (!crawler.Equals(Point3d.Unset))
            {
                // This compares against the startPoint argument, not the snapped start. If
                // startPoint is exactly a node, the walk stops before adding it; otherwise it
                // passes through start and ends at start's Unset predecessor, so start is
                // included.
                if (crawler.Equals(startPoint)) break;
                scoredPath.Add(new Tuple<double, Point3d>(gScore[crawler], crawler));
                crawler = cameFrom[crawler];
            }
            scoredPath.Reverse();

            List<Point3d> path = new List<Point3d>();
            foreach (var scoredPoint in scoredPath)
            {
                path.Add(scoredPoint.Item2);
            }

            return path;
        }

        /// <summary>
        /// Needs _PathNetworkCurves and pathLengths from the constructor. Program locations go into
        /// an RTree with their list index as the id, then each curve is handled in parallel:
        /// programs within agentRadii of the curve add to a force total, which rescales that
        /// connection's weight in both directions. The stored weight is read as the base, so
        /// calling this again scales the already-adjusted value.
        /// </summary>
        internal void CacheRoadNetworkInformation(List<Melvofen_Physics_Program> bidirectionalProgramCache, double agentRadii, double repellingForceStrength, double repellingForceProjectionDistance, double socialForceMultipler = 3)
        {
            #region Cache Road Network Informaiton
            RTree repellingForceSearchTree = new RTree();
            for (int c = 0; c < bidirectionalProgramCache.Count; c++)
            {
                repellingForceSearchTree.Insert(bidirectionalProgramCache[c]._Location, c);
            }

            object searchLock = new object();

            Parallel.For(0, _PathNetworkCurves.Count,
            (i) =>
            {
                var currentCurve = _PathNetworkCurves[i];
                if (currentCurve == null || !currentCurve.IsValid) return;

                var searchBoundingBox = currentCurve.GetBoundingBox(true);
                // Inflating the box by the radius also catches programs beside the curve, not only
                // over it; the exact distance test comes later.
                searchBoundingBox.Inflate(agentRadii);

                var nearbyAgents = new List<int>();

                repellingForceSearchTree.Search(searchBoundingBox, (sender, args) =>
                {
                    // One lock object is shared by all parallel iterations and guards the list add
                    // inside the search callback.
                    lock (searchLock)
                    {
                        nearbyAgents.Add(args.Id);
                    }
                });

                double totalAgentRepellingForce = 0;

                foreach (int agentId in nearbyAgents)
                {
                    Melvofen_Physics_Program nearPro = bidirectionalProgramCache[agentId];
                    Point3d location = nearPro._Location;
                    // Sociability is clamped to [0, 1], so 1.4 counts as 1 and -0.2 counts as 0.
                    double socialForce = Math.Max(0, Math.Min(1, nearPro._Sociability));

                    if (currentCurve.ClosestPoint(location, out double t))
                    {
                        Point3d pointOnCurve = currentCurve.PointAt(t);
                        double distanceFromPointToCurve = location.DistanceTo(pointOnCurve);

                        if (distanceFromPointToCurve <= agentRadii)
                        {
                            // Gaussian falloff whose width grows with sociability. With strength
                            // 2, sociability 0.5 and distance 1, the spread is 3 and the
                            // effectiveness exp(-1/18) ≈ 0.946; with a projection distance of 0.5,
                            // the weight is 0.946 × 1.25 ≈ 1.18.
                            double spread = repellingForceStrength * (1 + socialForce);
                            double effectiveness = Math.Exp(-(distanceFromPointToCurve * distanceFromPointToCurve) / (2 * spread * spread));
                            double weight = effectiveness * (1 + repellingForceProjectionDistance * socialForce);
                            totalAgentRepellingForce += weight;
                        }
                    }
                }

                var propogationKey = new Tuple<Point3d, Point3d>(currentCurve.PointAtStart, currentCurve.PointAtEnd);
                double currentCurveWeight = pathLengths[propogationKey];
                double border = currentCurveWeight;

                if (totalAgentRepellingForce > 0)
                {
                    // Logistic curve centred on socialForceMultipler. For a curve of length 10,
                    // projection 0.5 and multiplier 3, a total of 3 gives comfort 0.5, factor 0.5
                    // and 10 × (1 − 0.25) = 7.5. A total of 0.1 gives comfort ≈ 0.052 and ≈ 5.26,
                    // and a large total pushes the result back toward 10. With no force at all,
                    // the weight stays at its full value.
                    var comfortScorePerAgent = 1 / (1 + Math.Exp(-totalAgentRepellingForce + socialForceMultipler));
                    var comfortCareForMeFactor = 1 - comfortScorePerAgent;
                    border = currentCurveWeight * (1 - comfortCareForMeFactor * repellingForceProjectionDistance);
                }

                // Floors the weight at length × (1 − projection), which is 5 in the example above.
                // A projection of 1 or more would make this zero or negative, so
                // Mathematics.DefaultSI takes its place.
                double minimumWeight = currentCurveWeight * (1 - repellingForceProjectionDistance);
                if (minimumWeight <= 0) minimumWeight = Mathematics.DefaultSI;// Ensures we don't get any negative numbers 

                pathLengths[propogationKey] = Math.Max(border, minimumWeight);
                // The reverse key gets the same value, so both directions agree for GetDistance
                // and CacheAdjacentVertexInformation.
                pathLengths[new Tuple<Point3d, Point3d>(currentCurve.PointAtEnd, currentCurve.PointAtStart)] = pathLengths[propogationKey];
            });
            #endregion
        }

        /// <summary>
        /// Returns the length between two connected nodes in either direction
        /// </summary>
        internal double GetDistance(Point3d startNode, Point3d endNode)
        {
            // Tries the given order first and then the reverse; throws for any pair with no stored
            // weight in either order, such as two nodes that are not neighbors.
            var key1 = new Tuple<Point3d, Point3d>(startNode, endNode);
            if (pathLengths.ContainsKey(key1))
            {
                return pathLengths[key1];
            }

            var key2 = new Tuple<Point3d, Point3d>(endNode, startNode);
            if (pathLengths.ContainsKey(key2))
            {
                return pathLengths[key2];
            }

            throw new InvalidOperationException("The nodes are not connected.");
        }

        /// <summary>
        /// Returns the nodes connected to a node
        /// </summary>
        internal List<Point3d> GetNeighbors(Point3d node)
        {
            if (!nodes.ContainsKey(node)) throw new InvalidOperationException("The node is not part of the network.");
            // Returns the stored list itself, so a caller that changes it changes the graph.
            return nodes[node];
        }

        private Point3d GetNodeWithLowestGScore(Dictionary<Point3d, double> gScore, HashSet<Point3d> visited)
        {
            // Linear scan for the cheapest unvisited node. Nodes still at double.MaxValue never
            // qualify, so the result is Unset once only unreachable nodes remain. On ties, the
            // first key in dictionary order wins.
            Point3d lowestNode = Point3d.Unset;
            double lowestScore = double.MaxValue;

            foreach (var node in gScore.Keys)
            {
                if (!visited.Contains(node) && gScore[node] < lowestScore)
                {
                    lowestNode = node;
                    lowestScore = gScore[node];
                }
            }

            return lowestNode;
        }

        internal void CacheAdjacentVertexInformation()
        {
            #region Cache Program Information
            // Index i in every array below refers to allPoints[i], in nodes.Keys order.
            allPoints = nodes.Keys.ToList();
            int pointCount = allPoints.Count;
            pointIndexMap = new Dictionary<Point3d, int>(pointCount);
            for (int i = 0; i < pointCount; i++)
            {
                pointIndexMap[allPoints[i]] = i;
            }

            adjacentVertexIndeces = new int[pointCount][];
            adjacentVertexLengths = new double[pointCount][];
            adjacentVertexVectors = new Vector3d[pointCount][];

            for (int i = 0; i < pointCount; i++)
            {
                Point3d point = allPoints[i];
                List<Point3d> neighbors = nodes[point];
                int count = neighbors.Count;

                adjacentVertexIndeces[i] = new int[count];
                adjacentVertexLengths[i] = new double[count];
                adjacentVertexVectors[i] = new Vector3d[count];

                for (int j = 0; j < count; j++)
                {
                    Point3d curNode = neighbors[j];
                    // store adjacency
                    adjacentVertexIndeces[i][j] = pointIndexMap[curNode];
                    // Lengths are read from pathLengths as they stand now; weights changed later
                    // by CacheRoadNetworkInformation are not seen here until this method runs
                    // again.
                    adjacentVertexLengths[i][j] = pathLengths[new Tuple<Point3d, Point3d>(point, curNode)];
                    // vector for direction logic
                    Vector3d vec = curNode - point;
                    vec.Unitize();
                    adjacentVertexVectors[i][j] = vec;
                }
            }

            // Zero lengths, as between coincident points, are left out of the mean. If no positive
            // length exists, Average throws InvalidOperationException.
            avgLength = adjacentVertexLengths.SelectMany(lengths => lengths).Where(length => length > 0).Average();
            #endregion
        }

        public override string ToString()
        {
            return "Path Network";
        }
    }
}
