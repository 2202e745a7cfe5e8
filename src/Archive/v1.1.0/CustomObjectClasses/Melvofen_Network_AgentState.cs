using Grasshopper.GUI.Base;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace BellaNex.Archive.v1._1._0.CustomObjectClasses
{
    /// <summary>
    /// Describes the running-state of the <see cref="Melvofen_Network_AgentInstance"/>.
    /// <br/>
    /// 
    /// </summary>
    public class Melvofen_Network_AgentState
    {
        [CategoryTag(PersistMode.Always)]
        internal string _CurrentStatus;

        [CategoryTag(PersistMode.Always)]
        internal Point3d _CurrentLocation;
        internal Plane Orientation;
        
        internal int Priority = 0;
        internal int Cycle = 0;
        internal int PhaseIndex;
        internal int StepIndex;




        #region Constructors




        /// <summary>
        ///  Default constructor isn't used by any of our components, 
        ///  but is necessary to allow this object class to be copied.
        /// </summary>
        public Melvofen_Network_AgentState()
        {
        }


        /// <summary>
        /// Constructor: This is basically a null agent, as it has no possible behavior other than to stand still.
        /// </summary>
        /// <param name="currentLocation"></param>
        public Melvofen_Network_AgentState(Point3d currentLocation)
        {
            this._CurrentStatus = "";
            this._CurrentLocation = currentLocation;
        }




        #endregion // Constructors






        #region Clone




        /// <summary>
        /// Duplicates this <see cref="Melvofen_Network_AgentState"/> instance.
        /// </summary>
        /// <returns></returns>
        internal Melvofen_Network_AgentState Clone()
        {
            return new Melvofen_Network_AgentState
            {
                _CurrentStatus = _CurrentStatus,
                _CurrentLocation = new Point3d(_CurrentLocation),
                PhaseIndex = this.PhaseIndex,
                Cycle = this.Cycle,
                Priority = this.Priority,
                StepIndex = this.StepIndex,
            };
        }




        #endregion // Clone








        public override string ToString()
        {
            return "Melvofen Network Agent State";
        }
    }























}
