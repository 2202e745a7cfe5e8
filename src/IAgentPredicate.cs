/// <summary>
/// A test run by <see cref="SpatialHashGrid{T}.ContainsWithin{A}"/> on every agent within the search radius.
/// </summary>
/// <typeparam name="T">The agent type.</typeparam>
internal interface IAgentPredicate<T>
{
    bool Process(T agent);
}
