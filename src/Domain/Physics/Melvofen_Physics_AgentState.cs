/*
 * Holds the mutable state of one pedestrian agent: status, location, velocity, orientation, index,
 * destination, origin, heading and an active flag. The gate constructor places a new agent at its
 * gate point with status FALSE. Clone builds a separate instance from the current field values.
 */
using BellaNex.Defaults;
using Rhino.Geometry;
using System;
using System.Linq; 

namespace BellaNex.Domain.Physics
{
    /// <summary>
    /// Represents the properties of a pedestrian agent in the simulation
    /// </summary>
    public class Melvofen_Physics_AgentState
    {
        public Melvofen_Physics_AgentState()
        { }

        public Melvofen_Physics_AgentState(
            Point3d gate
            ) 
        {
            // An agent made from a gate starts with status FALSE, placed at the gate point passed
            // in.
            _CurrentStatus = AgentStatus.FALSE;
            _CurrentLocation = gate;
        }

        internal Melvofen_Physics_AgentState Clone()
        {
            // Point3d, Vector3d and Plane are value types, so the copy holds its own geometry;
            // moving or turning the clone leaves this instance unchanged.
            Melvofen_Physics_AgentState copy = new Melvofen_Physics_AgentState()
            {
                _CurrentStatus = this._CurrentStatus,
                _CurrentLocation = new Point3d(this._CurrentLocation),
                _CurrentVelocity = new Vector3d(this._CurrentVelocity),
                Orientation = new Plane(this.Orientation),
                Index = this.Index,
                Destination = new Point3d(this.Destination),
                Heading = new Vector3d(this.Heading),
                IsActive = this.IsActive
            };
            return copy;
        }
        public override string ToString()
        {
            // Returns the default object text, which is the full type name and no field values.
            return base.ToString();
        }

        [FieldKey(PersistMode2.Default2)]
        internal AgentStatus _CurrentStatus;

        [FieldKey(PersistMode2.Default2)]
        internal Point3d _CurrentLocation;

        [FieldKey(PersistMode2.Default2)]
        internal Vector3d _CurrentVelocity;

        internal Plane Orientation;

        internal int Index;

        internal Point3d Destination;

        internal Point3d Origin;

        internal Vector3d Heading;

        internal bool IsActive;


    }
}
