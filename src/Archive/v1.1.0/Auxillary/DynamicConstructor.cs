/*
 * A hidden, deprecated Grasshopper component with one generic OBJECT output whose inputs are
 * rebuilt to match a list of name and type pairs. Reconcilepm removes every input, adds one
 * generic input per list entry, stores the list in _PropertyList, tells Grasshopper the parameters
 * changed, and then calls VariableParameterMaintenance to name each input. The attribute button
 * runs ExpireSolutionAction, which schedules ExpireSolutionDoc to repeat that rebuild from the
 * stored list. Users may add or remove outputs only, so the input set always follows the list.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using BellaNex.Archive.v1._1._0.CustomObjectClasses;
using BellaNex.Archive.v1._1._0.Templates;
using BellaNex.Archive.v1._1._0.UIUX;
using BellaNex.Archive.v1._1._0.Utilities;
using BellaNex.Properties;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace BellaNex.Archive.v1._1._0.Auxillary
{
    [Obsolete("This component is deprecated and will be removed in a future version. Please use the Melvofen Defaults Override component instead.")]
    public class DynamicConstructor : Melvofen_ComponentTemplate, IGH_VariableParameterComponent
    {
        #region Private Variables

        private int _InputIndex = 0;
        private int _OutputIndex = 0;

        private string _Object;
        private string _ObjectName;
        private Type _ObjectType;
        private object _ObjectInstance;
        private string _Units;
        private BindingFlags _Binding;
        /// <summary>
        /// Entries supply the input names in order: entry i names input i, and
        /// VariableParameterMaintenance reads this list and renames nothing when its count differs
        /// from the input count.
        /// </summary>
        private List<Tuple<string, Type>> _PropertyList;
        private List<Tuple<string, Type>> _FunctionList;
        private string _FunctionName;
        private string _FunctionArgs;
        #endregion

        #region GH_Component Stuff
        public DynamicConstructor() : base("Melvofen Construct Object", "Melvofen Construct", Resources.tt_Auxillary_DynamicConstructor, Resources.cat_BellaNex, Resources.subcat_Auxillary)
        {
            Name = GetName();
            NickName = GetName();
            // Points the shared logger at this instance and then switches both console and file
            // logging off.
            SharedLogger._Component = this;
            _Units = GetUnits();
            base.Message = GetVersion();
            SharedLogger.Enabled = false;
            SharedLogger.FileLoggingEnabled = false;
        }

        public override void CreateAttributes()
        {
            m_attributes = new DynamicConstructor_GUIAttributes(this,
                new List<string>()
                {
                    "Name",
                },
                new List<Action>()
                {
                    ExpireSolutionAction,
                }
                );
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // The returned index is kept so the same output can be addressed later, and its wire
            // is set to faint display.
            _OutputIndex = pManager.AddGenericParameter("OBJECT", "OBJECT", "OBJECT", GH_ParamAccess.item);
            pManager[_OutputIndex].WireDisplay = GH_ParamWireDisplay.faint;
        }

        private void Reconcilepm(List<Tuple<string, Type>> tlist)
        {
            // A null or empty list returns before anything changes, so existing inputs stay as
            // they are.
            if(tlist == null || tlist.Count == 0)
            {
                return;
            }

            UnregisterIO();

            // UnregisterIO has just left zero inputs, so this adds one generic input per entry.
            // For example, a three-entry list produces inputs 0, 1 and 2.
            while(Params.Input.Count < tlist.Count)
            {
                IGH_Param param = CreateParameter(GH_ParameterSide.Input, Params.Input.Count);
                Params.RegisterInputParam(param);
            }

            while(Params.Input.Count > tlist.Count)
            {
                Params.UnregisterInputParameter(Params.Input[Params.Input.Count-1]);
            }

            _PropertyList = ConstructorClass.DeepCopy(tlist);

            // Grasshopper must be told about the new inputs before the solution is expired and the
            // inputs are renamed.
            Params.OnParametersChanged();
            SharedLogger.Log($"Recon Successful, count {tlist.Count}", "DynamicConstructor");
            ExpireSolution(false);
            SharedLogger.Log($"Property list count {_PropertyList.Count}", "DynamicConstructor");
            VariableParameterMaintenance();
        }

        public void VariableParameterMaintenance()
        {
            // The input count is compared with a nullable count. When _PropertyList is null the
            // two never match, so renaming is skipped.
            if (Params.Input.Count != _PropertyList?.Count)
            {
                SharedLogger.Log("VPM Skippped", "DynamicConstructor");
                return;
            }

            for (int i = 0; i < Params.Input.Count; i++)
            {
                string paramName = _PropertyList[i].Item1;
                Type paramType = _PropertyList[i].Item2;
                // The sanitized property name becomes both Name and NickName, and a null result
                // becomes an empty string.
                string paramTypeStr = DataHandling.Sanitize(paramName);

                Params.Input[i].Name = paramTypeStr ?? "";
                Params.Input[i].NickName = paramTypeStr ?? "";
                Params.Input[i].Description = @$"";
                Params.Input[i].Access = GH_ParamAccess.item;
                Params.Input[i].Optional = true;
                (Params.Input[i] as IGH_ActiveObject).MutableNickName = false;
            }
        }

        /// <summary>
        /// Inputs are removed from the last index down, so each index stays valid while earlier
        /// inputs remain.
        /// </summary>
        private void UnregisterIO()
        {
            for (int i = Params.Input.Count - 1; i >= 0; i--)
            {
                Params.UnregisterInputParameter(Params.Input[i]);
            }
        }

        private void ExpireSolutionAction()
        {
            GH_Document doc = OnPingDocument();
            if (doc != null)
                doc.ScheduleSolution(1000, ExpireSolutionDoc);
        }

        private void ExpireSolutionDoc(GH_Document doc)
        {
            var tlist = _PropertyList;
            // Inputs are removed even when the stored list is null. Reconcilepm then returns
            // early, so no inputs remain.
            UnregisterIO();
            Reconcilepm(tlist);
            VariableParameterMaintenance();
            ExpireSolution(false);
        }
        protected override System.Drawing.Bitmap Icon => Resources.ResourceImage05;
        public override IEnumerable<string> Keywords => new string[] { "Melvofen", "Melvofen_Auxillary_DynamicConstructor" };
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        public override Guid ComponentGuid => new Guid("cd9532fc-47f9-4f77-9ba9-41af82d9ce88");
        #endregion

        #region IGH_VariableParameterComponent Stuff

        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            // Returning false for the input side stops users from inserting inputs through the
            // zoomable interface, because inputs come only from the list.
            return side == GH_ParameterSide.Output;
        }
        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            return side == GH_ParameterSide.Output;
        }
        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
            IGH_Param param = new Param_GenericObject();
            return param;
        }
        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            // Returning true always lets Grasshopper go ahead with removing a parameter once
            // removal is allowed.
            return true;
        }

        #endregion
    }
}
