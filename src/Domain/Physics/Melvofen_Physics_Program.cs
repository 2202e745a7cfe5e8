using BellaNex.Defaults.Physics;
using BellaNex.Domain.Common;
using BellaNex.Infrastructure.Serialization;
using System;
using System.Collections.Generic;

namespace BellaNex.Domain.Physics
{
    /// <summary>
    /// Represents a physics configuration that defines the behaviour of pedestrian agents.
    /// </summary>
    public class Melvofen_Physics_Program
    {
        #region --- FIELDS ---

        /// <summary>
        /// A unique name identifying the physics model.
        /// </summary>
        [FieldKey(PersistMode2.Default2)]
        internal string _Name;

        /// <summary>
        /// The range of sociability assigned to agents using this program. 
        /// A random value will be selected within this range during simulation.
        /// </summary>
        internal Rhino.Geometry.Interval SociabilityRange;

        /// <summary>
        /// The sociability value sampled from the sociability range.
        /// </summary>
        [FieldKey(PersistMode2.Default2)]
        internal double _Sociability;

        internal bool Gate;

        internal bool Target;

        #endregion

        #region --- REFERENCES ---

        /// <summary>
        /// The spatial location that this program is associated with.
        /// </summary>
        [FieldKey(PersistMode2.Default2)]
        internal Rhino.Geometry.Point3d _Location;

        /// <summary>
        /// Contains default attribute values used to initialise agent physics behaviour.
        /// </summary>
        [FieldKey(PersistMode2.Default2)]
        internal Melvofen_Physics_AttributesDefaults _AttributesDefaults;

        /// <summary>
        /// Optional ruleset collection that governs specific reactions to the program.
        /// </summary>
        [FieldKey(PersistMode2.Default2)]
        internal List<Melvofen_Ruleset> _Rulesets = new List<Melvofen_Ruleset>();

        #endregion

        #region --- CONSTRUCTOR ---

        public Melvofen_Physics_Program()
        {
        }

        /// <summary>
        /// Main constructor for creating a new physics program instance.
        /// </summary>
        /// <param name="name">A unique name for identifying the program.</param>
        /// <param name="sociability">The range within which agents will pick a sociability value.</param>
        /// <param name="location">The associated spatial location in the environment.</param>
        /// <param name="attributesDefaults">Default attribute settings for new agents.</param>
        /// <param name="rulesets">Optional collection of rulesets that customise agent response behaviour.</param>
        public Melvofen_Physics_Program(string name, Rhino.Geometry.Interval sociability, Rhino.Geometry.Point3d location, Melvofen_Physics_AttributesDefaults attributesDefaults, List<Melvofen_Ruleset> rulesets = null)
        {
            _Name = name;
            SociabilityRange = sociability;
            _Location = location;
            _AttributesDefaults = attributesDefaults;
            _Rulesets = rulesets == null ? new List<Melvofen_Ruleset>() : rulesets;
        }

        internal void SampleSociability(int seed)
        {
            _Sociability = DataHandling.SampleInterval(SociabilityRange, seed);
            return;
        }

        /// <summary>
        /// Creates a copy of a 'Physics_Program'.
        /// </summary>
        /// <returns>A new copy of type 'Physics_Program'.</returns>
        internal Melvofen_Physics_Program Clone()
        {
            Melvofen_Physics_Program copy = new Melvofen_Physics_Program()
            {
                _Name = _Name,
                SociabilityRange = new Rhino.Geometry.Interval(SociabilityRange),

                _Location = new Rhino.Geometry.Point3d(_Location),

                Gate = Gate,

                Target = Target,

                _Sociability = _Sociability,

                _AttributesDefaults = _AttributesDefaults,

                _Rulesets = new List<Melvofen_Ruleset>()
            };

            foreach (Melvofen_Ruleset _Ruleset in _Rulesets)
            {
                copy._Rulesets.Add(_Ruleset.Clone());
            }

            return copy;
        }

        /// <summary>
        /// Provides a string representation of the physics program for UI or debugging purposes.
        /// </summary>
        public override string ToString()
        {
            return "Physics Program - " + _Name;
        }

        /// <summary>
        /// [Obsolete] Constructor for legacy support. Use the new constructor with attributes defaults instead.
        /// </summary>
        [Obsolete("v1.0.2: Use the constructor with attributes defaults parameter instead.")]
        public Melvofen_Physics_Program(string name, Rhino.Geometry.Interval sociability, Rhino.Geometry.Point3d location, bool gate, bool target, Melvofen_Physics_AttributesDefaults attributesDefaults)
        {
            _Name = name;
            SociabilityRange = sociability;
            _Location = location;
            Gate = gate;
            Target = target;
            _AttributesDefaults = attributesDefaults;
        }

        #endregion
    }
}
