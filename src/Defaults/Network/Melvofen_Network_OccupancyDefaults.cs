namespace BellaNex.Defaults.Network
{
    internal static class Melvofen_Network_OccupancyDefaults
    {
        /// <summary>
        /// Shared message text, so every report of this case reads alike.
        /// </summary>
        internal const string _OccupancyNull = "Spatial grid: the agent is neither a network nor a physics agent; it has no location.";
    }
}
