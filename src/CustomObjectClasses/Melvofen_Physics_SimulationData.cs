using System.Collections.Generic;

namespace BellaNex.CustomObjectClasses
{
    public class Melvofen_Physics_SimulationData
    {
        /// <summary>
        /// Stores the simulation data for the agent-based model.
        /// </summary>
        internal List<Melvofen_Physics_AgentInstance> _SimulationAgents;
        /// <summary>
        /// Stores the simulation spatial data
        /// </summary>
        internal List<Mirivel_Physics_GroundCell> _GroundCells;
        /// <summary>
        /// total number of iterations in the simulation
        /// </summary>
        internal int _TotalIterations = 0;
        /// <summary>
        /// total number of interactions and collisions in the simulation
        /// </summary>
        internal int _TotalSocialInteractions = 0;
        /// <summary>
        /// maximum number of active agents in the simulation
        /// </summary>
        internal int _MaxActiveAgents = 0;
        /// <summary>
        /// average number of social interactions per agent
        /// </summary>
        internal double _AverageSocialInteractions = 0;
        /// <summary>
        /// Stores the distance travelled by the agents in the simulation
        /// </summary>
        internal double _AverageDistanceTravelled = 0;
        /// <summary>
        /// stores the average time spent by the agents in the simulation
        /// </summary>
        internal double _AverageTimeSpent = 0;
        /// <summary>
        /// stores the queuing waiting time
        /// </summary>
        internal double _AverageQueueWaitingTime = 0;
        /// <summary>
        /// Stores the simulation data
        /// </summary>
        /// <param name="agents">defines the starter list of simulated agents objects</param>
        /// <param name="activeAgents">defines the list of active agent objects</param>
        /// <param name="InitialiseGround">stores the ground cells</param>
        /// <param name="currIter">stores the current iteration</param>

        internal void StoreSimulationData(List<Melvofen_Physics_AgentInstance> agents, List<Melvofen_Physics_AgentInstance> activeAgents, List<Mirivel_Physics_GroundCell> InitialiseGround, int currIter)
        {
            this._SimulationAgents = agents;
            this._MaxActiveAgents = activeAgents.Count > this._MaxActiveAgents ? activeAgents.Count : this._MaxActiveAgents;
            this._GroundCells = InitialiseGround;
            this._TotalIterations = currIter;
            this._AverageSocialInteractions = (double)this._TotalSocialInteractions / this._MaxActiveAgents;
        }
        /// <summary>
        /// Converts the object to a string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return base.ToString();
        }
        /// <summary>
        /// Stores the agent simulation data without ground cells.
        /// </summary>
        /// <param name="agents">defines the starter list of simulated agents objects</param>
        /// <param name="activeAgents">defines the list of active agent objects</param>
        /// <param name="currIter">stores the current iteration</param>
        internal void StoreSimulationData(List<Melvofen_Physics_AgentInstance> agents, List<Melvofen_Physics_AgentInstance> activeAgents, int currIter)
        {
            this._SimulationAgents = agents;
            this._MaxActiveAgents = activeAgents.Count > this._MaxActiveAgents ? activeAgents.Count : this._MaxActiveAgents;
            this._TotalIterations = currIter;
            this._AverageSocialInteractions = (double)this._TotalSocialInteractions / this._MaxActiveAgents;
        }
    }
}
