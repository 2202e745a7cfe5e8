/*
 * Grasshopper component that fills a Melvofen_CA_NetworkProgram with a location point, a list of
 * target IDs and a pair of LED outputs, then outputs the wrapper holding it. The colour pair
 * arrives as an interval whose two ends are formatted as four-digit hex strings and converted by
 * Melvofen_Core.ConvertStringToLEDOutput. The program is always configured with LEDStates.Timer
 * and active set to false. The constructor and the before and after hooks share static state on
 * Sellenix and report through it, and the version message and units are refreshed before each
 * solve pass.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;

using BellaNex.Templates;
using BellaNex.Utilities;
using BellaNex.Properties;
using BellaNex.CustomObjectClasses;
using System.Drawing;
using System.Reflection.Metadata;

namespace BellaNex.Constructors.Network
{
    public class ConstructNetworkProgram : Melvofen_ComponentTemplate
    {
        /// <summary>
        /// These are indices captured at registration, which runs in the order Program ID, targets,
        /// colours, location; SolveInstance reads through them.
        /// </summary>
        private int mainNodeParam;
        private int targetNodeIDParam;
        private int hexColor1Param;
        private int networkProgramParam;
        private int _NetworkProgram;
        public ConstructNetworkProgram()
            : base("Construct Network Program", 
                  "Construct Network Program",
                  "Construct Network Program",
                  "Sellenix",
                  "Constructors")
        {
            // The constructor resets the Sellenix flags and points Sellenix._Component at this
            // instance, so with several copies the most recently constructed one is held there.
            Sellenix._Initialized = false;
            Sellenix._Updated = false;
            base.Message = GetVersion();
            _Units = GetUnits();
            Sellenix._Component = this;
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Program ID Param
            networkProgramParam = pManager.AddGenericParameter("Program ID", "PID", 
                "Specifies the unique network program ID. It's recommended, but not required for you to make these unique.", 
                GH_ParamAccess.item);
            // Program ID is optional, so without input the solve configures the new program
            // wrapped in programID's default.
            pManager[networkProgramParam].Optional = true;

            // Target ID Param
            targetNodeIDParam = pManager.AddTextParameter("Target Node IDs", "Target", "Specifies the IDs this node points to.",
                GH_ParamAccess.list, "1");

            // LED Interval Param Indices
            hexColor1Param = pManager.AddIntervalParameter("Hex Colors 1", "Hex1", "Accepts a pair of hex values, example (0xFF, 0x00). First is on, second is off.",
                GH_ParamAccess.item, new Interval(0xFF, 0x00));

            // Location Param
            mainNodeParam = pManager.AddPointParameter("Location", "Pt", "This network program's main network node.",
                GH_ParamAccess.item);
            
            // Units
            _Units = GetUnits();

            // Faint wires for all inputs
            for (int i = 0; i < pManager.ParamCount; i++)
            {
                // The loop runs after all registrations, so every input draws faint wires.
                pManager[i].WireDisplay = GH_ParamWireDisplay.faint;
            }
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Output Index
            _NetworkProgram = pManager.AddGenericParameter("Network Program", "NetProgram",
                "The constructed NetworkProgram.",
                GH_ParamAccess.item);
        }

        protected override void BeforeSolveInstance()
        {
            // Units and the version message are read again before each solve pass, so a change is
            // picked up without recreating the component.
            _Units = GetUnits();
            Sellenix.Report(nameof(ConstructNetworkProgram), nameof(BeforeSolveInstance));

            base.Message = GetVersion();
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Element fields
            Grasshopper.Kernel.Types.GH_ObjectWrapper programID = new Grasshopper.Kernel.Types.GH_ObjectWrapper(new Melvofen_CA_NetworkProgram());
            Rhino.Geometry.Point3d mainNode = new Rhino.Geometry.Point3d();
            List<string> targets = new List<string>();
            // These fallback strings apply only if the colour interval cannot be read; otherwise
            // the input's value, or its (255, 0) default, replaces them.
            string hexColor1 = "5183";
            string hexColor2 = "0000";
            Rhino.Geometry.Interval hexColors = new Rhino.Geometry.Interval(0xFF, 0x00);
            // This is never set elsewhere, so every program from this component is configured
            // inactive.
            bool active = false;

            // Collect params
            DA.GetData(networkProgramParam, ref programID);
            DA.GetData(mainNodeParam, ref mainNode);
            DA.GetDataList(targetNodeIDParam, targets);
            // Each end is truncated to int and written as four upper-case hex digits, so the
            // default (255, 0) gives "00FF" and "0000".
            if (DA.GetData(hexColor1Param, ref hexColors))
            {
                hexColor1 = ((int)hexColors.T0).ToString("X4");
                hexColor2 = ((int)hexColors.T1).ToString("X4");
            }

            // Set params
            Melvofen_CA_NetworkProgram program = (Melvofen_CA_NetworkProgram)programID.Value;
            // The program is configured in place and the same programID wrapper is output, with
            // null passed as the first argument.
            program.SetNetworkProgram(null, mainNode, targets, Melvofen_Core.ConvertStringToLEDOutput(hexColor1),
                Melvofen_Core.ConvertStringToLEDOutput(hexColor2), Melvofen_Core.LEDStates.Timer, active);

            // Output
            DA.SetData(_NetworkProgram, programID);
        }
        #region UI Support
        protected override void AfterSolveInstance()
        {
            // The report is written before the template's after-solve work runs.
            Sellenix.Report(nameof(ConstructNetworkProgram), nameof(AfterSolveInstance));
            base.AfterSolveInstance();
        }
        public override IEnumerable<string> Keywords
        {
            get
            {
                // These are the search keywords for finding the component.
                string[] Words = { "PED", "Program"};
                return Words;
            }
        }
        public override GH_Exposure Exposure => GH_Exposure.primary;
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.ConstructNetworkProgram;
            }
        }
        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component in saved documents by this fixed GUID, so
            // changing it breaks loading.
            get { return new Guid("5CB4AF2C-E3E6-40D1-92C1-F9E9243AE95D"); }
        }
        #endregion
    }
}
