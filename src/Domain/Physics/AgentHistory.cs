/*
 * Holds counters and lists for one agent, each carrying the same FieldKey attribute; the class
 * never updates them itself, so code in the same assembly must write these internal fields
 * directly.
 */
using System.Collections.Generic;

namespace BellaNex.Domain.Physics
{
    public class Melvofen_Physics_AgentHistory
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

        /// <summary>
        /// A List permits duplicates, so nothing here stops the same agent instance from being
        /// added more than once.
        /// </summary>
        [FieldKey(PersistMode2.Default2)]
        internal List<Melvofen_Physics_AgentInstance> _PreviouslyInteractedAgents = new List<Melvofen_Physics_AgentInstance>();

        [FieldKey(PersistMode2.Default2)]
        internal List<Rhino.Geometry.Point3d> _Footpath = new List<Rhino.Geometry.Point3d>(); 

        /// <summary>
        /// Nothing in this class keeps this list the same length as _Footpath.
        /// </summary>
        [FieldKey(PersistMode2.Default2)]
        internal List<Rhino.Geometry.Vector3d> _VelocityData = new List<Rhino.Geometry.Vector3d>();
        public Melvofen_Physics_AgentHistory () { }

        internal Melvofen_Physics_AgentHistory Empty()
        {
            return null;
        }

        public override string ToString()
        {
            return "";
        }
    }
}
