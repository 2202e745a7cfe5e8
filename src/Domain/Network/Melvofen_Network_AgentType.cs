/*
 * Describes one kind of agent: its name, sociability range, agent count, journey length, gate and
 * target programs, behaviour and sociability defaults and rulesets. The full constructor stores
 * these as given and takes the journey length from the behaviour defaults. Clone copies the scalar
 * fields and assigns both defaults objects directly. It rebuilds the gate, target and ruleset
 * lists by cloning each element.
 */
using System.Collections.Generic;

using BellaNex.Domain.Common;

using Rhino.Geometry;

using Grasshopper;
using Grasshopper.Kernel.Data;

using BellaNex.Defaults.Network;

namespace BellaNex.Domain.Network
{
    public class Melvofen_Network_AgentType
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
        internal List<Melvofen_Network_Program> _Gates;
        [FieldKey(PersistMode2.Default2)]
        internal List<Melvofen_Network_Program> _Targets;

        [FieldKey(PersistMode2.Default2)]
        internal Melvofen_Network_BehaviorDefaults _BehaviorDefaults;
        [FieldKey(PersistMode2.Default2)]
        internal Melvofen_Network_SociabilityDefaults _SociabilityDefaults;

        [FieldKey(PersistMode2.Default2)]
        internal List<Melvofen_Ruleset> _Rulesets = new List<Melvofen_Ruleset>();

        public Melvofen_Network_AgentType() { }
        public Melvofen_Network_AgentType(string name, Interval sociability, int count, List<Melvofen_Network_Program> gates, List<Melvofen_Network_Program> targets, Melvofen_Network_BehaviorDefaults behaviorDefaults, Melvofen_Network_SociabilityDefaults sociabilityDefaults, List<Melvofen_Ruleset> rulesets = null)
        {
            _Name = name;
            _Sociability = sociability;
            _Count = count;
            // The caller's gate and target lists are kept rather than copied, so later changes to
            // those lists show up here.
            _Gates = gates;
            _Targets = targets;
            _BehaviorDefaults = behaviorDefaults;
            // Journey length is read once here, so later edits to the defaults' value do not
            // update this field.
            _JourneyLength = behaviorDefaults._JourneyLength;
            _SociabilityDefaults = sociabilityDefaults;
            // A null rulesets argument becomes an empty list, so _Rulesets is not null after this
            // constructor.
            _Rulesets = rulesets ?? new List<Melvofen_Ruleset>();
        }

        internal Melvofen_Network_AgentType Clone()
        {
            Melvofen_Network_AgentType clone = new Melvofen_Network_AgentType {
                _Name = this._Name,
                _Sociability = this._Sociability,
                _Count = this._Count,
                _JourneyLength = this._JourneyLength,
                _Gates = new List<Melvofen_Network_Program>(),
                _Targets = new List<Melvofen_Network_Program>(),
                _BehaviorDefaults = this._BehaviorDefaults,
                _SociabilityDefaults = this._SociabilityDefaults,
                _Rulesets = new List<Melvofen_Ruleset>()
            };

            // _Gates and _Targets must be set before cloning, because the parameterless
            // constructor leaves them null and foreach over null throws.
            foreach (Melvofen_Network_Program gate in _Gates)
            {
                clone._Gates.Add(gate.Clone());
            }

            foreach (Melvofen_Network_Program target in _Targets)
            {
                clone._Targets.Add(target.Clone());
            }

            foreach (Melvofen_Ruleset ruleset in _Rulesets)
            {
                clone._Rulesets.Add(ruleset.Clone());
            }

            return clone;
        }

        /// <summary>
        /// Only the name is shown, so a null name gives just "Agent Name: ".
        /// </summary>
        public override string ToString()
        {
            string output = "";
            output = output + $"Agent Name: {_Name}";
            return output;
        }
    }
}
