/*
 * Holds the changing state of one simulated agent: status, position and velocity, which carry the
 * persist attribute, plus orientation, group, origin, destination and grid cell, which do not.
 * Clone builds a separate copy so one state can be advanced without altering another.
 */
using System;
using Rhino.Geometry;

namespace BellaNex.Archive.v1._1._0.CustomObjectClasses
{
    public class Melvofen_Physics_AgentState
    {
        [PersistAttribute(PersistTarget.Always)]
        internal string _CurrentStatus;
        [PersistAttribute(PersistTarget.Always)]
        internal Point3d _CurrentLocation;
        [PersistAttribute(PersistTarget.Always)]
        internal Vector3d _CurrentVelocity;
        internal Plane Orientation;
        internal int GroupId = 0;
        internal Point3d Destination = new Point3d();
        internal Point3d Origin = new Point3d();
        /// <summary>
        /// Starts at (-1, -1), a pair that no non-negative grid index can equal.
        /// </summary>
        internal Tuple<int, int> GridCell = new Tuple<int, int>(-1, -1);

        public Melvofen_Physics_AgentState() { }
        /// <summary>
        /// Places a new agent at the given gate point with status "InQueue"; velocity stays the
        /// zero vector and the other fields keep their defaults.
        /// </summary>
        public Melvofen_Physics_AgentState(Point3d gate)
        {
            _CurrentStatus = "InQueue";
            _CurrentLocation = gate;
        }

        internal Melvofen_Physics_AgentState Clone()
        {
            return new Melvofen_Physics_AgentState
            {
                _CurrentStatus = this._CurrentStatus,
                _CurrentLocation = new Point3d(this._CurrentLocation),
                _CurrentVelocity = new Vector3d(this._CurrentVelocity),
                Destination = new Point3d(this.Destination),
                Origin = new Point3d(this.Origin),
                Orientation = new Plane(this.Orientation),
                GridCell = new Tuple<int, int>(this.GridCell.Item1, this.GridCell.Item2),
                GroupId = this.GroupId
            };
        }
        public override string ToString()
        {
            return $"";
        }
    }
}
