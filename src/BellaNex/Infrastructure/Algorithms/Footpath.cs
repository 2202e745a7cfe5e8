using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Rhino.Geometry;

namespace BellaNex.Infrastructure.Algorithms;

public class Footpath
{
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

    private static double ComputeAverageSpeed(Dictionary<Tuple<int, int>, List<Point3d>> footpathGrid, double timeStep)
    {
        double num = default(double);
        int num2 = default(int);
        foreach (KeyValuePair<Tuple<int, int>, List<Point3d>> item in footpathGrid)
        {
            List<Point3d> value = item.Value;
            int num3 = 1;
            while (num3 < value.Count)
            {
                double num4 = value[num3 - 1].DistanceTo(value[num3]);
                double num5 = num4 / timeStep;
                num += num5;
                num2++;
                num3++;
            }
        }
        if (num2 <= 0)
        {
            return 0.0;
        }
        return num / (double)num2;
    }

    private static double ComputeSpeedVariance(Dictionary<Tuple<int, int>, List<Point3d>> footpathGrid, double timeStep)
    {
        List<double> list = new List<double>();
        foreach (KeyValuePair<Tuple<int, int>, List<Point3d>> item in footpathGrid)
        {
            List<Point3d> value = item.Value;
            int num = 1;
            while (num < value.Count)
            {
                double item2 = value[num - 1].DistanceTo(value[num]) / timeStep;
                list.Add(item2);
                num++;
            }
        }
        if (list.Count == 0)
        {
            return 0.0;
        }
        double num2 = list.Average();
        double num3 = 0.0;
        foreach (double item3 in list)
        {
            num3 += (item3 - num2) * (item3 - num2);
        }
        return num3 / (double)list.Count;
    }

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
        int num = 0;
        int num2 = 0;
        foreach (KeyValuePair<Tuple<int, int>, List<Point3d>> item in footpathGrid)
        {
            List<Point3d> value = item.Value;
            if (value.Count < 4)
            {
                continue;
            }
            Point3d point3d = value[value.Count - 1];
            double num3 = point3d.X - value[0].X;
            if (num3 >= 0.0)
            {
                num++;
            }
            else
            {
                num2++;
            }
        }
        if (num + num2 != 0)
        {
            return (double)Math.Min(num, num2) / (double)(num + num2);
        }
        return 0.0;
    }

    private static double ComputeStopAndGoFrequency(Dictionary<Tuple<int, int>, List<Point3d>> footpathGrid, double timeStep, double threshold = 0.2)
    {
        int num = 0;
        int num2 = 0;
        foreach (KeyValuePair<Tuple<int, int>, List<Point3d>> item in footpathGrid)
        {
            List<Point3d> value = item.Value;
            for (int i = 1; i < value.Count; i++)
            {
                Point3d point3d = value[i - 1];
                double num3 = point3d.DistanceTo(value[i]) / timeStep;
                if (num3 < threshold)
                {
                    num++;
                }
                num2++;
            }
        }
        if (num2 <= 0)
        {
            return 0.0;
        }
        return (double)num / (double)num2;
    }

    private static double ComputeOvertakeRate(Dictionary<Tuple<int, int>, List<Point3d>> footpathGrid)
    {
        int num = default(int);
        List<List<Point3d>> list = footpathGrid.Values.ToList();
        int num3 = (list.Count > 0) ? list.Min((List<Point3d> path) => path.Count) : 0;
        for (int i = 0; i < num3; i++)
        {
            IEnumerable<IndexXPair<int, double>> orderedAgents = list.Select((List<Point3d> path, int index) => new IndexXPair<int, double>(index, path[i].X)).OrderBy((IndexXPair<int, double> pair) => pair.X);
            List<IndexXPair<int, double>> list2 = orderedAgents.ToList();
            for (int j = 1; j < list2.Count; j++)
            {
                if (i > 0 && list[list2[j].Index][i - 1].X < list[list2[j - 1].Index][i - 1].X)
                {
                    num++;
                }
            }
        }
        return (num3 > 0) ? ((double)num / (double)num3) : 0.0;
    }

    private static double ComputeCongestionDurationRatio(Dictionary<Tuple<int, int>, List<Point3d>> footpathGrid, double timeStep, double threshold)
    {
        int num = 0;
        int num2 = 0;
        foreach (KeyValuePair<Tuple<int, int>, List<Point3d>> item in footpathGrid)
        {
            List<Point3d> value = item.Value;
            for (int i = 1; i < value.Count; i++)
            {
                Point3d point3d = value[i - 1];
                double num3 = point3d.DistanceTo(value[i]) / timeStep;
                if (num3 < threshold)
                {
                    num++;
                }
                num2++;
            }
        }
        if (num2 <= 0)
        {
            return 0.0;
        }
        return (double)num / (double)num2;
    }
}
