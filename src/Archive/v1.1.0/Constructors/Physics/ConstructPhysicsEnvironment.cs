/*
 * Defines a deprecated Grasshopper component with four optional inputs and one generic output for
 * a physics environment. The inputs are a geometry list, a building height number, an inner
 * boundary geometry and a generic material configuration. The constructor sets up the shared
 * logger. The before and after solve hooks refresh the status text and message and wrap each solve
 * in a pair of logger suffix calls. The component is hidden from the toolbar.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BellaNex.Archive.v1._1._0.Templates;

namespace BellaNex.Archive.v1._1._0.Constructors.Physics
{
    [Obsolete("This component is deprecated and will be removed in a future version. Please use the Construct Environment component instead.")]
    public class ConstructPhysicsEnvironment : Melvofen_ComponentTemplate
    {
        /// <summary>
        /// These hold the positions returned when each parameter is registered, so they are set
        /// only once registration has run.
        /// </summary>
        private int buildingHeightIndex, geometryIndex, innerBoundaryIndex, materialConfigIndex;
        private int constructedPhysicsOutput;

        public ConstructPhysicsEnvironment()
          : base("Construct Physics Environment", "ConstructPhysics",
            "Constructs a physics environment for the simulation.",
            "MELVOFEN", "Physics")
        {
            // Turns off normal and verbose logging and points the shared logger at this instance.
            SharedLogger.LoggingEnabled = false;
            SharedLogger._Component = this;
            SharedLogger.VerboseEnabled = false;
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            geometryIndex = pManager.AddGeometryParameter("Spatial Relations from Melvofen", "Spatial Relations from Melvofen", "Accessibility and Visibility Graphs from the Melvofen system.", GH_ParamAccess.list);
            ((Param_Geometry)pManager[geometryIndex]).Optional = true;
            // Defaults to 0, which per its description means no ceiling is applied.
            buildingHeightIndex = pManager.AddNumberParameter("Building Height", "Building Height", "Optional build height. If not provided or set to 0, no ceiling will be applied.", GH_ParamAccess.item, 0);
            ((Param_Number)pManager[buildingHeightIndex]).Optional = true;
            innerBoundaryIndex = pManager.AddGeometryParameter("Inner Boundary", "Inner Boundary", "Optional inner boundary to representing an absolute obstacle", GH_ParamAccess.item);
            ((Param_Geometry)pManager[innerBoundaryIndex]).Optional = true;
            materialConfigIndex = pManager.AddGenericParameter("Material Configuration", "Material Configuration", "Connect a Melvofen Physics Configuration", GH_ParamAccess.item);
            ((Param_GenericObject)pManager[materialConfigIndex]).Optional = true;

            // Covers every input registered above, so all four wires draw faint.
            for (int i = 0; i < pManager.ParamCount; i++)
            {
                pManager[i].WireDisplay = GH_ParamWireDisplay.faint;
            }
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            constructedPhysicsOutput = pManager.AddGenericParameter("Physics Environment", "Physics Environment", "Constructed physics environment.", GH_ParamAccess.item);
        }

        protected override void BeforeSolveInstance()
        {
            statusText = GetUnits();
            Message = GetVersion();
            // AfterSolveInstance makes the same call with the two arguments swapped, so the pair
            // surrounds each solve.
            SharedLogger.UpdateNameSuffix("(OBSOLETE)", "");
        }

        protected override void AfterSolveInstance()
        {
            // The base hook runs before the second suffix call.
            base.AfterSolveInstance();
            SharedLogger.UpdateNameSuffix("", "(OBSOLETE)");
        }

        public override IEnumerable<string> Keywords => new[] { "Melvofen", "Physics" };
        /// <summary>
        /// Hidden exposure keeps the obsolete component out of the toolbar panels.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        protected override Bitmap Icon => Properties.Resources.ResourceImage35;

        /// <summary>
        /// Saved definitions identify the component by this GUID, so it must not change.
        /// </summary>
        public override Guid ComponentGuid => new Guid("48B4289D-22C4-4A6D-8C4C-11EE3D22150F");
    }
}
