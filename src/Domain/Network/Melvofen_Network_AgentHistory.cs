/*
 * Stores one agent's history as integer counters that start at zero and as lists of strings, other
 * agent instances and Rhino Point3d positions. Each list is created empty at construction, so it
 * is never null until it is reassigned. Every field except _AddIteration carries the FieldKey
 * attribute with PersistMode2.Default2.
 */
using System.Collections.Generic;
using Rhino.Geometry;

namespace BellaNex.Domain.Network
{
    public class Melvofen_Network_AgentHistory
    {
        // Fields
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
        /// <summary>
        /// A List does not reject duplicates, so the same agent instance can appear more than once
        /// unless callers check for it.
        /// </summary>
        [FieldKey(PersistMode2.Default2)]
        internal List<Melvofen_Network_AgentInstance> _PreviouslyInteractedAgents = new List<Melvofen_Network_AgentInstance>();

        [FieldKey(PersistMode2.Default2)]
        internal List<Point3d> _Footpath = new List<Point3d>();

        /// <summary>The iteration the agent was last updated at.</summary>
        internal int _AddIteration = 0;



        // Constructor
        public Melvofen_Network_AgentHistory()
        {
            
        }



        // Methods
        internal Melvofen_Network_AgentHistory CreateEmpty()
        {
            return null;
        }



        public override string ToString()
        {
            return "";
        }
    }
}
