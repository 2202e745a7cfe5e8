using System.Collections.Generic;

namespace BellaNex.Domain.Physics
{
    /// <summary>
    /// Stores simulation results and performance metrics for analysis.
    /// Data container representing the outcome of a pedestrian simulation,
    /// including agent states, ground cells, and performance statistics.
    /// </summary>
    public class Melvofen_Physics_SimulationData
    {
        /// <summary>
        /// Final state of all simulated agents.
        /// </summary>
        [FieldKey(PersistMode2.Default2)]
        internal List<Melvofen_Physics_AgentInstance> _SimulationAgents;

        /// <summary>
        /// Terrain discretization with spatial field values.
        /// </summary>
        [FieldKey(PersistMode2.Default2)]
        internal List<Melvofen_Physics_GroundCell> _GroundCells;

        /// <summary>
        /// Number of simulation iterations performed.
        /// </summary>
        [FieldKey(PersistMode2.Default2)]
        internal int _TotalIterations = 0;

        /// <summary>
        /// Total count of pairwise proximity interactions detected during simulation.
        /// </summary>
        [FieldKey(PersistMode2.Default2)]
        internal int _TotalSocialInteractions = 0;

        /// <summary>
        /// Maximum number of agents simultaneously active across all simulation iterations.
        /// </summary>
        [FieldKey(PersistMode2.Default2)]
        internal int _MaxActiveAgents = 0;

        /// <summary>
        /// Social interactions per agent, relative to the peak number of active agents.
        /// </summary>
        [FieldKey(PersistMode2.Default2)]
        internal double _AverageSocialInteractions = 0.0;

        internal double WeightingRate = 0.0;
        internal double WeightingScale = 0.0;
        internal double WeightingBias = 0.0;

        public Melvofen_Physics_SimulationData()
        {
        }

        internal void ConfigureSimulation(List<Melvofen_Physics_AgentInstance> agents, List<Melvofen_Physics_AgentInstance> activeAgents, List<Melvofen_Physics_GroundCell> groundCells, int iterations)
        {
            bool exceedsMax;
            // Store final state of all agents
            _SimulationAgents = agents;

            // Store terrain data and iteration count
            _GroundCells = groundCells;
            _TotalIterations = iterations;

            // Track maximum simultaneous active agents
            exceedsMax = activeAgents.Count > _MaxActiveAgents;
            if (exceedsMax)
                _MaxActiveAgents = activeAgents.Count;

            // Calculate average social interactions per active agent (protect against division by zero)
            _AverageSocialInteractions = _MaxActiveAgents > 0
                ? (double)_TotalSocialInteractions / _MaxActiveAgents
                : 0.0;
        }

        public override string ToString()
        {
            return "";
        }

        internal void ConfigureAgents(List<Melvofen_Physics_AgentInstance> agents, List<Melvofen_Physics_AgentInstance> activeAgents, int iterations)
        {
            bool exceedsMax;
            // Store final state of all agents
            _SimulationAgents = agents;

            // Store iteration count
            _TotalIterations = iterations;

            // Track maximum simultaneous active agents
            exceedsMax = activeAgents.Count > _MaxActiveAgents;
            if (exceedsMax)
                _MaxActiveAgents = activeAgents.Count;

            // Calculate average social interactions per active agent (protect against division by zero)
            _AverageSocialInteractions = _MaxActiveAgents > 0
                ? (double)_TotalSocialInteractions / _MaxActiveAgents
                : 0.0;
        }
    }
}
