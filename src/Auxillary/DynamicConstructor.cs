/*
 * A Grasshopper component whose inputs are built at run time from a list of (name, type) pairs
 * instead of being registered up front, with one fixed generic Instance output. The add helper
 * clears every input, registers one generic parameter per pair and keeps a deep copy of the list.
 * It then names the inputs from _inputParameterList and expires the solution. Users may add or
 * remove outputs but not inputs. The custom attributes receive SolutionCompletionActions, which
 * schedules a later pass that raises the parameters-changed event again.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Grasshopper.Kernel;
using BellaNex.Templates;
using BellaNex.UIUX;
using Newtonsoft.Json;
using BellaNex.CustomObjectClasses;
using BellaNex.Utilities;

namespace BellaNex.Auxillary
{
    public class DynamicConstructor : Melvofen_ComponentTemplate, IGH_VariableParameterComponent
    {
        private int _outputIndex;
        private int _inputIndex;
        private string _typeName;
        private string _methodName;
        private Type _instanceType;
        private object _instance;
        private string _units;
        private BindingFlags _bindingFlags;
        private List<Tuple<string, Type>> _inputParameterList;
        private List<Tuple<string, Type>> _previousInputParameterList;
        private string _classPath;
        private string _classInitializer;

        public DynamicConstructor()
            : base("Dynamic Component", "Dynamic", "Melvofen_DynamicConstructor", "DynamicConstructor", "Build any class constructor or method using Reflection & Newtonsoft.Json deserialization")
        {
            _component = this;
            _usingDynamicInputs = true;
            _visibleErrors = false;
            _units = GetUnits();
            Message = GetVersion();
        }

        public override void CreateAttributes()
        {
            m_attributes = new DynamicConstructor_GUIAttributes(this,
                new List<string> { "" },
                new List<Action> { SolutionCompletionActions });
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // No inputs are registered here; they are added later from serialized parameter pairs.
            return;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // The index is kept so the output can be addressed later, and its wire is drawn faint.
            _outputIndex = pManager.AddGenericParameter("Instance", "Instance", "Instance of a serialized object", GH_ParamAccess.item);
            pManager[_outputIndex].WireDisplay = GH_ParamWireDisplay.faint;

            return;
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.DynamicCSConstructor;
        public override IEnumerable<string> Keywords => new[] { "Dynamic", "Constructor" };
        public override GH_Exposure Exposure => GH_Exposure.primary;
        public override Guid ComponentGuid => new Guid("{8b636efe-5127-43a4-b2a3-21cdaab4ec16}");

        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            // Only outputs may be inserted or removed through the variable-parameter UI; inputs
            // are set by code alone.
            if (side != GH_ParameterSide.Output) return false;
            else return true;
        }
        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            if (side != GH_ParameterSide.Output) return false;
            else return true;
        }

        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
            // A generic object parameter is returned for either side, so the dynamic inputs accept
            // any data.
            return new Grasshopper.Kernel.Parameters.Param_GenericObject();
        }

        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            // Removing a parameter expires the solution and recomputes it at once.
            ExpireSolution(true);
            return true;
        }

        public void VariableParameterMaintenance()
        {
            // Naming needs one pair per input; if the counts differ, it logs and leaves every
            // input as it is.
            if (Params.Input.Count != _inputParameterList.Count)
            {
                Logger.Log("Parameter count mismatch.", "VariableParameterMaintenance");
                return;
            }
            for (int i = 0; i < Params.Input.Count; i++) // Cleane input parameter list
            {
                var param = _inputParameterList[i].Item2;
                var name = _inputParameterList[i].Item1;
                // The cleaned pair name becomes both name and nickname, and the type's ToString
                // text becomes the description.
                var cleanedName = DataHandling.PascalCleaner(name);

                Params.Input[i].Name = cleanedName ?? "";
                Params.Input[i].NickName = cleanedName ?? "";
                Params.Input[i].Description = param.ToString() ?? "";
                // Each input is a required item with a locked nickname.
                Params.Input[i].Access = GH_ParamAccess.item;
                Params.Input[i].Optional = false;
                Params.Input[i].Simplify = false;
                Params.Input[i].MutableNickName = false;
            }
        }

        private void DynamicParameterMaintenanceHelper_AddParameter(List<Tuple<string, Type>> serializedInputParameters)
        {
            // An empty list returns early and keeps the existing inputs.
            if (serializedInputParameters.Count == 0) return;

            // Every input is removed first, so the loop below rebuilds the set from zero: three
            // pairs yield three new generic inputs, in list order.
            DynamicParameterMaintenanceHelper_UnregisterExcessParameters();

            if (Params.Input.Count < serializedInputParameters.Count) // Request for additional input parameters detected
            {
                while (Params.Input.Count < serializedInputParameters.Count)
                {
                    var input = CreateParameter(GH_ParameterSide.Input, Params.Input.Count);
                    Params.RegisterInputParam(input);
                }
            }
            else if (Params.Input.Count > serializedInputParameters.Count) // Exessive input parameters detected
            {
                while (Params.Input.Count > serializedInputParameters.Count)
                {
                    Params.UnregisterInputParameter(Params.Input[Params.Input.Count - 1]);
                }
            }

            // The deep copy keeps the stored previous list independent of the caller's list.
            _previousInputParameterList = ConstructorClass.DeepCopy<List<Tuple<string, Type>>>(serializedInputParameters);

            Logger.Log($"Serialized input parameter count: {serializedInputParameters.Count}", "DynamicParameterMaintenanceHelper_AddParameter");
            Logger.Log($"Copied input parameter count: {_previousInputParameterList.Count}", "DynamicParameterMaintenanceHelper_AddParameter");
            // Grasshopper is told of the new layout before naming. Naming reads
            // _inputParameterList, not the argument, so it only takes effect when that list has
            // the same count.
            Params.OnParametersChanged();
            VariableParameterMaintenance();
            // Passing false marks the solution expired without starting a new one here.
            ExpireSolution(false);
        }

        private void DynamicParameterMaintenanceHelper_UnregisterExcessParameters()
        {
            for (int i = Params.Input.Count - 1; i >= 0; i--)
            {
                Params.UnregisterInputParameter(Params.Input[i]);
            }
        }

        private void SolutionCompletionActions()
        {
            GH_Document doc = OnPingDocument();
            // A component not placed in a document has nothing to schedule.
            if (doc == null) return;

            // The delegate runs with a solution scheduled about 10 ms later, so the
            // parameters-changed event is raised then and not during the current solution.
            doc.ScheduleSolution(10, delegate (GH_Document a)
            {
                Params.OnParametersChanged();
            });
            return;
        }
    }
}
