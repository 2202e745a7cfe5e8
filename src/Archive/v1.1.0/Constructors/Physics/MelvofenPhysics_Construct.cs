/*
 * Deprecated Grasshopper component that declares a required layer input and optional step size,
 * elevation bounds and exemption point inputs, plus one agent path output. Around each solve it
 * takes the message and status text from the template's version and unit helpers. It also sends a
 * verification message through the shared logger before the solve and a "reset" after it.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using BellaNex.Archive.v1._1._0.Templates;

namespace BellaNex.Archive.v1._1._0.Constructors.Physics
{
    [Obsolete("This component is deprecated and will be removed in a future version. Please use the Construct Program component instead.")]
    public class ConstructPhysicsProgram : Melvofen_ComponentTemplate
    {
        public ConstructPhysicsProgram() : base("ConstructInteractionProgram", "ConstructProgram",
            "Constructs a simulation for the application of force to an agents velocity",
            "MelvofenPhysics", "2_Construct")
        {
            // Binds the shared logger to this instance and clears both flags, so a new component
            // does not start with a warning or error left over from another.
            SharedLogger._Component = this;
            SharedLogger.HasWarning = false;
            SharedLogger.HasError = false;
        }

        //INPUTS
        private int indexStep, indexBounds, indexRadius, indexAgentPath;

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            indexAgentPath = pManager.AddGenericParameter("[LAYER] Parameters", "[LAYER] Parameters", "ConstructSimulationPath BuildingLayer", GH_ParamAccess.item);
            // Step size is taken as text, not a number, with "25" as its default.
            indexStep = pManager.AddTextParameter("Step Size", "Step Size", "Determines how many metres in the Height Field DEM will be used per step in search", GH_ParamAccess.item, "25");
            indexBounds = pManager.AddIntervalParameter("Elevation Bounds", "Elevation Bounds", "The maximum and minimum height that will be examined", GH_ParamAccess.item, new Interval(-3, 65));
            indexRadius = pManager.AddPointParameter("Exemption", "Exemption", "How far around the center must not distort search (uses info from bounds)", GH_ParamAccess.item);

            // Marks every input optional except the layer input, which gets a faint wire instead.
            // The continue skips the Optional assignment, and the check relies on indexAgentPath
            // having been set above.
            for (int i = 0; i < pManager.ParamCount; i++)
            {
                if (i == indexAgentPath)
                {
                    pManager[i].WireDisplay = GH_ParamWireDisplay.faint;
                    continue;
                }
                pManager[i].Optional = true;
            }
        }

        //OUTPUTS
        int indexProgram;

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            indexProgram = pManager.AddGenericParameter("Agent Path", "Agent Path", "Data that describes an agents route through a building", GH_ParamAccess.item);
        }

        //CODE
        protected override void BeforeSolveInstance()
        {
            Message = GetVersion();
            statusText = GetUnits();
            // Sent before each solve and paired with the "reset" sent in AfterSolveInstance.
            SharedLogger.Send("Melvofen Physics Verification", "MelvofenPhysics");
        }

        protected override void AfterSolveInstance()
        {
            base.AfterSolveInstance();
            SharedLogger.Send("reset", "");
        }

        //EXPOSURE
        public override IEnumerable<string> Keywords
        {
            get
            {
                string[] keywords = { "Melvofen", "MelvofenPhysics" };
                return keywords;
            }
        }

        /// <summary>
        /// ORs the primary and hidden flags as integers, so the component keeps its primary slot
        /// but is hidden from the toolbar.
        /// </summary>
        public override GH_Exposure Exposure => (GH_Exposure)unchecked((int)GH_Exposure.primary | (int)GH_Exposure.hidden);

        //ICON STUFF
        protected override System.Drawing.Bitmap Icon => Properties.Resources.ResourceImage38;

        /// <summary>
        /// Must stay unchanged so saved definitions still resolve to this component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("5bfef88b-f109-455a-befa-cbc34b17c044");
    }
}
