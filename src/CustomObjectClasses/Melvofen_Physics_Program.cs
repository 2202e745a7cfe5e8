using Rhino.Geometry;
using System;

using BellaNex.DefaultParameters;

namespace BellaNex.CustomObjectClasses
{
    /// <summary>
    /// Program custom object class.
    /// Contains program information.
    /// </summary>
    public class Melvofen_Physics_Program
    {
        /// <summary>
        /// Name of the program.
        /// </summary>
        internal string _Name;

        /// <summary>
        /// Sociability value of the program.
        /// </summary>
        internal double _Sociability;

        /// <summary>
        /// Location of the program.
        /// </summary>
        internal Point3d _Location;

        /// <summary>
        /// Attributes defaults of the program.
        /// </summary>
        internal Melvofen_Physics_AttributesDefaults _AttributesDefaults;

        /// <summary>
        /// Sociability range of the program.
        /// </summary>
        internal Interval _SociabilityRange;

        /// <summary>
        /// Whether the program is a gate.
        /// </summary>
        internal bool _IsGate;

        /// <summary>
        /// Whether the program is a target.
        /// </summary>
        internal bool _IsTarget;

        /// <summary>
        /// Program custom object class constructor.
        /// </summary>
        public Melvofen_Physics_Program()
        { }

        /// <summary>
        /// Program custom object class constructor.
        /// </summary>
        public Melvofen_Physics_Program(string name, Interval sociability, Point3d location, Melvofen_Physics_AttributesDefaults attributesDefaults)
        {
            _Name = name;
            _SociabilityRange = sociability;
            _Location = location;
            _AttributesDefaults = attributesDefaults;
        }

        /// <summary>
        /// Program custom object class constructor.
        /// </summary>
        [Obsolete("v1.0.2: Use the constructor with attributes defaults parameter instead.")]
        public Melvofen_Physics_Program(string name, Interval sociability, Point3d location, bool gate, bool target, Melvofen_Physics_AttributesDefaults attributesDefaults)
        {
            _Name = name;
            _SociabilityRange = sociability;
            _Location = location;
            _IsGate = gate;
            _IsTarget = target;
            _AttributesDefaults = attributesDefaults;
        }

        /// <summary>
        /// Returns the string representation of the program.
        /// </summary>
        public override string ToString()
        {
            return "Melvofen_Physics_Program";
        }

        #region Privete Methods

        /// <summary>
        /// Sets the data of the program instance.
        /// </summary>
        internal void SetData(int seed)
        {
            Random seedGeneratorRandom = new Random(seed);

            _Sociability = _SociabilityRange.ParameterAt(seedGeneratorRandom.NextDouble());
        }

        /// <summary>
        /// Creates a copy of the program instance.
        /// </summary>
        internal Melvofen_Physics_Program Duplicate()
        {
            Melvofen_Physics_Program duplicate = new Melvofen_Physics_Program()
            {
                _Name = _Name,
                _SociabilityRange = new Interval(_SociabilityRange),
                _Location = new Point3d(_Location),
                _IsGate = _IsGate,
                _IsTarget = _IsTarget,
                _Sociability = _Sociability,
                _AttributesDefaults = _AttributesDefaults
            };

            return duplicate;
        }

        #endregion
    }
}
