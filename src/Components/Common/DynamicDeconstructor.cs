/*
 * A Grasshopper component that splits a tree of structure instances into one tree output per
 * property, sized to the properties of the first structure. SolveInstance flattens the input, gets
 * (name, value) pairs for each structure from DeconstructorClass, and compares the first
 * structure's pairs with those the outputs were last built from. On a change it schedules a
 * callback that resizes and renames the outputs, and it returns without setting data. The next
 * pass finds no change and fills each output. Output counts are set only by code.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using BellaNex.Defaults.Network;
using BellaNex.Domain.Common;
using BellaNex.Infrastructure.Grasshopper;
using BellaNex.Infrastructure.Serialization;
using BellaNex.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace BellaNex.Components.Common
{
    public class DynamicDeconstructor :
        Melvofen_ComponentTemplate,
        IGH_VariableParameterComponent
    {
        // Fields
        #region Fields

        private string property_name;

        /// <summary>
        /// This index is used to read the tree back in SolveInstance.
        /// </summary>
        private int property_input_index;

        // list of properties in the structure
        private List<Tuple<string, object>> outputPropertyValuesPairs = new List<Tuple<string, object>>();

        // the output temporarily saved to validate if it changed or matches the current outputs of the component
        private List<Tuple<string, object>> outputBuffer = new List<Tuple<string, object>>();

        #endregion Fields

        // Constructor
        #region Constructor
        public DynamicDeconstructor()
          : base("Dynamic Deconstructor",
                 "Dynamic Deconstructor",
                 "This component performs a deconstruction of all instances of goo as long as they are all the same and of the same properties.",
                 "Melvofen",
                 "Miscellaneous")
        {
            InitializeComponentState(false, false);
            property_name = ModelUnits;
        }
        #endregion Constructor
        #region Methods
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Tree access lets one input hold any number of structures on any branches, which
            // SolveInstance flattens into one list.
            property_input_index = pManager.AddGenericParameter("Structures", "Structures", "Any Structures to deconstruct into Trees", GH_ParamAccess.tree);
            pManager[property_input_index].WireDisplay = GH_ParamWireDisplay.faint;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            //Left blank to not cause Incompatibilities with the generation algorithm. 
            //Params are added in the "UpdateInputsAndOutputs()" method which is scheduled from the "SolveInstance()" method
        }

        // solve instance method
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<IGH_Goo> dataInput = new GH_Structure<IGH_Goo>();

            // If no tree can be read, the solve ends with no message and no outputs set.
            if (!DA.GetDataTree(property_input_index, out dataInput)) { return; };

            List<IGH_Goo> inputStructure = DeconstructorClass.StructureToList(dataInput);

            // Each structure gets one branch of (name, value) pairs, and a non-empty error message
            // stops the solve.
            DataTree<Tuple<string, object>> propList = DeconstructorClass.GetProperties(inputStructure, out _, out string errorMessage);

            if (errorMessage != "")
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, errorMessage);
                return;
            }

            // An empty result also stops the solve, since branch 0 is needed below to shape the
            // outputs.
            if (propList.AllData().Count == 0)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input must be a single branch and the structures within it need supported methods");
                return;
            }

            outputBuffer.Clear();

            Log.Log($"outputPropertyValuesPairs = {outputPropertyValuesPairs.Count}", nameof(SolveInstance));

            // Only branch 0 defines the output layout, and it is copied so the buffer does not
            // depend on the tree.
            outputBuffer = DeconstructorClass.DeepCopy(propList.Branch(0));

            bool tobjectChanged = DeconstructorClass.CheckForUpdates(outputPropertyValuesPairs, outputBuffer);

            Log.Log($"outputBuffer = {outputBuffer.Count}", nameof(SolveInstance));

            Log.Log($"true false {tobjectChanged}", nameof(SolveInstance));

            if (tobjectChanged)
            {
                // Parameters change from a callback scheduled 1 ms later, not inside this solve,
                // and no data is set now. The callback copies outputBuffer into
                // outputPropertyValuesPairs, so the next solve sees no change and reaches the loop
                // below.
                OnPingDocument().ScheduleSolution(1, ComponentTemplate_OnUpdateInputs);
                return;
            }

            Log.Log("looped through the list in the infor bit", nameof(SolveInstance));

            // For each output index, the pair at that index in every structure's branch is
            // converted. This relies on each branch having a pair at every output index, as the
            // structures share the first one's properties.
            for (int propIndex = 0; propIndex < Params.Output.Count; propIndex++)
            {
                DataTree<object> output = new DataTree<object>();

                int pathCounter = 0;

                foreach (List<Tuple<string, object>> structure in propList.Branches)
                {
                    DataTree<object> convertedOutput = DeconstructorClass.ConvertOutput(structure[propIndex].Item2, Log, out string error);

                    // A conversion error ends the whole solve with that message.
                    if (error != null)
                    {
                        this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, error);
                        return;
                    }
                    // A null or empty conversion still advances pathCounter, so leading path
                    // indices stay matched to structure positions.
                    if (convertedOutput == null || convertedOutput.AllData().Count == 0) { pathCounter++; continue; }
                    for (int i = 0; i < convertedOutput.Branches.Count; i++)
                    {
                        List<int> currentTreePath = new List<int>();

                        currentTreePath.AddRange(convertedOutput.Paths[i].Indices);

                        // The structure's counter is put in front of each converted path: at
                        // counter 2, branch {0;1} is written to {2;0;1}.
                        List<int> newPath = new List<int> { pathCounter };

                        newPath.AddRange(currentTreePath);

                        GH_Path currentPath = new GH_Path(newPath.ToArray());

                        output.AddRange(convertedOutput.Branch(i), currentPath);
                    }

                    pathCounter++;
                }

                DA.SetDataTree(propIndex, output);
            }
        }

        /* Update the count of output parameters according to the specified value
        Input:
        expireSolution : Whether the Solution is expired. This should be false when loading data from save
        outputValues  : property/value pairs - one output parameter is kept for each pair
        */
        private void UpdateInputsAndOutputs(bool expireSolution, List<Tuple<string, object>> outputValues)
        {
            int outputCount = outputValues.Count; // number of output values to adjust number to

            bool zeroOutputs = outputCount == 0;
            // sanity check - must have at least one output
            if (zeroOutputs)
            {
                // Zero pairs leave the outputs as they are, so a call never removes them all.
                return;
            }

            ///////////////////////////////////////////////
            // Adjust if there are too few output parameters
            if (Params.Output.Count < outputCount)
            {
                // Outputs are appended or removed only at the end, so the remaining ones keep
                // their index order.
                while (Params.Output.Count < outputCount)
                {
                    IGH_Param param = CreateParameter(GH_ParameterSide.Output, Params.Output.Count);
                    Params.RegisterOutputParam(param);
                }
            }
            else if (Params.Output.Count > outputCount)
            {
                while (Params.Output.Count > outputCount)
                {
                    Params.UnregisterOutputParameter(Params.Output[Params.Output.Count - 1]);
                }
            }
            ///////////////////////////////////////////////
            outputPropertyValuesPairs = DeconstructorClass.DeepCopy(outputValues);

            Log.Log($"Update  {outputCount}", nameof(UpdateInputsAndOutputs));

            Log.Log($"outputPropertyValuesPairs = {outputPropertyValuesPairs.Count}", nameof(UpdateInputsAndOutputs));

            // The copy stored just above is what makes the next CheckForUpdates see no change.
            // Grasshopper is then told of the layout, and the outputs are named from outputBuffer.
            Params.OnParametersChanged();

            VariableParameterMaintenance();

            // The callback passes false, so the component is only marked expired here.
            ExpireSolution(expireSolution);
        }

        #endregion Method
        #region Properties

        protected override System.Drawing.Bitmap Icon => Resources.ResourceImage04;

        public override IEnumerable<string> Keywords =>
            new string[]
            {
                "Deconstruct",
                "Span"
            };
        public override GH_Exposure Exposure => GH_Exposure.primary;

        public override Guid ComponentGuid => new Guid("{9fd6eaf9-062b-4d66-a6cd-36bef3ff87a7}");

        #endregion Properties

        //implementing IGH_VariableParameterComponent
        #region IGH_VariableParameterComponent
        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            // Returning false from both methods stops users adding or removing outputs, so counts
            // come only from UpdateInputsAndOutputs.
            return false;
        }

        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            return false;
        }

        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
            // Each output is a generic object parameter, so any converted value can be set on it.
            return new Param_GenericObject();
        }

        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            return true;
        }

        // This maintenance function names and configures each output after the buffered properties
        public void VariableParameterMaintenance()
        {
            // Names come from outputBuffer, not from the list passed to UpdateInputsAndOutputs,
            // and on a count mismatch the outputs keep their names.
            if (Params.Output.Count != outputBuffer.Count)
                Log.Log("There is an inconsistency between the input and output properties of this component", nameof(VariableParameterMaintenance));
            else
            {
                for (int i = 0; i < Params.Output.Count; i++)
                {
                    string name = outputBuffer[i].Item1;
                    string trimmed = DataHandling.CleanText(name);
                    Params.Output[i].Name = trimmed ?? "";
                    Params.Output[i].NickName = trimmed ?? "";
                    Params.Output[i].Description = "Property list: " + trimmed;
                    Params.Output[i].MutableNickName = false;
                    // Tree access lets each output carry the prefixed paths built in
                    // SolveInstance.
                    Params.Output[i].Access = GH_ParamAccess.tree;
                }
            }
        }
        #endregion IGH_VariableParameterComponent

        //implement code to reset the output on updating the inputs
        private void ComponentTemplate_OnUpdateInputs(GH_Document doc)
        {
            // Runs from the scheduled solution and sizes the outputs to the pairs buffered by the
            // last solve.
            UpdateInputsAndOutputs(false, outputBuffer);
        }
    }
}
