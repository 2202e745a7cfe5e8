using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using BellaNex.Defaults.Physics;
using BellaNex.Domain.Common;
using BellaNex.Defaults.Network;
using BellaNex.Domain.Physics;

namespace BellaNex.Domain.Network
{
    // ########################################################################################
    // CLASS: Melvofen_Network_Program
    // ########################################################################################
    /// <summary>
    /// Represents a network program that defines the attributes, core-parameters, and rules for agents within a network-based pedestrian simulation.
    /// </summary>
    public class Melvofen_Network_Program
    {
        [FieldKey(PersistMode2.Default2)] internal string _Name;
        [FieldKey(PersistMode2.Default2)] internal double _Sociability;
        internal Interval SociabilityRange;
        [FieldKey(PersistMode2.Default2)] internal Point3d _Location;
        [FieldKey(PersistMode2.Default2)] internal Melvofen_Network_AttributesDefaults _AttributesDefaults;
        [FieldKey(PersistMode2.Default2)] internal List<Melvofen_Ruleset> _Rulesets = new List<Melvofen_Ruleset>();
        internal bool IsGate;
        internal bool IsTarget;

        // CONSTRUCTORS ####################################
        /// <summary>
        /// Initializes a new instance of the <see cref="Melvofen_Network_Program"/> class.
        /// </summary>
        public Melvofen_Network_Program() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="Melvofen_Network_Program"/> class from an existing program.
        /// </summary>
        /// <param name="program">The program to copy.</param>
        public Melvofen_Network_Program(Melvofen_Network_Program program)
        {
            this._Name = program._Name;
            this.SociabilityRange = program.SociabilityRange;
            this._Sociability = program._Sociability;
            this._Location = program._Location;
            this.IsGate = program.IsGate;
            this.IsTarget = program.IsTarget;
            this._AttributesDefaults = program._AttributesDefaults;
            this._Rulesets = new List<Melvofen_Ruleset>();
            foreach (var ruleset in program._Rulesets)
            {
                this._Rulesets.Add(ruleset.Clone());
            }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="Melvofen_Network_Program"/> class with the specified attributes.
        /// </summary>
        /// <param name="name">The name of the program.</param>
        /// <param name="sociability">The range of sociability values.</param>
        /// <param name="location">The location of the program.</param>
        /// <param name="rulesets">The list of rulesets associated with the program.</param>
        public Melvofen_Network_Program(string name, Interval sociability, Point3d location, Melvofen_Network_AttributesDefaults attributesDefaults, List<Melvofen_Ruleset> rulesets = null)
        {
            _Name = name;
            SociabilityRange = sociability;
            _Location = location;
            _AttributesDefaults = attributesDefaults;
            _Rulesets = rulesets ?? new List<Melvofen_Ruleset>();
        }
        // COPY ############################################ 
        internal Melvofen_Network_Program Clone()
        {
            var program = new Melvofen_Network_Program
            {
                _Name = this._Name,
                SociabilityRange = new Interval(this.SociabilityRange),
                _Sociability = this._Sociability,
                _Location = new Point3d(this._Location),
                IsGate = this.IsGate,
                IsTarget = this.IsTarget,
                _AttributesDefaults = this._AttributesDefaults,
                _Rulesets = new List<Melvofen_Ruleset>()
            };
            foreach (var ruleset in this._Rulesets)
            {
                program._Rulesets.Add(ruleset.Clone());
            }
            return program;
        }
        // TOSTRING #########################################
        /// <summary>
        /// Returns a string representation of the program.
        /// </summary>
        public override string ToString()
        {
            return $"Program: {_Name}";
        }

        [Obsolete("v1.0.2: Use the constructor with attributes defaults parameter instead.")]
        public Melvofen_Network_Program(string name, Interval sociability, Point3d location, bool gate, bool target, Melvofen_Network_AttributesDefaults attributesDefaults)
        {
            _Name = name;
            SociabilityRange = sociability;
            _Location = location;
            this.IsGate = gate;
            _AttributesDefaults = attributesDefaults;
            this.IsTarget = target;
        }
    }
}
