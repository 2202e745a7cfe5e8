using Grasshopper.Kernel;
using BellaNex.UI.Attributes;
using Grasshopper.Kernel.Parameters;
using BellaNex.Domain.Common;
using BellaNex.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Text.Json.Serialization;
using System.Linq;
using BellaNex.Infrastructure.Grasshopper;
using BellaNex.Infrastructure.Serialization;

namespace BellaNex.Components.Common
{
    public class DynamicConstructor : Melvofen_ComponentTemplate, IGH_VariableParameterComponent
    {
        private int ipgParameterIndex;
        private int inParameterIndex;
        
        private string tCode;
        private string tName;
        
        private Type tType;
        private object tAgent;
        
        private string tNickname;
        
        private BindingFlags tFlag;
        
        private List<Tuple<string, Type>> tParams;
        private List<Tuple<string, Type>> tParamsCopy;
        
        private string tSerialized;
        private string tDeserialized;

        public DynamicConstructor()
          : base(  "Melvofen Constructor", 
                   "Melvofen Ctor", 
                "Constructs an agent type given name and constructor given as a tuple, deserializes agent type representation.",
                 "Melvofen",
                  "Common")
        {
            InitializeComponentState(false, false);
            tNickname = ModelUnits;
        }

        public override void CreateAttributes()
        {
            m_attributes = new DynamicConstructor_GUIAttributes(this, 
                new List<string>()
                {
                    "Construct"
                }, 
                new List<Action>()
                {
                    OnConstructClicked
                }
            );
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            
        }
        
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            ipgParameterIndex = pManager.AddGenericParameter("Construct", "C", "Constructed Agent Type", GH_ParamAccess.item);

            pManager[ipgParameterIndex].WireDisplay = GH_ParamWireDisplay.faint;
        }

        protected override Bitmap Icon => Resources.ResourceImage05;

        public override IEnumerable<string> Keywords => new[] {"Melvofen", "Constructor" };
        
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        public override Guid ComponentGuid => new("6C601DD4-10A2-4314-B999-C6A9A4012CA5");

        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            return side == GH_ParameterSide.Output;
        }
        
        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            return side == GH_ParameterSide.Output;
        }

        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
            return new Param_GenericObject();
        }
        
        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            return true;
        }
        
        public void VariableParameterMaintenance()
        {
            if (Params.Input.Count != tParamsCopy.Count)
                Log.Log("Number of parameters does not match!", "Maintenance Incongruence");
            else
            {
                for (var i = 0; i < Params.Input.Count; i++)
                {
                    var paramType = tParamsCopy[i].Item2;
                    var paramName = tParamsCopy[i].Item1;
                    
                    var nickname = DataHandling.CleanText(paramName);

                    Params.Input[i].Name = nickname ?? "";
                    
                    Params.Input[i].NickName = nickname ?? "";
                    Params.Input[i].Access = GH_ParamAccess.item;
                    Params.Input[i].Optional = true;
                    Params.Input[i].MutableNickName = false;
                }
            }
        }

        private void ExpireOnSchedule(GH_Document document)
        {
            ExpireSolution(false);
        }

        private void RebuildInputs(List<Tuple<string, Type>> inputs)
        {
            if (inputs.Count == 0) return;
            
            ClearInputs();
            
            if (Params.Input.Count < inputs.Count)
            {
                for (var i = Params.Input.Count; i < inputs.Count; i++)
                {
                    var parameter = CreateParameter(GH_ParameterSide.Input, Params.Input.Count);
                    Params.RegisterInputParam(parameter);
                }
            }
            else
            {
                if (Params.Input.Count > inputs.Count)
                {
                    for (var i = Params.Input.Count; i > inputs.Count; i--)
                    {
                        Params.UnregisterInputParameter(Params.Input[Params.Input.Count - 1]);
                    }
                }
            }
            
            tParams = ConstructorClass.DeepCopy(inputs);
            
            VariableParameterMaintenance();
            
            ExpireSolution(false);
            Params.OnParametersChanged();
            
            Log.Log($"Number of inputs {inputs.Count}", "Count Input Parameters");
            Log.Log($"Number of cached inputs {tParams.Count}", "Count Input Parameters");
        }

        private void ClearInputs()
        {
            for (var i = Params.Input.Count - 1; i >= 0; i--)
            {
                Params.UnregisterInputParameter(Params.Input[i], true);
            }
        }

        private sealed class ScheduleClosure
        {
            public DynamicConstructor Owner;
            public List<Tuple<string, Type>> Inputs;

            internal void Run(GH_Document document)
            {
                Owner.RebuildInputs(Inputs);
            }
        }
        
        private void OnConstructClicked()
        {
            var document = OnPingDocument();
            if (document != null)
            {
                document.ScheduleSolution(5, ExpireOnSchedule);
            }
        }
    }
}
