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

            _AverageSocialInteractions = _MaxActiveAgents > 0
                ? (double)_TotalSocialInteractions / _MaxActiveAgents
                : 0.0;
        }

        public override string ToString()
        {
            string result = $"Network simulation data: iteration {_TotalIterations}, {_SimulationAgents?.Count ?? 0} agents released, at most {_MaxActiveAgents} active, {_TotalSocialInteractions} social interactions";
            foreach (Melvofen_Network_AgentInstance agent in _SimulationAgents ?? new List<Melvofen_Network_AgentInstance>())
            {
                result += $"\n{agent._Characteristics._AgentType} {agent._Characteristics._ID}: {agent._State._CurrentStatus} at {agent._State._CurrentLocation}, target {agent._State.Step + 1} of {agent._Characteristics._Targets.Count}";
            }
            return result;
        }
    }
}
