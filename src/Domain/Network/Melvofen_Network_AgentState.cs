/*
 * Holds one agent's changeable state: its status, its location and integer counters for phase,
 * cycle, step and delay. Clone returns a new instance carrying the status, the location and the
 * four counters, so the copy can be changed without altering the source's fields.
 */
using System;

using Rhino.Geometry;
using Point = Rhino.Geometry.Point;
using Grasshopper.Kernel.Data;

namespace BellaNex.Domain.Network
{
    public class Melvofen_Network_AgentState
    {
        [FieldKey(PersistMode2.Default2)]
        internal AgentStatus _CurrentStatus;
        [FieldKey(PersistMode2.Default2)]
        internal Point3d _CurrentLocation;

        internal Plane Frame;

        internal int Phase;
        internal int Cycle;
        internal int Step = 0;
        internal int Delay = 0;

        public Melvofen_Network_AgentState()
        {
        }

        public Melvofen_Network_AgentState(Point3d currentLocation)
        {
            // An agent created at a location always begins as Starting; the parameterless
            // constructor leaves the status at the enum's default value.
            _CurrentStatus = AgentStatus.Starting;
            _CurrentLocation = currentLocation;
        }

        internal Melvofen_Network_AgentState Clone()
        {
            return new Melvofen_Network_AgentState {
                _CurrentStatus = this._CurrentStatus,
                _CurrentLocation = new Point3d(this._CurrentLocation),
                Step = this.Step,
                Delay = this.Delay,
                Cycle = this.Cycle,
                Phase = this.Phase
            };
        }

        public override string ToString()
        {
            return $"Current Status: {_CurrentStatus}{Environment.NewLine}" +
                   $"Current Location: {_CurrentLocation}"; // Point3d  has a good ToString()
        }
    }
}
