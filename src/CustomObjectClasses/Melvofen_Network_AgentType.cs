using System.Collections.Generic;
using BellaNex.Constructors.Gooey;
using BellaNex.DefaultParameters;
using BellaNex.UIUX;
using Rhino.Geometry;

namespace BellaNex.CustomObjectClasses
{
    /// <summary>
    /// Represents a specific type of agent with unique behaviors and attributes for use within the Network-based Agent-Based Model.
    /// </summary>
    public class Melvofen_Network_AgentType
    {
        [Melvofen_Optimization_DisplayName("[Str] Agent Name")]
        [Melvofen_Optimization_Category("01 Agent Type Attributes")]
        internal string _Name;

        [Melvofen_Optimization_DisplayName("[Itr] Sociability Range")]
        [Melvofen_Optimization_Category("01 Agent Type Attributes")]
        internal Interval _Sociability;

        [Melvofen_Optimization_DisplayName("[Int] Agent Count")]
        [Melvofen_Optimization_Category("01 Agent Type Attributes")]
        internal int _Count;

        [Melvofen_Optimization_DisplayName("[Str] Journey Bounds")]
        [Melvofen_Optimization_Category("01 Agent Type Attributes")]
        internal int _JourneyLength;

        [Melvofen_Optimization_Ignore] internal List<Melvofen_Network_Program> _Gates;

        [Melvofen_Optimization_Ignore] internal List<Melvofen_Network_Program> _Targets;

        [Melvofen_Optimization_Ignore] internal Melvofen_Network_BehaviorDefaults _BehaviorDefaults;

        [Melvofen_Optimization_Ignore] internal Melvofen_Network_SociabilityDefaults _SociabilityDefaults;


        /// <summary>
        /// Constructs a new instance of the Melvofen_Network_AgentType() with default parameters.
        /// </summary>
        /// <returns>A new instance of Melvofen_Network_AgentType().</returns>
        public Melvofen_Network_AgentType()
        {
        }

        /// <summary>
        /// Creates a new instance of the Melvofen_Network_AgentType class.
        /// </summary>
        /// <param name="name">The name of the type.</param>
        /// <param name="sociability">The sociability range.</param>
        /// <param name="count">The agent count.</param>
        /// <param name="journeyLength">The journey bounds.</param>
        /// <param name="gates">The special programs that mark the spawning points of agents.</param>
        /// <param name="targets">The special programs that mark the destinations of agents.</param>
        /// <param name="behaviorDefaults">The behavior defaults. These values represent the behavior of the most active member of an age group.</param>
        /// <param name="sociabilityDefaults">The sociability defaults. These values represent the behavior of the most social member of an age group.</param>
        public Melvofen_Network_AgentType(string name, Interval sociability, int count, int journeyLength, List<Melvofen_Network_Program> gates,
            List<Melvofen_Network_Program> targets, Melvofen_Network_BehaviorDefaults behaviorDefaults, Melvofen_Network_SociabilityDefaults sociabilityDefaults)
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
        /// Creates a deep clone of the current Melvofen_Network_AgentType object.
        /// </summary>
        /// <returns>
        /// A new instance of Melvofen_Network_AgentType that represents a deep clone of the current object.
        /// </returns>
        internal Melvofen_Network_AgentType Duplicate()
        {
            // Create a new instance of the Melvofen_Network_AgentType class and set the properties
            var duplicate = new Melvofen_Network_AgentType
            {
                _Name = _Name,
                _Sociability = _Sociability,
                _Count = _Count,
                _JourneyLength = _JourneyLength,
                _Gates = new List<Melvofen_Network_Program>(),
                _Targets = new List<Melvofen_Network_Program>(),
                _BehaviorDefaults = _BehaviorDefaults,
                _SociabilityDefaults = _SociabilityDefaults
            };

            // Duplicate the Gates list
            foreach (var gateProgram in _Gates)
                duplicate._Gates.Add(gateProgram.Duplicate());
            
            // Duplicate the Targets list
            foreach (var targetProgram in _Targets)
                duplicate._Targets.Add(targetProgram.Duplicate());
            
            // Return the duplicated object
            return duplicate;
        }
        
        public override string ToString()
        {
            return "";
        }
    }
}
