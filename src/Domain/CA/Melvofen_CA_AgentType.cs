using System.Collections.Generic;
using BellaNex.Defaults.CA;
using BellaNex.Domain.CA;
using BellaNex.Domain.Common;
using Rhino.Geometry;

#region Design
// Agent Type represents a specific instance of agent behaviour

// Scenario Guide: (each Program includes both spatial and temporal data)
// During each distinct time your agent will head from one Program B to another Program A while visiting Program C

// Population: 120 agents
// Sociability: 0.1
// Gates: [_BlockA, _BlockB]
// TargetTypes: [_Gate, _Function1, _Function2, Function3 . . .]

// Priority
// 1. [Gate][Function 1]
// 2. [_blockB][Function 2][Function1][Function3]
#endregion

namespace BellaNex.Domain.CA
{
    public class Melvofen_CA_AgentType
    {
        [FieldKey(PersistMode2.Default2)] internal string _Name;
        [FieldKey(PersistMode2.Default2)] internal Interval _Sociability;
        [FieldKey(PersistMode2.Default2)] internal int _Count;
        [FieldKey(PersistMode2.Default2)] internal int _JourneyLength;

        [FieldKey(PersistMode2.Default2)] internal List<Melvofen_CA_Program> _Gates;
        [FieldKey(PersistMode2.Default2)] internal List<Melvofen_CA_Program> _Targets;
        [FieldKey(PersistMode2.Default2)] internal Melvofen_CA_BehaviorDefaults _BehaviorDefaults;                                  // Used to determine behaviour of Agent
        [FieldKey(PersistMode2.Default2)] internal Melvofen_CA_SociabilityDefaults _SociabilityDefaults;                            // Used to determine behaviour of Agent
        [FieldKey(PersistMode2.Default2)] internal List<Melvofen_Ruleset> _Rulesets = new List<Melvofen_Ruleset>();

        public Melvofen_CA_AgentType()
        {
        }

        public Melvofen_CA_AgentType(string name, Interval sociability, int count,
            List<Melvofen_CA_Program> gates, List<Melvofen_CA_Program> targets,
            Melvofen_CA_BehaviorDefaults behaviorDefaults, Melvofen_CA_SociabilityDefaults sociabilityDefaults,
            List<Melvofen_Ruleset> rulesets = null)
        {
            _Name = name;
            _Sociability = sociability;
            _Count = count;
            _JourneyLength = behaviorDefaults._JourneyLength;
            _Gates = gates;
            _Targets = targets;
            _BehaviorDefaults = behaviorDefaults;
            _SociabilityDefaults = sociabilityDefaults;
            _Rulesets = rulesets ?? new List<Melvofen_Ruleset>();
        }

        internal Melvofen_CA_AgentType Clone()
        {
            Melvofen_CA_AgentType agentType = new Melvofen_CA_AgentType
            {
                _Name = _Name,
                _Sociability = new Interval(_Sociability),
                _Count = _Count,
                _JourneyLength = _JourneyLength,
                _Gates = new List<Melvofen_CA_Program>(),
                _Targets = new List<Melvofen_CA_Program>(),
                _BehaviorDefaults = _BehaviorDefaults,
                _SociabilityDefaults = _SociabilityDefaults,
                _Rulesets = new List<Melvofen_Ruleset>()
            };

            foreach (Melvofen_CA_Program gate in _Gates)
                agentType._Gates.Add(gate.Clone());
            foreach (Melvofen_CA_Program target in _Targets)
                agentType._Targets.Add(target.Clone());
            foreach (Melvofen_Ruleset rule in _Rulesets)
                agentType._Rulesets.Add(rule.Clone());

            return agentType;
        }

        public override string ToString()
        {
            string description;
            description = "AgentType = " + _Name;
            return description;
        }
    }
}
