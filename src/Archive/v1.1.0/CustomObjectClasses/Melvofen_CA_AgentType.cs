/*
 * Describes one kind of agent by a name, a sociability interval, a count, a journey length, lists
 * of gate and target programs, and two defaults objects, with every field marked for persistence.
 * The full constructor stores its arguments as given, Copy builds a new instance with its own
 * program lists, and ToString gives a short label prefixed by the count.
 */
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using BellaNex.Archive.v1._1._0.DefaultParameters;

using System.Collections.Generic;


namespace BellaNex.Archive.v1._1._0.CustomObjectClasses
{
    public class Melvofen_CA_AgentType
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
        internal List<Melvofen_CA_Program> _Gates;
        [CategoryTag(PersistMode.Always)]
        internal List<Melvofen_CA_Program> _Targets;
        [CategoryTag(PersistMode.Always)]
        internal Melvofen_CA_BehaviorDefaults _BehaviorDefaults;
        [CategoryTag(PersistMode.Always)]
        internal Melvofen_CA_SociabilityDefaults _SociabilityDefaults;

        /// <summary>
        /// Leaves every field at its default value; Copy uses it and then fills the fields through
        /// an object initializer.
        /// </summary>
        public Melvofen_CA_AgentType() { }

        /// <summary>
        /// Stores the given lists and defaults objects directly without copying, so the caller's
        /// lists stay shared with this instance.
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
        /// Gates and targets are cloned one by one into new lists, so editing the copy's programs
        /// does not reach the original, while the two defaults objects are assigned as they are,
        /// not cloned.
        /// </summary>
        internal Melvofen_CA_AgentType Copy()
        {
            Melvofen_CA_AgentType new_type = new Melvofen_CA_AgentType()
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

            foreach (Melvofen_CA_Program gate in _Gates)
                new_type._Gates.Add(gate.Clone());

            foreach (Melvofen_CA_Program target in _Targets)
                new_type._Targets.Add(target.Clone());

            return new_type;
        }

        public override string ToString()
        {
            // A count of 0 or 1 shows only the name, while a count of 3 with the name Walker gives
            // 3x Walker.
            if (_Count < 2) return _Name;
            else return _Count.ToString() + "x " + _Name;
        }

    }
}
