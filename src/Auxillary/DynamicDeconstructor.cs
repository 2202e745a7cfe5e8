/*
 * Exposes the properties of whatever items arrive in the input tree as separate tree outputs, with
 * one output per property. SolveInstance gets the property lists from DeconstructorClass and
 * compares the first branch's list with prevoutput. When they differ, it schedules
 * ScheduledParameterUpdate, which resizes the outputs, renames them and expires the solution so
 * that a fresh solve follows. When they match, each property is converted and written to its
 * output, with the source branch index prefixed to every path. prevoutput and newoutput carry
 * state between solves and the scheduled callback.
 */
using Grasshopper;
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Drawing;
using BellaNex.CustomObjectClasses;
using BellaNex.Templates;
using BellaNex.Utilities;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace BellaNex.Auxillary
{
    using Strings = Codex.b;

    public class DynamicDeconstructor : Melvofen_ComponentTemplate, IGH_VariableParameterComponent
    {

        private string units;
        private int inputParamIndex;
        /// <summary>
        /// Property list most recently applied to the outputs; it is only replaced in
        /// MatchOutputParameters, and each solve compares newoutput against it.
        /// </summary>
        private List<Tuple<string, object>> prevoutput = new List<Tuple<string, object>>();

        /// <summary>
        /// Property list of the first input branch from the latest solve; the scheduled callback
        /// and VariableParameterMaintenance read it after SolveInstance has returned.
        /// </summary>
        private List<Tuple<string, object>> newoutput = new List<Tuple<string, object>>();

        public DynamicDeconstructor() : base(Strings.a(256, 999), Strings.a(256, 999), Strings.a(513, 2048), Strings.a(256, 1001), Strings.a(1536, 2048))
        {
            Message = GetVersion();
            units = GetUnits();
            DashboardLogger.LogToConsole = false;
            DashboardLogger.LogToFile = false;
            DashboardLogger._Component = this;
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Tree access hands the whole structure to StructureToList at once, rather than
            // running the solve once per item.
            inputParamIndex = pManager.AddGenericParameter(Strings.a(256, 994), Strings.a(256, 994), Strings.a(256, 1001), GH_ParamAccess.tree);

            pManager[inputParamIndex].WireDisplay = GH_ParamWireDisplay.faint;

        }

        /// <summary>
        /// No outputs are registered here; every output is created later by MatchOutputParameters.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            //for now, dynamic output, but if we wanted to implement static output we could do so here...
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Get data
            if (!DA.GetDataTree(inputParamIndex, out GH_Structure<IGH_Goo> inputTree))
                return;

            //convert Structure to list

            var inputList = DeconstructorClass.StructureToList(inputTree);

            // Get properties from input. Return if any invalid goos are found
            var properties = DeconstructorClass.GetProperties(inputList, out Type inputType, out string propertyError);
            // Any property error stops the solve before any output is set.
            if (propertyError != "")
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, propertyError);
                return;
            }
            if (properties.AllData().Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, Strings.a(256, 989));
                return;
            }
            newoutput.Clear();
            // Only branch 0 decides the output count and names; the loop below indexes every
            // branch by output position, so each branch needs at least that many entries in the
            // same order.
            newoutput = DeconstructorClass.DeepCopy(properties.Branch(0));
            DashboardLogger.Output($"newoutput count: {newoutput.Count}", Strings.a(256, 999));
            DashboardLogger.Output($"prevoutput count {prevoutput.Count}", Strings.a(256, 999));
            bool outputChanged = DeconstructorClass.CheckForUpdates(prevoutput, newoutput);
            DashboardLogger.Output($"outputchanges? {outputChanged}", Strings.a(256, 999));
            // Parameters cannot be changed while a solution is running, so the change is scheduled
            // and this pass sets no data.
            if (outputChanged)
            {
                //then we need to occur VariableParameterMaintenance which updates anything that has changed between prevoutput and newoutput.
                OnPingDocument().ScheduleSolution(0, ScheduledParameterUpdate);
            }
            else
            {
                DashboardLogger.Output($"new data", Strings.a(256, 999));
                //convert new input data to output format...
                for (int i = 0; i < Params.Output.Count; i += 1)
                {
                    var treecopy = new DataTree<object>();

                    int j = 0;

                    //for each branch
                    foreach (var branch in properties.Branches)
                    {
                        // A failed conversion aborts the whole solve, leaving outputs before index
                        // i already set and the rest empty.
                        var converted = DeconstructorClass.ConvertOutput(branch[i].Item2, DashboardLogger, out string conversionError);
                        if (conversionError != null)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, conversionError);
                            return;
                        }
                        if (converted != null && converted.AllData().Count != 0)
                        {
                            int k = 0;
                            while (k < converted.Branches.Count)
                            {
                                // The branch index j goes in front of the converted path: for
                                // branch 2 with a converted path {0;1}, the result is {2;0;1}, so
                                // the data from each input branch stays separate.
                                var pathIndices = new List<int> { j };
                                pathIndices.AddRange(converted.Paths[k].Indices);

                                var path = new GH_Path(pathIndices.ToArray());

                                treecopy.AddRange(converted.Branch(k), path);

                                k++;
                            }
                        }
                        // j counts every input branch, including those whose conversion gave
                        // nothing, so path prefixes always match the input branch positions.
                        j++;
                    }
                    DA.SetDataTree(i, treecopy);
                }//data output finally set, for loop fully complete.
            }
        }

        protected override Bitmap Icon => Properties.Resources.Icon_DynamicDeconstructor;

        public override IEnumerable<string> Keywords => new string[] { "dynamic", "deconstruct" };

        public override GH_Exposure Exposure => GH_Exposure.primary;

        public override Guid ComponentGuid => new Guid("6c1f4a2e-93b7-4d08-b5e1-2f7a9c3d8e41");


        #region VariableParameters

        /// <summary>
        /// Adds or removes outputs at the end until the count equals output.Count; an empty list
        /// returns at once, leaving both the outputs and prevoutput unchanged.
        /// </summary>
        private void MatchOutputParameters(bool recompute, List<Tuple<string, object>> output)
        {
            //make same count.
            int num = output.Count;
            if (num == 0) return;
            if (base.Params.Output.Count < num)
            {
                while (base.Params.Output.Count < num)
                {
                    IGH_Param item = CreateParameter(GH_ParameterSide.Output, base.Params.Output.Count);
                    base.Params.RegisterOutputParam(item);
                }
            }
            else if (base.Params.Output.Count > num)
            {
                while (base.Params.Output.Count > num)
                {
                    // Always removes the last output, so the remaining outputs keep their
                    // positions and wires.
                    base.Params.UnregisterOutputParameter(base.Params.Output[base.Params.Output.Count - 1]);
                }
            }
            // Stores a copy as the new baseline, so the next solve sees no change and writes data
            // instead of scheduling again.
            prevoutput = DeconstructorClass.DeepCopy(output);
            DashboardLogger.Output($"newoutput count {output.Count}", "AffineBlock");
            DashboardLogger.Output($"prevoutput count {prevoutput.Count}", "AffineBlock");
            base.Params.OnParametersChanged();
            VariableParameterMaintenance();
            // Called with false from the scheduled callback; the expired component is then solved
            // by the already scheduled solution.
            ExpireSolution(recompute);
        }

        private void ScheduledParameterUpdate(GH_Document document)
        {
            MatchOutputParameters(false, newoutput);
        }


        /// <summary>
        /// Names the outputs from newoutput rather than from the list given to
        /// MatchOutputParameters; if the counts differ it only logs and renames nothing.
        /// </summary>
        public void VariableParameterMaintenance()
        {
            if (base.Params.Output.Count != newoutput.Count) DashboardLogger.Output($"not collection numbers convert", "warning");
            else
            {

                for (int i = 0; i < base.Params.Output.Count; i++)
                {
                    string propertyName = newoutput[i].Item1;
                    string displayName = DataHandling.FormatPropertyName(propertyName);

                    // A null formatted name becomes an empty name, and the description then reads
                    // just the fixed prefix.
                    Params.Output[i].Name = displayName ?? "";
                    Params.Output[i].NickName = displayName ?? "";
                    Params.Output[i].Description = "just convert" + displayName;
                    // Names follow the properties, so users cannot edit them by hand.
                    Params.Output[i].MutableNickName = false;
                    Params.Output[i].Access = GH_ParamAccess.tree;
                }
            }
        }



        /// <summary>
        /// Users cannot add or remove parameters from the canvas; only MatchOutputParameters
        /// changes the outputs.
        /// </summary>
        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            return false;
        }

        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            return false;
        }

        /// <summary>
        /// Every created output is a bare generic parameter; VariableParameterMaintenance sets its
        /// names and tree access afterwards.
        /// </summary>
        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
            var parameter = new Param_GenericObject();
            //No changes beyond the very base parameters are required for dynamic output options.
            return parameter;
        }

        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            return true;
        }


        #endregion
    }
}
