/*
 * Keeps one simulation snapshot: the agent list, the ground cells and running counters, most of
 * them marked for persistence. LoadSimulationState and RestoreSimulationState both store the given
 * lists, set the iteration count, raise the peak active-agent count and recompute the average as
 * total social interactions divided by that peak; neither method changes the interaction total.
 */
using System.Collections.Generic;

namespace BellaNex.Archive.v1._1._0.CustomObjectClasses
{
    public class Melvofen_Physics_SimulationData
    {
        [Persist(PersistTarget.Always)]
        internal List<Melvofen_Physics_AgentInstance> _SimulationAgents;
        [Persist(PersistTarget.Always)]
        internal List<Mirivel_Physics_GroundCell> _GroundCells;

        // Basic statistics
        [Persist(PersistTarget.Always)]
        internal int _TotalIterations = 0;
        [Persist(PersistTarget.Always)]
        internal int _TotalSocialInteractions = 0;
        [Persist(PersistTarget.Always)]
        internal int _MaxActiveAgents = 0;
        [Persist(PersistTarget.Always)]
        internal double _AverageSocialInteractions = 0.0;


        internal double SecondaryMetric = 0.0;


        internal double TertiaryMetric = 0.0;


        internal double ReservedMetric = 0.0;

        public Melvofen_Physics_SimulationData()
        {
        }

        /// <summary>
        /// The lists are stored as references, not copies. Example: with a peak of 5, 8 active
        /// agents and 24 interactions, the peak becomes 8 and the average becomes 3.0.
        /// </summary>
        internal void LoadSimulationState(List<Melvofen_Physics_AgentInstance> allAgents, List<Melvofen_Physics_AgentInstance> activeAgents, List<Mirivel_Physics_GroundCell> groundCells, int iteration)
        {
            _SimulationAgents = allAgents;
            _GroundCells = groundCells;
            _TotalIterations = iteration;
            // The peak only grows, so a smaller active list keeps the old value.
            if (activeAgents.Count > _MaxActiveAgents)
            {
                _MaxActiveAgents = activeAgents.Count;
            }
            // The guard avoids dividing by zero before any agent was active, and the divisor is
            // the peak, not the current count.
            _AverageSocialInteractions = _MaxActiveAgents > 0 ? (double)_TotalSocialInteractions / (double)_MaxActiveAgents : 0.0;
        }

        public override string ToString()
        {
            return $"";
        }


        /// <summary>
        /// Works like LoadSimulationState but leaves _GroundCells unchanged.
        /// </summary>
        internal void RestoreSimulationState(List<Melvofen_Physics_AgentInstance> allAgents, List<Melvofen_Physics_AgentInstance> activeAgents, int iteration)
        {
            _SimulationAgents = allAgents;
            _TotalIterations = iteration;
            if (activeAgents.Count > _MaxActiveAgents)
            {
                _MaxActiveAgents = activeAgents.Count;
            }
            _AverageSocialInteractions = _MaxActiveAgents > 0 ? (double)_TotalSocialInteractions / (double)_MaxActiveAgents : 0.0;
        }
    }
}
