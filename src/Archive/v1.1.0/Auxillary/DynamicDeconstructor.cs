/*
 * Turns the properties of objects on one tree input into output parameters created at run time,
 * one output per property. SolveInstance gets name and value pairs per input branch from
 * GetProperties and keeps branch 0 in _outputBuffer as the reference. When CheckForUpdates reports
 * a change against _trackedNames, it schedules VariableParametersMaintenance, which adds or
 * removes generic outputs to match the count, stores the names, relabels outputs through
 * VariableParameterMaintenance and expires the component. When no update is reported, output i
 * receives the converted i-th value of every branch, with the branch number prepended to its
 * paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using BellaNex.Archive.v1._1._0.CustomObjectClasses;
using BellaNex.Archive.v1._1._0.Templates;
using BellaNex.Archive.v1._1._0.Utilities;
using Rhino.FileIO;

namespace BellaNex.Archive.v1._1._0.Auxillary
{
    /// <summary>
    /// Marked obsolete so any reference to this type raises a compiler warning.
    /// </summary>
    [Obsolete("This component is deprecated and will be removed in a future version. Please use the Melvofen Deconstruct Element component instead.")]
    public class DynamicDeconstructor : Melvofen_ComponentTemplate, IGH_VariableParameterComponent
    {
        /// <summary>
        /// The version Message is set here at construction and the units string stored; the shared
        /// logger is switched off and bound to this instance.
        /// </summary>
        public DynamicDeconstructor() : base(
         "Deconstruct Class",
         "DeconClass",
         "Deconstructs a class into its properties.",
         VersionGroup,
         AuxillaryGroup)
        {
            Message = GetVersion();
            //ReSharper disable once VirtualMemberCallInConstructor
            _units = GetUnits();
            SharedLogger.Enabled = false;
            SharedLogger.FileLoggingEnabled = false;
            SharedLogger._Component = this;
        }

        /// <summary>
        /// Units string captured once when the component is constructed.
        /// </summary>
        private string _units;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Tree access delivers the whole input structure in a single SolveInstance call.
            _inputParameterIndex = pManager.AddGenericParameter("Class", "Class", "The class to deconstruct.", GH_ParamAccess.tree);
            pManager[_inputParameterIndex].WireDisplay = GH_ParamWireDisplay.faint;
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.ResourceImage04;
        public override IEnumerable<string> Keywords => new[]
            { "Deconstructor", "Deconstruct" };

        /// <summary>
        /// No fixed outputs: all of them are created at run time by VariableParametersMaintenance.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            //Leave Empty
        }

        // parameter index
        private int _inputParameterIndex;

        /// <summary>
        /// Names the outputs currently reflect; replaced only in VariableParametersMaintenance and
        /// compared by CheckForUpdates.
        /// </summary>
        private List<Tuple<string, object>> _trackedNames = new List<Tuple<string, object>>();
        /// <summary>
        /// Property pairs of branch 0 from the latest solve; they set the output count and names.
        /// </summary>
        private List<Tuple<string, object>> _outputBuffer = new List<Tuple<string, object>>();

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            if (!DA.GetDataTree(_inputParameterIndex, out GH_Structure<IGH_Goo> inputClass)) return;

            var structureToList = inputClass.StructureToList();
            // The resolved type is discarded; only the property tree and the error text are used.
            var properties = structureToList.GetProperties(out Type _, out var error);

            // Any error text from GetProperties is reported and the solve stops before outputs
            // change.
            if (error != "")
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, error);
                return;
            }

            if (properties.AllData().Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No properties found in the class.");
                return;
            }

            _outputBuffer.Clear();
            // The buffer becomes a deep copy of branch 0, so the first input object decides how
            // many outputs exist and what they are called.
            _outputBuffer = properties.Branch(0).DeepCopy();
            SharedLogger.Log($"Output buffer populated: {_outputBuffer.Count} items.", "Dynamic Deconstructor");
            SharedLogger.Log($"Update needed: Active State ||| Branch Count: {_trackedNames.Count}", "Dynamic Deconstructor");

            var toUpdate = DeconstructorClass.CheckForUpdates(_trackedNames, _outputBuffer);
            SharedLogger.Log("Update check result: " + toUpdate, "Dynamic Deconstructor");
            var updateOutputFlag = toUpdate;
            if (updateOutputFlag)
            {
                // Outputs cannot be added or removed during a solution, so the change is scheduled
                // 1 ms later; this solve ends with no outputs set.
                OnPingDocument().ScheduleSolution(1, doc => VariableParametersMaintenance(false, _outputBuffer));
            }
            else
            {
                ///deconstruct the class
                ///loop over outputs
                SharedLogger.Log("No update needed: Running conversion", "Dynamic Deconstructor");
                // Each output i collects the i-th property of every branch, so every branch must
                // list at least as many pairs as there are outputs, in the same order as branch 0.
                for (var i = 0; i < Params.Output.Count; i++)
                {
                    //get the property as an object
                    //pass it through the converter to ensure it is a valid output
                    //set the output
                    var newTree = new DataTree<object>();
                    // Counts input branches; it becomes the first path index so each result stays
                    // tied to its source branch.
                    var zero = 0;
                    var branches = properties.Branches;
                    foreach (var property in branches)
                    {
                        var x = property[i].Item2;
                        var output =
                            DeconstructorClass.ConvertOutput(x, SharedLogger, out var message);
                        // A conversion message stops the whole solve, leaving later outputs unset.
                        if (message != null)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, message);
                            return;
                        }

                        // Null or empty results add nothing, but the counter still advances so
                        // later branches keep their numbers.
                        if (!(output is null || output.AllData().Count == 0))
                        {
                            for (var j = 0; j < output.Branches.Count; j++)
                            {
                                // Prefixes the converted path with the branch number, e.g. input
                                // branch 2 with converted path {0;1} lands at {2;0;1}.
                                var temp = new List<int> { zero };
                                temp.AddRange(output.Paths[j].Indices);
                                var newPath = new GH_Path(temp.ToArray());
                                newTree.AddRange(output.Branch(j), newPath);
                            }
                        }

                        zero++;
                    }

                    // set 
                    DA.SetDataTree(i, newTree);
                }
            }
        }

        private void VariableParametersMaintenance(bool active, List<Tuple<string, object>> newItems)
        {
            var count = newItems.Count;
            // notZero is true when the list is empty, and then the outputs are left as they are.
            var notZero = count == 0;

            if (notZero) return;
            // Grows or shrinks to the new count, e.g. 3 outputs and 5 items adds 2, while 5
            // outputs and 2 items removes 3.
            switch (Params.Output.Count < count)
            {
                case true:
                {
                    while (Params.Output.Count < count)
                    {
                        var p = CreateParameter(GH_ParameterSide.Output, Params.Output.Count);
                        Params.RegisterOutputParam(p);
                    }

                    break;
                }

                default:
                {
                    if (Params.Output.Count > count)
                    {
                        while (Params.Output.Count > count)
                        {
                            // Removes from the end, so the first outputs and their wires survive.
                            Params.UnregisterOutputParameter(Params.Output[^1]);
                        }
                    }

                    break;
                }
            }

            // A deep copy, so later changes to the buffer cannot alter the names CheckForUpdates
            // compares against.
            _trackedNames = newItems.DeepCopy();
            SharedLogger.Log($"Variable Parameters Maintained: {newItems.Count} tracked names.", "Dynamic Deconstructor");
            SharedLogger.Log($"Update Completed: {_trackedNames.Count} tracked names.", "Dynamic Deconstructor");
            // Layout is refreshed before renaming; when scheduled from SolveInstance, newItems is
            // _outputBuffer itself, so the count check in VariableParameterMaintenance passes.
            Params.OnParametersChanged();
            VariableParameterMaintenance();
            // Called with false from SolveInstance, so the component is marked expired and the
            // scheduled solution recomputes it.
            ExpireSolution(active);
        }

        //Variable Params
        #region Variable Params

        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            // Users cannot add or remove outputs from the canvas; only
            // VariableParametersMaintenance changes them.
            return false;
        }

        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            return false;
        }

        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
            // Every created output is a generic object parameter, whatever the property type.
            return new Param_GenericObject();
        }

        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            // Returning true lets unregistering outputs proceed.
            return true;
        }

        public void VariableParameterMaintenance()
        {
            // Renaming runs only when output and buffer counts agree; otherwise the mismatch is
            // only logged.
            if (Params.Output.Count != _outputBuffer.Count)
            {
                SharedLogger.Log("Output count does not match the tracked properties.", "Variable Parameter Maintenance");
            }
            else
            {
                for (var i = 0; i < Params.Output.Count; i++)
                {
                    // A null sanitized name becomes an empty string for Name and NickName.
                    var name = DataHandling.Sanitize(_outputBuffer[i].Item1);
                    Params.Output[i].Name = name ?? "";
                    Params.Output[i].NickName = name ?? "";
                    // Nicknames are locked so the user cannot rename outputs that the next update
                    // would relabel.
                    Params.Output[i].MutableNickName = false;
                    Params.Output[i].Description = "Property: " + name;
                    // Tree access matches the DataTree each output receives in SolveInstance.
                    Params.Output[i].Access = GH_ParamAccess.tree;
                }
            }
        }

        #endregion
        /// <summary>
        /// Identifies the component in saved files and must stay fixed for them to load it.
        /// </summary>
        public override Guid ComponentGuid => new Guid("d377f48f-8016-4fe3-9a0d-0741cdc2258b");

        public override GH_Exposure Exposure => GH_Exposure.hidden;
    }
}
