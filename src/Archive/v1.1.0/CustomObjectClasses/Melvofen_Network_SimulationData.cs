using System.Collections.Generic;

namespace BellaNex.Archive.v1._1._0.CustomObjectClasses;

/// <summary>
/// Data container for agent-based simulation analysis containing simulation parameters,
/// agent movement data, and social interaction metrics
/// </summary>
public class Melvofen_Network_SimulationData
{
    /// <summary>
    /// Collection of all agents participating in the simulation with movement history and social relationships
    /// </summary>
    [CategoryTag(PersistMode.Always)]
    internal List<Melvofen_Network_AgentInstance> _SimulationAgents;

    /// <summary>
    /// Total number of simulation steps/iterations used to generate these agent paths
    /// </summary>
    [CategoryTag(PersistMode.Always)]
    internal int _TotalIterations = 0;

    /// <summary>
    /// Aggregate count of all social interactions initiated across all agents during simulation
    /// </summary>
    [CategoryTag(PersistMode.Always)]
    internal int _TotalSocialInteractions = 0;

    /// <summary>
    /// Maximum number of agents that were active simultaneously at any point during simulation
    /// </summary>
    [CategoryTag(PersistMode.Always)]
    internal int _MaxActiveAgents = 0;

    /// <summary>
    /// Average number of social interactions per agent throughout the simulation
    /// </summary>
    [CategoryTag(PersistMode.Always)]
    internal double _AverageSocialInteractions = 0.0;

    /// <summary>
    /// Initializes a new instance of the Melvofen_Network_SimulationData class
    /// </summary>
    public Melvofen_Network_SimulationData()
    {
    }

    /// <summary>
    /// Configures the simulation data parameters with agent information and simulation metrics
    /// </summary>
    /// <param name="simulationAgents">Collection of all agents participating in the simulation</param>
    /// <param name="activeAgents">Subset of agents that are currently active in the simulation</param>
    /// <param name="totalIterations">Total number of simulation steps/iterations completed</param>
    internal void UpdateAgents(List<Melvofen_Network_AgentInstance> simulationAgents,
    List<Melvofen_Network_AgentInstance> activeAgents,
    int totalIterations)
    {
        // Set basic simulation parameters
        this._SimulationAgents = simulationAgents;
        this._TotalIterations = totalIterations;

        // Calculate maximum concurrent agents - track peak activity level
        if (activeAgents.Count > this._MaxActiveAgents)
            this._MaxActiveAgents = activeAgents.Count;

        // Calculate average social engagement
        this._AverageSocialInteractions = (double)this._TotalSocialInteractions / (double)this._MaxActiveAgents;
    }

    /// <summary>
    /// Returns the string representation of the simulation data
    /// </summary>
    public override string ToString()
    {
        return StringLookup.j("", 63040);
    }
}
