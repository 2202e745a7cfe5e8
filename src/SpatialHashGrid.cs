using BellaNex.Defaults.Network;
using BellaNex.Domain.Network;
using BellaNex.Domain.Physics;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

internal class SpatialHashGrid<T>
{
    // Size of each partition, equal to agent radius
    private readonly double _agentRadius;

    // Partitioned space
    private readonly Dictionary<CellCoord, List<T>> _occupiedBuckets;

    internal SpatialHashGrid(double agentRadius) {
        _agentRadius = agentRadius;
        _occupiedBuckets = new Dictionary<CellCoord, List<T>>();
    }

    internal void Clear() {
        _occupiedBuckets.Clear();
    }

    internal void Add2(T agent) {
        CellCoord bucket = GetAgentBucket(agent);
        if (!_occupiedBuckets.ContainsKey(bucket)) {
            _occupiedBuckets[bucket] = new List<T>();
        }
        _occupiedBuckets[bucket].Add(agent);
    }

    /// <summary>
    /// Get the agents within a radius.
    /// </summary>
    /// <param name="agent">The agent.</param>
    /// <param name="searchRadius">The search radius.</param>
    internal List<T> GetNearby(T agent, double searchRadius) {
        List<T> nearAgents = new();
        CollectNearby(agent, searchRadius, nearAgents);
        return nearAgents;
    }

    /// <summary>
    /// Get the agents within a radius.
    /// </summary>
    /// <param name="agent">The agent.</param>
    /// <param name="searchRadius">The search radius.</param>
    /// <param name="outAgents">The near agents.</param>
    internal void CollectNearby(T agent, double searchRadius, List<T> outAgents) {
        if (outAgents == null) throw new ArgumentNullException(nameof(outAgents));
        outAgents.Clear();
        if (searchRadius < Melvofen_Network_WeightingsDefaults._ZeroTolerance) return;

        // Determine the range of partitions to check based on the _agentRadius.
        int rangeInPartitions = (int)Math.Ceiling(searchRadius / _agentRadius);
        double sqrRadius = searchRadius * searchRadius;

        Point3d position = GetAgentPosition(agent);
        CellCoord agentPartition = GetAgentBucket(agent);

        // Iterate over neighboring partitions
        for (int x = -rangeInPartitions; x <= rangeInPartitions; x += 1) {
            for (int y = -rangeInPartitions; y <= rangeInPartitions; y += 1) {
                for (int z = -rangeInPartitions; z <= rangeInPartitions; z += 1) {
                    CellCoord partitionToCheck = new(
                        agentPartition.CellX + x, agentPartition.CellY + y, agentPartition.CellZ + z);
                    if (_occupiedBuckets.TryGetValue(partitionToCheck, out List<T> nearbyAgents)) {

                        // Check if the agents in the partition are within the searchRadius.
                        foreach (T nearbyAgent in nearbyAgents) {
                            Point3d otherPosition = GetAgentPosition(nearbyAgent);
                            double deltaX = otherPosition.X - position.X;
                            double deltaY = otherPosition.Y - position.Y;
                            double deltaZ = otherPosition.Z - position.Z;
                            bool inRadius = deltaX * deltaX + deltaY * deltaY + deltaZ * deltaZ <= sqrRadius;
                            if (inRadius) {
                                outAgents.Add(nearbyAgent);
                            }
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// Get whether any agent within a radius satisfies the consideration function.
    /// </summary>
    /// <typeparam name="A">The consideration function.</typeparam>
    /// <param name="agent">The agent.</param>
    /// <param name="searchRadius">The search radius.</param>
    /// <param name="consider">The consideration function.</param>
    internal bool ContainsWithin<A>(T agent, double searchRadius, ref A consider) where A : struct, IAgentPredicate<T> {
        if (searchRadius < Melvofen_Network_WeightingsDefaults._ZeroTolerance) return false;
        // Determine the range of partitions to check based on the _agentRadius.
        int rangeInPartitions = (int)Math.Ceiling(searchRadius / _agentRadius);
        double sqrRadius = searchRadius * searchRadius;

        Point3d position = GetAgentPosition(agent);
        CellCoord agentPartition = GetAgentBucket(agent);

        // Iterate over neighboring partitions
        for (int x = -rangeInPartitions; x <= rangeInPartitions; x += 1) {
            for (int y = -rangeInPartitions; y <= rangeInPartitions; y += 1) {
                for (int z = -rangeInPartitions; z <= rangeInPartitions; z += 1) {
                    CellCoord partitionToCheck = new(
                        agentPartition.CellX + x, agentPartition.CellY + y, agentPartition.CellZ + z);
                    if (_occupiedBuckets.TryGetValue(partitionToCheck, out List<T> nearbyAgents)) {

                        // Check if the agents in the partition are within the searchRadius.
                        foreach (T nearbyAgent in nearbyAgents) {
                            Point3d otherPosition = GetAgentPosition(nearbyAgent);
                            double deltaX = otherPosition.X - position.X;
                            double deltaY = otherPosition.Y - position.Y;
                            double deltaZ = otherPosition.Z - position.Z;
                            bool inRadius = deltaX * deltaX + deltaY * deltaY + deltaZ * deltaZ <= sqrRadius;
                            if (inRadius) {
                                if (consider.Process(nearbyAgent)) {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Get the position of the agent.
    /// </summary>
    /// <param name="agent">The agent.</param>
    private static Point3d GetAgentPosition(T agent) {
        if (agent is Melvofen_Physics_AgentInstance physAgent) {
            return physAgent._State._CurrentLocation;
        } else if (agent is Melvofen_Network_AgentInstance netAgent) {
            return netAgent._State._CurrentLocation;
        } else {
            Rhino.RhinoApp.WriteLine(Melvofen_Network_OccupancyDefaults._OccupancyNull);
        }
        return Point3d.Unset;
    }

    /// <summary>
    /// Get the occupancy bucket of an Agent.
    /// </summary>
    /// <param name="agent">The agent.</param>
    private CellCoord GetAgentBucket(T agent) {
        Point3d position = GetAgentPosition(agent);
        // Convert position to a position on the discrete grid
        CellCoord partitionPosition = new(
            (int)Math.Floor(position.X / _agentRadius),
            (int)Math.Floor(position.Y / _agentRadius),
            (int)Math.Floor(position.Z / _agentRadius));

        return partitionPosition;
    }
}
