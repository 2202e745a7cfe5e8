/*
 * Keeps summary statistics for a network simulation run. Refresh receives the full and active
 * agent lists and the current iteration count. It stores the latest list and count, and it only
 * ever raises the peak active-agent count. It then recomputes the average by dividing the
 * social-interaction total by that peak.
 */
using BellaNex.Components.Network;
using Rhino;
using System.Collections.Generic;
using BellaNex.Defaults.Network;

namespace BellaNex.Domain.Network
{
    public class Melvofen_Network_SimulationData
    {
        [FieldKey(PersistMode2.Default2)]
        internal List<Melvofen_Network_AgentInstance> _SimulationAgents = default;

        [FieldKey(PersistMode2.Default2)]
        internal int _TotalIterations = 0;
        [FieldKey(PersistMode2.Default2)]
        internal int _TotalSocialInteractions = 0;
        [FieldKey(PersistMode2.Default2)]
        internal int _MaxActiveAgents = 0;
        [FieldKey(PersistMode2.Default2)]
        internal double _AverageSocialInteractions = 0.0;

        public Melvofen_Network_SimulationData() { }

        internal void Refresh(
            List<Melvofen_Network_AgentInstance> allAgentInstances,
            List<Melvofen_Network_AgentInstance> activeAgentInstances,
            int iterationCount)
        {
            bool isNewMax = activeAgentInstances.Count > _MaxActiveAgents;

            _SimulationAgents = allAgentInstances;
            _TotalIterations = iterationCount;

            if (isNewMax)
                _MaxActiveAgents = activeAgentInstances.Count;

            // The conditional avoids dividing by zero when there is no peak yet. For example, 12
            // interactions over a peak of 4 agents gives 3.0. This method never changes
            // _TotalSocialInteractions.
            _AverageSocialInteractions = _MaxActiveAgents > 0
                ? (double)_TotalSocialInteractions / _MaxActiveAgents
                : 0.0;
        }

        public override string ToString()
        {
            string result = "";
            return result;
        }
    }
}
