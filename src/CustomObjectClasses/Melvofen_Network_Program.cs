/*
 * Describes a named program point in the network: its location, a sociability interval, a single
 * sociability value, gate and target flags, and shared attribute defaults. Instances are copied
 * either with the copy constructor or with Duplicatee, and both carry over every field.
 */
using Rhino.Geometry;

using System;
using BellaNex.DefaultParameters;

namespace BellaNex.CustomObjectClasses
{
    public class Melvofen_Network_Program
    {
        internal string _Name;
        internal Interval _SociabilityRange;
        internal double _Sociability;
        internal Point3d _Location;
        internal bool _Gate;
        internal bool _Target;
        internal Melvofen_Network_AttributesDefaults _AttributesDefaults;
        public Melvofen_Network_Program()
        { }
        public Melvofen_Network_Program(Melvofen_Network_Program program)
        {
            _Name = program._Name;
            _SociabilityRange = program._SociabilityRange;
            _Sociability = program._Sociability;
            _Location = program._Location;
            _Gate = program._Gate;
            _Target = program._Target;
            _AttributesDefaults = program._AttributesDefaults;
        }
        /// <summary>
        /// Leaves _Sociability at 0 and _Gate and _Target at false; of the value-taking
        /// constructors, only the obsolete overload sets the two flags.
        /// </summary>
        public Melvofen_Network_Program(string name, Interval sociability, Point3d location, Melvofen_Network_AttributesDefaults attributesDefaults)
        {
            _Name = name;
            _SociabilityRange = sociability;
            _Location = location;
            _AttributesDefaults = attributesDefaults;
        }
        internal Melvofen_Network_Program Duplicatee()
        {
            // Interval and Point3d are structs, so the new ones hold the same values independently
            // of the source; _AttributesDefaults is passed along as is.
            Melvofen_Network_Program networkData = new Melvofen_Network_Program()
            {
                _Name = this._Name,
                _SociabilityRange = new Interval(this._SociabilityRange),
                _Sociability = this._Sociability,
                _Location = new Point3d(this._Location),
                _Gate = this._Gate,
                _Target = this._Target,
                _AttributesDefaults = this._AttributesDefaults
            };
            return networkData;
        }
        public override string ToString()
        {
            string output = @"";
            return output;
        }
        [Obsolete("v1.0.2: Use the constructor with attributes defaults parameter instead.")]
        public Melvofen_Network_Program(string name, Interval sociability, Point3d location, bool gate, bool target, Melvofen_Network_AttributesDefaults attributesDefaults)
        {
            _Name = name;
            _SociabilityRange = sociability;
            _Location = location;
            _Gate = gate;
            _Target = target;
            _AttributesDefaults = attributesDefaults;
        }

    }
}
