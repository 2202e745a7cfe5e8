/*
 * Builds a physics program inside a Grasshopper component from a name, a time interval, an origin
 * point, optional weightings and a flat list of controls. Grasshopper first calls
 * RegisterInputParams and RegisterOutputParams, which store each parameter's position in the index
 * fields that SolveInstance later reads. On each solve the component logs its progress and
 * collects the inputs, falling back to defaults where the weightings are absent. It then stops at
 * the first failed check with an error message and sets the output only when every check passes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using BellaNex.Domain.Common;
using BellaNex.Domain.Physics;
using BellaNex.Infrastructure.Grasshopper;
using BellaNex.Defaults.Physics;
using BellaNex.Properties;

namespace BellaNex.Components.Physics
{
    public class ConstructPhysicsProgram : Melvofen_ComponentTemplate
    {
        /// <summary>
        /// Positions returned by the parameter managers; SolveInstance reads and writes data
        /// through these, so they must be set at registration before any solve.
        /// </summary>
        private int _programNameIndex;
        private int _programRangeIndex;
        private int _originIndex;
        private int _weightingsIndex;
        private int _controlsetsIndex;
        private int _outputIndex;

        /// <summary>
        /// Constructs a new instance of the "Construct Physics Program" component.
        /// </summary>
        public ConstructPhysicsProgram()
            : base("Construct Physics Program", "Construct Physics Program",
                "Constructs a Program for the physics simulation.", 
                "0 Melvofen", "Physics")
        {
            InitializeComponentState(false, false);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            _programNameIndex = pManager.AddTextParameter("ProgramName", "ProgramName", 
                "The name of the physics program.", GH_ParamAccess.item, "Physics Program");

            _programRangeIndex = pManager.AddIntervalParameter("ProgramTimeRange", "ProgramTimeRange", 
                "The time range for the physics programm, within 0 to 1.", 
                GH_ParamAccess.item, new Interval(0, 1));

            // The world origin is the default, so an unwired Origin still yields a point.
            _originIndex = pManager.AddPointParameter("Origin", "Origin",
                "Origin of the physics environment. Defaults to World Origin.", 
                GH_ParamAccess.item, Point3d.Origin);

            _weightingsIndex = pManager.AddGenericParameter("Weightings", "Weightings",
                "Weightings for the physical constants. Use 'Defaults - Physics Weightings' for default values.", 
                GH_ParamAccess.item);
            // Because this input is optional, an unwired input leaves GetData returning false, and
            // SolveInstance keeps the unit-based defaults it created beforehand.
            pManager[_weightingsIndex].Optional = true;

            _controlsetsIndex = pManager.AddGenericParameter("Controls", "Controls",
                "Value controls for simulation and visualisation.", 
                GH_ParamAccess.list);
            pManager[_controlsetsIndex].Optional = true;
            // Flattening turns any incoming data tree into one list, so a single solve receives
            // every control together.
            pManager[_controlsetsIndex].DataMapping = GH_DataMapping.Flatten;

            // Applies to every input registered above, so any input added later must be added
            // before this loop to get the same wire style.
            for (int i = 0; i < pManager.ParamCount; i++)
                pManager[i].WireDisplay = GH_ParamWireDisplay.faint;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            _outputIndex = pManager.AddGenericParameter("PhysicsProgram", "PhysicsProgram",
                "The Physics Program.", GH_ParamAccess.item);
        }

        protected override void BeforeSolveInstance()
        {
            base.BeforeSolveInstance();
            MessageLog.Write("Preparing solution.", "BeforeSolveInstance");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            MessageLog.Write("Solving physics program.", "SolveInstance");

            string name = "";
            // GetData returns false when no usable value arrives; the component then ends the
            // solve without setting any output or runtime message.
            if (DA.GetData(_programNameIndex, ref name) == false)
            {
                MessageLog.Write("No program name received.", "SolveInstance");
                return;
            }

            Interval timerange = new Interval();
            if (DA.GetData(_programRangeIndex, ref timerange) == false)
                return;

            Point3d origin = new Point3d();
            if (DA.GetData(_originIndex, ref origin) == false)
                return;

            // Created before reading the input so that, when Weightings is unwired, these defaults
            // built from the document's model units are used as they are.
            var attributes = new Melvofen_Physics_AttributesDefaults(ModelUnits);
            // The return value is ignored on purpose, since the defaults above already cover a
            // missing input.
            DA.GetData(_weightingsIndex, ref attributes);

            var controlsets = new List<Melvofen_Ruleset>();
            // Items come back already flattened because of the data mapping set at registration.
            DA.GetDataList(_controlsetsIndex, controlsets);
            MessageLog.Write("Inputs collected.", "SolveInstance");

            // --- Validation ---
            if (!ValueChecks.HasText(name))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No name assigned to the component.");
                return;
            }
            // Both checks must pass: the interval has to lie within 0 to 1 and also be ordered, so
            // one that falls inside that range but runs from 0.8 down to 0.2 is stopped by the
            // second check.
            if (!ValueChecks.IsWithinUnitRange(timerange))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Time Range is Invalid.");
                return;
            }

            if (!ValueChecks.IsOrdered(timerange))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Time Range must be increasing.");
                return;
            }

            if (!ValueChecks.IsValidPoint(origin))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Origin is invalid.");
                return;
            }

            if (!ValueChecks.ContainsNonNull(controlsets))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Controls contain no valid items.");
                return;
            }
            #region UIUX

            if (controlsets.Count > 0)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Controls have been assigned.");

            MessageLog.Write("Inputs validated.", "SolveInstance");

            #endregion

            // Reached only after every check passes, so a failed solve leaves the output empty
            // rather than holding a partial program.
            Melvofen_Physics_Program output = new Melvofen_Physics_Program(name, timerange, origin, attributes, controlsets);
            DA.SetData(_outputIndex, output);
            MessageLog.Write("Physics program created.", "SolveInstance");
            MessageLog.Write("Solution finished.", "SolveInstance");
        }

        protected override void AfterSolveInstance()
        {
            base.AfterSolveInstance();
            MessageLog.Write("Solution completed.", "AfterSolveInstance");
        }

        /// <summary>
        /// Search terms that let users find the component by typing them on the canvas.
        /// </summary>
        public override IEnumerable<string> Keywords => new[] { "aim_physics", "physics" };

        public override GH_Exposure Exposure => GH_Exposure.primary;

        protected override Bitmap Icon => Resources.ResourceImage38;

        /// <summary>
        /// Grasshopper uses this identifier to match saved definitions to the component, so
        /// changing it would detach existing files from it.
        /// </summary>
        public override Guid ComponentGuid => new Guid("26d92cc5-c587-4e1c-a028-c2fc0a8e5c5e");
    }
}
