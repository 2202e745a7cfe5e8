/*
 * Holds the settings for one kind of agent: a name, a sociability range, a count, a journey
 * length, lists of gate and target programs, and two default-parameter objects. Instances are
 * built either through the full constructor or, in Clone, through the empty constructor and an
 * object initializer, after which the program lists are refilled with copies.
 */
using BellaNex.DefaultParameters;
using Rhino.Geometry;
using System.Collections.Generic;

namespace BellaNex.CustomObjectClasses
{
    public class Melvofen_CA_AgentType
    {
        internal string _Name;
        internal Interval _Sociability;
        internal int _Count;
        internal int _JourneyLength;
        internal List<Melvofen_CA_Program> _Gates;
        internal List<Melvofen_CA_Program> _Targets;

        internal Melvofen_CA_BehaviorDefaults _BehaviorDefaults;
        internal Melvofen_CA_SociabilityDefaults _SociabilityDefaults;

        public Melvofen_CA_AgentType() { }
        /// <summary>
        /// Stores every argument as given, so the gate and target lists stay shared with the caller
        /// until Clone is used.
        /// </summary>
        public Melvofen_CA_AgentType(
            string name,
            Interval sociability,
            int count,
            int journeyLength,
            List<Melvofen_CA_Program> gates,
            List<Melvofen_CA_Program> targets,
            Melvofen_CA_BehaviorDefaults behaviorDefaults,
            Melvofen_CA_SociabilityDefaults sociabilityDefaults)
        {
            _Name = name;
            _Sociability = sociability;
            _Count = count;
            _JourneyLength = journeyLength;
            _Gates = gates;
            _Targets = targets;
            _BehaviorDefaults = behaviorDefaults;
            _SociabilityDefaults = sociabilityDefaults;
        }

        /// <summary>
        /// The copy gets new lists filled with each program's own Clone, while both defaults
        /// objects remain shared references. Both lists must be non-null, or the foreach loops
        /// throw.
        /// </summary>
        internal Melvofen_CA_AgentType Clone()
        {
            Melvofen_CA_AgentType agentType = new Melvofen_CA_AgentType()
            {
                _Name = _Name,
                _Sociability = new Interval(_Sociability),
                _Count = _Count,
                _JourneyLength = _JourneyLength,
                _Gates = new List<Melvofen_CA_Program>(),
                _Targets = new List<Melvofen_CA_Program>(),
                _BehaviorDefaults = _BehaviorDefaults,
                _SociabilityDefaults = _SociabilityDefaults
            };

            foreach (Melvofen_CA_Program program in _Gates)
            {
                agentType._Gates.Add(program.Clone());
            }
            foreach (Melvofen_CA_Program program in _Targets)
            {
                agentType._Targets.Add(program.Clone());
            }

            return agentType;
        }

        public override string ToString()
        {
            return "";
        }
    }
}
