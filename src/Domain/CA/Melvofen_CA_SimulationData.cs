/*
 * Collects results of a cellular-automaton simulation run: the agent and ground cell lists, the
 * iteration count, the peak number of active agents, total social interactions and their average
 * per agent. Initialize stores the references it is given, updates the peak, and recomputes the
 * average.
 */
using System.Collections.Generic;
using BellaNex.Domain.Common;

namespace BellaNex.Domain.CA
{
    public class Melvofen_CA_SimulationData
    {
        [FieldKey(PersistMode2.Default2)]
        internal List<Melvofen_CA_AgentInstance> _SimulationAgents = null;
        [FieldKey(PersistMode2.Default2)]
        internal List<GroundCellClass> _GroundCells = null;

        [FieldKey(PersistMode2.Default2)]
        internal int _TotalIterations = 0; // Total number of iterations run in the simulation
        [FieldKey(PersistMode2.Default2)]
        internal int _TotalSocialInteractions = 0;
        [FieldKey(PersistMode2.Default2)]
        internal int _MaxActiveAgents = 0; // Maximum number of agents active at any point in the simulation
        [FieldKey(PersistMode2.Default2)]
        internal double _AverageSocialInteractions = 0.0; // Average number of social interactions per agent
        /// <summary>
        /// These scores have no FieldKey attribute and start at 0.0. Initialize does not set them.
        /// </summary>
        internal double InteractionScore = 0.0;
        internal double DensityScore = 0.0;
        internal double CohesionScore = 0.0;

        public Melvofen_CA_SimulationData() { }

        /// <summary>
        /// Only the copy list's count is used, so a null copy list throws. The peak only grows over
        /// repeated calls: counts 8 then 5 leave it at 8. The stored lists are the caller's own
        /// references, so later changes the caller makes to them show up here.
        /// </summary>
        internal void Initialize(List<Melvofen_CA_AgentInstance> simulationAgents, List<Melvofen_CA_AgentInstance> simulationAgentsCopy, List<GroundCellClass> groundCells, int iterationCount)
        {
            _SimulationAgents = simulationAgents;
            _TotalIterations = iterationCount;

            bool compareCount = simulationAgentsCopy.Count > _MaxActiveAgents;
            if (compareCount) _MaxActiveAgents = simulationAgentsCopy.Count;

            _GroundCells = groundCells;

            // Initialize does not change the interaction total, so the average uses whatever value
            // it holds when called. For example, 30 interactions over a peak of 12 agents gives
            // 2.5, and a peak of 0 gives 0 instead of dividing by zero.
            _AverageSocialInteractions = (_MaxActiveAgents > 0) ? (double)_TotalSocialInteractions / (double)_MaxActiveAgents : 0;
        }

        public override string ToString()
        {
            return "MelvofenSimulationData";
        }

    }
}
