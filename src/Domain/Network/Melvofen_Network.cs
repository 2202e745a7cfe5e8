/*
 * Builds a network environment from input curves. It stores sociability, milieu defaults, rulesets
 * and external data, and grows a bounding box over the valid curves. BuildPathNetwork turns curves
 * into a graph keyed by rounded endpoints, with one weight per curve. SamplePathPoints resamples a
 * polyline path into steps sized by an agent's velocity. Duplicate copies the environment, with
 * new curves, rulesets, programs and network curve geometry. Melvofen_Network_Curve pairs geometry
 * with an agent count and a color, and caches that color as ARGB.
 */
using BellaNex.Domain.Common;
using BellaNex.Defaults.Network;
using BellaNex.Infrastructure.Serialization;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BellaNex.Domain.Network
{
    /// <summary>
    /// Environment built from network curves.
    /// Holds sociability, noise level, rulesets, external data and the bounds of the input curves.
    /// </summary>
    public class Melvofen_Network_Environment
    {
        [FieldKey(PersistMode2.Default2)]
        internal double _Sociability;
        [FieldKey(PersistMode2.Default2)]
        internal double _NoiseLevel;
        [FieldKey(PersistMode2.Default2)]
        internal Melvofen_Network_MilieuDefaults _MilieuDefaults;
        [FieldKey(PersistMode2.Default2)]
        internal List<Curve> _InputNetworkCurves = new List<Curve>();
        [FieldKey(PersistMode2.Default2)]
        internal List<Melvofen_Ruleset> _Rulesets = new List<Melvofen_Ruleset>();
        [FieldKey(PersistMode2.Default2)]
        internal List<Melvofen_ExternalData> _ExternalData = new List<Melvofen_ExternalData>();
        internal List<Melvofen_Network_Program> Programs = new List<Melvofen_Network_Program>();
        internal List<Melvofen_Network_Curve> NetworkCurves = new List<Melvofen_Network_Curve>();
        internal List<Curve> CurveCache = new List<Curve>();
        /// <summary>
        /// Bounds is a field, not a property, so the mutating BoundingBox.Union calls in the
        /// constructors update it in place. If it became a property, those calls would change only
        /// a copy.
        /// </summary>
        internal BoundingBox Bounds = BoundingBox.Empty;

        /// <summary>
        /// This constructor leaves the lists at their empty initializers and Bounds empty.
        /// _MilieuDefaults is set only by the other constructors or by direct assignment, as
        /// Duplicate does.
        /// </summary>
        public Melvofen_Network_Environment()
        {
            // SERIALIZER CONSTRUCTOR
        }

        public Melvofen_Network_Environment(double sociability, List<Curve> inputCurves, Melvofen_Network_MilieuDefaults? milieuDefaults, List<Melvofen_Ruleset>? rulesets = null, List<Melvofen_ExternalData>? externalData = null)
        {
            _Sociability = sociability;
            // The caller's list is kept by reference, so later changes to it show here. A null
            // list makes the foreach below throw.
            _InputNetworkCurves = inputCurves;
            _MilieuDefaults = milieuDefaults ?? new Melvofen_Network_MilieuDefaults();
            _Rulesets = rulesets ?? new List<Melvofen_Ruleset>();
            _ExternalData = externalData ?? new List<Melvofen_ExternalData>();
            Bounds = BoundingBox.Empty;

            foreach (Curve curve in inputCurves)
            {
                // Skipped curves still stay in _InputNetworkCurves; only the bounds ignore them.
                if (curve is null || curve.IsValid == false)
                {
                    continue; // Skip null or invalid curves
                }

                // Compute bounding box of each curve
                BoundingBox curveBounds = curve.GetBoundingBox(false);

                // Union with the accumulated bounds
                if (curveBounds.IsValid)
                {
                    Bounds.Union(curveBounds);
                }
            }
        }

        /// <summary>
        /// Same as the constructor above, but it also keeps the caller's programs list by
        /// reference.
        /// </summary>
        public Melvofen_Network_Environment(double sociability, List<Curve> inputCurves, List<Melvofen_Network_Program> programs, Melvofen_Network_MilieuDefaults? milieuDefaults, List<Melvofen_Ruleset>? rulesets = null, List<Melvofen_ExternalData>? externalData = null)
        {
            _Sociability = sociability;
            _InputNetworkCurves = inputCurves;
            Programs = programs;
            _MilieuDefaults = milieuDefaults ?? new Melvofen_Network_MilieuDefaults();
            _Rulesets = rulesets ?? new List<Melvofen_Ruleset>();
            _ExternalData = externalData ?? new List<Melvofen_ExternalData>();
            Bounds = BoundingBox.Empty;

            foreach (Curve curve in inputCurves)
            {
                if (curve is null || curve.IsValid == false)
                {
                    continue; // Skip null or invalid curves
                }

                // Compute bounding box of each curve
                BoundingBox curveBounds = curve.GetBoundingBox(false);

                // Union with the accumulated bounds
                if (curveBounds.IsValid)
                {
                    Bounds.Union(curveBounds);
                }
            }
        }

        /// <summary>
        /// Curve i is paired with maxCurveLengths[i] as its edge weight. Null lists or lists of
        /// unequal length return the empty network without reading any curve.
        /// </summary>
        internal Melvofen_PathNetwork BuildPathNetwork(List<Curve> inputCurves, List<double> maxCurveLengths)
        {
            Melvofen_PathNetwork network = new Melvofen_PathNetwork
            {
                Adjacency = new Dictionary<Point3d, List<Point3d>>(),
                EdgeLengths = new Dictionary<Tuple<Point3d, Point3d>, double>()
            };

            if (inputCurves is null || maxCurveLengths is null || inputCurves.Count != maxCurveLengths.Count)
                return network;

            // Use a list and then cull duplicates
            List<Point3d> rawNetworkPoints = new List<Point3d>();
            List<Curve> pathNetworkCurves = new List<Curve>();

            for (int i = 0; i < inputCurves.Count; i++)
            {
                Curve crv = inputCurves[i];
                if (crv is null || crv.IsValid == false)
                {
                    continue;
                }

                Point3d p0 = crv.PointAtStart;
                Point3d p1 = crv.PointAtEnd;

                // Round Point3Ds for use as keys
                Point3d key1 = new Point3d(Math.Round(p0.X, 10), Math.Round(p0.Y, 10), Math.Round(p0.Z, 10));
                Point3d key2 = new Point3d(Math.Round(p1.X, 10), Math.Round(p1.Y, 10), Math.Round(p1.Z, 10));

                double maxLength = maxCurveLengths[i];

                // A zero edge weight falls back to a small minimum
                if (maxLength == 0.0)
                    maxLength = 0.1;

                network.AddEdge(key1, key2, maxLength);

                // Add to both point collection and curve collection
                rawNetworkPoints.Add(key1);
                // The stored path curve is a straight line between the rounded endpoints, not the
                // shape of the input curve.
                pathNetworkCurves.Add(new Line(key1, key2).ToNurbsCurve());
                rawNetworkPoints.Add(key2);
            }

            // Set the collections once after processing all curves
            network._PathNetworkPoints = Point3d.CullDuplicates(rawNetworkPoints, 1e-10).ToList();
            network._PathNetworkCurves = pathNetworkCurves;

            return network;
        }

        /// <summary>
        /// This returns the path with each segment split into about distance/velocity steps. Each
        /// original vertex is kept once, and the last vertex closes the list.
        /// </summary>
        internal static List<Point3d> SamplePathPoints(Melvofen_Network_AgentInstance agent, List<Point3d> pathPoints)
        {
            if (pathPoints is null || pathPoints.Count == 0)
            {
                return new List<Point3d>();
            }

            // A single point is returned as it is, before the agent's velocity is read.
            if (pathPoints.Count == 1)
            {
                return new List<Point3d>(1) { pathPoints[0] };
            }

            double agentVelocity = Melvofen_Formulas.DecayWeight(agent._Characteristics._BaseVelocity, agent._Characteristics._Age);

            // The 0.1 floor stops the division below from making zero or huge step counts when the
            // decayed velocity is near or below zero.
            agentVelocity = Math.Max(agentVelocity, 0.1);

            agentVelocity = ResponseCalculator.ScaleByWeight(agentVelocity, agent._Characteristics.Margin);

            int n = pathPoints.Count - 1;

            // The count starts at 1 for the final point. Segments that round to 0 steps still
            // count 1, because their start point is added anyway.
            int totalNPointsM1 = 1;
            int[] subpathLengths = new int[n];

            for (int i = 0; i < n; i++)
            {
                Point3d p1 = pathPoints[i];

                // Math.Round uses banker's rounding. A 2.5-long segment at velocity 1 gives 2
                // steps, so the output holds p0 and its midpoint (t = 0.5).
                int numPts = (int)System.Math.Round(p1.DistanceTo(pathPoints[i + 1]) / agentVelocity);

                subpathLengths[i] = numPts;

                totalNPointsM1 += System.Math.Max(numPts, 1);
            }

            var positions = new List<Point3d>(totalNPointsM1);

            for (int i = 0; i < n; i++)
            {
                var grd = subpathLengths[i];
                var p0 = pathPoints[i];
                var p1 = pathPoints[i + 1];
                positions.Add(p0);
                // When grd is 0 or 1 this loop adds nothing, and only p0 stands for the segment.
                for (int j = 1; j < grd; j++)
                {
                    double t = (double)j / (double)grd;

                    positions.Add(_Lerp_Points(p0, p1, t));
                }
            }

            // Inner vertices were added as segment starts, so only the final vertex is appended
            // here.
            positions.Add(pathPoints[n]);

            return positions;
        }

        /// <summary>
        /// Percent 0 gives src and 1 gives dest. Values outside 0 to 1 are not clamped and
        /// extrapolate along the line.
        /// </summary>
        private static Point3d _Lerp_Points(Point3d src, Point3d dest, double percent)
        {
            Point3d lerped;

            lerped = new Point3d(
                    src.X + (dest.X - src.X) * percent,
                    src.Y + (dest.Y - src.Y) * percent,
                    src.Z + (dest.Z - src.Z) * percent
                );

            return lerped;
        }

        internal void SetNoiseLevel(int agentCount)
        {
            // This reads _MilieuDefaults, which both curve constructors always set, including the
            // fallback default.
            _NoiseLevel = DataHandling.SampleInterval(_MilieuDefaults._NoiseDomain, agentCount);
        }

        /// <summary>
        /// Creates a copy with its own curves, rulesets and programs.
        /// </summary>
        internal Melvofen_Network_Environment Duplicate()
        {
            // Bounds is copied rather than recomputed. The ?. calls keep null curves and rulesets
            // as null entries. _ExternalData and CurveCache get new lists that hold the same
            // entries. Network curves are rebuilt through their constructor, so copies recompute
            // ArgbColor from Color and start with LinkIndex -1.
            Melvofen_Network_Environment copy = new Melvofen_Network_Environment
            {
                _Sociability = _Sociability,
                _NoiseLevel = _NoiseLevel,
                _MilieuDefaults = _MilieuDefaults,
                _InputNetworkCurves = _InputNetworkCurves.Select(curve => curve?.DuplicateCurve()).ToList(),
                _Rulesets = _Rulesets.Select(ruleset => ruleset?.Clone()).ToList(),
                _ExternalData = new List<Melvofen_ExternalData>(_ExternalData),
                Programs = Programs.Select(program => program.Clone()).ToList(),
                NetworkCurves = NetworkCurves.Select(curve => new Melvofen_Network_Curve(curve.Geometry?.DuplicateCurve(), curve.AgentCount, curve.Color)).ToList(),
                CurveCache = new List<Curve>(CurveCache),
                Bounds = Bounds
            };
            return copy;
        }

        /// <summary>
        /// Returns a string representation of the Melvofen_Network_Environment.
        /// </summary>
        public override string ToString()
        {
            return string.Empty;
        }
    }

    public class Melvofen_Network_Curve
    {
        internal Curve Geometry;
        internal int AgentCount;
        internal System.Drawing.Color Color;
        /// <summary>
        /// This is the ARGB value of Color taken at construction. Assigning Color later does not
        /// update it.
        /// </summary>
        internal int ArgbColor;
        /// <summary>
        /// The value -1 is the starting value each new instance has until something assigns a link.
        /// </summary>
        internal int LinkIndex = -1;

        public Melvofen_Network_Curve(Curve curve, int agentCount, System.Drawing.Color color)
        {
            Geometry = curve;
            Color = color;
            ArgbColor = color.ToArgb();
            AgentCount = agentCount;
        }
    }
}
