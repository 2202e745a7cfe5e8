/*
 * Scans the Grasshopper document for parameters whose own, unwired data references Rhino document
 * objects, and when the toggle is true it replaces that data with standalone copies. SolveInstance
 * collects matching floating parameters and component inputs and pairs each with its goo type in a
 * ParamBinding. It then hands the list to ScheduleInternalization, which registers
 * BindingSolutionScheduler.ApplyBindings with the document's scheduler. That callback runs
 * SetValueGlobally per binding, which records undo, resets or rebuilds the parameter's persistent
 * data and wraps it in a new group. Much Grasshopper access here goes through reflection:
 * GH_AbstractReferenceGoo, VolatileData.AllData, PreferredCast and SetPersistentData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

using BellaNex.Infrastructure.Grasshopper;
using BellaNex.Properties;
using BellaNex.Defaults.Common;


namespace BellaNex.Components.Common
{
    public partial class GlobalInternalization : Melvofen_ComponentTemplate
    {
        /// <summary>
        /// Set by RegisterInputParams from the index AddBooleanParameter returns; SolveInstance
        /// reads the toggle through it.
        /// </summary>
        private int _inputToggleIndex;        // Index for toggle internalization active input

        /// <summary>
        /// Set by ScheduleInternalization and cleared in the finally block of ApplyBindings, so an
        /// exception while applying bindings does not block later scheduling.
        /// </summary>
        private bool _scheduled;           // indicates: if a document update has been scheduled, to avoid and infinitive loop of updates

        /// <summary>
        /// Looks up GH_AbstractReferenceGoo and its static IsReferencedData(IGH_Goo) by reflection;
        /// yields false when the type or method is absent or the call does not return a bool.
        /// </summary>
        private bool IsReferencedData(IGH_Goo goo)
        {
            Type type = this.GetAbstractReferenceGooType();
            MethodInfo isReferencedData = type != null ? type.GetMethod("IsReferencedData", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static, null, new Type[] { typeof(IGH_Goo) }, null) : null;
            bool isAvail = (isReferencedData != null ? isReferencedData.Invoke(null, new object[] { goo }) : null) is bool b ? b : false;
            return isAvail;
        }
        
        public GlobalInternalization() : base("KDSGlobalInternalization", "KGlbInt", "Convert all referenced geometry into standalone internalized geometry inside the document.", Melvofen_GlobalParams.Melvofen_Category, Melvofen_GlobalParams.Melvofen_SubCategory_3)
        {
            InitializeComponentState(false, false);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Defaults to false, so a newly placed component does nothing until the toggle is set
            // true.
            _inputToggleIndex = pManager.AddBooleanParameter("Toggle", "Toggle", "Start Refenced Data internalization (Always internalization after solver). Default: False.", GH_ParamAccess.item, false);
            pManager[_inputToggleIndex].WireDisplay = GH_ParamWireDisplay.faint;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }

        protected override void BeforeSolveInstance()
        {
            base.PrepareBeforeSolveInstance(true);

            Log.Write("GlobalInternalization", "BeforeSolveInstance");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            bool toggle = false;
            // A missing or false toggle ends the solve silently, with no runtime message.
            if (!DA.GetData(_inputToggleIndex, ref toggle)) return;
            if (!toggle) return;

            // OnPingDocument gives null when the component is not placed in a document.
            GH_Document doc = OnPingDocument();
            if (doc == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No document found");
                return;
            }

            // the document's parameters holding referenced data of their own: floating parameters and component inputs
            List<IGH_Param> referencedParams = new List<IGH_Param>();
            // Floating parameters are tested and then skipped; for components only the inputs are
            // tested, outputs are not examined.
            foreach (IGH_DocumentObject obj in doc.Objects)
            {
                if (obj is IGH_Param param)
                {
                    if (HoldsReferencedData(param)) referencedParams.Add(param);
                    continue;
                }

                if (obj is GH_Component component)
                {
                    foreach (IGH_Param input in component.Params.Input)
                    {
                        if (HoldsReferencedData(input)) referencedParams.Add(input);
                    }
                }
            }

            // A parameter whose type does not derive from GH_Param<T> becomes a warning instead of
            // a binding.
            List<ParamBinding> bindings = new List<ParamBinding>();
            foreach (IGH_Param param in referencedParams)
            {
                if (TrySetValueInternally(param, out ParamBinding binding, out string message)) bindings.Add(binding);
                else AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, message);
            }

            // The remark is added even when the count is zero, in which case nothing is scheduled.
            AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, bindings.Count + " parameter(s) holding referenced data to internalize.");
            // The edits run in the callback that ScheduleSolution invokes later, not while this
            // solution is still running.
            if (bindings.Count > 0) ScheduleInternalization(doc, bindings);
        }

        // A parameter holds referenced data when its own (unwired) data references document objects.
        private bool HoldsReferencedData(IGH_Param param)
        {
            // Wired parameters are excluded since their data comes from sources rather than being
            // their own.
            if (param.SourceCount > 0) return false;
            // Reads the volatile data from the last solution through GetParameterGooValues.
            foreach (IGH_Goo goo in this.GetParameterGooValues(param))
            {
                // Geometry is tested via IsReferencedGeometry; any other goo via the reflective
                // GH_AbstractReferenceGoo check.
                if ((goo is IGH_GeometricGoo geometricGoo && geometricGoo.IsReferencedGeometry) || IsReferencedData(goo)) return true;
            }
            return false;
        }

        // The goo type T of a parameter type deriving from GH_Param<T> (e.g. Param_Curve -> GH_Curve).
        private Type GetGooType(Type paramType)
        {
            // Walks the base-type chain; returns null when no GH_Param<> appears in it.
            for (Type type = paramType; type != null; type = type.BaseType)
            {
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(GH_Param<>)) return type.GetGenericArguments()[0];
            }
            return null;
        }

        protected override void AfterSolveInstance()
        {
            Log.Write("GlobalInternalization", "Beware!");

            base.AfterSolveInstance();
        }

        public override IEnumerable<string> Keywords => new[] { "Refresh" };

        public override GH_Exposure Exposure => GH_Exposure.hidden;

        protected override Bitmap Icon => Resources.ResourceImage57;

        public override Guid ComponentGuid => new Guid("3576d436-f507-44b7-851c-6f03872e783f");

        /// <summary>
        /// Holds a parameter with the goo type that GetGooType resolved for it; ParamType is that
        /// goo type, not the parameter's own type.
        /// </summary>
        private class ParamBinding
        {
            internal ParamBinding(IGH_Param param, Type paramType)
            {
                this._param = param;
                this._paramType = paramType;
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly IGH_Param _param;

            internal IGH_Param Param => this._param;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly Type _paramType;

            internal Type ParamType => this._paramType;
        }

        /// <summary>
        /// On failure validInput stays null and the message names the parameter by its NickName.
        /// </summary>
        private bool TrySetValueInternally(IGH_Param param, out ParamBinding validInput, out string validationMessage)
        {
            validationMessage = string.Empty;
            validInput = null;
            Type gooType = this.GetGooType(param.GetType());
            if (gooType == null)
            {
                validationMessage = "Unable to resolve the datatype tree of the field <" + param.NickName + ">";
                return false;
            }

            validInput = new ParamBinding(param, gooType);
            return true;
        }

        private void ScheduleInternalization(GH_Document doc, List<ParamBinding> bindings)
        {
            // The scheduler is built before the flag check; when a run is already pending, this
            // instance and its bindings are dropped and the pending callback keeps the bindings it
            // was given.
            BindingSolutionScheduler scheduler = new BindingSolutionScheduler();
            scheduler.Bindings = bindings;
            scheduler.Owner = this;

            if (_scheduled)
            {
                return;
            }

            _scheduled = true;
            // Asks the document to run ApplyBindings after a 1 millisecond delay.
            doc.ScheduleSolution(1, new GH_Document.GH_ScheduleDelegate(scheduler.ApplyBindings));
        }

        private sealed class BindingSolutionScheduler
        {
            public List<ParamBinding> Bindings;

            public GlobalInternalization Owner;

            /// <summary>
            /// Applies bindings in list order; an exception stops the remaining ones, but the
            /// finally block still clears the owner's flag.
            /// </summary>
            internal void ApplyBindings(GH_Document doc)
            {
                try
                {
                    List<ParamBinding> validGooDataTree = this.Bindings;
                    int index = 0;
                    int count = validGooDataTree.Count;
                    while (index < count)
                    {
                        ParamBinding item = validGooDataTree[index];
                        this.Owner.SetValueGlobally(doc, item);

                        index += 1;
                    }
                }
                finally
                {
                    Owner._scheduled = false;
                }
            }
        }

        private void SetValueGlobally(GH_Document doc, ParamBinding item)
        {
            // The undo record is taken before any change so the parameter's prior state can be
            // restored.
            IGH_Param obj = item.Param;

            // stage 1: create undo record
            doc.UndoUtil.RecordGenericObjectEvent("Internalizer", obj);

            // When CheckParamType finds a two-argument ExpireSolution, the parameter is reset in
            // place and only grouped, skipping the rebuild below.
            if (CheckParamType(obj))
            {
                this.CreateGroup(doc, obj);
                return;
            }

            // get method
            if (!this.TryGetRuntimeMessages(obj, item.ParamType, out object resultList, out string text))
            {
                Rhino.RhinoApp.WriteLine("error: " + text);
                return;
            }

            // Picks the SetPersistentData overload that accepts the built structure's type.
            MethodInfo? method = this.ResolveSetMethod(obj.GetType(), resultList.GetType());
            if (method == null)
            {
                Rhino.RhinoApp.WriteLine("warning: add value function of " + obj.NickName + " cannot find");
                return;
            }

            // Detaches any sources wired since the scan so the parameter uses the persistent data
            // set next.
            obj.RemoveAllSources();
            
            // stage 2: expires the old solution, load new data
            method.Invoke(obj, new object[] { resultList });
            ((IGH_ActiveObject)obj).ClearData();

            // stage 3: create group for better visualizing
            this.CreateGroup(doc, obj);
        }

        private bool CheckParamType(IGH_Param param)
        {
            // Searches up the type chain for a declared ExpireSolution taking exactly two
            // arguments; without one the caller takes the rebuild path.
            MethodInfo? method = this.FindMethod(param.GetType(), 2, "ExpireSolution");
            if (method == null)
            {
                return false;
            }

            // The found method gets null and EventArgs.Empty, then the public
            // ExpireSolution(false) expires the parameter without starting a new solution.
            method.Invoke(param, new object[] { null, EventArgs.Empty });
            param.ExpireSolution(false);
            ((IGH_ActiveObject)param).ClearData();
            this.ResetPersistentData(param);
            return true;
        }

        /// <summary>
        /// Passes each non-null goo that the reflective check reports as referenced to
        /// MarkAsInternalized, then invokes a parameterless ClearData from the type chain when one
        /// exists.
        /// </summary>
        private void ResetPersistentData(IGH_Param param)
        {
            foreach (IGH_Goo dataValue in this.GetParameterGooValues(param))
            {
                if (dataValue is null)
                {
                    continue;
                }

                if (IsReferencedData(dataValue))
                {
                    this.MarkAsInternalized(dataValue);
                }
            }

            MethodInfo? clearData = this.FindMethod(param.GetType(), 0, "ClearData");
            if (clearData != null)
            {
                clearData.Invoke(param, null);
            }
        }


        /// <summary>
        /// Lazily reads the VolatileData property found up the type chain, calls its AllData(true)
        /// and yields only the IGH_Goo items; a missing property, method or enumerable yields
        /// nothing.
        /// </summary>
        private IEnumerable<IGH_Goo> GetParameterGooValues(IGH_Param param)
        {
            PropertyInfo? iGoo = this.FindProperty(param.GetType(), "VolatileData");
            object? IGoo = iGoo?.GetValue(param);
            if (IGoo == null)
            {
                yield break;
            }

            MethodInfo? add = IGoo.GetType().GetMethod("AllData", new Type[] { typeof(bool) });
            if (add == null)
            {
                yield break;
            }

            object? allData = add.Invoke(IGoo, new object[] { true });

            IEnumerable? numVolatileData = allData as IEnumerable;
            if (numVolatileData == null)
            {
                yield break;
            }

            foreach (object item in numVolatileData)
            {
                var allDataCandidate = item as IGH_Goo;
                if (allDataCandidate != null)
                {
                    yield return allDataCandidate;
                }
            }
        }

        /// <summary>
        /// Resolves GH_AbstractReferenceGoo and invokes its static IsReferencedData on the goo,
        /// returning quietly when either cannot be found.
        /// </summary>
        private void MarkAsInternalized(IGH_Goo goo)
        {
            Type? type = this.GetAbstractReferenceGooType();
            if (type == null)
            {
                return;
            }

            MethodInfo? isReferencedData = type.GetMethod("IsReferencedData", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static, null, new Type[] { typeof(IGH_Goo) }, null);
            if (isReferencedData == null)
            {
                return;
            }

            isReferencedData.Invoke(null, new object[] { goo });
        }

        private Type GetAbstractReferenceGooType()
        {
            // Looked up by full name in the assembly that defines IGH_Goo; null when that assembly
            // has no such type.
            return typeof(IGH_Goo).Assembly.GetType("Grasshopper.Kernel.Types.GH_AbstractReferenceGoo");
        }

        /// <summary>
        /// Uses DeclaredOnly and steps to BaseType, so the most derived level with a match wins;
        /// within a level, names are tried in the given order and the first method with the right
        /// argument count is returned.
        /// </summary>
        private MethodInfo FindMethod(Type type, int parameterCount, params string[] names)
        {
            for (; type != null; type = type.BaseType)
            {
                foreach (string name in names)
                {
                    MethodInfo[] methods = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                    foreach (MethodInfo method in methods)
                    {
                        if (method.Name != name)
                        {
                            continue;
                        }

                        if (method.GetParameters().Length == parameterCount)
                        {
                            return method;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same walk as FindMethod: the first declared property with the name, starting at the most
        /// derived type.
        /// </summary>
        private PropertyInfo FindProperty(Type type, string name)
        {
            while (type != null)
            {
                PropertyInfo property = type.GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null)
                {
                    return property;
                }

                type = type.BaseType;
            }

            return null;
        }

        /// <summary>
        /// Creates GH_Structure&lt;gooType&gt; by reflection and copies every item of VolatileData
        /// under its original path, keeping the tree layout; the first item that cannot be
        /// converted aborts the whole build.
        /// </summary>
        private bool TryGetRuntimeMessages(IGH_Param param, Type gooType, out object result, out string errorMessage)
        {
            errorMessage = string.Empty;
            Type structureType = typeof(GH_Structure<>).MakeGenericType(gooType);
            result = Activator.CreateInstance(structureType);
            MethodInfo append = structureType.GetMethod("Append", new Type[] { gooType, typeof(GH_Path) });
            if (append == null)
            {
                errorMessage = "Unable to find the append function of <" + param.NickName + ">";
                return false;
            }

            foreach (GH_Path path in param.VolatileData.Paths)
            {
                foreach (object item in param.VolatileData.get_Branch(path))
                {
                    object value = this.ImportReferencedGooIfNecessary(item);
                    // Copies that are not already of the goo type go through the parameter's
                    // PreferredCast.
                    if (value != null && !gooType.IsInstanceOfType(value))
                    {
                        value = this.CastToParamType(param, value);
                    }

                    // A null copy or a failed cast counts as a conversion failure for the whole
                    // parameter.
                    if (value == null || !gooType.IsInstanceOfType(value))
                    {
                        errorMessage = "Unable to convert the data of <" + param.NickName + ">";
                        return false;
                    }

                    append.Invoke(result, new object[] { value, path });
                }
            }

            return true;
        }

        // Returns an internalized copy of the item: referenced geometry is loaded and detached from the document,
        // other goo is duplicated and anything else is passed through unchanged.
        private object ImportReferencedGooIfNecessary(object item)
        {
            // The geometric case is tested first because geometric goo is also IGH_Goo and would
            // otherwise just be duplicated.
            if (item is IGH_GeometricGoo geoLike)
            {
                if (geoLike.IsReferencedGeometry)
                {
                    // LoadGeometry fills the goo from its referenced Rhino object before the copy
                    // is taken.
                    geoLike.LoadGeometry();
                    return this.ExtractInlineGeometry(geoLike);
                }

                return geoLike.Duplicate();
            }

            if (item is IGH_Goo goo)
            {
                return goo.Duplicate();
            }

            return item;
        }

        /// <summary>
        /// Copies the loaded geometry into fresh goo and sets its ReferenceID to Guid.Empty so it
        /// no longer points at a document object; when GH_Convert yields no goo, it falls back to
        /// DuplicateGeometry, which may return null.
        /// </summary>
        private object ExtractInlineGeometry(IGH_GeometricGoo goo)
        {
            GeometryBase sourceGeometryBase = GH_Convert.ToGeometryBase(goo);
            GeometryBase duplicated = sourceGeometryBase != null ? sourceGeometryBase.Duplicate() : null;

            IGH_GeometricGoo internalized = GH_Convert.ToGeometricGoo(duplicated);

            if (internalized != null)
            {
                internalized.ReferenceID = Guid.Empty;
                return internalized;
            }

            IGH_GeometricGoo duplicateGeometricGoo = goo.DuplicateGeometry();
            if (duplicateGeometricGoo is not null)
            {
                duplicateGeometricGoo.ReferenceID = Guid.Empty;
            }

            return duplicateGeometricGoo;
        }

        private object CastToParamType(IGH_Param param, object value)
        {
            // PreferredCast(object) is looked up public or non-public; without it the result is
            // null, which the caller reports as a conversion failure.
            MethodInfo cast = param.GetType().GetMethod("PreferredCast", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { typeof(object) }, null);
            return cast != null ? cast.Invoke(param, new object[] { value }) : null;
        }

        private MethodInfo ResolveSetMethod(Type paramType, Type valueType)
        {
            // Only public instance methods are scanned; the first single-argument
            // SetPersistentData whose parameter type accepts the value type is used.
            MethodInfo[] methods = paramType.GetMethods(BindingFlags.Public | BindingFlags.Instance);
            foreach (MethodInfo method in methods)
            {
                if (method.Name != "SetPersistentData")
                {
                    continue;
                }

                ParameterInfo[] parameters = method.GetParameters();
                if (parameters.Length != 1)
                {
                    continue;
                }

                if (parameters[0].ParameterType.IsAssignableFrom(valueType))
                {
                    return method;
                }
            }

            return null;
        }

        /// <summary>
        /// Each call makes a separate group holding only this object, so internalizing three
        /// parameters yields three groups; the add is recorded for undo before the group is
        /// inserted.
        /// </summary>
        private void CreateGroup(GH_Document doc, IGH_DocumentObject obj)
        {
            GH_Group newGroup = new GH_Group();
            doc.UndoUtil.RecordAddObjectEvent("Internalizer", newGroup);
            newGroup.NickName = "Internalized";
            newGroup.Name = "Internalized Data";
            newGroup.CreateAttributes();
            newGroup.AddObject(obj.InstanceGuid);
            newGroup.Colour = Color.LightBlue;

            doc.AddObject(newGroup, false, -1);
        }
    }
}
