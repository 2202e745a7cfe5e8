/*
 * Defines a deprecated Grasshopper component that takes an agent's name, speed, radius and
 * behaviour settings as inputs and exposes a single Agent Type output. Grasshopper calls the two
 * registration methods when the component is created. Each Add call returns the parameter's
 * position, and that position is stored in an index field for later lookup. Around every solve,
 * BeforeSolveInstance and AfterSolveInstance refresh the displayed message and status text and
 * call into SharedLogger, which the constructor points at this instance. The component is hidden
 * from the toolbar and marked obsolete in favour of the Construct Agent Type component.
 */
using System.Drawing;
using Grasshopper.Kernel;
using BellaNex.Archive.v1._1._0.Templates;
using Rhino.Geometry;
using GH_IO.Serialization;
using System;
using System.Collections.Generic;
using BellaNex.Archive.v1._1._0.Templates;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Drawing;

namespace BellaNex.Archive.v1._1._0.Constructors.Physics
{
    /// <summary>
    /// Component to construct default behaviour agent type
    /// </summary>
    [Obsolete("This component is deprecated and will be removed in a future version. Please use the Construct Agent Type component instead.")]
    public class ConstructPhysicsAgentType : Melvofen_ComponentTemplate
    {
        /// <summary>
        /// Each index field holds the position returned by its Add call, so its value depends on
        /// registration order. maxSpeed_Index is assigned twice during registration, so it ends
        /// with the Max Speeds position (1), not the Agent Name position (0).
        /// </summary>
        int maxSpeed_Index;
        int speedInterval_Index;
        int agentRadius_Index;
        /// <summary>
        /// Holds the position of the input labelled Radius Interval, which is the fifth registered
        /// input and so gets index 4.
        /// </summary>
        int obsoleteRadius_Index;
        int personalSpace_Index;
        int epsilon_Index;
        int relaxationTime_Index;
        int woAnimationMarkup_Index;

        /// <summary>
        /// Set to 0, because Agent Type is the only output registered.
        /// </summary>
        int agent_type_output_Index;

        ///<summary>
        /// Initializes a new instance of the Component.
        /// </summary>
        public ConstructPhysicsAgentType()
          : base("Construct Agent Type", "Construct Agent Type",
              "This component constructs a physics based agent type for a group of pedestrians.",
              "BellaNex", "Agents")
        {
            // Each new instance resets both SharedLogger flags to false and stores itself as the
            // component SharedLogger refers to.
            SharedLogger.adf = false;
            SharedLogger._Component = this;
            SharedLogger.adg = false;
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            #region //Inputs

            //Agent name
            maxSpeed_Index = pManager.AddTextParameter("Agent Name", "Agent Name", "This input specifies the agent name. If connected to Read File, the name is automatically initialized from the loaded file or left empty if no file is fetched.", GH_ParamAccess.item, "Pedestrian");
            
            //Agent speed
            maxSpeed_Index = pManager.AddGenericParameter("Max Speeds", "Max Speeds", "Maximum desired speed of the agents [m/s]. To specify an interval, use the 'Speed Interval'.", GH_ParamAccess.item);
            // When nothing is connected, this input falls back to the interval 0.6 to 2.
            speedInterval_Index = pManager.AddIntervalParameter("Speed Interval", "Speed Interval", "Interval of possible desired speeds, where agents are randomly assigned a speed within the interval [m/s]. Not setting this input will leave all agents with a speed equal to the 'Max Speed' input.", GH_ParamAccess.item, new Interval(0.6, 2));

            //Agent size
            agentRadius_Index = pManager.AddGenericParameter("Agent Radius", "Agent Radius", "Radius of agents [m]. To specify an interval, use the 'Radius Interval'.", GH_ParamAccess.item);
            obsoleteRadius_Index = pManager.AddGenericParameter("Radius Interval", "Radius Interval", "Interval of possible radii, where agents are randomly assigned a radius within the interval [m]. Not setting this input will leave all agents with a radius equal to the 'Agent Radius' input.", GH_ParamAccess.item);

            //General behaviour
            personalSpace_Index = pManager.AddGenericParameter("Personal Space", "Personal Space", "Relative force between agent-to-agent interaction, where a positive value results in repellant behaviour and a negative in a attractive behaviour.", GH_ParamAccess.item);
            // Radius Interval is made optional here, after a later input was already added. This
            // works because the stored index is used rather than the most recently added
            // parameter.
            pManager[obsoleteRadius_Index].Optional = true;
            // Epsilon defaults to 2 when left unconnected.
            epsilon_Index = pManager.AddIntegerParameter("Epsilon", "Epsilon", "The steepness of the personal space exponential decay function; increase if agent-behaviour is too swarm-like.", GH_ParamAccess.item, 2);
            pManager[personalSpace_Index].Optional = true;
            // Relaxation Time has no default and is not made optional.
            relaxationTime_Index = pManager.AddGenericParameter("Relaxation Time", "Relaxation Time", "The time needed for the agent to reach desired speed [s]", GH_ParamAccess.item);

            //Print out markup interval
            woAnimationMarkup_Index = pManager.AddIntegerParameter("Print Markup", "Print Markup", "Output print interval when exporting to WO animation exmaple {0, 1, 2, 3, 4} + offset  (print every X). This decreases the file size.", GH_ParamAccess.item, 1);
            // Runs once all nine inputs exist, so every input is drawn with a faint wire.
            for (int i = 0; i < pManager.ParamCount; i++)
            {
                pManager[i].WireDisplay = GH_ParamWireDisplay.faint;
            }
            #endregion

        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            #region //Outputs

            agent_type_output_Index = pManager.AddGenericParameter("Agent Type", "Agent Type", "The agent type defines agent behaviour for a simulation group", GH_ParamAccess.item);

            #endregion
        }

        protected override void BeforeSolveInstance()
        {
            // The message shown under the component is refreshed before each solve.
            base.Message = GetVersion();
            SharedLogger.a("", "");
            statusText = GetUnits();
        }

        protected override void AfterSolveInstance()
        {
            base.AfterSolveInstance();
            // The base implementation runs before the SharedLogger call, matching the call made in
            // BeforeSolveInstance.
            SharedLogger.a("", "");
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.ResourceImage31;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper uses this GUID to match saved definitions to the component, so changing
            // it breaks existing files.
            get { return new Guid("B1CBC130-DAE9-468A-BB86-D4B9959F4ACC"); }
        }

        public override IEnumerable<string> Keywords => new string[]{ "PhysicsAgentType", "Physics Agent Type" };
        /// <summary>
        /// Hidden exposure keeps the component out of the toolbar, but existing definitions that
        /// use it still load it.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
    }
}
