using System;
using System.Collections.Generic;

using Grasshopper.Kernel;

using BellaNex.Infrastructure.UIUX;
using BellaNex.Infrastructure.Defaults;

namespace BellaNex.Infrastructure.Grasshopper
{
    public class BaseComponentTemplate : Melvofen_ComponentTemplate
    {
        public BaseComponentTemplate() : base(ForFormSelection, ForModelChoice, ForSolveReset, ForPrepareBeforeSolveInstance, ForSolveInstance)
        { InitializeComponentState(false, false); }

        protected override void RegisterInputParams(GH_InputParamManager pManager) { }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }

        protected override void BeforeSolveInstance()
        {
            PrepareBeforeSolveInstance(false);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            
        }
        protected override void AfterSolveInstance()
        {
            base.AfterSolveInstance();
        }

        public override IEnumerable<string> Keywords => new[] { ForSearchKeywords };

        public override GH_Exposure Exposure => GH_Exposure.hidden;

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid(ForComponentGuid);
    }
}
