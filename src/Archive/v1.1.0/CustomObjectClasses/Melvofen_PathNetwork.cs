/*
 * Represents an undirected, weighted graph whose nodes are Point3d values. Adjacency lists each
 * node's neighbours, and EdgeWeights stores each edge's weight under both point orders. Edges come
 * from AddEdge or from a point dictionary given to the second constructor. FindPath and
 * FindBidirectionalPath run Dijkstra searches over the graph after snapping the requested end
 * points to the nearest nodes. ComputeInfluenceWeights lowers edge weights according to nearby
 * passengers, and BuildNeighbourTables snapshots the graph into index-based arrays, so it must run
 * again after edges or weights change.
 */
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BellaNex.Archive.v1._1._0.CustomObjectClasses
{
    public class Melvofen_PathNetwork
    {
        [PersistAttribute(PersistTarget.Always)]
        internal List<Curve> _PathNetworkCurves;
        [PersistAttribute(PersistTarget.Always)]
        internal List<Point3d> _PathNetworkPoints;

        internal Dictionary<Point3d, List<Point3d>> Adjacency;
        internal Dictionary<Tuple<Point3d, Point3d>, double> EdgeWeights;
        /// <summary>
        /// Node order used by the index tables; NodeIndices maps each point back to its position in
        /// this list.
        /// </summary>
        internal List<Point3d> Nodes;
        internal Dictionary<Point3d, int> NodeIndices;
        /// <summary>
        /// Filled by BuildNeighbourTables. For node index i, entry j of NeighbourIndices,
        /// NeighbourWeights and NeighbourDirections all describe the same j-th neighbour, in
        /// Adjacency order.
        /// </summary>
        internal int[][] NeighbourIndices;
        internal double[][] NeighbourWeights;
        internal Vector3d[][] NeighbourDirections;
        /// <summary>
        /// Mean of all positive per-direction weights, so each undirected edge is counted once from
        /// each end.
        /// </summary>
        internal double AverageEdgeWeight;
        public Melvofen_PathNetwork()
        {
        }
        /// <summary>
        /// Builds the graph from a map of node to neighbours, weighting each edge by the straight
        /// distance between its points. Only dictionary keys go into _PathNetworkPoints, so a point
        /// that appears only as a neighbour has no entry there. One LineCurve is added per point
        /// pair, whichever order the pair was listed in.
        /// </summary>
        public Melvofen_PathNetwork(Dictionary<Point3d, List<Point3d>> pathDict)
        {
            Adjacency = new();
            EdgeWeights = new();

            foreach (Point3d item in pathDict.Keys)
            {
                for (int i = 0; i < pathDict[item].Count; i++)
                {
                    // A pair listed under both of its points reaches AddEdge twice; the second
                    // call appends the neighbour again but keeps the first weight.
                    AddEdge(item, pathDict[item][i], item.DistanceTo(pathDict[item][i]));
                }
            }

            _PathNetworkPoints = new List<Point3d>();
            //create list of network points
            foreach (Point3d pt in pathDict.Keys)
            {
                if (_PathNetworkPoints.Contains(pt) == false)
                {
                    _PathNetworkPoints.Add(pt);
                }
            }

            //create list of network curves

            _PathNetworkCurves = new List<Curve>();

            foreach (Point3d pt1 in pathDict.Keys)
            {
                foreach (Point3d pt2 in pathDict[pt1])
                {
                    // Compares end points with == in both orders, so A→B and B→A produce one
                    // curve. The check scans every curve added so far, which makes the loop
                    // quadratic in the number of edges.
                    bool doesCurveExist = _PathNetworkCurves.Any(pt => pt.PointAtStart == pt1 && pt.PointAtEnd == pt2 || pt.PointAtStart == pt2 && pt.PointAtEnd == pt1);

                    if (doesCurveExist == false)
                    {
                        _PathNetworkCurves.Add(new LineCurve(pt1, pt2));
                    }
                }
            }
        }

        /// <summary>
        /// Appends each point to the other's neighbour list without checking for repeats. The
        /// weight is stored under both orders only when that key is new, so the first weight given
        /// for a pair wins. AddEdge(A, B, 5) followed by AddEdge(B, A, 3) leaves both weights at 5
        /// and B listed twice under A.
        /// </summary>
        internal void AddEdge(Point3d i, Point3d j, double dist)
        {
            if (Adjacency.ContainsKey(i) == false)
            {
                Adjacency.Add(i, new List<Point3d> { j });
            }
            else
            {
                Adjacency[i].Add(j);
            }

            if (Adjacency.ContainsKey(j) == false)
            {
                Adjacency.Add(j, new List<Point3d> { i });
            }
            else
            {
                Adjacency[j].Add(i);
            }

            Tuple<Point3d, Point3d> key_ij = new(i, j);
            if (EdgeWeights.ContainsKey(key_ij) == false)
            {
                EdgeWeights.Add(key_ij, dist);
            }

            Tuple<Point3d, Point3d> key_ji = new(j, i);
            if (EdgeWeights.ContainsKey(key_ji) == false)
            {
                EdgeWeights.Add(key_ji, dist);
            }
        }

        /// <summary>
        /// Snaps both requested points to their nearest graph nodes, then grows Dijkstra searches
        /// from both ends in turn, each side settling one node per round. The searches stop when a
        /// node is settled by both sides or when either side runs out of reachable nodes. The route
        /// is then read back through a node both searches settled; an empty list is returned when
        /// they never meet.
        /// </summary>
        internal List<Point3d> FindBidirectionalPath(Point3d startNode, Point3d endNode)
        {
            Point3d[] nodes = Adjacency.Keys.ToList().ToArray();
            Rhino.Geometry.PointCloud cloud = new(nodes);
            // ClosestPoint returns an index into the cloud, which matches nodes because the cloud
            // was built from that array. The graph therefore needs at least one node.
            Point3d source = nodes[cloud.ClosestPoint(startNode)];
            Point3d destination = nodes[cloud.ClosestPoint(endNode)];

            // Use a dictionary to keep track of the shortest distance and previous node for each node
            Dictionary<Point3d, double> shortestDistanceFromStart = new();
            Dictionary<Point3d, Point3d> previousNodeFromStart = new();
            Dictionary<Point3d, double> shortestDistanceFromEnd = new();
            Dictionary<Point3d, Point3d> previousNodeFromEnd = new();

            // Use a set to keep track of visited nodes
            HashSet<Point3d> visitedFromStart = new();
            HashSet<Point3d> visitedFromEnd = new();

            // Initialize the dictionaries
            foreach (Point3d node in Adjacency.Keys)
            {
                shortestDistanceFromStart[node] = double.MaxValue;
                previousNodeFromStart[node] = Point3d.Unset;
                shortestDistanceFromEnd[node] = double.MaxValue;
                previousNodeFromEnd[node] = Point3d.Unset;
            }
            shortestDistanceFromStart[source] = 0;
            shortestDistanceFromEnd[destination] = 0;

            // Continue the Dijkstra's algorithm until all nodes have been visited or a meeting point is found
            while (visitedFromStart.Count < Adjacency.Count && visitedFromEnd.Count < Adjacency.Count)
            {
                // Get the node with the shortest distance from the start point that has not been visited
                Point3d startNodeWithShortestDistance = GetNodeWithShortestDistance(shortestDistanceFromStart, visitedFromStart);
                // Unset means every node this side has not yet settled is unreachable from it,
                // which ends the search.
                if (startNodeWithShortestDistance == Point3d.Unset) break;
                visitedFromStart.Add(startNodeWithShortestDistance);

                // If a node in the path from the end has been visited, a meeting point has been found
                if (visitedFromEnd.Contains(startNodeWithShortestDistance))
                {
                    break;
                }

                // Update the shortest distance and previous node for each neighboring node of the current node from the start point
                foreach (Point3d neighborNode in GetNeighbours(startNodeWithShortestDistance))
                {
                    double distance = GetEdgeWeight(startNodeWithShortestDistance, neighborNode);
                    double distanceFromStart = shortestDistanceFromStart[startNodeWithShortestDistance] + distance;

                    if (distanceFromStart < shortestDistanceFromStart[neighborNode])
                    {
                        shortestDistanceFromStart[neighborNode] = distanceFromStart;
                        previousNodeFromStart[neighborNode] = startNodeWithShortestDistance;
                    }
                }

                // Get the node with the shortest distance from the end point that has not been visited
                Point3d endNodeWithShortestDistance = GetNodeWithShortestDistance(shortestDistanceFromEnd, visitedFromEnd);
                if (endNodeWithShortestDistance == Point3d.Unset) break;
                visitedFromEnd.Add(endNodeWithShortestDistance);

                // If a node in the path from the start has been visited, a meeting point has been found
                if (visitedFromStart.Contains(endNodeWithShortestDistance))
                {
                    break;
                }

                // Update the shortest distance and previous node for each neighboring node of the current node from the end point
                foreach (Point3d neighborNode in GetNeighbours(endNodeWithShortestDistance))
                {
                    double distance = GetEdgeWeight(endNodeWithShortestDistance, neighborNode);
                    double distanceFromEnd = shortestDistanceFromEnd[endNodeWithShortestDistance] + distance;

                    if (distanceFromEnd < shortestDistanceFromEnd[neighborNode])
                    {
                        shortestDistanceFromEnd[neighborNode] = distanceFromEnd;
                        previousNodeFromEnd[neighborNode] = endNodeWithShortestDistance;
                    }
                }
            }

            // Calculate the path from the start and end points
            List<Tuple<double, Point3d>> path = new();
            // Any node settled by both sides serves as the meeting point; Unset here means the
            // searches never met.
            Point3d meetingPoint = visitedFromStart.Intersect(visitedFromEnd).DefaultIfEmpty(Point3d.Unset).First();

            if (meetingPoint != Point3d.Unset)
            {
                // Calculate the path from the start point to the meeting point
                Point3d currentNode = meetingPoint;
                while (currentNode != Point3d.Unset)
                {
                    // The walk stops at the raw startNode, not at the snapped source. When
                    // startNode is exactly a node, that node is left out; otherwise the walk runs
                    // on to the source, whose previous link is Unset.
                    if (currentNode.Equals(startNode) == false)
                    {
                        path.Add(new Tuple<double, Point3d>(shortestDistanceFromStart[currentNode], currentNode));
                        currentNode = previousNodeFromStart[currentNode];
                    }
                    else
                    {
                        break;
                    }
                }
                // Reversing turns the walk from the meeting point back to the start into
                // start-to-meeting order, before the walk toward the destination is appended.
                path.Reverse();

                // Calculate the path from the meeting point to the end point
                currentNode = meetingPoint;
                while (currentNode != Point3d.Unset)
                {
                    // End-side previous links lead toward the destination, so this walk goes from
                    // the meeting point toward it and stops on reaching the destination.
                    if (currentNode.Equals(destination) == false)
                    {
                        path.Add(new Tuple<double, Point3d>(shortestDistanceFromEnd[currentNode], currentNode));
                        currentNode = previousNodeFromEnd[currentNode];
                    }
                    else
                    {
                        break;
                    }
                }
            }

            // Return the path
            List<Point3d> pathList = new();
            foreach (var item in path)
            {
                pathList.Add(item.Item2);
            }

            return pathList;
        }

        /// <summary>
        /// Runs single-source Dijkstra from the node nearest startNode and stops as soon as the
        /// node nearest endNode is settled. Each step scans all nodes, so cost grows with the
        /// square of the node count. With edges A–B 2, B–C 3 and A–C 10, a search from A to C
        /// settles A (0), then B (2, improving C to 5), then C (5). Walking back C→B reaches A,
        /// which equals startNode, so the result is [B, C].
        /// </summary>
        internal List<Point3d> FindPath(Point3d startNode, Point3d endNode)
        {
            Point3d[] nodes = Adjacency.Keys.ToList().ToArray();
            Rhino.Geometry.PointCloud cloud = new(nodes);
            Point3d source = nodes[cloud.ClosestPoint(startNode)];
            Point3d destination = nodes[cloud.ClosestPoint(endNode)];

            // Use a dictionary to keep track of the shortest distance and previous node for each node
            Dictionary<Point3d, double> shortestDistance = new();
            Dictionary<Point3d, Point3d> previousNode = new();

            // Use a set to keep track of visited nodes
            HashSet<Point3d> visited = new();

            // Initialize the dictionaries
            foreach (Point3d node in Adjacency.Keys)
            {
                shortestDistance[node] = double.MaxValue;
                previousNode[node] = Point3d.Unset;
            }
            shortestDistance[source] = 0;

            // Continue the Dijkstra's algorithm until all nodes have been visited
            while (visited.Count < Adjacency.Count)
            {
                // Get the node with the shortest distance that has not been visited
                Point3d nodeWithShortestDistance = GetNodeWithShortestDistance(shortestDistance, visited);
                if (nodeWithShortestDistance == Point3d.Unset) break;
                visited.Add(nodeWithShortestDistance);

                if (nodeWithShortestDistance.Equals(destination))
                {
                    break;
                }

                // Update the shortest distance and previous node for each neighboring node of the current node
                foreach (Point3d neighborNode in GetNeighbours(nodeWithShortestDistance))
                {
                    double distance = GetEdgeWeight(nodeWithShortestDistance, neighborNode);
                    double distanceFromSource = shortestDistance[nodeWithShortestDistance] + distance;

                    if (distanceFromSource < shortestDistance[neighborNode])
                    {
                        shortestDistance[neighborNode] = distanceFromSource;
                        previousNode[neighborNode] = nodeWithShortestDistance;
                    }
                }
            }

            // Calculate the path from the start and end points
            List<Tuple<double, Point3d>> path = new();

            // Calculate the path from the start point to the end point
            Point3d currentNode = destination;
            while (currentNode != Point3d.Unset)
            {
                // The start is compared with the raw startNode here as well. When the destination
                // was never reached its previous link is Unset, so the result holds the
                // destination alone.
                if (currentNode.Equals(startNode) == false)
                {
                    path.Add(new Tuple<double, Point3d>(shortestDistance[currentNode], currentNode));
                    currentNode = previousNode[currentNode];
                }
                else
                {
                    break;
                }
            }

            // reverse the path
            path.Reverse();

            // Return the path
            List<Point3d> pathList = new();
            foreach (var item in path)
            {
                pathList.Add(item.Item2);
            }

            return pathList;
        }

        /// <summary>
        /// Accepts the pair in either order and throws when neither order is stored.
        /// </summary>
        internal double GetEdgeWeight(Point3d pt1, Point3d pt2)
        {
            var key_ij = new Tuple<Point3d, Point3d>(pt1, pt2);
            var key_ji = new Tuple<Point3d, Point3d>(pt2, pt1);
            if (EdgeWeights.ContainsKey(key_ij))
            {
                return EdgeWeights[key_ij];
            }
            else if (EdgeWeights.ContainsKey(key_ji))
            {
                return EdgeWeights[key_ji];
            }
            else
            {
                // handle the case where the key is not found in either the ij or ji format
                throw new InvalidOperationException("The edge does not exist in the graph");
            }
        }

        /// <summary>
        /// Throws for a point that is not a node. The returned list is the stored adjacency list
        /// itself, so changing it changes the graph.
        /// </summary>
        internal List<Point3d> GetNeighbours(Point3d node)
        {
            if (Adjacency.ContainsKey(node) == false)
            {
                throw new InvalidOperationException("The edge does not exist in the graph");
            }
            return Adjacency[node];
        }

        /// <summary>
        /// Linear scan for the unvisited node with the smallest distance; ties keep the first one
        /// found. Nodes still at double.MaxValue never pass the strict comparison, so Unset comes
        /// back once only unreachable nodes remain, and the searches treat that as the end.
        /// </summary>
        private Point3d GetNodeWithShortestDistance(Dictionary<Point3d, double> distance, HashSet<Point3d> visited)
        {
            Point3d node = Point3d.Unset;
            double shortestDistance = double.MaxValue;
            foreach (var key in distance.Keys)
            {
                if (visited.Contains(key) || distance[key] >= shortestDistance)
                    continue;

                node = key;
                shortestDistance = distance[key];
            }
            return node;
        }

        /// <summary>
        /// For each valid network curve, sums a Gaussian influence from every passenger within
        /// lambdaNetworkNodeSensitivity of it. The curve's edge weight is then scaled down by an
        /// amount set through a logistic of that sum, never below (1 − omega) times the current
        /// weight, and written under both point orders. Curve end points must match stored edge
        /// keys exactly, or the lookup throws. Weights are scaled from their current values, so
        /// repeated calls compound.
        /// </summary>
        internal void ComputeInfluenceWeights(List<Melvofen_Physics_Program> passengers, double lambdaNetworkNodeSensitivity, double sigmaNetworkNodeSensitivity, double omegaSociabilityStrength, double networkDegenerationStrength = 3)
        {
            RTree pointIndex = new();
            for (int i = 0; i < passengers.Count; i++)
            {
                pointIndex.Insert(passengers[i]._Location, i);
            }
            object syncLock = new();

            Parallel.For(0, _PathNetworkCurves.Count, i =>
            {
                Curve curve = _PathNetworkCurves[i];

                if (curve == null || curve.IsValid == false)
                {
                    return;
                }

                // Create a bounding box around the curve
                BoundingBox bbox = curve.GetBoundingBox(true);

                List<int> passengerIndices = new();
                double networkSensitivity = 0;
                // Inflating the curve's box by the sensitivity radius lets the tree return every
                // passenger that could lie within that radius. The distance check below then
                // filters exactly.
                bbox.Inflate(lambdaNetworkNodeSensitivity);
                pointIndex.Search(bbox, (sender, args) =>
                {
                    lock (syncLock)
                    {
                        passengerIndices.Add(args.Id);
                    }
                });

                // Evaluate each passenger in the bounding box area
                foreach (int index in passengerIndices)
                {
                    Melvofen_Physics_Program passenger = passengers[index];
                    Point3d passengerLocation = passenger._Location;
                    // Sociability is clamped to 0–1 before use.
                    double agenSociability = Math.Max(0, Math.Min(1, passenger._Sociability));
                    if (curve.ClosestPoint(passengerLocation, out double t))
                    {
                        Point3d closestPoint = curve.PointAt(t);
                        double distance = passengerLocation.DistanceTo(closestPoint);
                        if (distance <= lambdaNetworkNodeSensitivity)
                        {
                            // A more sociable passenger widens the Gaussian. With sigma 2 and
                            // sociability 0.5 the scale is 3, so a passenger 3 units away adds
                            // exp(−9/18) ≈ 0.61, multiplied by 1 + omega × 0.5.
                            double scale = sigmaNetworkNodeSensitivity * (1 + agenSociability);
                            double influence = Math.Exp(-(distance * distance) / (2 * scale * scale));
                            double combinedInfluence = influence * (1 + omegaSociabilityStrength * agenSociability);
                            networkSensitivity += combinedInfluence;
                        }
                    }
                }

                Tuple<Point3d, Point3d> weight_Curve = new(curve.PointAtStart, curve.PointAtEnd);
                double currentWeight = EdgeWeights[weight_Curve];

                // With no nearby influence the weight stays as it is.
                double maxWeight = currentWeight;
                if (networkSensitivity > 0)
                {
                    // The logistic is centred on networkDegenerationStrength. With the default 3
                    // and omega 0.5, a sum of 3 gives a multiplier of 0.5, so a weight of 10
                    // becomes 10 × (1 − 0.5 × 0.5) = 7.5. A sum of 0.1 gives about 0.052 and a
                    // weight of about 5.26, while large sums leave the weight near 10.
                    double modifierMultiplier = 1 / (1 + Math.Exp(-networkSensitivity + networkDegenerationStrength));
                    double modifierComplement = 1 - modifierMultiplier;
                    maxWeight = currentWeight * (1 - modifierComplement * omegaSociabilityStrength);
                }
                // The (1 − omega) × weight floor is itself raised to 0.0001 when omega is 1 or
                // more.
                double minWeight = currentWeight * (1 - omegaSociabilityStrength);
                if (minWeight <= 0)
                    minWeight = 0.0001;
                EdgeWeights[weight_Curve] = Math.Max(maxWeight, minWeight);
                // Copying the result to the reversed key keeps both directions equal for
                // GetEdgeWeight and BuildNeighbourTables.
                EdgeWeights[new Tuple<Point3d, Point3d>(curve.PointAtEnd, curve.PointAtStart)] = EdgeWeights[weight_Curve];
            });
        }

        /// <summary>
        /// Flattens the graph into index arrays. Nodes get positions in Adjacency key order, and
        /// each node's neighbours, weights and unit directions follow the order of its adjacency
        /// list. The arrays are a snapshot, so later AddEdge or ComputeInfluenceWeights calls are
        /// not reflected until this runs again.
        /// </summary>
        internal void BuildNeighbourTables()
        {
            int numberOfNodes = Adjacency.Count;
            Nodes = Adjacency.Keys.ToList();
            NodeIndices = new Dictionary<Point3d, int>(numberOfNodes);
            for (int i = 0; i < numberOfNodes; i++)
            {
                NodeIndices[Nodes[i]] = i;
            }

            NeighbourIndices = new int[numberOfNodes][];
            NeighbourWeights = new double[numberOfNodes][];
            NeighbourDirections = new Vector3d[numberOfNodes][];

            for (int i = 0; i < numberOfNodes; i++)
            {
                Point3d pt1 = Nodes[i];
                List<Point3d> connectedPoints = Adjacency[pt1];
                int numberOfConnections = connectedPoints.Count;

                NeighbourIndices[i] = new int[numberOfConnections];
                NeighbourWeights[i] = new double[numberOfConnections];
                NeighbourDirections[i] = new Vector3d[numberOfConnections];

                for (int j = 0; j < numberOfConnections; j++)
                {
                    Point3d pt2 = connectedPoints[j];
                    int currentNodeIndex = NodeIndices[pt2];

                    // Looks up the (node, neighbour) key directly; AddEdge stores both orders, so
                    // the key exists for edges it created.
                    NeighbourWeights[i][j] = EdgeWeights[new Tuple<Point3d, Point3d>(pt1, pt2)];
                    // Direction runs from the node to the neighbour and is scaled to unit length.
                    Vector3d currentNodeDirection = pt2 - pt1;
                    currentNodeDirection.Unitize();
                    NeighbourDirections[i][j] = currentNodeDirection;
                    NeighbourIndices[i][j] = currentNodeIndex;
                }
            }


            // Enumerable.Average throws when no weight is positive, including for a graph with no
            // edges.
            AverageEdgeWeight = NeighbourWeights.SelectMany(x => x).Where(x => x > 0).Average();
        }

        public override string ToString()
        {
            return "Path Network";
        }
    }
}
