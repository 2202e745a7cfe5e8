/*
 * Describes one walkable-surface program: its name, location, attribute defaults, a range it may
 * be sociable within, and gate and target flags. SampleSociability turns the range into one
 * concrete _Sociability value, so SociabilityRange must be set before it is called. Clone gives a
 * shallow copy, which can then be sampled with its own seed.
 */
using Rhino.Geometry.Intersect;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using System.Windows.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using BellaNex.Archive.v1._1._0.DefaultParameters;

namespace BellaNex.Archive.v1._1._0.CustomObjectClasses
{
    public class Melvofen_Physics_Program
    {
        #region Properties (Global)

        [CategoryTag(PersistMode.Always)]
        internal String _Name;

        [CategoryTag(PersistMode.Always)]
        internal double _Sociability;

        [CategoryTag(PersistMode.Always)]
        internal Point3d _Location;

        [CategoryTag(PersistMode.Always)]
        internal Melvofen_Physics_AttributesDefaults _AttributesDefaults;
        #endregion

        #region Properties (Method Specific)

        // Properties related to the Walkable Surface
        internal Interval SociabilityRange;

        // Properties related to the Gate
        internal Boolean GateEnabled;

        // Properties related to the Target
        internal Boolean IsTarget;

        #endregion

        #region Constructors

        [Obsolete("v1.0.2: Use the constructor with attributes defaults parameter instead.")]
        public Melvofen_Physics_Program(string name, Interval sociability, 
            Point3d location, 
            bool gate, 
            bool target,
            Melvofen_Physics_AttributesDefaults attributesDefaults)
        {
            _Name = name;
            SociabilityRange = sociability;
            _Location = location;
            GateEnabled = gate;
            IsTarget = target;
            _AttributesDefaults = attributesDefaults;
        }

        /// <summary>
        /// GateEnabled and IsTarget are not set here, so they stay false.
        /// </summary>
        public Melvofen_Physics_Program(string name, Interval sociability,
            Point3d location,
            Melvofen_Physics_AttributesDefaults attributesDefaults)
        {
            _Name = name;
            SociabilityRange = sociability;
            _Location = location;
            _AttributesDefaults = attributesDefaults;
        }

        /// <summary>
        /// Leaves every field at its default. SociabilityRange is then the empty interval, so
        /// sampling gives 0.
        /// </summary>
        public Melvofen_Physics_Program()
        { }
        #endregion

        #region Methods

        /// <summary>
        /// A new Random is built from the seed on each call, so the same seed always gives the same
        /// _Sociability.
        /// </summary>
        internal void SampleSociability(int seed) 
        {
            Random random = new Random(seed);
            // NextDouble is in [0, 1) and is mapped linearly onto the range. For example, range 2
            // to 6 with a draw of 0.25 gives 3.
            _Sociability = SociabilityRange.ParameterAt(random.NextDouble());
        }
            
        internal Melvofen_Physics_Program Clone()
        {
            // MemberwiseClone copies each field as is, so reference-typed fields point to the same
            // objects in both copies.
            Melvofen_Physics_Program other = (Melvofen_Physics_Program)this.MemberwiseClone();
            return other;
        }

        public override string ToString()
        {
            return "\t(BellaNex) Walkable Surface Program";
        }

        #endregion

    }
}
