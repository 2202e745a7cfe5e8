// The states and views of a simulation run that the template's dashboard shows.
internal enum SimulationState
{
    Idle,
    Running,
    Paused,
    Stopped,
    Completed,
    Failed,
    /// <summary>
    /// Values are implicit and sequential, so reordering members changes their numbers.
    /// </summary>
    NotSet,
    Stationary,
    OneWay,
    TwoWay,
    Oscillating
}

internal enum DashboardView
{
    Live,
    Idle,
    Active,
    Running,
    Listening,
    Spawning,
    Moving,
    Despawning,
    Completed
}
