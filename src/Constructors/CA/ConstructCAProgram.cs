// BellaNex/constructors/CA/ConstructCAProgram.cs

using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

using BellaNex.Templates;
using BellaNex.CustomObjectClasses;
using BellaNex.DefaultParameters;
using BellaNex.Properties;

namespace BellaNex.Constructors.CA
{
    /// <summary>
    /// Builds a Melvofen_CA_Program inside Grasshopper from a label, a drive-time interval, a
    /// precedence value and optional extra attributes. The register methods save each parameter's
    /// index in the fields, and SolveInstance reads and writes data through those indices. Before
    /// each solve, BeforeSolveInstance sets the version message and units. SolveInstance then reads
    /// the inputs and checks them in turn. It stops at the first missing or invalid input, so a
    /// program is only output once every check has passed.
    /// </summary>
    public class ConstructCAProgram : Melvofen_ComponentTemplate
    {
        // Input parameter indices
        int pLabel, pDriveTime, pPrecedence, pAttributes;
        // Output parameter index
        int pProgram; // Outputs Melvofen_CA_Program

        public ConstructCAProgram()
            : base("", "", "", "", "")
        {
            // The Messenger is tied to this component and starts disabled and non-verbose, so the
            // Send calls below do not report anything unless these settings change.
            Messenger.IsEnabled = false;
            Messenger._Component = this;
            Messenger.IsVerbose = false;
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            for (int i = 0; i < pManager.ParamCount; i++)
            {
                pManager[i].WireDisplay = GH_ParamWireDisplay.faint;
            }

            // AddTextParameter and the other Add calls return the index each parameter gets. Each
            // index depends on the order of these calls, and SolveInstance reads inputs by these
            // stored indices.
            pLabel = pManager.AddTextParameter(
                "Label",
                "Label",
                "Name for this CA program.",
                GH_ParamAccess.item,
                ""
            );
            // If nothing is connected, the default interval 10 to 90 is used, and it passes the 0
            // to 100 range check in SolveInstance.
            pDriveTime = pManager.AddIntervalParameter(
                "Drive time",
                "Drive time",
                "Desired time for agents to get from their current location to their destination.",
                GH_ParamAccess.item,
                new Interval(10, 90)
            );
            pPrecedence = pManager.AddGenericParameter(
                "Precedence",
                "Precedence",
                "Precedence value of this program.",
                GH_ParamAccess.item
            );
            pAttributes = pManager.AddGenericParameter(
               "Attributes",
               "Attributes",
               "Additional attributes. This can be a list of lists, where each sublist is a key-value description of additional agent features.",
               GH_ParamAccess.item
           );
            // Only Attributes is optional. Label, Drive time and Precedence must all have data, or
            // SolveInstance returns early.
            pManager[pAttributes].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // The stored index is used by SolveInstance to write the built program to this output.
            pProgram = pManager.AddGenericParameter(
                "Program",
                "Program",
                "A Melvofen_CA_Program instance.",
                GH_ParamAccess.item
            );
        }

        protected override void BeforeSolveInstance()
        {
            Messenger.Send("ConstructCAProgram: starting BeforeSolveInstance.", "BeforeSolveInstance");
            // Shows the version text on the component and refreshes Units before any instance
            // solves.
            Message = GetVersion();

            // Set up Melvofen_Units
            Units = GetUnits();
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Messenger.Send("ConstructCAProgram: starting SolveInstance.", "SolveInstance");

            string label = "";
            // A failed read only logs through the Messenger and adds no runtime error. The same
            // silent return applies to drive time and precedence below.
            if (!DA.GetData(pLabel, ref label))
            {
                Messenger.Send("ConstructCAProgram: couldn't get label.", "SolveInstance");
                return;
            }

            Interval driveTime = new Interval();
            if (!DA.GetData(pDriveTime, ref driveTime)) return;

            IGH_Goo precedence = null;
            if (!DA.GetData(pPrecedence, ref precedence)) return;

            // "Attributes" is optional
            Melvofen_CA_AttributesDefaults attributes = new Melvofen_CA_AttributesDefaults();
            // The return value is ignored on purpose. If no attributes arrive, the
            // default-constructed instance made above is passed on instead.
            DA.GetData(pAttributes, ref attributes);

            Messenger.Send("ConstructCAProgram: validating inputs.", "SolveInstance");

            // An empty string passes GetData, so it is rejected here as an error.
            if (label.Length == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Label must not be empty.");
                return;
            }

            // Both ends must lie within 0 to 100. For example, 20 to 120 fails because its Max of
            // 120 is above 100.
            if (driveTime.Min < 0 || driveTime.Max > 100)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Drive time is out of the allowed range.");
                return;
            }

            if (driveTime.Min > driveTime.Max)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Drive time minimum must not be greater than its maximum.");
                return;
            }

            // Precedence is generic goo, so it is only checked for null and IsValid here and is
            // not converted to any particular type.
            if (precedence == null || !precedence.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Precedence is missing or invalid.");
                return;
            }

            Messenger.Send("ConstructCAProgram: inputs are valid.", "SolveInstance");

            Messenger.Send("ConstructCAProgram: setting new Melvofen_CA_Program via calling Melvofen_CA_Program constructor.", "SolveInstance");
            Melvofen_CA_Program program = new Melvofen_CA_Program(
                label,
                driveTime,
                precedence,
                attributes
                );
            // Output happens only after every check above has passed.
            DA.SetData(pProgram, program);
            Messenger.Send("ConstructCAProgram: created Melvofen_CA_Program instance.", "SolveInstance");
        }

        protected override void AfterSolveInstance()
        {
            base.AfterSolveInstance();
            Messenger.Send("ConstructCAProgram: finished AfterSolveInstance.", "AfterSolveInstance");
        }

        public override IEnumerable<string> Keywords => new string[]
        {
            "ksim_primitives",
            "ksim_ca"
        };
        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        protected override Bitmap Icon => Properties.Resources.CA_Program;
        /// <summary>
        /// Grasshopper uses this fixed GUID to identify the component in saved definitions, so
        /// changing it would stop existing files from finding this component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("B8E35D20-1919-4EB9-AB53-CA6B4DCA1DA3");
    }
}
