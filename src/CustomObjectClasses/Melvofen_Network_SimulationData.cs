/*
 * Holds summary statistics for a simulation run: Calculate stores the agent list and iteration
 * count, keeps the largest active-agent count seen across calls, and derives average social
 * interactions over that peak.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel.Data;
using BellaNex.CustomObjectLogic;
using System.Collections.Concurrent;
using static BellaNex.CustomObjectClasses.Melvofen_Network_PathfindingEngine;


namespace BellaNex.CustomObjectClasses
{
    public class Melvofen_Network_SimulationData
    {

        internal List<Melvofen_Network_AgentInstance> _SimulationAgents;
        internal Int32 _TotalIterations = 0;
        internal Int32 _TotalSocialInteractions = 0;
        internal Int32 _MaxActiveAgents = 0;
        internal Double _AverageSocialInteractions = 0;
        public Melvofen_Network_SimulationData() { }

        internal void Calculate(List<Melvofen_Network_AgentInstance> simulationAgents, List<Melvofen_Network_AgentInstance> activeAgents, int iteration)
        {
            // Populate Fields
            _SimulationAgents = simulationAgents;
            _TotalIterations = iteration;
            // The peak only ever grows across repeated calls on the same instance, so a smaller
            // active count leaves it unchanged.
            Boolean update = activeAgents.Count > _MaxActiveAgents;
            if (update) _MaxActiveAgents = activeAgents.Count;
            // For example, 12 interactions over a peak of 4 gives 3.0; with a peak of 0 the
            // floating-point division yields NaN or infinity instead of throwing.
            _AverageSocialInteractions = (Double)(_TotalSocialInteractions) / (Double)(_MaxActiveAgents);
        }

        public override string ToString()
        {
            return ("");
        }
    }
}
