/*
 * Holds an agent's running record: a start iteration plus counters for active time, interactions
 * and time socializing, which all start at zero, and lists of text entries, previously met agents
 * and footpath points, which all start empty.
 */
using System.Collections.Generic;

namespace BellaNex.Domain.CA
{
    public class Melvofen_CA_AgentHistory
    {
        [FieldKey(PersistMode2.Default2)]
        internal int _StartIteration = 0;

        [FieldKey(PersistMode2.Default2)]
        internal int _ActiveTime = 0;

        [FieldKey(PersistMode2.Default2)]
        internal int _SocialInteractions = 0;

        [FieldKey(PersistMode2.Default2)]
        internal int _TimeSocializing = 0;

        [FieldKey(PersistMode2.Default2)]
        internal List<string> _SocializationData = new List<string>();

        [FieldKey(PersistMode2.Default2)]
        internal List<Melvofen_CA_AgentInstance> _PreviouslyInteractedAgents = new List<Melvofen_CA_AgentInstance>();

        [FieldKey(PersistMode2.Default2)]
        internal List<Rhino.Geometry.Point3d> _Footpath = new List<Rhino.Geometry.Point3d>();

        public Melvofen_CA_AgentHistory() { /* Default Constructor For Serialization */}

        internal Melvofen_CA_AgentHistory Snapshot()
        {
            return null;
        }

        /// <summary>
        /// Returns a fixed label rather than any of the recorded values.
        /// </summary>
        public override string ToString()
        {
            return $"Arch-Network Agent History Data.";
        }
    }
}
