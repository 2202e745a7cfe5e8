/*
 * Holds an agent's changing data: its status text, current cell index, interaction duration and
 * visited gates. The gate constructor starts the agent walking at that gate, with the gate
 * recorded as visited, and Clone gives the copy its own gate list.
 */
using System.Collections.Generic;

namespace BellaNex.Archive.v1._1._0.CustomObjectClasses {
    /// <summary>
    /// A Time-based data class for Agents in a <see cref="Melvofen_CA_AgentInstance"/>.
    /// </summary>
    public class Melvofen_CA_AgentState {

        [Persist(PersistTarget.Default)] internal string _CurrentStatus;
        [Persist(PersistTarget.Default)] internal int _CurrentLocation;

        internal int InteractionDuration;
        internal List<int> VisitedGates = new List<int>();

        public Melvofen_CA_AgentState() { }
        public Melvofen_CA_AgentState(int gate) {
            this._CurrentLocation = gate;
            this.VisitedGates.Add(gate);
            this._CurrentStatus = "Walking";
        }

        // Copy Constructor
        internal Melvofen_CA_AgentState Clone() {
            // VisitedGates is copied into a new list, so gates added to a clone leave the
            // original's list unchanged; the other fields are ints or immutable strings.
            return new Melvofen_CA_AgentState() {
                _CurrentStatus = this._CurrentStatus,
                _CurrentLocation = this._CurrentLocation,
                VisitedGates = new List<int>(this.VisitedGates),
                InteractionDuration = this.InteractionDuration
            };
        }

        public override string ToString() {
            return "Melvofen_CA_AgentState";
        }
    }
}
