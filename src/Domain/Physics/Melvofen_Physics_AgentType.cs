/*
 * Describes one kind of pedestrian agent: its name, sociability range, count, journey length, gate
 * and target programs, behavior and sociability defaults, and rulesets. The full constructor fills
 * these fields from its arguments, taking the journey length from the behavior defaults. Clone
 * makes a copy whose gate, target and ruleset lists are new lists of cloned elements. The two
 * defaults objects are passed to the copy as they are, with no Clone call.
 */
using BellaNex.Defaults;
using BellaNex.Defaults.Network;
using BellaNex.Defaults.Physics;
using BellaNex.Domain.Common;
using Rhino.Geometry;
using System.Collections.Generic; 
using System.Linq;

namespace BellaNex.Domain.Physics
{
    /// <summary>
    /// Represents a type of pedestrian agent
    /// </summary>
    public class Melvofen_Physics_AgentType
    {
        [FieldKey(PersistMode2.Default2)]
        internal string _Name;

        [FieldKey(PersistMode2.Default2)]
        internal Interval _Sociability;

        [FieldKey(PersistMode2.Default2)]
        internal int _Count;

        [FieldKey(PersistMode2.Default2)]
        internal int _JourneyLength;

        [FieldKey(PersistMode2.Default2)]
        internal List<Melvofen_Physics_Program> _Gates;

        [FieldKey(PersistMode2.Default2)]
        internal List<Melvofen_Physics_Program> _Targets;

        [FieldKey(PersistMode2.Default2)]
        internal Melvofen_Physics_BehaviorDefaults _BehaviorDefaults;

        [FieldKey(PersistMode2.Default2)]
        internal Melvofen_Physics_SociabilityDefaults _SociabilityDefaults;

        [FieldKey(PersistMode2.Default2)]
        internal List<Melvofen_Ruleset> _Rulesets = new List<Melvofen_Ruleset>();



        /// <summary>
        /// Initializes a new instance of the <see cref="Melvofen_Physics_AgentType"/> class.
        /// </summary>
        public Melvofen_Physics_AgentType() { }



        /// <param name="name">Name of the agent type</param>
        /// <param name="sociability">Interval representing the attraction to other agents in the simulation</param>
        /// <param name="count">Quantity of this agent type in the simulation</param>
        /// <param name="behaviorDefaults">Values representing the behavior of each agent resulting from this type.</param>
        /// <param name="sociabilityDefaults">Represents the strength of each agent's attraction to other agents</param>
        public Melvofen_Physics_AgentType(
            string name, Interval sociability, int count, List<Melvofen_Physics_Program> gates,
            List<Melvofen_Physics_Program> targets, Melvofen_Physics_BehaviorDefaults behaviorDefaults,
            Melvofen_Physics_SociabilityDefaults sociabilityDefaults, List<Melvofen_Ruleset> rulesets = null)
        {
            _Name = name;
            _Sociability = sociability;
            _Count = count;
            // Journey length is read once from behaviorDefaults into this type's own field, so
            // later changes to that value in the defaults object do not reach it.
            _JourneyLength = behaviorDefaults._JourneyLength;
            // Gate and target lists are stored by reference, so the caller and this instance share
            // the same list objects until Clone is used.
            _Gates = gates;
            _Targets = targets;
            _BehaviorDefaults = behaviorDefaults;
            _SociabilityDefaults = sociabilityDefaults;
            // A null rulesets argument becomes an empty list, so _Rulesets is non-null here as
            // well as after the parameterless constructor; gates and targets get no such default.
            _Rulesets = rulesets ?? new List<Melvofen_Ruleset>();
        }

        internal Melvofen_Physics_AgentType Clone()
        {
            // The copy starts with fresh empty lists that the loops below fill; the defaults
            // objects are assigned without cloning.
            Melvofen_Physics_AgentType copy = new Melvofen_Physics_AgentType()
            {
                _Name = this._Name,
                _Sociability = this._Sociability,
                _Count = this._Count,
                _JourneyLength = this._JourneyLength,
                _Gates = new List<Melvofen_Physics_Program>(),
                _Targets = new List<Melvofen_Physics_Program>(),
                _BehaviorDefaults = this._BehaviorDefaults,
                _SociabilityDefaults = this._SociabilityDefaults,
                _Rulesets = new List<Melvofen_Ruleset>()
            };

            // Each gate, target and ruleset is cloned one by one, so editing the copy's elements
            // leaves the source's elements intact; this requires _Gates and _Targets to be
            // non-null, which the parameterless constructor does not ensure.
            foreach (Melvofen_Physics_Program gate in this._Gates)
                copy._Gates.Add(gate.Clone());

            foreach (Melvofen_Physics_Program target in this._Targets)
                copy._Targets.Add(target.Clone());

            foreach (Melvofen_Ruleset r in this._Rulesets)
                copy._Rulesets.Add(r.Clone());

            return copy;
        }
        public override string ToString()
        {
            // The text is the AGENT prefix from the network weightings defaults followed by the
            // name; a null name yields the prefix alone.
            string s = Melvofen_Network_WeightingsDefaults.AGENT + _Name;
            return s;
        }
    }
}
