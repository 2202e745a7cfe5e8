/*
 * Holds the setting agents move in: a sociability value, a noise level, milieu defaults, program
 * lists and the input network curves. At construction, Bounds is grown to enclose every valid
 * input curve. BuildPathNetwork turns curves and per-curve speeds into a Melvofen_PathNetwork
 * whose nodes are end points rounded to three decimals. SampleCurvePoints resamples an agent's
 * breadcrumb route into steps sized from the agent's characteristics. SeedNoise draws a repeatable
 * noise level from the milieu's noise domain. BuildPathNetwork and SampleCurvePoints read none of
 * the instance's fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;

using BellaNex.Archive.v1._1._0.DefaultParameters;

namespace BellaNex.Archive.v1._1._0.CustomObjectClasses
{
    /// <summary>
    /// Describes the environment in which all agents are placed. 
    /// <br/>
    /// 
    /// </summary>
    public class Melvofen_Network_Environment
    {

        [CategoryTag(PersistMode.Always)]
        internal double _Sociability;

        /// <summary>
        /// Stays 0 until SeedNoise picks a value from _MilieuDefaults._NoiseDomain.
        /// </summary>
        [CategoryTag(PersistMode.Always)]
        internal double _NoiseLevel;

        [CategoryTag(PersistMode.Always)]
        internal Melvofen_Network_MilieuDefaults _MilieuDefaults;


        /// <summary>
        /// The parameterized constructors store the caller's list reference here, so later changes
        /// to that list show up in this field.
        /// </summary>
        [CategoryTag(PersistMode.Always)]
        internal List<Curve> _InputNetworkCurves = new List<Curve>();






        internal List<Melvofen_Network_Program> Programs = new List<Melvofen_Network_Program>();


        internal List<Melvofen_Network_Curve> NetworkCurves = new List<Melvofen_Network_Curve>();






        internal List<Curve> Curves = new List<Curve>();

        /// <summary>
        /// Starts empty, and the constructors grow it to enclose each qualifying curve's tight box;
        /// it stays empty when no curve qualifies.
        /// </summary>
        internal BoundingBox Bounds = BoundingBox.Empty;



        #region Constructors




        public Melvofen_Network_Environment()
        {
        }



        /// <summary>
        /// Initializes a new instance of the <see cref="Melvofen_Network_Environment"/> class.
        /// </summary>
        /// <param name="sociability">The sociability.</param>
        /// <param name="inputCurves">The input curves.</param>
        /// <param name="milieuDefaults">The milieu defaults.</param>
        public Melvofen_Network_Environment(double sociability, List<Curve> inputCurves, Melvofen_Network_MilieuDefaults milieuDefaults)
        {
            _Sociability = sociability;
            _InputNetworkCurves = inputCurves;
            _MilieuDefaults = milieuDefaults;

            // Null curves, invalid curves and curves whose bounding box is invalid are all
            // skipped, so none of them widens Bounds.
            foreach (var g in inputCurves)
                if (g is not null && (bool)g.IsValid)
                {
                    var bounds = g.GetBoundingBox(grow: false);
                    if (bounds.IsValid == true)
                        Bounds.Union(bounds);
                }
        }





        /// <summary>
        /// Does the same as the three-argument constructor, but also stores the given program list
        /// as Programs.
        /// </summary>
        public Melvofen_Network_Environment(double sociability, List<Curve> inputCurves, List<Melvofen_Network_Program> programs, Melvofen_Network_MilieuDefaults milieuDefaults)
        {
            _Sociability = sociability;
            _InputNetworkCurves = inputCurves;
            Programs = programs;
            _MilieuDefaults = milieuDefaults;

            foreach (var g in inputCurves)
                if (g is not null && (bool)g.IsValid)
                {
                    var bounds = g.GetBoundingBox(grow: false);
                    if (bounds.IsValid == true)
                        Bounds.Union(bounds);
                }
        }








        #endregion // Constructors






        /// <summary>
        /// Curve i takes its weight from speeds[i], so speeds needs at least as many entries as
        /// curves. Only end points are read: every input curve, whatever its shape, becomes a
        /// straight line between its rounded end points.
        /// </summary>
        internal Melvofen_PathNetwork BuildPathNetwork(List<Curve> curves, List<double> speeds)
        {
            var pathNetwork = new Melvofen_PathNetwork();
            pathNetwork.EdgeWeights = new Dictionary<Tuple<Point3d, Point3d>, double>();
            pathNetwork.Adjacency = new Dictionary<Point3d, List<Point3d>>();

            var crv_points = new List<Point3d>();
            var crv_curves = new List<Curve>();
            for (var i = 0; i < curves.Count; i++)
            {

                var from = curves[i].PointAtStart;
                var to = curves[i].PointAtEnd;
                var speed = speeds[i];
                var twoWay = speed == 0.0d;

                // Rounding to three decimals puts end points that agree to about 0.001 on the same
                // dictionary key: 2.00049 and 1.9996 both become 2.0, so touching curves share one
                // node.
                var ro_from = new Point3d(Math.Round(from.X, 3), Math.Round(from.Y, 3), Math.Round(from.Z, 3));
                var ro_to = new Point3d(Math.Round(to.X, 3), Math.Round(to.Y, 3), Math.Round(to.Z, 3));



                // A speed of exactly zero is stored as weight 1. AddEdge adds both directions
                // whatever the speed.
                if (twoWay)
                    speed = 1f;


                pathNetwork.AddEdge(ro_from, ro_to, speed);



                crv_points.Add(ro_from);
                crv_points.Add(ro_to);

                crv_curves.Add(new Line(ro_from, ro_to).ToNurbsCurve());
            }




            // Duplicates among the collected end points are removed within the active document's
            // absolute tolerance, so a node shared by several curves appears once.
            pathNetwork._PathNetworkPoints = Point3d.CullDuplicates(crv_points, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance).ToList();


            pathNetwork._PathNetworkCurves = crv_curves;





            return pathNetwork;
        }







        /// <summary>
        /// Needs at least one breadcrumb, because the last breadcrumb is always appended at the
        /// end.
        /// </summary>
        internal static List<Point3d> SampleCurvePoints(Melvofen_Network_AgentInstance mindoTarget, List<Point3d> _PolylineRouteBreadcrumbs)
        {
            var outPoints = new List<Point3d>();
            // Target spacing between sampled points, derived from the agent's base velocity and
            // age.
            var agentStepSize = Melvofen_Formulas.ComputeDecayFactor(mindoTarget._Characteristics._BaseVelocity, mindoTarget._Characteristics._Age);

            for (var i = 0; i < _PolylineRouteBreadcrumbs.Count - 1; i++)
            {
                var temp_line = new Line(_PolylineRouteBreadcrumbs[i], _PolylineRouteBreadcrumbs[i + 1]);
                Curve temp_line_curve;

                if (temp_line != null)
                    temp_line_curve = temp_line.ToNurbsCurve();
                else continue;


                // Each segment adds its start point followed by its interior division points. A
                // segment's end point arrives as the next segment's start, or through the final
                // append.
                outPoints.Add(_PolylineRouteBreadcrumbs[i]);

                // The part count is length over step, rounded. A 10-unit segment with step 3 gives
                // 3 parts, and DivideByCount without ends yields 2 interior points, near 3.33 and
                // 6.67. A segment shorter than half a step gives 0 parts and adds only its start.
                var _DivisionCount = (int)Math.Round(temp_line_curve.GetLength() / agentStepSize);
                if (_DivisionCount > 0)
                {
                    var _IntervalList = temp_line_curve.DivideByCount(_DivisionCount, false);
                    if (_IntervalList != null)
                    {

                        foreach (var d in _IntervalList)
                        {
                            var temp_point = temp_line_curve.PointAt(d);
                            outPoints.Add(temp_point);
                        }
                    }



                }
            }
            outPoints.Add(_PolylineRouteBreadcrumbs[_PolylineRouteBreadcrumbs.Count - 1]);

            return outPoints;
        }















        internal void SeedNoise(int randomSeedNumber)
        {
            // Seeding System.Random makes the result repeatable: the same seed and domain always
            // give the same noise level.
            Random temp_random = new Random(randomSeedNumber);
            // ParameterAt maps the 0–1 draw linearly into the domain, so a draw of 0.5 in a domain
            // from 0.2 to 0.6 gives 0.4.
            _NoiseLevel = _MilieuDefaults._NoiseDomain.ParameterAt(temp_random.NextDouble());
        }










        public override string ToString()
        {
            return "Melvofen Network Environment";
        }
    }
}
