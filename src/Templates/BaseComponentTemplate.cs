/*
 * A hidden Grasshopper component with no inputs, outputs or solve logic; its constructor resets
 * the shared MELVOFEN_INIT_PROGRESS state and points it at itself, and each solve refreshes
 * Message and Units.
 */
using System;
using System.Collections.Generic;
using BellaNex.Constructors.Internalization;
using Grasshopper.Kernel;
using BellaNex.Properties;

namespace BellaNex.Templates
{
    public class BaseComponentTemplate : Melvofen_ComponentTemplate
    {
        public BaseComponentTemplate()
          : base("ComponentName", "compNickName", "Description", Settings.PLUGIN_REPORTING_HEADER, "010 Network")
        {
            // Accessed through the type name, so every new instance overwrites the same progress
            // object's component reference and flags.
            Melvofen_ComponentTemplate.MELVOFEN_INIT_PROGRESS.IsCompleted = false;
            Melvofen_ComponentTemplate.MELVOFEN_INIT_PROGRESS._Component = this;
            Melvofen_ComponentTemplate.MELVOFEN_INIT_PROGRESS.IsRunning = false;
            this.Message = GetVersion();
            this.Units = GetUnits();
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
        }

        protected override void BeforeSolveInstance()
        {
            // Refreshed before each solve, not only at construction, so the label follows current
            // values.
            this.Units = GetUnits();
            this.Message = GetVersion();
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
        }

        protected override void AfterSolveInstance()
        {
            base.AfterSolveInstance();
        }


        //Ader Toolbar info
        public override IEnumerable<string> Keywords => new[] { "" };

        public override GH_Exposure Exposure => GH_Exposure.hidden;

        protected override System.Drawing.Bitmap Icon => null;

        public override System.Guid ComponentGuid
        {
            // Grasshopper matches saved components to this class by this GUID, so it must stay
            // fixed.
            get { return new Guid("c6230b08-9913-4c27-afef-e4a8eff7d398"); }
        }
    }
}
