/*
 * Turns a set of point sequences, one list of Rhino points per grid key, into summary movement
 * statistics. The constructor is the only place the metrics are filled: it stores the grid and
 * calls each static helper once, passing the shared timeStep where speeds are needed. Each speed
 * is the distance between consecutive points divided by timeStep. The public properties are
 * serialized with Newtonsoft.Json, while the grid and timeStep are marked to stay out of the JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Rhino.Geometry;

namespace BellaNex.Infrastructure.Algorithms;

public class Footpath
{
    /// <summary>
    /// Only the values are read by the helpers; the tuple keys are never used except as entries
    /// counted for density.
    /// </summary>
    [JsonIgnore]
    private Dictionary<Tuple<int, int>, List<Point3d>> footpathGrid = new Dictionary<Tuple<int, int>, List<Point3d>>();

    public string _Units { get; set; }

    public double _AverageDensity { get; set; }

    public double _AverageSpeed { get; set; }

    public double _SpeedVariance { get; set; }

    public double _BidirectionalFlowRatio { get; set; }

    public double _StopAndGoFrequency { get; set; }

    public double _OvertakeRate { get; set; }

    public double _CongestionDurationRatio { get; set; }

    public int _TotalSocialInteractions { get; set; }

    public double _AverageSocialInteractions { get; set; }

    [JsonIgnore]
    private double timeStep = ConstantSource.d(0);

    /// <summary>
    /// Leaves every metric at its default value (0 or null) and the grid empty.
    /// </summary>
    internal Footpath()
    {
    }

    internal Footpath(Dictionary<Tuple<int, int>, List<Point3d>> footpathGrid)
    {
        this.footpathGrid = footpathGrid;
        _AverageDensity = ComputeAverageDensity(footpathGrid, ConstantSource.d(0), ConstantSource.d(0));
        _AverageSpeed = ComputeAverageSpeed(footpathGrid, timeStep);
        _SpeedVariance = ComputeSpeedVariance(footpathGrid, timeStep);
        _BidirectionalFlowRatio = ComputeBidirectionalFlowRatio(footpathGrid);
        _StopAndGoFrequency = ComputeStopAndGoFrequency(footpathGrid, timeStep, ConstantSource.d(26));
        _OvertakeRate = ComputeOvertakeRate(footpathGrid);
        _CongestionDurationRatio = ComputeCongestionDurationRatio(footpathGrid, timeStep, ConstantSource.d(3));
    }

    /// <summary>
    /// Averages over every step of every path, not per path, so longer paths weigh more; returns 0
    /// when no path has two points.
    /// </summary>
    private static double ComputeAverageSpeed(Dictionary<Tuple<int, int>, List<Point3d>> footpathGrid, double timeStep)
    {
        double speedSum = 0.0;
        int stepCount = 0;
        foreach (KeyValuePair<Tuple<int, int>, List<Point3d>> item in footpathGrid)
        {
            List<Point3d> path = item.Value;
            int step = 1;
            while (step < path.Count)
            {
                speedSum += path[step - 1].DistanceTo(path[step]) / timeStep;
                stepCount++;
                step++;
            }
        }
        if (stepCount <= 0)
        {
            return 0.0;
        }
        return speedSum / stepCount;
    }

    /// <summary>
    /// Population variance (divides by N, not N-1): speeds 1 and 3 give mean 2, squared deviations
    /// 1+1, result 2/2 = 1.
    /// </summary>
    private static double ComputeSpeedVariance(Dictionary<Tuple<int, int>, List<Point3d>> footpathGrid, double timeStep)
    {
        List<double> speeds = new List<double>();
        foreach (KeyValuePair<Tuple<int, int>, List<Point3d>> item in footpathGrid)
        {
            List<Point3d> path = item.Value;
            int step = 1;
            while (step < path.Count)
            {
                speeds.Add(path[step - 1].DistanceTo(path[step]) / timeStep);
                step++;
            }
        }
        if (speeds.Count == 0)
        {
            return 0.0;
        }
        double meanSpeed = speeds.Average();
        double squaredDeviationSum = 0.0;
        foreach (double speed in speeds)
        {
            squaredDeviationSum += (speed - meanSpeed) * (speed - meanSpeed);
        }
        return squaredDeviationSum / speeds.Count;
    }

    /// <summary>
    /// Counts grid entries, not points; with width 2 and length 5 and 20 entries the result is
    /// 20/10 = 2, and any area of zero or less gives 0.
    /// </summary>
    private static double ComputeAverageDensity(Dictionary<Tuple<int, int>, List<Point3d>> footpathGrid, double width, double length)
    {
        int count = footpathGrid.Count;
        double area = width * length;
        if (area > 0.0)
        {
            return count / area;
        }
        return 0.0;
    }

    private static double ComputeBidirectionalFlowRatio(Dictionary<Tuple<int, int>, List<Point3d>> footpathGrid)
    {
        int forwardCount = 0;
        int backwardCount = 0;
        foreach (KeyValuePair<Tuple<int, int>, List<Point3d>> item in footpathGrid)
        {
            List<Point3d> path = item.Value;
            // Paths with fewer than four points are left out of both counts.
            if (path.Count < 4)
            {
                continue;
            }
            double deltaX = path[path.Count - 1].X - path[0].X;
            // A net X change of exactly zero counts as forward.
            if (deltaX >= 0.0)
            {
                forwardCount++;
            }
            else
            {
                backwardCount++;
            }
        }
        if (forwardCount + backwardCount != 0)
        {
            // The ratio is the minority direction's share, so it lies between 0 and 0.5: 3 forward
            // and 1 backward give 1/4 = 0.25.
            return (double)Math.Min(forwardCount, backwardCount) / (forwardCount + backwardCount);
        }
        return 0.0;
    }

    /// <summary>
    /// The default threshold applies only when no argument is given; the constructor always passes
    /// one. A step counts as stopped only when its speed is strictly below the threshold.
    /// </summary>
    private static double ComputeStopAndGoFrequency(Dictionary<Tuple<int, int>, List<Point3d>> footpathGrid, double timeStep, double threshold = 0.2)
    {
        int stopCount = 0;
        int stepCount = 0;
        foreach (KeyValuePair<Tuple<int, int>, List<Point3d>> item in footpathGrid)
        {
            List<Point3d> path = item.Value;
            for (int i = 1; i < path.Count; i++)
            {
                double speed = path[i - 1].DistanceTo(path[i]) / timeStep;
                if (speed < threshold)
                {
                    stopCount++;
                }
                stepCount++;
            }
        }
        if (stepCount <= 0)
        {
            return 0.0;
        }
        return (double)stopCount / stepCount;
    }

    /// <summary>
    /// Steps only up to the shortest path's length, so path[i] exists for every agent.
    /// </summary>
    private static double ComputeOvertakeRate(Dictionary<Tuple<int, int>, List<Point3d>> footpathGrid)
    {
        int overtakeCount = 0;
        List<List<Point3d>> paths = footpathGrid.Values.ToList();
        int stepCount = (paths.Count > 0) ? paths.Min((List<Point3d> path) => path.Count) : 0;
        for (int i = 0; i < stepCount; i++)
        {
            // Agents are ranked by X at step i, keeping their original list position in Index so
            // their earlier points can be looked up.
            List<IndexXPair<int, double>> orderedAgents = paths.Select((List<Point3d> path, int index) => new IndexXPair<int, double>(index, path[i].X)).OrderBy((IndexXPair<int, double> pair) => pair.X).ToList();
            for (int j = 1; j < orderedAgents.Count; j++)
            {
                // Only neighbouring pairs in the new order are compared: if A goes from X 0 to 3
                // while B goes from 1 to 2, A now ranks after B but had smaller X before, so one
                // overtake is counted; over two steps the rate is 1/2 = 0.5.
                if (i > 0 && paths[orderedAgents[j].Index][i - 1].X < paths[orderedAgents[j - 1].Index][i - 1].X)
                {
                    overtakeCount++;
                }
            }
        }
        return (stepCount > 0) ? ((double)overtakeCount / stepCount) : 0.0;
    }

    /// <summary>
    /// Computed the same way as the stop-and-go frequency; only the threshold passed by the
    /// constructor differs.
    /// </summary>
    private static double ComputeCongestionDurationRatio(Dictionary<Tuple<int, int>, List<Point3d>> footpathGrid, double timeStep, double threshold)
    {
        int slowStepCount = 0;
        int stepCount = 0;
        foreach (KeyValuePair<Tuple<int, int>, List<Point3d>> item in footpathGrid)
        {
            List<Point3d> path = item.Value;
            for (int i = 1; i < path.Count; i++)
            {
                double speed = path[i - 1].DistanceTo(path[i]) / timeStep;
                if (speed < threshold)
                {
                    slowStepCount++;
                }
                stepCount++;
            }
        }
        if (stepCount <= 0)
        {
            return 0.0;
        }
        return (double)slowStepCount / stepCount;
    }
}
