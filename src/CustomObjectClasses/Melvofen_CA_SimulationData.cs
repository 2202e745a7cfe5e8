using BellaNex.Grasshopper.CustomGoo;
using BellaNex.DefaultParameters;
using System.Collections.Generic;

namespace BellaNex.CustomObjectClasses
{
    /// <summary>
    /// This class is meant to record simulation information for analysis & visualisation purposes
    /// </summary>
    public class Melvofen_CA_SimulationData
    {
        /// <summary>
        /// Agents taking part in the simulation
        /// </summary>
        [ObserverBaseProperty]
        internal List<Melvofen_CA_AgentInstance> _SimulationAgents;

        /// <summary>
        /// Ground cells of the simulation
        /// </summary>
        [ObserverBaseProperty]
        internal List<GroundCellClass> _GroundCells;

        /// <summary>
        /// Total Iteration Count
        /// </summary>
        [ObserverBaseProperty]
        internal int _TotalIterations = 0;

        /// <summary>
        /// Total Social Interaction Count
        /// </summary>
        [ObserverBaseProperty]
        internal int _TotalSocialInteractions = 0;

        /// <summary>
        /// Max Number of Active Agents
        /// </summary>
        [ObserverBaseProperty]
        internal int _MaxActiveAgents = 0;

        /// <summary>
        /// Average Agent Social Interaction Count
        /// </summary>
        [ObserverBaseProperty]
        internal double _AverageSocialInteractions = 0.0;

        /// <summary>
        /// Average Ground Temperature
        /// </summary>
        internal double _AverageGroundTemperature = 0.0;

        /// <summary>
        /// Average Sunlit Hours
        /// </summary>
        internal double _AverageSunlitHours = 0.0;

        /// <summary>
        /// Average Shade Hours
        /// </summary>
        internal double _AverageShadeHours = 0.0;

        /// <summary>
        /// Empty Constructor
        /// </summary>
        public Melvofen_CA_SimulationData()
        {

        }

        /// <summary>
        /// Set Class Inputs Parameters
        /// </summary>
        /// <param name="Agents"></param>
        /// <param name="ActiveAgents"></param>
        /// <param name="GroundCells"></param>
        /// <param name="iterations"></param>
        internal void SetInputParameters(List<Melvofen_CA_AgentInstance> Agents, List<Melvofen_CA_AgentInstance> ActiveAgents, List<GroundCellClass> GroundCells, int iterations)
        {
            this._SimulationAgents = Agents;
            this._GroundCells = GroundCells;
            this._TotalIterations = iterations;
            if (ActiveAgents.Count > this._MaxActiveAgents)
            {
                this._MaxActiveAgents = ActiveAgents.Count;
            }
            this._AverageSocialInteractions = (double)_TotalSocialInteractions / (double)_MaxActiveAgents;
        }

        /// <summary>
        /// ToString() method.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return $"";
        }
    }
}
