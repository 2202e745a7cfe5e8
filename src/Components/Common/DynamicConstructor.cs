/*
 * Builds an instance of a chosen plug-in class from Grasshopper inputs and outputs it.
 * SolveInstance resolves the class named in the Type input and lists its constructor parameters in
 * tParams, with a leading ("Type", string) entry. Clicking Construct schedules RebuildInputs,
 * which recreates the inputs to match that list and stores a copy in tParamsCopy. Only while
 * tParams equals tParamsCopy does SolveInstance read one argument per input after the first,
 * convert each to its parameter type and invoke the constructor.
 */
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
        /// <summary>
        /// Index of the single output; the constructed object is written here.
        /// </summary>
        private int ipgParameterIndex;
        /// <summary>
        /// Index of the Type input; RebuildInputs puts a recreated parameter back at this position
        /// (0).
        /// </summary>
        private int inParameterIndex;
        
        private string tCode;
        private string tName;
        
        private Type tType;
        private object tAgent;
        
        /// <summary>
        /// Holds ModelUnits as read when the component is created; TryReadArgument supplies it to
        /// an empty string parameter named "units".
        /// </summary>
        private string tNickname;
        
        private BindingFlags tFlag;
        
        /// <summary>
        /// The constructor signature of the resolved type, led by the Type entry, so entry k
        /// belongs to input k.
        /// </summary>
        private List<Tuple<string, Type>> tParams;
        /// <summary>
        /// The signature the current inputs were built from; null until the first rebuild.
        /// </summary>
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
            // The template's own startup state is set before the units are read.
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
            inParameterIndex = pManager.AddTextParameter("Type", "Type", "Name of the Melvofen Domain or Defaults type to construct (e.g. Melvofen_Ruleset); Construct rebuilds the inputs to its constructor's parameters.", GH_ParamAccess.item);
            pManager[inParameterIndex].WireDisplay = GH_ParamWireDisplay.faint;
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // the type: as typed into the Type input, else the one the inputs were built for
            string typeName = null;
            DA.GetData(inParameterIndex, ref typeName);
            // After Construct rebuilds every input, including the Type input, it may hold no data,
            // so the name resolved earlier keeps the type in use.
            if (string.IsNullOrWhiteSpace(typeName)) typeName = tName;
            if (string.IsNullOrWhiteSpace(typeName))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Give the name of a Melvofen Domain or Defaults type to the Type input.");
                return;
            }

            // Reflection runs only when no type is known yet or the trimmed name changed; a new
            // type replaces tParams, so the check below stops solving until Construct is clicked
            // again.
            if (tType == null || typeName.Trim() != tName)
            {
                Type type = FindMelvofenType(typeName.Trim());
                if (type == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"No Melvofen Domain or Defaults type is named {typeName}.");
                    return;
                }
                tName = typeName.Trim();
                tType = type;
                tCode = type.FullName;
                // Only public instance constructors are looked up, here and in the call at the
                // invocation step.
                tFlag = BindingFlags.Public | BindingFlags.Instance;
                tParams = new List<Tuple<string, Type>> { new Tuple<string, Type>("Type", typeof(string)) };
                tParams.AddRange(ConstructorClass.GetConstructorParameters(tType, tFlag));
                // Count minus one leaves out the Type entry: a constructor with three parameters
                // gives four entries and logs 3.
                Log.Log($"Type {tCode}: {tParams.Count - 1} constructor parameter(s)", "Resolve Type");
            }

            // the inputs are rebuilt by the Construct button
            if (tParamsCopy == null || !tParams.SequenceEqual(tParamsCopy))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, $"Click Construct to build the inputs of the {tType.Name} constructor.");
                return;
            }

            // Skipping the Type entry leaves the constructor's own parameter types in order, which
            // selects the exact overload.
            Type[] parameterTypes = tParams.Skip(1).Select(p => p.Item2).ToArray();
            ConstructorInfo constructor = tType.GetConstructor(tFlag, null, parameterTypes, null);
            ParameterInfo[] parameters = constructor.GetParameters();
            object[] arguments = new object[parameters.Length];
            List<string> missing = new List<string>();
            for (var i = 0; i < parameters.Length; i++)
            {
                // Constructor parameter i is wired to input i + 1, because input 0 carries the
                // type name.
                if (!TryReadArgument(DA, i + 1, parameters[i], out arguments[i], out bool given))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The value of {parameters[i].Name} cannot be converted to {parameters[i].ParameterType.Name}.");
                    return;
                }
                // Absent values are collected rather than stopping at the first, so one warning
                // names all of them.
                if (!given) missing.Add(parameters[i].Name);
            }
            if (missing.Count > 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Give values to the inputs: " + string.Join(", ", missing) + ".");
                return;
            }

            try
            {
                // Exceptions thrown inside the constructor arrive wrapped; the handler reports the
                // inner message when there is one.
                tAgent = constructor.Invoke(arguments);
            }
            catch (TargetInvocationException ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"{tType.Name} could not be constructed: {ex.InnerException?.Message ?? ex.Message}");
                return;
            }

            DA.SetData(ipgParameterIndex, tAgent);
        }

        // A Domain or Defaults class of the plug-in, by its name or full name.
        private static Type FindMelvofenType(string typeName)
        {
            // Takes the first match in the order GetTypes returns, so if two classes share a
            // simple name, only the first can be reached by that name; the full name tells them
            // apart.
            return typeof(ConstructorClass).Assembly.GetTypes().FirstOrDefault(t =>
                t.IsClass && !t.IsAbstract && t.Namespace != null &&
                (t.Namespace.StartsWith("BellaNex.Domain") || t.Namespace.StartsWith("BellaNex.Defaults")) &&
                (t.Name == typeName || t.FullName == typeName));
        }

        // One constructor argument from its input: a list parameter takes the input's list, others its item; the values
        // are converted to the parameter's type. A units parameter left empty takes the model units; an optional one its default.
        private bool TryReadArgument(IGH_DataAccess DA, int index, ParameterInfo parameter, out object argument, out bool given)
        {
            argument = null;
            given = true;
            Type target = parameter.ParameterType;

            if (Params.Input[index].Access == GH_ParamAccess.list)
            {
                var items = new List<object>();
                // An input with no items is marked as not given, yet an empty list is still built
                // and true returned, so the caller lists it as missing rather than as a conversion
                // error.
                given = DA.GetDataList(index, items) && items.Count > 0;
                // The parameter type itself is instantiated, so it must have a parameterless
                // constructor and implement IList.
                var list = (System.Collections.IList)Activator.CreateInstance(target);
                // For a generic list the first type argument is the item type; otherwise items are
                // added unconverted as object.
                Type itemType = target.IsGenericType ? target.GetGenericArguments()[0] : typeof(object);
                foreach (object item in items)
                {
                    // One item that fails to convert fails the whole argument.
                    if (!TryConvertValue(DeconstructorClass.UnwrapGhGoo(item), itemType, out object converted)) return false;
                    list.Add(converted);
                }
                argument = list;
                return true;
            }

            object value = null;
            if (DA.GetData(index, ref value) && value != null)
            {
                return TryConvertValue(DeconstructorClass.UnwrapGhGoo(value), target, out argument);
            }

            // An empty input is filled from the model units, then from a declared default; only
            // when neither applies is it reported as missing.
            if (target == typeof(string) && parameter.Name == "units" && !string.IsNullOrEmpty(tNickname)) argument = tNickname;
            else if (parameter.HasDefaultValue) argument = parameter.DefaultValue;
            else given = false;
            return true;
        }

        private static bool TryConvertValue(object value, Type target, out object converted)
        {
            converted = value;
            // A null value, or one already of the target type, passes through unchanged.
            if (value == null || target.IsInstanceOfType(value)) return true;
            try
            {
                if (target.IsEnum)
                {
                    // Text is matched to enum names ignoring case, so "left" finds Left; numbers
                    // go through Convert.ToInt32, which rounds, so 2.7 selects the member with
                    // value 3.
                    converted = value is string text ? Enum.Parse(target, text.Trim(), true) : Enum.ToObject(target, Convert.ToInt32(value));
                    return true;
                }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                {
                    // Invariant culture makes "3.5" convert to 3.5 whatever the machine's locale.
                    converted = Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is ArgumentException || ex is OverflowException)
            {
            }
            // Reached when no conversion applies or one of the listed exceptions was thrown; a
            // false result makes SolveInstance report an error.
            converted = null;
            return false;
        }
        
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // A generic output, because the constructed object can be of any resolved type.
            ipgParameterIndex = pManager.AddGenericParameter("Construct", "C", "Constructed Agent Type", GH_ParamAccess.item);

            pManager[ipgParameterIndex].WireDisplay = GH_ParamWireDisplay.faint;
        }

        protected override Bitmap Icon => Resources.ResourceImage05;

        public override IEnumerable<string> Keywords => new[] {"Melvofen", "Constructor" };
        
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        public override Guid ComponentGuid => new("6C601DD4-10A2-4314-B999-C6A9A4012CA5");

        /// <summary>
        /// Inputs cannot be added or removed by hand; only RebuildInputs changes them, which keeps
        /// them aligned with tParamsCopy.
        /// </summary>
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
            // Every added parameter is generic, whatever side or index; TryReadArgument converts
            // the values it receives.
            return new Param_GenericObject();
        }
        
        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            return true;
        }
        
        public void VariableParameterMaintenance()
        {
            // Names and access come from tParamsCopy by position, so the input count must equal
            // its entry count; otherwise nothing is changed and a message is logged.
            if (Params.Input.Count != tParamsCopy?.Count)
                Log.Log("Number of parameters does not match!", "Maintenance Incongruence");
            else
            {
                for (var i = 0; i < Params.Input.Count; i++)
                {
                    var paramType = tParamsCopy[i].Item2;
                    var paramName = tParamsCopy[i].Item1;
                    
                    // Both the name and the nickname use the cleaned parameter name; a null result
                    // becomes an empty string.
                    var nickname = DataHandling.CleanText(paramName);

                    Params.Input[i].Name = nickname ?? "";
                    
                    Params.Input[i].NickName = nickname ?? "";
                    // Parameter types that implement IList take a list, which is what
                    // TryReadArgument checks for.
                    Params.Input[i].Access = typeof(System.Collections.IList).IsAssignableFrom(paramType) ? GH_ParamAccess.list : GH_ParamAccess.item;
                    // All inputs are optional, so empty inputs reach TryReadArgument and its
                    // fallbacks instead of halting the solution.
                    Params.Input[i].Optional = true;
                    Params.Input[i].MutableNickName = false;
                }
            }
        }

        /// <summary>
        /// Used when Construct is clicked before any type is resolved: it only triggers a solution,
        /// which resolves the type so a second click can rebuild.
        /// </summary>
        private void ExpireOnSchedule(GH_Document document)
        {
            ExpireSolution(false);
        }

        private void RebuildInputs(List<Tuple<string, Type>> inputs)
        {
            // An empty signature leaves the inputs as they are.
            if (inputs.Count == 0) return;
            
            // Every input, including the Type input, is unregistered and its wires are dropped
            // before the new set is made.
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
            
            // A copy is stored so the list SolveInstance compares against is a separate object
            // from tParams.
            tParamsCopy = ConstructorClass.DeepCopy(inputs);
            
            VariableParameterMaintenance();
            
            // The solution is expired without recomputing and the canvas is told the parameter
            // layout changed, so the new inputs appear and get solved.
            ExpireSolution(false);
            Params.OnParametersChanged();
            
            Log.Log($"Number of inputs {inputs.Count}", "Count Input Parameters");
            Log.Log($"Number of cached inputs {tParamsCopy.Count}", "Count Input Parameters");
        }

        private void ClearInputs()
        {
            for (var i = Params.Input.Count - 1; i >= 0; i--)
            {
                Params.UnregisterInputParameter(Params.Input[i], true);
            }
        }

        /// <summary>
        /// Holds the component and the signature, so the scheduled callback rebuilds from the
        /// tParams present at the click.
        /// </summary>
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
                // Inputs cannot change while a solution runs, so the rebuild is scheduled 5 ms
                // ahead and runs before the next solution.
                document.ScheduleSolution(5, tParams != null ? new ScheduleClosure { Owner = this, Inputs = tParams }.Run : ExpireOnSchedule);
            }
        }
    }
}
