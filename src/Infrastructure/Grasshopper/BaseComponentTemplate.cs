/*
 * A Grasshopper component class that registers no input or output parameters and is hidden from
 * the component panels. Five fixed strings go to the base constructor in declaration order. The
 * keyword and ID strings are used only by the Keywords and ComponentGuid overrides.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;


namespace BellaNex.Infrastructure.Grasshopper
{
    public class BaseComponentTemplate : Melvofen_ComponentTemplate
    {
        private const string ForFormSelection = "Base Component Template";
        private const string ForModelChoice = "Base";
        private const string ForSolveReset = "The skeleton every Melvofen component is built on.";
        private const string ForPrepareBeforeSolveInstance = "Melvofen";
        private const string ForSolveInstance = "Common";
        private const string ForSearchKeywords = "Template";
        private const string ForComponentGuid = "2E88EDE4-83C4-41E6-A8AC-579ABA3A1BC1";

        /// <summary>
        /// The base receives the first five constants positionally, so reordering them changes what
        /// each base parameter gets.
        /// </summary>
        public BaseComponentTemplate() : base(ForFormSelection, ForModelChoice, ForSolveReset, ForPrepareBeforeSolveInstance, ForSolveInstance)
        { InitializeComponentState(false, false); }

        protected override void RegisterInputParams(GH_InputParamManager pManager) { }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }

        /// <summary>
        /// Grasshopper calls this before each solve pass, so the preparation step runs once per
        /// pass rather than once per data item.
        /// </summary>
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

        /// <summary>
        /// The string is parsed into a new Guid on every access, so it must stay a well-formed GUID
        /// literal or the property throws a FormatException.
        /// </summary>
        public override Guid ComponentGuid => new Guid(ForComponentGuid);
    }
}
