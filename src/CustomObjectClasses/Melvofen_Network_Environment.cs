using System;
using System.Collections.Generic;
using BellaNex.Constructors.Gooey;
using BellaNex.DefaultParameters;
using BellaNex.UIUX;
using Rhino.Geometry;

namespace BellaNex.CustomObjectClasses
{
    /// <summary>
    /// Represents the NetworkEnvironment in the Melvofen.PedSim.Network Add-On. NetworkEnvironment encapsulates different curves that
    /// correspond to the various functions that the network provides.
    /// </summary>
    public class Melvofen_Network_Environment
    {
        #region Inputs

        internal double _Sociability;

        internal List<Curve> _InputNetworkCurves = new List<Curve>();


        [Melvofen_Optimization_DisplayName("[Qty] Environment Noise")]
        [Melvofen_Optimization_Category("01 Environment Attributes")]
        internal double _NoiseLevel;

        internal Melvofen_Network_MilieuDefaults _MilieuDefaults;

        #endregion

        #region Outputs

        internal List<Melvofen_Network_Program> _NetworkPrograms = new List<Melvofen_Network_Program>();
        internal List<Melvofen_Network_Curve> _NetworkCurves = new List<Melvofen_Network_Curve>();

        internal List<Curve> _AllNetworkCurves = new List<Curve>();
        internal BoundingBox _BoundingBox = BoundingBox.Empty;

        #endregion


        /// <summary>
        /// Constructs a new instance of the Melvofen_Network_Environment() with default parameters.
        /// </summary>
        /// <returns>A new instance of Melvofen_Network_Environment().</returns>
        public Melvofen_Network_Environment()
        {
        }

        /// <summary>
        /// Initializes a new instance of the NetworkEnvironment class without programs.
        /// </summary>
        /// <param name="sociability">The sociability of the NetworkEnvironment.</param>
        /// <param name="inputCurves">The input curves for the NetworkEnvironment.</param>
        /// <param name="milieuDefaults">The default parameters for the Milieu.</param>
        /// <returns>
        /// A new instance of the NetworkEnvironment class.
        /// </returns>
        public Melvofen_Network_Environment(double sociability, List<Curve> inputCurves, Melvofen_Network_MilieuDefaults milieuDefaults)
        {
            _Sociability = sociability;
            _InputNetworkCurves = inputCurves;
            _MilieuDefaults = milieuDefaults;

            _BoundingBox = BoundingBox.Empty;
            foreach (Curve curve in inputCurves)
            {
                if (curve is null) continue;
                if (!curve.IsValid) continue;
                BoundingBox curveBox = curve.GetBoundingBox(false);
                if (curveBox.IsValid) _BoundingBox.Union(curveBox);
            }
        }

        /// <summary>
        /// Initializes a new instance of the NetworkEnvironment class.
        /// </summary>
        /// <param name="sociability">The sociability of the NetworkEnvironment.</param>
        /// <param name="inputCurves">The input curves for the NetworkEnvironment.</param>
        /// <param name="programs">The programs associated with the network cvurves.</param>
        /// <param name="milieuDefaults">The default parameters for the Milieu.</param>
        /// <returns>
        /// A new instance of the NetworkEnvironment class.
        /// </returns>
        public Melvofen_Network_Environment(double sociability, List<Curve> inputCurves, List<Melvofen_Network_Program> programs, Melvofen_Network_MilieuDefaults milieuDefaults)
        {
            _Sociability = sociability;
            _InputNetworkCurves = inputCurves;
            _NetworkPrograms = programs;
            _MilieuDefaults = milieuDefaults;
            
            _BoundingBox = BoundingBox.Empty;
            foreach (Curve curve in inputCurves)
            {
                if (curve is null) continue;
                if (!curve.IsValid) continue;
                BoundingBox curveBox = curve.GetBoundingBox(false);
                if (curveBox.IsValid) _BoundingBox.Union(curveBox);
            }
        }

        /// <summary>
        /// Extracts the individual agent movement paths from the provided line collection, stores the points and curves as a new Melvofen Path Network.
        /// </summary>
        /// <param name="lines">Line collection.</param>
        /// <param name="scores">Collection of weights, indicating the usefulness of each movement path to the flow of agents. </param>
        /// <returns>
        /// A new Melvofen_PathNetwork instance containing the processed path network data, including network points and curves.
        /// </returns>
        internal Melvofen_PathNetwork ConstructPathNetwork(List<Curve> lines, List<double> scores)
        {
            // Instantiate a Path Network object and class-level variables to be outputted.
            Melvofen_PathNetwork pathNetwork = new Melvofen_PathNetwork();
            pathNetwork._PathNetworkWeights = new Dictionary<Tuple<Point3d, Point3d>, double>();
            pathNetwork._PathNetworkConnectivity = new Dictionary<Point3d, List<Point3d>>();
            List<Point3d> points = new List<Point3d>();
            List<Curve> results = new List<Curve>();
            double minimum;

            for (int i = 0; i < lines.Count; i++)
            {
                // Round the line endpoints to four decimals.
                Point3d end = lines[i].PointAtEnd;
                Point3d start = lines[i].PointAtStart;
                Point3d roundedEnd = new Point3d(Math.Round(end.X, 4), Math.Round(end.Y, 4), Math.Round(end.Z, 4));
                Point3d roundedStart = new Point3d(Math.Round(start.X, 4), Math.Round(start.Y, 4), Math.Round(start.Z, 4));

                // If there is a weight provided...
                double weight = scores[i];
                if (weight != 0.0) minimum = weight;
                else minimum = 0.001342;

                // Store a dictionary that contains the connectivity of each point within the network.
                pathNetwork.AddToDictionary(roundedStart, roundedEnd, minimum);

                // Store the rounded points and curves of the input line.
                points.Add(roundedStart);
                points.Add(roundedEnd);
                results.Add(new Line(roundedStart, roundedEnd).ToNurbsCurve());
            }

            // Cull the duplicate points, and assign the points and curves to the Melvofen Path Network instance.
            double tolerance = Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            pathNetwork._PathNetworkPoints = new List<Point3d>(Point3d.CullDuplicates(points, 0.0001342));
            pathNetwork._PathNetworkCurves = results;

            // return the Melvofen_PathNetwork that contains the points.
            return pathNetwork;
        }

        /// <summary>
        /// Subdivides NetworkCurve instances to achieve optimal agent density.
        /// </summary>
        /// <returns>The subdivided spatial points, in which the distance between points accommodates a given density.</returns>
        internal static List<Point3d> SubdivideNetworkCurves(Melvofen_Network_AgentInstance agent, List<Point3d> breakPoints)
        {
            List<Point3d> subdivisionPoints = new List<Point3d>();

            // Retrieve the comfortable density of the agent.
            double density = Melvofen_Formulas.EffectiveDensity(agent._Characteristics._BaseVelocity, agent._Characteristics._Age);

            // For each Point3d along the breakpoints...
            for (int i = 0; i < breakPoints.Count - 1; i++)
            {
                // Add the start point of the segment.
                subdivisionPoints.Add(breakPoints[i]);

                // Construct a line, and convert it to a NURBS curve.
                Line seg = new Line(breakPoints[i], breakPoints[i + 1]);
                Curve breakSegment = seg.ToNurbsCurve();

                // Sift out all of the degenerate curves.
                if (breakSegment is null) continue;

                // Subdivide the line segment according to the comfortable density.
                int segments = (int)Math.Round(breakSegment.GetLength() / density);
                if (segments <= 0) continue;
                var values = breakSegment.DivideByCount(segments, false);
                if (values is null) continue;
                foreach (double val in values)
                {
                    Point3d point = breakSegment.PointAt(val);
                    subdivisionPoints.Add(point);
                }
            }
            
            // Add the last point to the list of points.
            subdivisionPoints.Add(breakPoints[breakPoints.Count - 1]);
            return subdivisionPoints;
        }

        /// <summary>
        /// Randomizes the noise level.
        /// </summary>
        internal void RandomizeNetworkParameters(int seed)
        {
            Random randomizer;

            // Initialize the randomizer with the provided seed.
            randomizer = new Random(seed);

            // Randomize the noise level based on the noise domain.
            _NoiseLevel = _MilieuDefaults._NoiseDomain.ParameterAt(randomizer.NextDouble());
            
            return;
        }
        
        public override string ToString()
        {
            return "";
        }
    }
}
