/*
 * Static vector and weight helpers sharing no state: RepulsionVector pushes one point away from
 * another with a strength from CalculateDimension, and DecayWeight scales a value along a Gaussian
 * over steps.
 */
using System;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Eto.Forms;
using System.Text.Json;
using System.Linq;

namespace BellaNex.Domain.Common
{
    public class Melvofen_Formulas
    {
        internal static Rhino.Geometry.Vector3d ScaledDirection(Point3d start_p, Point3d end_p, double speed)
        {
            Vector3d dir = new(end_p.X - start_p.X, end_p.Y - start_p.Y, end_p.Z - start_p.Z);
            dir.Unitize();
            dir *= speed;
            return dir;
        }

        internal static Vector3d RepulsionVector(Point3d from, Point3d to, double strength, double radius)
        {
            var distance = from.DistanceTo(to);
            var dir = new Vector3d(from.X - to.X, from.Y - to.Y, from.Z - to.Z);
            dir.Unitize();
            // The direction runs from to toward from, so the result pushes from away from to.
            var dimension = CalculateDimension(distance, strength, radius);
            dir *= dimension;
            return dir;
        }

        internal static double DecayWeight(double value, int step)
        {
            var center = ConstantSource.d(50);
            var width = ConstantSource.d(51);
            // The exponent is zero at step == center, where the Gaussian peaks at 1.
            var exponent = -Math.Pow(step - center, 2) / (2 * Math.Pow(width, 2));
            var gaussian = Math.Exp(exponent);
            // The weight runs from d(3) far from center up to twice d(3) at center.
            var weight = ConstantSource.d(3) + ConstantSource.d(3) * gaussian;
            return value * weight;
        }

        /// <summary>
        /// The exponent is non-negative while dist &lt;= radius, so the cap yields strength. Beyond
        /// that it decays: dist = 2 * radius gives strength * e^-1, about 0.37 * strength.
        /// </summary>
        private static double CalculateDimension(double dist, double strength, double radius) => Math.Min(strength * Math.Exp((radius - dist) / radius), strength);
    }
}
