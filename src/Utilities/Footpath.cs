using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types.Transforms;
using Rhino.Geometry;
using static BellaNex.Utilities.GeneralUtilities;
using System.Windows.Forms;

namespace BellaNex.Utilities
{
    /// <summary>
    /// Crowd metrics computed once, in the constructor, from per-agent position samples. Only the
    /// public properties are meant for JSON; the samples and time step are marked JsonIgnore.
    /// </summary>
    public class Footpath
    {
        /// <summary>
        /// Gets or sets the units used for movement measurements
        /// </summary>
        public string _Units { get; set; }

        /// <summary>
        /// Gets or sets the average density of the footpath
        /// </summary>
        public double _AverageDensity { get; set; }

        /// <summary>
        /// Gets or sets the average movement speed
        /// </summary>
        public double _AverageSpeed { get; set; }

        /// <summary>
        /// Gets or sets the variance in movement speeds
        /// </summary>
        public double _SpeedVariance { get; set; }

        /// <summary>
        /// Gets or sets the ratio of bidirectional flow
        /// </summary>
        public double _BidirectionalFlowRatio { get; set; }

        /// <summary>
        /// Gets or sets the frequency of stop-and-go movements
        /// </summary>
        public double _StopAndGoFrequency { get; set; }

        /// <summary>
        /// Gets or sets the rate of overtaking behavior
        /// </summary>
        public double _OvertakeRate { get; set; }

        /// <summary>
        /// Gets or sets the ratio of congestion duration
        /// </summary>
        public double _CongestionDurationRatio { get; set; }

        /// <summary>
        /// Gets or sets the total number of social interactions
        /// </summary>
        public int _TotalSocialInteractions { get; set; } = 0;

        /// <summary>
        /// Gets or sets the average number of social interactions per agent
        /// </summary>
        public double _AverageSocialInteractions { get; set; } = 0;

        [Newtonsoft.Json.JsonIgnore]
        private Dictionary<Tuple<int, int>, List<Point3d>> _agentLocations = new Dictionary<Tuple<int, int>, List<Point3d>>();
        [Newtonsoft.Json.JsonIgnore]
        private double _timeStep = 0.1d;

        /// <summary>
        /// Leaves every metric at 0 and _Units null.
        /// </summary>
        internal Footpath()
        {
        }

        /// <summary>
        /// Each list holds one agent's positions in time order, one sample per _timeStep. Neither
        /// the dictionary nor any list may be null. The dictionary is stored, but later edits to it
        /// do not recompute the metrics.
        /// </summary>
        internal Footpath(Dictionary<Tuple<int, int>, List<Point3d>> agentLocations)
        {
            _agentLocations = agentLocations;
        // Every metric here assumes a sample spacing of 0.1. Example: 0.05 units between samples →
        // speed 0.5.
        _AverageSpeed = CalculateAverageSpeed(agentLocations, _timeStep);
            _SpeedVariance = CalculateSpeedVariance(agentLocations, _timeStep);
            // The area is fixed at 0.1 x 0.1, so density is 100 times the agent count. Example: 5
            // agents → 500.
            _AverageDensity = CalculateAverageDensity(agentLocations, 0.1, 0.1);
            _BidirectionalFlowRatio = CalculateBidirectionalFlowRatio(agentLocations);
            _StopAndGoFrequency = CalculateStopAndGoFrequency(agentLocations, _timeStep);
            _OvertakeRate = CalculateOvertakeRate(agentLocations);
            // Congestion counts steps slower than 0.5; stop-and-go uses its default of 0.2.
            _CongestionDurationRatio = CalculateCongestionDurationRatio(agentLocations, _timeStep, 0.5);
        }

        // Calculate average speed across all agents
        private static double CalculateAverageSpeed(Dictionary<Tuple<int, int>, List<Point3d>> agentLocations, double timeStep)
        {
            // Averages over all moves rather than per agent, so agents with more samples weigh
            // more.
            double totalSpeed = 0;
            int totalMoves = 0;

            foreach (var agent in agentLocations)
            {
                var positions = agent.Value;

                for (int i = 1; i < positions.Count; i++)
                {
                    var startPos = positions[i - 1];
                    double distance = startPos.DistanceTo(positions[i]);
                    double speed = distance / timeStep;
                    totalSpeed += speed;
                    totalMoves++;
                }
            }

            // No agents, or only single-sample agents, gives 0.
            return totalMoves > 0 ? totalSpeed / totalMoves : 0; // Avoid division by zero
        }

        // Calculate the variance in movement speeds across all agents
        private static double CalculateSpeedVariance(Dictionary<Tuple<int, int>, List<Point3d>> agentLocations, double timeStep)
        {
            List<double> speeds = new List<double>();

            foreach (var agent in agentLocations)
            {
                var positions = agent.Value;

                for (int i = 1; i < positions.Count; i++)
                {
                    var startPos = positions[i - 1];
                    double distance = startPos.DistanceTo(positions[i]);
                    double speed = distance / timeStep;
                    speeds.Add(speed);
                }
            }

            if (speeds.Count == 0) return 0;

            double meanSpeed = speeds.Average();
            double variance = 0;

            foreach (var speed in speeds)
            {
                variance += Math.Pow(speed - meanSpeed, 2);
            }

            // Divides by n, not n - 1. Example: speeds 1 and 3 → mean 2, variance 1.
            return variance / speeds.Count;
        }

        // Calculate the number of agents per unit of area
        private static double CalculateAverageDensity(Dictionary<Tuple<int, int>, List<Point3d>> agentLocations, double width, double length)
        {
            int totalAgents = agentLocations.Count;
            double area = width * length;

            return area > 0 ? totalAgents / area : 0; // Avoid division by zero
        }

        // Calculate the ratio of bidirectional flow
        private static double CalculateBidirectionalFlowRatio(Dictionary<Tuple<int, int>, List<Point3d>> agentLocations)
        {
            int positiveFlowCount = 0;
            int negativeFlowCount = 0;

            foreach (var agent in agentLocations)
            {
                // Agents with fewer than two samples do not count toward either direction.
                if (agent.Value.Count < 2) continue;

                var firstPos = agent.Value[0];
                var lastPos = agent.Value[agent.Value.Count - 1];

                // Only net X displacement between first and last sample matters; zero counts as
                // positive.
                var zmove = lastPos.X - firstPos.X;

                // Determine the direction of movement for simplicity (assuming horizontal movement along X-axis)
                bool movingPositive = zmove >= 0;

                if (movingPositive)
                {
                    positiveFlowCount++;
                }
                else
                {
                    negativeFlowCount++;
                }
            }

            var totalMovements = positiveFlowCount + negativeFlowCount;
            if (totalMovements == 0)
            {
                return 0;
            }
            else
            {
                // Share of the minority direction, from 0 to 0.5. Example: 3 positive and 1
                // negative → 0.25.
                return (double)Math.Min(positiveFlowCount, negativeFlowCount) / (double)totalMovements;
            }
        }

        // Calculate the frequency of stop-and-go movements
        private static double CalculateStopAndGoFrequency(Dictionary<Tuple<int, int>, List<Point3d>> agentLocations, double timeStep, double threshold = 0.2)
        {
            int countStopAndGoEvents = 0;
            int totalOpportunities = 0;

            foreach (var agent in agentLocations)
            {
                var positions = agent.Value;

                for (int i = 1; i < positions.Count; i++)
                {
                    var prevPos = positions[i - 1];
                    var currPos = positions[i];

                    // Calculate speed
                    double speed = prevPos.DistanceTo(currPos) / timeStep;

                    // Detect a stop condition
                    bool isStopping = speed < threshold;

                    // Every slow step counts, not just stop-to-go transitions. Example: 2 of 8
                    // steps below 0.2 → 0.25.
                    if (isStopping)
                    {
                        countStopAndGoEvents++;
                    }

                    totalOpportunities++;
                }
            }

            return totalOpportunities > 0 ? (double)countStopAndGoEvents / (double)totalOpportunities : 0;
        }

        // Calculate the rate of overtaking behavior
        private static double CalculateOvertakeRate(Dictionary<Tuple<int, int>, List<Point3d>> agentLocations)
        {
            int totalOvertakes = 0;
            List<List<Point3d>> agentPositions = agentLocations.Values.ToList();
            // Only the first minPositions samples are compared, so one short agent truncates the
            // comparison for all. An empty map gives 0.
            int minPositions = agentPositions.Select(a => a.Count).DefaultIfEmpty(0).Min();

            for (int timeStep = 0; timeStep < minPositions; timeStep++)
            {
                // Agents are ranked by X at each sample. OrderBy is stable, so ties keep
                // dictionary order.
                var orderedPositionsByX = agentPositions.Select((pos, index) => new
                {
                    Index = index,
                    Position = pos[timeStep].X
                }).OrderBy(p => p.Position).ToList();

                for (int i = 1; i < orderedPositionsByX.Count; i++)
                {
                    // Counts adjacent pairs whose X order at the previous sample was the reverse
                    // of the current order. Sample 0 has no predecessor and adds nothing.
                    if (timeStep > 0 && agentPositions[orderedPositionsByX[i].Index][timeStep - 1].X < agentPositions[orderedPositionsByX[i - 1].Index][timeStep - 1].X)
                    {
                        totalOvertakes++;
                    }
                }
            }

            // Overtakes per sample; the divisor includes sample 0.
            return minPositions > 0 ? (double)totalOvertakes / (double)minPositions : 0;
        }

        // Calculate the ratio of time spent in congested conditions
        private static double CalculateCongestionDurationRatio(Dictionary<Tuple<int, int>, List<Point3d>> agentLocations, double timeStep, double congestionThreshold)
        {
            int totalCongestedTime = 0;
            int totalDuration = 0;

            foreach (var agent in agentLocations)
            {
                var positions = agent.Value;
                for (int i = 1; i < positions.Count; i++)
                {
                    Point3d prevPos = positions[i - 1];
                    var speed = prevPos.DistanceTo(positions[i]) / timeStep;
                    // Share of all agent steps with speed below the threshold.
                    bool isCongested = speed < congestionThreshold;

                    if (isCongested)
                    {
                        totalCongestedTime++;
                    }
                    totalDuration++;
                }
            }

            return totalDuration > 0 ? (double)totalCongestedTime / (double)totalDuration : 0;
        }
    }
}
