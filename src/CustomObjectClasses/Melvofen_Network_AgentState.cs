using BellaNex.Constructors.Gooey;
using BellaNex.UIUX;
using Rhino.Geometry;

namespace BellaNex.CustomObjectClasses
{
    /// <summary>
    /// Represents the state of each agent. Possible statuses include "New", "Connecting", "Active", "Relaxing", and "Deceased".
    /// </summary>
    public class Melvofen_Network_AgentState
    {
        [Melvofen_Optimization_DisplayName("Current Status")]
        [Melvofen_Optimization_Category("State Information")]
        internal string _CurrentStatus;

        [Melvofen_Optimization_DisplayName("Current Location")]
        [Melvofen_Optimization_Category("State Information")]
        internal Point3d _CurrentLocation;

        internal Plane _CurrentOrientation;
        internal int _NeighborDensity;
        internal int _NewNeighborDensity;
        internal int _ObstacleDensity = 0;
        internal int _NewObstacleDensity = 0;


        /// <summary>
        /// Constructs a new instance of the Melvofen_Network_AgentState() with default parameters.
        /// </summary>
        /// <returns>A new instance of Melvofen_Network_AgentState().</returns>
        public Melvofen_Network_AgentState()
        {
        }

        /// <summary>
        /// Constructs a new instance of the Network Agent State with the provided current location.
        /// </summary>
        /// <param name="currentLocation">The current location of the agent.</param>
        /// <returns>
        /// Returns a new instance of the Network Agent State.
        /// </returns>
        public Melvofen_Network_AgentState(Point3d currentLocation)
        {
            _CurrentStatus = "";
            _CurrentLocation = currentLocation;
        }

        /// <summary>
        /// Creates a deep clone of the current Melvofen_Network_AgentState object.
        /// </summary>
        /// <returns>
        /// A new instance of Melvofen_Network_AgentState that represents a deep clone of the current object.
        /// </returns>
        internal Melvofen_Network_AgentState Duplicate()
        {
            // Create a new instance of the Melvofen_Network_AgentState class and set the properties
            var duplicate = new Melvofen_Network_AgentState
            {
                _CurrentStatus = _CurrentStatus,
                _CurrentLocation = new Point3d(_CurrentLocation),
                _ObstacleDensity = _ObstacleDensity,
                _NewObstacleDensity = _NewObstacleDensity,
                _NewNeighborDensity = _NewNeighborDensity,
                _NeighborDensity = _NeighborDensity
            };

            // Return the duplicated object
            return duplicate;

        }

        public override string ToString()
        {
            return "";
        }
    }
}
