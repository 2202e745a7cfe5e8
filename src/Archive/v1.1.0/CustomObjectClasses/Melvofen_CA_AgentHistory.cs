/*
 * Collects one agent's record over a run: the iteration it started at, counters of time active and
 * time socializing, interaction counts, socialization text, agents met and footpath points. Every
 * field starts at zero or an empty list.
 */
using System.Collections.Generic;
using Rhino.Geometry;

namespace BellaNex.Archive.v1._1._0.CustomObjectClasses
{
    public class Melvofen_CA_AgentHistory
    {
        [PersistAttribute(PersistTarget.Always)]
        internal int _StartIteration = 0;

        [PersistAttribute(PersistTarget.Always)]
        internal int _ActiveTime = 0;

        [PersistAttribute(PersistTarget.Always)]
        internal int _SocialInteractions = 0;

        [PersistAttribute(PersistTarget.Always)]
        internal int _TimeSocializing = 0;

        [PersistAttribute(PersistTarget.Always)]
        internal List<string> _SocializationData = new List<string>();

        /// <summary>
        /// Holds references to the agent instances themselves rather than copies.
        /// </summary>
        [PersistAttribute(PersistTarget.Always)]
        internal List<Melvofen_CA_AgentInstance> _PreviouslyInteractedAgents = new List<Melvofen_CA_AgentInstance>();

        /// <summary>
        /// Starts empty, so callers can append points without a null check.
        /// </summary>
        [PersistAttribute(PersistTarget.Always)]
        internal List<Point3d> _Footpath = new List<Point3d>();

        public Melvofen_CA_AgentHistory() { }

        internal Melvofen_CA_AgentHistory Snapshot()
        {
            Melvofen_CA_AgentHistory result = null;
            return result;
        }

        public override string ToString()
        {
            return "History";
        }
    }
}
