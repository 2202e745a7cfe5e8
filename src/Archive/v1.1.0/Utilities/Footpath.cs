using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Newtonsoft.Json;

namespace BellaNex.Archive.v1._1._0.Utilities
{
    /// <summary>
    /// Enhanced class for analyzing pedestrian movement data on footpaths.
    /// Calculates metrics related to pedestrian density, speed, and flow dynamics.
    /// </summary>
    public class Footpath
    {
        // Backing fields for public properties
        private string units;
        private double averageDensity;
        private double averageSpeed;
        private double speedVariance;
        private double bidirectionalFlowRatio;
        private double stopAndGoFrequency;
        private double overtakeRate;
        private double congestionDurationRatio;
        private int totalSocialInteractions;
        private double averageSocialInteractions;

        // Public Properties with getters and setters
        public string _Units { get => units; set => units = value; }
        public double _AverageDensity { get => averageDensity; set => averageDensity = value; }
        public double _AverageSpeed { get => averageSpeed; set => averageSpeed = value; }
        public double _SpeedVariance { get => speedVariance; set => speedVariance = value; }
        public double _BidirectionalFlowRatio { get => bidirectionalFlowRatio; set => bidirectionalFlowRatio = value; }
        public double _StopAndGoFrequency { get => stopAndGoFrequency; set => stopAndGoFrequency = value; }
        public double _OvertakeRate { get => overtakeRate; set => overtakeRate = value; }
        public double _CongestionDurationRatio { get => congestionDurationRatio; set => congestionDurationRatio = value; }
        public int _TotalSocialInteractions { get => totalSocialInteractions; set => totalSocialInteractions = value; }
        public double _AverageSocialInteractions { get => averageSocialInteractions; set => averageSocialInteractions = value; }

        
        // Internal collection of pedestrian positions, keyed by agent ID
        [JsonIgnore]
        private Dictionary<Tuple<int, int>, List<Point3d>> Agents = new Dictionary<Tuple<int, int>, List<Point3d>>();
        // Internal property for temporal resolution
        [JsonIgnore]
        private double tRes = ConstantSource.d(0);

        /// <summary>
        /// Default constructor for internal use
        /// </summary>
        internal Footpath() { }

        /// <summary>
        /// Main constructor that computes all metrics from the input data
        /// </summary>
        /// <param name="agents">Dictionary of agent IDs and their recorded positions</param>
        internal Footpath(Dictionary<Tuple<int, int>, List<Point3d>> agents)
        {
            // This keeps the caller's dictionary itself, not a copy. _Units and the two
            // social-interaction values are not set here and keep their defaults.
            this.Agents = agents;
            this._AverageSpeed = CalculateAverageSpeed(agents, tRes);
            this._AverageDensity = CalculateAverageDensity(agents, ConstantSource.d(0), ConstantSource.d(0));
            this._SpeedVariance = CalculateSpeedVariance(agents, tRes);
            this._BidirectionalFlowRatio = CalculateBidirectionalFlowRatio(agents);
            this._StopAndGoFrequency = CalculateStopAndGo(agents, tRes, ConstantSource.d(26));
            this._OvertakeRate = CalculateOvertakingRate(agents);
            this._CongestionDurationRatio = CalculateCongestionDuration(agents, tRes, ConstantSource.d(3));
        }

        /// <summary>
        /// Calculates average pedestrian speed across all agents and timesteps
        /// </summary>
        /// <param name="agents">Dictionary of agent paths</param>
        /// <param name="timeStep">Time between recorded positions</param>
        /// <returns>Mean velocity of pedestrians</returns>
        private static double CalculateAverageSpeed(Dictionary<Tuple<int, int>, List<Point3d>> agents, double timeStep)
        {
            // This is the mean over all segments, not over agents, so longer paths weigh more.
            // Segment speeds 1 and 1 for one agent and 4 for another give 6/3 = 2. A zero timeStep
            // makes the speeds infinite, or NaN for zero distance.
            double totalSpeed = 0;
            int count = 0;
            foreach (var agent in agents)
            {
                var path = agent.Value;
                for (int i = 1; i < path.Count; i++)
                {
                    totalSpeed += path[i - 1].DistanceTo(path[i]) / timeStep;
                    count++;
                }
            }
            return count == 0 ? 0.0 : totalSpeed / count;
        }

        /// <summary>
        /// Calculates variance in pedestrian speeds
        /// </summary>
        /// <param name="agents">Dictionary of agent paths</param>
        /// <param name="timeStep">Time between recorded positions</param>
        /// <returns>Variance of pedestrian speeds</returns>
        private static double CalculateSpeedVariance(Dictionary<Tuple<int, int>, List<Point3d>> agents, double timeStep)
        {
            // Population variance, dividing by N. The speeds 1, 1 and 4 have mean 2 and variance
            // (1+1+4)/3 = 2.
            var speeds = new List<double>();
            foreach (var agent in agents)
            {
                var path = agent.Value;
                for (int i = 1; i < path.Count; i++)
                    speeds.Add(path[i - 1].DistanceTo(path[i]) / timeStep);
            }
            if (speeds.Count == 0) return 0.0;
            double mean = speeds.Average();
            double variance = 0.0;
            foreach (double speed in speeds)
                variance += (speed - mean) * (speed - mean);
            return variance / speeds.Count;
        }

        /// <summary>
        /// Calculates average density as the number of agents per unit area
        /// </summary>
        /// <param name="agents">Dictionary of agent paths</param>
        /// <param name="length">Length of the observed area</param>
        /// <param name="width">Width of the observed area</param>
        /// <returns>Number of agents per unit area</returns>
        private static double CalculateAverageDensity(Dictionary<Tuple<int, int>, List<Point3d>> agents, double length, double width)
        {
            // Counts dictionary keys, not recorded positions. A zero or negative area returns 0.
            int agentCount = agents.Count;
            double area = length * width;
            if (area > 0.0) return agentCount / area;
            return 0.0;
        }

        /// <summary>
        /// Calculates bidirectional flow ratio between main flow directions
        /// </summary>
        /// <param name="agents">Dictionary of agent paths</param>
        /// <returns>Ratio of minimum count vs total count in opposing directions</returns>
        private static double CalculateBidirectionalFlowRatio(Dictionary<Tuple<int, int>, List<Point3d>> agents)
        {
            // Direction comes from the net X change between the first and last point; zero change
            // counts as positive. Paths shorter than the ConstantSource limit are skipped. The
            // result lies between 0 and 0.5: three positive and one negative give 0.25.
            int posCount = 0, negCount = 0;
            foreach (var agent in agents)
            {
                var path = agent.Value;
                if (path.Count < ConstantSource.a(4)) continue;
                var o = path[path.Count - 1];
                var r = o.X - path[0].X;
                (r >= 0 ? ref posCount : ref negCount) += 1;
            }
            if (posCount + negCount == 0) return 0;
            return (double)Math.Min(posCount, negCount) / (posCount + negCount);
        }

        /// <summary>
        /// Calculates frequency of stop-and-go movements for agents
        /// </summary>
        /// <param name="agents">Dictionary of agent paths</param>
        /// <param name="timeStep">Time between recorded positions</param>
        /// <param name="speedThreshold">Threshold speed (m/s)</param>
        /// <returns>Frequency of stop-and-go movements</returns>
        private static double CalculateStopAndGo(Dictionary<Tuple<int, int>, List<Point3d>> agents, double timeStep, double speedThreshold = 0.2)
        {
            // This counts slow segments, not stop-to-go transitions, so the result is the share of
            // segments below the threshold. The default threshold is not used because the
            // constructor always passes one.
            int stopAndGoCount = 0, totalMoves = 0;
            foreach (var agent in agents)
            {
                var path = agent.Value;
                for (int i = 1; i < path.Count; i++)
                {
                    var distance = path[i - 1].DistanceTo(path[i]) / timeStep;
                    bool slow = distance < speedThreshold;
                    if (slow) stopAndGoCount += 1;
                    totalMoves += 1;
                }
            }
            if (totalMoves == 0) return 0.0;
            return (double)stopAndGoCount / totalMoves;
        }

        /// <summary>
        /// Calculates overtaking rate for agents
        /// </summary>
        /// <param name="agents">Dictionary of agent paths</param>
        /// <returns>Overtaking rate for agents</returns>
        private static double CalculateOvertakingRate(Dictionary<Tuple<int, int>, List<Point3d>> agents)
        {
            // agentCount holds the shortest path length, so only that many steps are compared, and
            // one empty path makes the result 0. Agents are ranked by X at each step. Each pair
            // whose order flips between consecutive steps counts once, and the total is divided by
            // the number of steps. Equal X values keep their Values order because OrderBy is
            // stable.
            var paths = agents.Values.ToList();
            int agentCount = paths.Count == 0 ? 0 : paths.Min(path => path.Count);
            int overtakes = 0;
            int[] prevRank = null;
            for (int i = 0; i < agentCount; i++)
            {
                var agentOrder = paths.Select((path, k) => new { k, x = path[i].X }).OrderBy(o => o.x).ToList();
                var rank = new int[agentOrder.Count];
                for (int j = 0; j < agentOrder.Count; j++)
                {
                    rank[agentOrder[j].k] = j;
                }
                if (prevRank != null)
                {
                    for (int a = 0; a < rank.Length; a++)
                        for (int b = a + 1; b < rank.Length; b++)
                            if ((rank[a] < rank[b]) != (prevRank[a] < prevRank[b])) overtakes += 1;
                }
                prevRank = rank;
            }
            return agentCount > 0 ? (double)overtakes / agentCount : 0;
        }

        /// <summary>
        /// Calculates the share of movements that happen under congested (slow) conditions
        /// </summary>
        /// <param name="agents">Dictionary of agent paths</param>
        /// <param name="timeStep">Time between recorded positions</param>
        /// <param name="speedThreshold">Threshold speed below which movement counts as congested</param>
        /// <returns>Congestion duration ratio</returns>
        private static double CalculateCongestionDuration(Dictionary<Tuple<int, int>, List<Point3d>> agents, double timeStep, double speedThreshold)
        {
            // Same segment speeds as the stop-and-go measure, but with its own threshold. The
            // result is the share of segments slower than the threshold, from 0 to 1.
            int slowCount = 0, totalMeasures = 0;
            foreach (var agent in agents)
            {
                var path = agent.Value;
                for (int i = 1; i < path.Count; i++)
                {
                    double speed = path[i - 1].DistanceTo(path[i]) / timeStep;
                    if (speed < speedThreshold) slowCount += 1;
                    totalMeasures += 1;
                }
            }
            if (totalMeasures == 0) return 0;
            return (double)slowCount / totalMeasures;
        }
    }
}
