/*
 * Defines a Grasshopper component that gathers the settings for a cellular-automata program and
 * emits them as one configured program object. RegisterInputParams records the index of each input
 * in a field, and SolveInstance reads every input through those indices. Max iterations is read as
 * text, alongside a clearance interval, a required attributes provider, optional attributes
 * defaults and an optional flattened list of rulesets. SolveInstance checks these values in a
 * fixed order, and the first failing check adds an error and returns without output. When every
 * check passes, a Melvofen_CA_Program is built from the values and written to the single output.
 */
using System;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using BellaNex.Defaults.CA;
using BellaNex.Domain.CA;
using BellaNex.Domain.Common;
using BellaNex.Infrastructure.Grasshopper;
using Rhino.Geometry;
using BellaNex.Properties;


namespace BellaNex.Components.CA
{
    public class ConstructCAProgram : Melvofen_ComponentTemplate
    {
        public override IEnumerable<string> Keywords => new[]
        {
            "construct program",
            "cellular automata"
        };
        
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// These parameter indices are assigned only during registration. SolveInstance reads
        /// inputs and writes the output through them, so they must be set before any solve runs.
        /// </summary>
        private int _maxIterationsIndex;
        private int _clearanceRangeIndex;
        private int _attributesProviderIndex;
        private int _attributesDefaultsIndex;
        private int _rulesetIndex;
        private int _programIndex;
        
        public ConstructCAProgram() : base("Construct CA Program", 
            "Construct CA Program", 
            "Construct CA program", 
            Melvofen_WeightingsDefaults.WEIGHTINGS_TAB, 
            Melvofen_AttributesDefaults.SUBCATEGORY_CA)
        {
            InitializeComponentState(false, false);
        }
        
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Max iterations is registered as a text parameter, not an integer. SolveInstance only
            // checks that it has text and passes the string on unchanged.
            _maxIterationsIndex = pManager.AddTextParameter("Max Iterations", 
                "Max Iterations", 
                "Maximum number of iterations the CA can run", 
                GH_ParamAccess.item, 
                Melvofen_CA_ProgramDefaults.DEFAULT_MAX_ITERATIONS);
            
            _clearanceRangeIndex = pManager.AddIntervalParameter("Clearance range", 
                "Clearance range", 
                "Clearance range in which the CA flood-fill gets applied (from and to)", GH_ParamAccess.item,
                Melvofen_CA_ProgramDefaults.DEFAULT_CLEARANCE_RANGE);
            
            // The provider is read as raw IGH_Goo and handed to the program without being
            // unwrapped.
            _attributesProviderIndex = pManager.AddGenericParameter("Attributes provider",
                "Attributes provider", 
                "Melvofen_CA_Program attributes provider", 
                GH_ParamAccess.item);
            
            _attributesDefaultsIndex = pManager.AddGenericParameter("Attributes defaults",
                "Attributes defaults", 
                "[Optional] Melvofen_CA_Program attributes defaults", 
                GH_ParamAccess.item);
            
            // This is registered with list access, so one solve receives every ruleset wired into
            // this input.
            _rulesetIndex = pManager.AddGenericParameter("CA Ruleset", 
                "CA Ruleset", 
                "[Optional] Melvofen_CA_Program ruleset that should be applied to each iteration",
                GH_ParamAccess.list);
            pManager[_rulesetIndex].Optional = true;
            // Flatten collapses an incoming data tree into a single list, so nested ruleset
            // branches arrive as one list.
            pManager[_rulesetIndex].DataMapping = GH_DataMapping.Flatten;

            // ParamCount at this point covers the five inputs registered above, so all of them get
            // faint wires.
            for (int index = 0; index < pManager.ParamCount; index++)
            {
                pManager[index].WireDisplay = GH_ParamWireDisplay.faint;
            }
            
            // set optional
            foreach (int index in new List<int> 
                     {
                         _attributesDefaultsIndex,
                         _rulesetIndex
                     }) 
            {
                pManager[index].Optional = true;
            }
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            _programIndex = pManager.AddGenericParameter("Melvofen CA Program", 
                "Melvofen CA Program", 
                "Configured Melvofen CA program", GH_ParamAccess.item);
        }

        protected override void BeforeSolveInstance()
        {
            base.BeforeSolveInstance();
            // This runs after the base preparation, so the component's own setup sees the base
            // state already reset.
            PrepareBeforeSolveInstance(false);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Each required GetData that fails ends the solve silently with no output, before any
            // validation message is raised.
            string maxIterations = String.Empty;
            bool maxIterationsIsNotNull = DA.GetData(_maxIterationsIndex, ref maxIterations);
            if (!maxIterationsIsNotNull) return;
            
            Interval clearanceRange = default;
            bool clearanceRangeIsNotNull = DA.GetData(_clearanceRangeIndex, ref clearanceRange); 
            if (!clearanceRangeIsNotNull) return;
            
            IGH_Goo attributesProviderGoo = null;
            if (!DA.GetData(_attributesProviderIndex, ref attributesProviderGoo)) return;
            
            // If nothing is connected to this optional input, GetData fails and leaves the
            // reference untouched. The freshly constructed defaults instance is then passed on in
            // its place.
            Melvofen_CA_AttributesDefaults attributesProvider = new Melvofen_CA_AttributesDefaults();
            DA.GetData(_attributesDefaultsIndex, ref attributesProvider);
            
            // With no ruleset connected, this list stays empty and is still passed on to the
            // ruleset checks below.
            List<Melvofen_Ruleset> rulesets = new List<Melvofen_Ruleset>();
            DA.GetDataList(_rulesetIndex, rulesets);

            // The validations run in this order, and each one stops the solve at its first
            // failure, so at most one of these errors is reported per solve.
            if (!ValueChecks.HasText(maxIterations))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Max iterations is null; set the value to an integer greater than zero");
                return;
            }
            
            if (!ValueChecks.IsWithinUnitRange(clearanceRange))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Interval is null; create a new interval");;
                return;
            }
            
            if (!ValueChecks.IsOrdered(clearanceRange))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The opening of the interval is open, should be closed");
                return;
            }
            
            if (!ValueChecks.IsNotNull(attributesProviderGoo))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Attributes is null; create a new attributes provider or connect");;
                return;
            }
            
            if (!ValueChecks.ContainsNonNull(rulesets))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "CA program Ruleset is not valid");;
                return;
            }

            if (rulesets.Count <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "There are no rulesets in the program");
            }

            // The constructor receives both the raw provider goo and the typed defaults object,
            // along with the unparsed max-iterations string.
            Melvofen_CA_Program output = new Melvofen_CA_Program(maxIterations, 
                clearanceRange, 
                attributesProviderGoo,
                attributesProvider,
                rulesets);

            // The program is set as a single item, so each solve iteration yields one program
            // object.
            DA.SetData(_programIndex, output);
        }

        protected override void AfterSolveInstance()
        {
            base.AfterSolveInstance();
        }

        protected override System.Drawing.Bitmap Icon => Resources.ResourceImage13;
        /// <summary>
        /// Grasshopper uses this GUID to identify the component in saved definitions. Changing it
        /// would stop existing files from finding this component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{6cf42918-415f-4038-be17-6f3993c974a8}");
    }

}
