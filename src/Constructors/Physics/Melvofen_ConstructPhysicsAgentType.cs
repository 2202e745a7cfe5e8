using Grasshopper.Kernel;
using Rhino.Geometry;
using BellaNex.DefaultParameters;
using BellaNex.Structs;
using System.Collections.Generic;
using BellaNex.CustomObjectClasses;
//----Import My Namespaces-------------






namespace BellaNex.Constructors.Physics
{
    public class ConstructPhysicsAgentType : Templates.Melvofen_ComponentTemplate
    {
        int nameIndex;
        int speedIndex;
        int seedIndex;
        int pathIndex;
        int metaRouteIndex;
        int pidIndex;
        int wayfindingIndex;
        int scheduleIndex;
        int agentTypeIndex;
        public ConstructPhysicsAgentType()
          : base("PhysicsAgentType",
                "AgentType",
                "This component constructs the physics-agent parameters used in Melvofen simulation",
                "Agents",
                "OBSOLETE Construct")
        {
            //---------Component Warning and Error Strings
            //  Contant string for error and warning messages.  These strings are part of the component, and are translated
            //----1---message for unconstructed network input
            warn_networkInput = "Network system is not a Melvofen network object.  Please create a Melvofen network system using Construct Network component";
            Tracker.IsComplete = false;
            Tracker._Component = this;
            Tracker.IsActive = false;
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {

            nameIndex = pManager.AddTextParameter("Name", "nam", "Agent Name, Please enter a text string", GH_ParamAccess.item, "Name");
            pManager[nameIndex].Optional = true;
            speedIndex = pManager.AddIntervalParameter("Desired Speed (Range)", "v_pref0~1", "Desired speed range", GH_ParamAccess.item, new Interval(1.4, 1.6));
            seedIndex = pManager.AddIntegerParameter("Random Number", "RS", "Random number seed", GH_ParamAccess.item, 1);
            pathIndex = pManager.AddGenericParameter("Line: Path Agent Takes", "P", "This is a specific line that agent will choose to take. If unconnected, agent will take shortest path to goal.", GH_ParamAccess.tree);
            pManager[pathIndex].Optional = true;
            pManager[pathIndex].WireDisplay = GH_ParamWireDisplay.faint;
            metaRouteIndex = pManager.AddGenericParameter("MetaRoute", "MR", "Only used of Path = null. MetaRoute is list of points agent takes over the shortest path, in order, to arrive to final goal point. Start is defined automatically, final point must be a metaroute.", GH_ParamAccess.item);
            pManager[metaRouteIndex].Optional = true;
            pidIndex = pManager.AddIntegerParameter("PID", "", "Participant ID", GH_ParamAccess.item, 1);
            wayfindingIndex = pManager.AddGenericParameter("Wayfinding", "AW", "Dynamic agent speed is a function of attraction (meters walk towards attraction / meters walk). Range is 0-1", GH_ParamAccess.item);
            pManager[wayfindingIndex].Optional = true;
            scheduleIndex = pManager.AddGenericParameter("Schedule", "ev", "Add schedule to dictate timing of agent within the simulation", GH_ParamAccess.item);
            pManager[scheduleIndex].Optional = true;

            for (int p = 0; p < pManager.ParamCount; p++)
            {
                pManager[p].WireDisplay = GH_ParamWireDisplay.faint;
            }
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            agentTypeIndex = pManager.AddGenericParameter("AgentType", "Agent Type", "This is the agent type that can be appended to a stream of pedestrian agents.", GH_ParamAccess.item);
        }

        protected override void BeforeSolveInstance()
        {
            Tracker.Record("PhysicsAgentType", "BeforeSolveInstance");
            Message = GetVersion();
            dUnits = GetUnits();
        }

        protected override void AfterSolveInstance()
        {
            Tracker.Record("PhysicsAgentType", "AfterSolveInstance");
            base.AfterSolveInstance();
        }
        /// <summary>
        /// The Exposure property controls where in the panel a component icon 
        /// will appear. There are seven possible locations (primary to septenary), 
        /// each of which can be combined with the GH_Exposure.obscure flag, which 
        /// ensures the component will only be visible on panel dropdowns.
        /// </summary>

        /// <summary>
        /// Exposure: controls where the component will be on the grasshopper panel tab
        /// </summary>
        public override GH_Exposure Exposure  { get { return GH_Exposure.primary; } }
        /// <summary>
        /// Keywords: list of search terms that will return this component.
        /// </summary>
        /// <remarks>
        /// Use the keywords property to allow your component to 
        /// appear when people search for other terms. For example, 
        /// an addition component might appear if people search for 
        /// 'plus' instead of 'addition'.
        /// </remarks>
        public override IEnumerable<string> Keywords { get { return new[] { "agents", "agent" }; } }

        /// <summary>
        /// Override Icon
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return BellaNex.Properties.Resources.AgentType;
            }
        }
        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override System.Guid ComponentGuid
        {
            get { return new System.Guid("65AEE13E-BE9F-4D65-A810-97010B9F7F1D"); }
        }
    }
}
