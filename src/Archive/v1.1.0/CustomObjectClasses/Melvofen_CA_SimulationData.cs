/*
 * Holds the saved state of a simulation run: the agent and ground-cell lists, iteration and
 * interaction counts, a running maximum of active agents and the average interactions per agent.
 * ReadFromArchive stores a run's results, and the average it computes uses the interaction total
 * already held.
 */
using System.Collections.Generic;

namespace BellaNex.Archive.v1._1._0.CustomObjectClasses
{
    public class Melvofen_CA_SimulationData
    {
        [CategoryTagAttribute(PersistMode.Always)]
        internal List<Melvofen_CA_AgentInstance> _SimulationAgents;

        [CategoryTagAttribute(PersistMode.Always)]
        internal List<GroundCellClass> _GroundCells;

        [CategoryTagAttribute(PersistMode.Always)]
        internal int _TotalIterations = default;

        [CategoryTagAttribute(PersistMode.Always)]
        internal int _TotalSocialInteractions = default;

        [CategoryTagAttribute(PersistMode.Always)]
        internal int _MaxActiveAgents = default;

        [CategoryTagAttribute(PersistMode.Always)]
        internal double _AverageSocialInteractions = default;

        /// <summary>
        /// Unlike the fields above, these three have no CategoryTagAttribute and are not set
        /// anywhere in this class.
        /// </summary>
        internal double ScaleFactorA = default;
        internal double ScaleFactorB = default;
        internal double ScaleFactorC = default;
        internal void ReadFromArchive(List<Melvofen_CA_AgentInstance> inputAgents, List<Melvofen_CA_AgentInstance> simulatedAgents, List<GroundCellClass> inputCells, int inputIterations)
        {
            _SimulationAgents = inputAgents;
            _GroundCells = inputCells;
            _TotalIterations = inputIterations;

            //Define max agents if new agents available
            if (simulatedAgents.Count > _MaxActiveAgents)
            {
                _MaxActiveAgents = simulatedAgents.Count;
            }
            // The division is done in double, so a maximum of zero gives NaN or infinity rather
            // than an exception; 40 interactions over 8 agents gives 5.0.
            _AverageSocialInteractions = (double)_TotalSocialInteractions / _MaxActiveAgents;
        }
        public override string ToString() => base.ToString();
    }
}
