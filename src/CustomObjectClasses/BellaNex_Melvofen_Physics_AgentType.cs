/*
 * Describes one kind of agent: a name, a sociability interval, a count, a journey length, lists of
 * gate and target programs, and two defaults objects. Duplicate gives a copy whose gate and target
 * lists are new lists of duplicated programs. The two defaults objects are assigned as they are,
 * without duplicating them.
 */
using Grasshopper;
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using BellaNex.DefaultParameters;

namespace BellaNex.CustomObjectClasses
{
    public class Melvofen_Physics_AgentType
    {

        internal string _Name;
        internal Interval _Sociability;
        internal int _Count;
        internal int _JourneyLength;
        internal List<Melvofen_Physics_Program> _Gates;
        internal List<Melvofen_Physics_Program> _Targets;
        internal Melvofen_Physics_BehaviorDefaults _BehaviorDefaults;
        internal Melvofen_Physics_SociabilityDefaults _SociabilityDefaults;

        public Melvofen_Physics_AgentType()
        {
        }
        /// <summary>
        /// Stores each argument as given. The caller's gate and target list objects are kept, so
        /// later changes to those lists also show in this agent type.
        /// </summary>
        public Melvofen_Physics_AgentType(string name, Interval sociability, int count, int journeyLength, List<Melvofen_Physics_Program> gates, List<Melvofen_Physics_Program> targets, Melvofen_Physics_BehaviorDefaults behaviorDefaults, Melvofen_Physics_SociabilityDefaults sociabilityDefaults)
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
        /// Expects _Gates and _Targets to be non-null, because the loops below iterate them
        /// directly. The name, sociability interval, count and journey length are copied as values.
        /// </summary>
        internal Melvofen_Physics_AgentType Duplicate()
        {
            Melvofen_Physics_AgentType newAgentType = new Melvofen_Physics_AgentType() {
            _Name = this._Name,
            _Sociability = this._Sociability,
            _Count= this._Count,
            _JourneyLength = this._JourneyLength,
            _Gates = new List<Melvofen_Physics_Program>(),
            _Targets = new List<Melvofen_Physics_Program>(),
            _BehaviorDefaults = this._BehaviorDefaults, 
            _SociabilityDefaults = this._SociabilityDefaults   
            };
            // Each gate is duplicated in its original order, so two gates yield two new program
            // objects in the copy's list. Changing those programs leaves this agent type's gates
            // unchanged.
            foreach (Melvofen_Physics_Program _Gate in this._Gates)
            {
                newAgentType._Gates.Add(_Gate.Duplicate());
            }
            // Targets are duplicated the same way, keeping their original order.
            foreach (Melvofen_Physics_Program _Target in this._Targets)
            {
                newAgentType._Targets.Add(_Target.Duplicate());
            }
            return newAgentType;
        }

        public override string ToString()
        {
            return "Physics Agent Type Behavior Parameters";
        }
    }
}
