/*
 * Defines a Grasshopper component that declares the inputs and the single output of a custom
 * physics program for agents. The inputs are the program text, an interaction range, optional
 * target points and a target region. The output is one generic physics program. Before each solve
 * it sets the displayed message and the units, and it records an event both before and after
 * solving.
 */
#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using BellaNex.DefaultParameters;
using BellaNex.Properties;
using BellaNex.Templates;
using Rhino.Geometry;
using static BellaNex.Constructors.Physics.ConstructAgentPhysicsParameters;

#endregion

namespace BellaNex.Constructors.Physics
{
    public class ConstructPhysicsProgram : Templates.Melvofen_ComponentTemplate
    {
        /// <summary>
        /// Each index holds the position returned when its parameter is added. Goals is added
        /// before TargetRegion, so Goals gets index 2 and TargetRegion gets index 3.
        /// </summary>
        private int InputIndex_Program;
        private int InputIndex_Range;
        private int InputIndex_TargetRegion;
        private int InputIndex_Goals;
        private int OutputIndex_Program;

        public ConstructPhysicsProgram() : base("PhysicsProgram", "PhysicsProgram",
            "Create a custom physics program. If this input is linked, it will override all other settings " +
            "and provide a custom program for the agent's physics updates.",
            Ribbon.RibbonTab.TabName, Ribbon.RibbonComponentGroups.Constructors.GetDisplayName())
        {
            // Set the member of base class so it can be used in other methods, i.e. any menu-items
            Melvofen_ComponentTemplate._Component = this;
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            InputIndex_Program = pManager.AddTextParameter("Program", "Program",
                "The custom physics program to use for the agent's physics updates", GH_ParamAccess.item);
            // When nothing is connected, the range falls back to the interval 0.5 to 1.5.
            InputIndex_Range = pManager.AddIntervalParameter("Interaction Range", "Range", "Range of Agent Interactions",
                GH_ParamAccess.item, new Interval(.5, 1.5));
            InputIndex_Goals = pManager.AddPointParameter("TargetPoints", "Targets", "Target Points for the Agents",
                GH_ParamAccess.list);
            // Only the target points are marked optional; every other input stays required.
            pManager[InputIndex_Goals].Optional = true;
            InputIndex_TargetRegion = pManager.AddGenericParameter("Target Region", "Target Region",
                "Region of Space agents should seek", GH_ParamAccess.list);
            // This runs after all the Add calls so that it covers every input; an input added
            // after the loop would keep the default wire display.
            foreach (var i in Enumerable.Range(0, pManager.ParamCount))
                pManager[i].WireDisplay = GH_ParamWireDisplay.hidden;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            OutputIndex_Program = pManager.AddGenericParameter("PhysicsProgram", "PhysicsProgram",
                "Physicsprogram for the agents", GH_ParamAccess.item);
        }

        protected override void BeforeSolveInstance()
        {
            this.Message = GetVersion();
            Units = GetUnits();
            Melvofen_ComponentTemplate.RecordEvent("", "");
        }

        protected override void AfterSolveInstance()
        {
            Melvofen_ComponentTemplate.RecordEvent("", "");
            // The event is recorded before the base class finishes its post-solve work.
            base.AfterSolveInstance();
        }

        public override IEnumerable<string> Keywords => new[] { "PhysicsProgram" };

        public override GH_Exposure Exposure => GH_Exposure.quarternary;
        protected override Bitmap Icon => Resources.PhysicsProgram;

        /// <summary>
        /// Grasshopper uses this fixed GUID to match saved definitions to the component, so
        /// changing it breaks existing files.
        /// </summary>
        public override Guid ComponentGuid => new Guid("f52586d0-04a7-437e-bcce-e0c610afdab3");
    }
}
