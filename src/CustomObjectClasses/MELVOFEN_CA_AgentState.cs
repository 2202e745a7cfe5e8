/*
 * Holds the changing state of one simulation agent: a status text, the location it is at or aiming
 * for, how long the current status has lasted, and a list of positions it has held. Clone makes a
 * copy with its own history list, so copies can change apart.
 */
using BellaNex.Utilities;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.SymbolStore;




namespace BellaNex.CustomObjectClasses
{

    public class Melvofen_CA_AgentState 
    {
        #region Class Methods

        internal string _CurrentStatus;
        internal int _CurrentLocation;
        internal int _CurrentStatusDuration;

        internal List<int> _PreviousPositions = new List<int>();
        #endregion

        #region Constructors

        public Melvofen_CA_AgentState() 
        {
        }

        /// <summary>
        /// Places the agent at the given gate with an empty status and records that gate as the
        /// first history entry.
        /// </summary>
        public Melvofen_CA_AgentState(int gate)
        {
            _CurrentStatus = "";
            _CurrentLocation = gate;
            _PreviousPositions.Add(gate);
        }
        #endregion

        #region Public Methods
        internal Melvofen_CA_AgentState Clone()
        {
            return new Melvofen_CA_AgentState
            {
                _CurrentStatus = this._CurrentStatus,
                _CurrentLocation = this._CurrentLocation,
                _PreviousPositions = new List<int>(this._PreviousPositions),
                _CurrentStatusDuration = this._CurrentStatusDuration
            };
        }
        #endregion

        public override string ToString()
        {
            return $"Status:{_CurrentStatus}, Target:{_CurrentLocation}";
        }
    }
}
