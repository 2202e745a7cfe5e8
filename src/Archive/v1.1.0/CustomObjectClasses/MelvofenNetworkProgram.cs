/*
 * Describes a network program as a name, a sociability value and range, a location, gate and
 * target flags, and an attributes-defaults object. Instances come from one of four constructors or
 * are copied with Clone or the copy constructor, which both copy every field and pass on the same
 * _AttributesDefaults value. Only the name, sociability, location and attributes defaults carry
 * PersistAttribute with PersistTarget.Always; the range and the two flags do not.
 */
using System;
using Rhino.Geometry;
using BellaNex.Archive.v1._1._0.DefaultParameters;

namespace BellaNex.Archive.v1._1._0.CustomObjectClasses
{
    public class Melvofen_Network_Program
    {
        [PersistAttribute(PersistTarget.Always)]
        internal string _Name;
        [PersistAttribute(PersistTarget.Always)]
        internal double _Sociability;
        [PersistAttribute(PersistTarget.Always)]
        internal Point3d _Location;
        [PersistAttribute(PersistTarget.Always)]
        internal Melvofen_Network_AttributesDefaults _AttributesDefaults;
        /// <summary>
        /// The constructors set this range, but nothing here derives _Sociability from it, so the
        /// four-argument constructor leaves _Sociability at 0.
        /// </summary>
        internal Interval SociabilityRange;
        internal bool IsGate;
        internal bool IsTarget;
        /// <summary>
        /// Leaves every field at its default; Clone uses it and then fills the fields through an
        /// object initializer.
        /// </summary>
        public Melvofen_Network_Program()
        {
            
        }
        public Melvofen_Network_Program(Melvofen_Network_Program program)
        {
            _Sociability = program._Sociability;
            _AttributesDefaults = program._AttributesDefaults;
            _Name = program._Name;
            SociabilityRange = program.SociabilityRange;
            _Location = program._Location;
            IsGate = program.IsGate;
            IsTarget = program.IsTarget;
        }
        public Melvofen_Network_Program(string name, Interval sociability, Point3d location, Melvofen_Network_AttributesDefaults attributesDefaults)
        {
            _AttributesDefaults = attributesDefaults;
            _Location = location;
            _Name = name;
            SociabilityRange = sociability;
        }
        internal Melvofen_Network_Program Clone()
        {
            Melvofen_Network_Program ca = new Melvofen_Network_Program
            {
                _Name = _Name,
                SociabilityRange = new Interval(SociabilityRange),
                _Sociability = _Sociability,
                _Location = new Point3d(_Location),
                IsGate = IsGate,
                IsTarget = IsTarget,
                _AttributesDefaults = _AttributesDefaults
            };
            return ca;
        }
        /// <summary>
        /// The text comes from TextLookup.j and uses no field, so it is the same for every
        /// instance.
        /// </summary>
        public override string ToString()
        {
            return TextLookup.j("", 61562);
        }

        [Obsolete("v1.0.2: Use the constructor with attributes defaults parameter instead.")]
        public Melvofen_Network_Program(string name, Interval sociability, Point3d location, bool gate, bool target, Melvofen_Network_AttributesDefaults attributesDefaults)
        {
            _AttributesDefaults = attributesDefaults;
            _Location = location;
            IsTarget = target;
            _Name = name;
            SociabilityRange = sociability;
            IsGate = gate;
        }
    }
}
