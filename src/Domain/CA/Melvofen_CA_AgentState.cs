/*
 * Tracks one agent's status, current location and ordered list of visited gates; the gate
 * constructor starts an agent in the IN status at that gate, and Clone gives a copy whose journey
 * list can grow separately.
 */
using System.Collections.Generic;
using BellaNex.Domain.CA;
using BellaNex.Domain.Common;

namespace BellaNex.Domain.CA
{
    public class Melvofen_CA_AgentState
    {
        [FieldKey(PersistMode2.Default2)] internal AgentStatus _CurrentStatus;
        [FieldKey(PersistMode2.Default2)] internal int _CurrentLocation;                   // Gate OR target index
        internal int Tag;
        internal List<int> VisitedGates =         // Journey order
            new List<int>();

        public Melvofen_CA_AgentState()
        {
        }

        /// <summary>
        /// The starting gate is both the current location and the first visited entry.
        /// </summary>
        public Melvofen_CA_AgentState(int gate)
        {
            _CurrentLocation = gate;
            _CurrentStatus = AgentStatus.IN;
            VisitedGates.Add(gate);
        }

        /// <summary>
        /// The visited list is copied into a new List, so appending to the copy's journey leaves
        /// the original unchanged.
        /// </summary>
        internal Melvofen_CA_AgentState Clone()
        {
            return new Melvofen_CA_AgentState
            {
                _CurrentStatus = _CurrentStatus,
                _CurrentLocation = _CurrentLocation,
                VisitedGates = new List<int>(VisitedGates),
                Tag = Tag
            };
        }

        public override string ToString()
        {
            string description;
            description = "";
            return description;
        }
    }
}
