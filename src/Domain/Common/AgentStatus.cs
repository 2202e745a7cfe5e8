// The status of an agent, shared by the CA, Network and Physics models; each model uses its own members.
internal enum AgentStatus
{
    // CA
    IN,
    Active,
    Moving,
    Interacting,
    Retired,
    // Network
    Starting,
    C,
    F,
    _Grouping,
    _Dwelling,
    _Socializing,
    // Physics
    FALSE,
    Walking,
    Socializing,
    Terminated,
    // Display
    Connection,
    Generic,
    Module,
    Preview
}
