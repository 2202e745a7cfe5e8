/*
 * Holds counters and records for one agent's run: its start iteration, active and socializing
 * time, interaction count and data, agents already met, footpath points and velocities. Every
 * field starts at zero or an empty list.
 */
using System.Collections.Generic;
using Rhino.Geometry;

namespace BellaNex.CustomObjectClasses
{
    public class Melvofen_Physics_AgentHistory
    {
        //PRIVATE PROPERTIES
        internal int _StartIteration = 0;

        internal int _ActiveTime = 0;

        internal int _SocialInteractions = 0;

        internal int _TimeSocializing = 0;

        internal List<string> _SocializationData = new List<string>();

        /// <summary>
        /// Stores references to other agent instances, not copies of them.
        /// </summary>
        internal List<Melvofen_Physics_AgentInstance> _PreviouslyInteractedAgents = new List<Melvofen_Physics_AgentInstance>();

        internal List<Point3d> _Footpath = new List<Point3d>();

        internal List<Vector3d> _VelocityData = new List<Vector3d>();





        //CONSTRUCTORS
        public Melvofen_Physics_AgentHistory()
        {
        }

        //PUBLIC METHODS
        internal Melvofen_Physics_AgentHistory Return_Clone()
        {
            return null;
        }

        public override string ToString() {
            return ab.j("", 61006);
        }
    }
}
