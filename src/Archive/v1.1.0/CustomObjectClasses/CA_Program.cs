/*
 * Models one program entry: a name, a sociability range and value, a location point with the
 * geometry it came from, and a shared defaults object. The constructors turn a point, curve or
 * brep input into that location through GetLocation, which fills both the point and the geometry.
 * Fields tagged Persist are saved, while the range, flags and rank are not. Clone builds an
 * independent copy for further processing.
 */
using System;

using Grasshopper.Kernel.Types;

using Rhino.Geometry;

using BellaNex.Archive.v1._1._0.DefaultParameters;

namespace BellaNex.Archive.v1._1._0.CustomObjectClasses
{
    public class Melvofen_CA_Program
    {
        [Persist(PersistTarget.Always)]
        internal string _Name;
        [Persist(PersistTarget.Always)]
        internal double _Sociability;
        [Persist(PersistTarget.Always)]
        internal Point3d _Location;
        [Persist(PersistTarget.Always)]
        internal GeometryBase _LocationGeometry;

        [Persist(PersistTarget.Always)]
        internal Melvofen_CA_AttributesDefaults _AttributesDefaults;

        internal Interval SociabilityRange;
        internal bool Gate;
        internal bool Target;

        /// <summary>
        /// Minus one marks an entry with no rank yet; Clone does not copy Rank, so every copy
        /// starts at -1.
        /// </summary>
        internal int Rank = -1;

        public Melvofen_CA_Program() { }

        public Melvofen_CA_Program(
            string name,
            Interval sociability,
            IGH_Goo location,
            Melvofen_CA_AttributesDefaults attributesDefaults)
        {
            // _Sociability is not set here and stays 0 until assigned elsewhere.
            _Name = name;
            this.SociabilityRange = sociability;
            _Location = GetLocation(location, out _LocationGeometry);
            _AttributesDefaults = attributesDefaults;
        }

        [Obsolete("v1.0.2: Use the constructor with attributes defaults parameter instead.")]
        public Melvofen_CA_Program(
            string name,
            Interval sociability,
            IGH_Goo location,
            bool gate,
            bool target,
            Melvofen_CA_AttributesDefaults attributesDefaults)
        {
            _Name = name;
            this.SociabilityRange = sociability;
            _Location = GetLocation(location, out _LocationGeometry);
            this.Gate = gate;
            this.Target = target;
            _AttributesDefaults = attributesDefaults;
        }

        /// <summary>
        /// Tries the input as a point, then a curve, then a brep. A point keeps its own coordinates
        /// and is wrapped in a new Point geometry, while curves and breps use the centroid from
        /// CurveGeometry and keep their own geometry. A null or other input fails every cast and
        /// throws ArgumentException.
        /// </summary>
        private Point3d GetLocation(IGH_Goo gooloc, out GeometryBase locgeom)
        {
            GH_Point locp = gooloc as GH_Point;
            IGH_Goo cand = gooloc;

            if (locp == null)
            {
                GH_Curve locc = cand as GH_Curve;

                if (locc == null)
                {
                    GH_Brep locb = cand as GH_Brep;

                    if (locb == null) throw new ArgumentException("0x4201");

                    Point3d locreturn = CurveGeometry.BrepCentroid(locb.Value);
                    locgeom = locb.Value;

                    return locreturn;
                }
                else
                {
                    Point3d locreturn = CurveGeometry.CurveCentroid(locc.Value);
                    locgeom = locc.Value;
                    return locreturn;
                }

            }
            else
            {
                Point3d locreturn = locp.Value;
                locgeom = new Point(locp.Value);

                return locreturn;
            }
        }

        /// <summary>
        /// The interval and point are structs, so they copy by value, and the geometry is
        /// duplicated. The defaults object stays shared by reference between original and copy.
        /// </summary>
        internal Melvofen_CA_Program Clone()
        {
            Melvofen_CA_Program dup = new Melvofen_CA_Program()
            {
                _Name = this._Name,
                SociabilityRange = new Interval(SociabilityRange),
                _Sociability = this._Sociability,
                _Location = new Point3d(_Location),
                _LocationGeometry = _LocationGeometry?.Duplicate(),
                Gate = this.Gate,
                Target = this.Target,
                _AttributesDefaults = _AttributesDefaults,
            };
            return dup;
        }


        public override string ToString()
        {
            // A null name gives an empty string.
            return $"{_Name}";
        }
    }

}
