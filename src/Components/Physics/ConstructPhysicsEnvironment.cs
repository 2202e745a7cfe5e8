/*
 * Builds a pedestrian physics environment from a speed value, a boundary curve, geometry objects,
 * milieu settings, rulesets and external data, and outputs it as one generic item.
 * RegisterInputParams stores each input's index in a field, and SolveInstance reads the inputs
 * back through those fields. SolveInstance checks the inputs in a fixed order, and a failing check
 * ends the solve with a runtime message and no output. If every check passes, the values go into a
 * Melvofen_Physics_Environment together with the document's absolute and angle tolerances.
 * BeforeSolveInstance and AfterSolveInstance add log entries around each solve.
 */
using Grasshopper.Kernel;
using BellaNex.Defaults.Physics;
using BellaNex.Domain.Common;
using BellaNex.Domain.Physics;
using BellaNex.Infrastructure.Grasshopper;
using Rhino.Geometry;
using System;
using System.Collections.Generic;


namespace BellaNex.Components.Physics
{
    public class ConstructPhysicsEnvironment : Melvofen_ComponentTemplate
    {
        public ConstructPhysicsEnvironment()
            : base(
                   "Construct Physics Environment",
                   "Construct Physics Environment",   // code name
                   "Creates a physics-based environment extending the base environment with physical simulation capabilities.",  // description
                   "BellaNex",  // category
                   "Physics")  // subcategory
        {
            InitializeComponentState(false, false);
        }

        /// <summary>
        /// The add calls return these indices in registration order, not declaration order: speed
        /// is 0, objects 1, boundary 2, milieu 3, ruleset 4, external data 5.
        /// </summary>
        private int iObjectsInput;                  // Input: Objects parameter
        private int iSpeedDistributionInput;        // Input: Speed distribution parameter
        private int iBoundaryInput;                 // Input: Boundary parameter
        private int iMilieuInput;                   // Input: Milieu parameter
        private int iRulesetInput;                  // Input: Ruleset parameter
        private int iExternalDataInput;             // Input: ExternalData parameter
        private int oPhysicsEnvironment;            // Output: Physics environment parameter

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {

            // An unconnected speed input falls back to the default value 3.
            iSpeedDistributionInput = pManager.AddNumberParameter(Melvofen_Components_GH_GUIDs.PedSim_Physics_Environment_Input_SpeedDistribution_Name, Melvofen_Components_GH_GUIDs.PedSim_Physics_Environment_Input_SpeedDistribution_NickName, Melvofen_Components_GH_GUIDs.PedSim_Physics_Environment_Input_SpeedDistribution_Descr, GH_ParamAccess.item, 3);
            iObjectsInput = pManager.AddGeometryParameter(Melvofen_Components_GH_GUIDs.PedSim_Physics_Environment_Input_Objects_Name, Melvofen_Components_GH_GUIDs.PedSim_Physics_Environment_Input_Objects_NickName, Melvofen_Components_GH_GUIDs.PedSim_Physics_Environment_Input_Objects_Descr, GH_ParamAccess.list);
            iBoundaryInput = pManager.AddGeometryParameter(Melvofen_Components_GH_GUIDs.PedSim_Physics_Environment_Input_Boundary_Name, Melvofen_Components_GH_GUIDs.PedSim_Physics_Environment_Input_Boundary_NickName, Melvofen_Components_GH_GUIDs.PedSim_Physics_Environment_Input_Boundary_Descr, GH_ParamAccess.item);
            iMilieuInput = pManager.AddGenericParameter(Melvofen_Components_GH_GUIDs.PedSim_Physics_Environment_Input_Milieu_Name, Melvofen_Components_GH_GUIDs.PedSim_Physics_Environment_Input_Milieu_NickName, Melvofen_Components_GH_GUIDs.PedSim_Physics_Environment_Input_Milieu_Descr, GH_ParamAccess.item);
            iRulesetInput = pManager.AddGenericParameter(Melvofen_Components_GH_GUIDs.PedSim_Physics_Environment_Input_Ruleset_Name, Melvofen_Components_GH_GUIDs.PedSim_Physics_Environment_Input_Ruleset_NickName, Melvofen_Components_GH_GUIDs.PedSim_Physics_Environment_Input_Ruleset_Descr, GH_ParamAccess.list);
            iExternalDataInput = pManager.AddGenericParameter(Melvofen_Components_GH_GUIDs.PedSim_Physics_Environment_Input_ExternalData_Name, Melvofen_Components_GH_GUIDs.PedSim_Physics_Environment_Input_ExternalData_NickName, Melvofen_Components_GH_GUIDs.PedSim_Physics_Environment_Input_ExternalData_Descr, GH_ParamAccess.list);

            // Speed and boundary stay required, so SolveInstance gets no data for them unless they
            // are wired; the other four inputs may be left empty.
            pManager[iObjectsInput].Optional = true;
            pManager[iMilieuInput].Optional = true;
            pManager[iRulesetInput].Optional = true;
            // Flattening merges an incoming data tree of rulesets into one list, so a single solve
            // receives every item instead of one solve per branch.
            pManager[iRulesetInput].DataMapping = GH_DataMapping.Flatten;
            pManager[iExternalDataInput].Optional = true;
            pManager[iExternalDataInput].DataMapping = GH_DataMapping.Flatten;

            // Every input, whether required or optional, is drawn with faint wires.
            for (int i = 0; i < pManager.ParamCount; i++)
            {
                pManager[i].WireDisplay = GH_ParamWireDisplay.faint;
            }
        }

        /// <summary>
        /// The single output carries the finished environment object.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            oPhysicsEnvironment = pManager.AddGenericParameter(Melvofen_Components_GH_GUIDs.PedSim_Physics_Environment_Outputs_Environment_Name, Melvofen_Components_GH_GUIDs.PedSim_Physics_Environment_Outputs_Environment_NickName, Melvofen_Components_GH_GUIDs.PedSim_Physics_Environment_Outputs_Environment_Descr, GH_ParamAccess.item);
        }

        protected override void BeforeSolveInstance()
        {
            PrepareBeforeSolveInstance(false);
            MessageLog.Log("Preparing inputs", "Construct Physics Environment");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            MessageLog.Log("Started", "Creating Physics environment");

            double speedDistribution = 0;
            List<GeometryBase> objects = new List<GeometryBase>();
            Curve boundary = null;
            // Milieu is created with defaults for the model units before reading, because the
            // milieu input is optional and its read result is ignored.
            Melvofen_Physics_MilieuDefaults Milieu = new Melvofen_Physics_MilieuDefaults(ModelUnits);
            List<Melvofen_Ruleset> ruleset = new List<Melvofen_Ruleset>();
            List<Melvofen_ExternalData> externalData = new List<Melvofen_ExternalData>();

            MessageLog.Log("Reading inputs", "Creating Physics environment");

            // Speed and boundary are required, so a failed read returns at once and sets no
            // output.
            if (!DA.GetData(iSpeedDistributionInput, ref speedDistribution))
                { return; }

            if (!DA.GetData(iBoundaryInput, ref boundary))
                { return; }

            // The optional list reads ignore their results, so unconnected inputs leave these
            // lists empty.
            DA.GetDataList(iObjectsInput, objects);

            DA.GetData(iMilieuInput, ref Milieu);

            // Ruleset und ExternalData als leere Listen
            DA.GetDataList(iRulesetInput, ruleset);
            DA.GetDataList(iExternalDataInput, externalData);

            MessageLog.Log("Validating inputs", "Creating Physics environment");

            // Validierung der Eingabedaten
            if (speedDistribution <= 0)
            {
                // A speed of 0 or less, such as -1.5, ends the solve with only a warning, so no
                // environment is produced.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Info: Default walking speeds inside Boundary.");
                return;
            }

            // Objects, rulesets and external data go through the same ContainsNonNull check in
            // turn, and the first list that fails ends the solve with its own message.
            if (!ValueChecks.ContainsNonNull(objects))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Info: No objects defined. Before running physical simulation, populate the enivronment with at least one object.");
                return;
            }

            if (!ValueChecks.ContainsNonNull(ruleset))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Input: Ruleset contains invalid items.");
                return;
            }

            if (!ValueChecks.ContainsNonNull(externalData))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Input: External data contains invalid items.");
                return;
            }

            if (ruleset.Count > 0)
            {
                // This message is informational only: the solve continues and the rulesets are
                // passed on to the environment.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Info: Ruleset defined for the physics environment.");
            }


            // Prüfen, ob die Objekte Brep oder Curve sind
            foreach (var obj in objects)
            {
                // A null entry ends the whole solve, even if the other objects in the list are
                // valid.
                if (obj == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Info: No objects defined. Before running physical simulation, populate the enivronment with at least one object.");
                    return;
                }

                // A non-solid Brep or an open curve raises an error but does not return, so the
                // loop goes on and the environment is still built with that object. Geometry that
                // is neither a Brep nor a Curve passes without a message.
                if (obj is Brep brep && !brep.IsSolid)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Objects must be only Breps (3d) or closed planar Curves (2d)");
                }

                if (obj is Curve curve && !curve.IsClosed)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Objects must be only Breps (3d) or closed planar Curves (2d)");
                }
            }


            // Prüfen, ob Boundary vorhanden ist
            if (!(boundary != null && boundary.IsClosed))
            {
                // A missing boundary or an open boundary curve both end the solve here.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Info: No Boundery defined.");
                return;
            }

            // Months 1 to 12 are accepted; a value of 0 or 13 ends the solve.
            if (Milieu._Month < 1 || Milieu._Month > 12)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Input: Month must be within 0 (January) to 12 (December).");
                return;
            }

            // Validierung von Milieu
            if (Milieu._TimeOfDay < 0 || Milieu._TimeOfDay > 23)
            {
                // Hours 0 to 23 are accepted, so 24 ends the solve.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Input: TimeOfDay must be within 0-23.");
                return;
            }


            MessageLog.Log("Building", "Creating Physics environment");
            // AbsoluteTolerance and AngleTolerance come from the base class. The arguments must
            // stay in the order the constructor expects.
            var environment = new Melvofen_Physics_Environment(speedDistribution, objects, boundary, Milieu, AbsoluteTolerance, AngleTolerance, ruleset, externalData);

            MessageLog.Log("Output", "Creating Physics environment");
            // This is the only line that sets the output. Every early return above leaves it empty
            // for this solve.
            DA.SetData(oPhysicsEnvironment, environment);

            MessageLog.Log("Completed", "Creating Physics environment");
        }

        protected override void AfterSolveInstance()
        {
            // The base implementation runs before the final log entry.
            base.AfterSolveInstance();
            MessageLog.Log("Physics Environment defined.", "Physics Environment");
        }

        /// <summary>
        /// These keywords let the component be found when searching for "pedestrian" or
        /// "simulation".
        /// </summary>
        public override IEnumerable<string> Keywords => new[] { "pedestrian", "simulation" };

        public override GH_Exposure Exposure => GH_Exposure.primary;

        protected override System.Drawing.Bitmap Icon => Properties.Resources.ResourceImage35;

        /// <summary>
        /// Grasshopper identifies the component in saved definitions by this GUID, so changing it
        /// breaks links to existing files.
        /// </summary>
        public override Guid ComponentGuid => new Guid("8ed1cf65-b49c-4371-a9b9-6b03ba9646dd" );
    }
}
