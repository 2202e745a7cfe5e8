/*
 * Holds the changing state of one agent: a status text, position, velocity, a plane, an index
 * pair, two points and a counter. Duplicate makes a separate copy of all of it.
 */
using Grasshopper;
using System;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using BellaNex.DefaultParameters;
using BellaNex.Constructors.Network;

namespace BellaNex.CustomObjectClasses
{
    public class Melvofen_Physics_AgentState
    {
        internal string _CurrentStatus;
        internal Point3d _CurrentLocation;
        internal Vector3d _CurrentVelocity;
        internal Plane _Plane;
        /// <summary>
        /// Starts as (-1, -1), so even a state made with the parameterless constructor has a
        /// non-null pair.
        /// </summary>
        internal System.Tuple<int, int> _IndexPair = new System.Tuple<int, int>(-1, -1);
        internal Point3d _PointA;
        internal Point3d _PointB;
        internal int _Counter;

        public Melvofen_Physics_AgentState()
        {
        }
        /// <summary>
        /// Places a new agent at the given gate point with status "journeying". Velocity, plane,
        /// both points and the counter keep their default values.
        /// </summary>
        public Melvofen_Physics_AgentState(Point3d gate)
        {
            _CurrentStatus = "journeying";
            _CurrentLocation = gate;
        }

        /// <summary>
        /// Builds a state whose fields equal this one's. The tuple is rebuilt from its two items
        /// rather than shared, so the two states hold separate objects.
        /// </summary>
        internal Melvofen_Physics_AgentState Duplicate()
        {
            Melvofen_Physics_AgentState newAgentState = new Melvofen_Physics_AgentState() {
                _CurrentStatus = this._CurrentStatus,
                _CurrentLocation = new Point3d(this._CurrentLocation),
                _CurrentVelocity = new Vector3d(this._CurrentVelocity),
                _Plane = new Plane(this._Plane),
                _PointA = new Point3d(this._PointA),
                _PointB = new Point3d(this._PointB),
                _IndexPair = new Tuple<int,int>(this._IndexPair.Item1, this._IndexPair.Item2),
                _Counter = this._Counter
            };
            return newAgentState;
        }

        public override string ToString()
        {
            return "Physics Agent Type Behavior Parameters";
        }
    }
}
