/*
 * Describes one category of agents: a name, a sociability range, a count, a journey length, lists
 * of gate and target programs, and two sets of defaults, all marked with the persist attribute.
 * The full constructor stores its arguments as given. Clone rebuilds the two program lists, so a
 * copy's lists can be edited without touching the original's.
 */
using System.Collections.Generic;
using Rhino.Geometry;
using BellaNex.Archive.v1._1._0.DefaultParameters;

namespace BellaNex.Archive.v1._1._0.CustomObjectClasses
{
    public class Melvofen_Physics_AgentType
    {
        [PersistAttribute(PersistTarget.Always)]
        internal string _Name;
        [PersistAttribute(PersistTarget.Always)]
        internal Interval _Sociability;
        [PersistAttribute(PersistTarget.Always)]
        internal int _Count;
        [PersistAttribute(PersistTarget.Always)]
        internal int _JourneyLength;
        [PersistAttribute(PersistTarget.Always)]
        internal List<Melvofen_Physics_Program> _Gates;
        [PersistAttribute(PersistTarget.Always)]
        internal List<Melvofen_Physics_Program> _Targets;
        [PersistAttribute(PersistTarget.Always)]
        internal Melvofen_Physics_BehaviorDefaults _BehaviorDefaults;
        [PersistAttribute(PersistTarget.Always)]
        internal Melvofen_Physics_SociabilityDefaults _SociabilityDefaults;

        public Melvofen_Physics_AgentType()
        { }

        public Melvofen_Physics_AgentType(string name, Interval sociability, int count, int journeyLength, List<Melvofen_Physics_Program> gates, List<Melvofen_Physics_Program> targets, Melvofen_Physics_BehaviorDefaults behaviorDefaults, Melvofen_Physics_SociabilityDefaults sociabilityDefaults)
        {
            this._Name = name;
            this._Sociability = sociability;
            this._Count = count;
            this._JourneyLength = journeyLength;
            // The caller's list objects are kept rather than copied, so later changes the caller
            // makes to them also appear in this type.
            this._Gates = gates;
            this._Targets = targets;
            this._BehaviorDefaults = behaviorDefaults;
            this._SociabilityDefaults = sociabilityDefaults;
        }

        /// <summary>
        /// Needs _Gates and _Targets to be set; an instance from the parameterless constructor has
        /// null lists, and the loops below would throw.
        /// </summary>
        internal Melvofen_Physics_AgentType Clone()
        {
            Melvofen_Physics_AgentType clonedAgentType = new Melvofen_Physics_AgentType
            {
                _Name = this._Name,
                _Sociability = this._Sociability,
                _Count = this._Count,
                _JourneyLength = this._JourneyLength,
                _Gates = new List<Melvofen_Physics_Program>(),
                _Targets = new List<Melvofen_Physics_Program>(),
                _BehaviorDefaults = this._BehaviorDefaults,
                _SociabilityDefaults = this._SociabilityDefaults
            };
            // Each gate and target program is cloned into the fresh lists, while the name and both
            // defaults objects are assigned as they are.
            foreach (Melvofen_Physics_Program program in this._Gates)
                clonedAgentType._Gates.Add(program.Clone());
            foreach (Melvofen_Physics_Program program in this._Targets)
                clonedAgentType._Targets.Add(program.Clone());
            return clonedAgentType;
        }

        public override string ToString()
        {
            return $"";
        }
    }
}
