using System;
using System.Collections.Generic;
using Grasshopper.GUI.Base;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

using BellaNex.Archive.v1._1._0.DefaultParameters;

namespace BellaNex.Archive.v1._1._0.CustomObjectClasses
{
    /// <summary>
    /// Describes a type of agent whose behavior is the same in all relevant aspects. 
    /// Any agent can only be of one particular <see cref="Melvofen_Network_AgentType"/>. 
    /// <br/>
    /// 
    /// </summary>
    public class Melvofen_Network_AgentType
    {
        [CategoryTag(PersistMode.Always)]
        internal string _Name;



        [CategoryTag(PersistMode.Always)]
        internal Interval _Sociability;



        [CategoryTag(PersistMode.Always)]
        internal int _Count;



        [CategoryTag(PersistMode.Always)]
        internal int _JourneyLength;



        [CategoryTag(PersistMode.Always)]
        internal List<Melvofen_Network_Program> _Gates;



        [CategoryTag(PersistMode.Always)]
        internal List<Melvofen_Network_Program> _Targets;



        [CategoryTag(PersistMode.Always)]
        internal Melvofen_Network_BehaviorDefaults _BehaviorDefaults;



        [CategoryTag(PersistMode.Always)]
        internal Melvofen_Network_SociabilityDefaults _SociabilityDefaults;




        #region Constructors




        /// <summary>
        ///  Default constructor isn't used by any of our components, but is necessary to allow this object class to be copied.
        /// </summary>
        public Melvofen_Network_AgentType() { }



        /// <summary>
        /// Initializes a new instance of the <see cref="Melvofen_Network_AgentType"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="sociability">The sociability.</param>
        /// <param name="count">The count.</param>
        /// <param name="journeyLength">The journey length.</param>
        /// <param name="gates">The gates.</param>
        /// <param name="targets">The targets.</param>
        /// <param name="behaviorDefaults">The behavior defaults.</param>
        /// <param name="sociabilityDefaults">The sociability defaults.</param>
        public Melvofen_Network_AgentType(string name, Interval sociability, int count, int journeyLength, List<Melvofen_Network_Program> gates, List<Melvofen_Network_Program> targets, Melvofen_Network_BehaviorDefaults behaviorDefaults, Melvofen_Network_SociabilityDefaults sociabilityDefaults)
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




        #endregion // Constructors






        #region Clone





        /// <summary>
        /// Clone this instance.
        /// </summary>
        /// <returns></returns>
        internal Melvofen_Network_AgentType Clone()
        {
            var dup = new Melvofen_Network_AgentType
            {
                _Name = _Name,
                _Sociability = _Sociability,
                _Count = _Count,
                _JourneyLength = _JourneyLength,
                _Gates = new List<Melvofen_Network_Program>(),
                _Targets = new List<Melvofen_Network_Program>(),
                _BehaviorDefaults = _BehaviorDefaults,
                _SociabilityDefaults = _SociabilityDefaults,

            };

            foreach (var _Gate in _Gates)
                dup._Gates.Add(_Gate.Clone());
            foreach (var _Target in _Targets)
                dup._Targets.Add(_Target.Clone());

            return dup;
        }




        #endregion // Clone








        public override string ToString()
        {
            return "Melvofen Network Agent Type";
        }
    }






















}
