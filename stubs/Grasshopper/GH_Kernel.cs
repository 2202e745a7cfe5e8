// Stand-in for Grasshopper (not served here): Grasshopper.Kernel objects, GH_Component with its Params and IGH_DataAccess.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public enum GH_ParamAccess { item = 0, list = 1, tree = 2 }
    public enum GH_RuntimeMessageLevel { Blank = 0, Remark = 1, Warning = 10, Error = 20 }
    [Flags] public enum GH_Exposure { hidden = -1, primary = 2, secondary = 4, tertiary = 8, quarternary = 16, quinary = 32, senary = 64, septenary = 128, obscure = 65536 }
    public enum GH_ParamWireDisplay { @default = 0, faint = 1, hidden = 2 }
    public enum GH_DataMapping { None = 0, Flatten = 1, Graft = 2 }
    public enum GH_ParameterSide { Input = 0, Output = 1 }
    public enum GH_SolutionPhase { Blank = 0, Collecting = 1, Collected = 2, Computing = 3, Computed = 4, Failed = 5 }

    public interface IGH_InstanceDescription
    {
        string Name { get; set; }
        string NickName { get; set; }
        string Description { get; set; }
        Guid InstanceGuid { get; }
    }

    public interface IGH_DocumentObject : IGH_InstanceDescription
    {
        IGH_Attributes Attributes { get; set; }
        void CreateAttributes();
        GH_Document OnPingDocument();
        void ExpireSolution(bool recompute);
        void OnDisplayExpired(bool redraw);
        void RecordUndoEvent(string name);
    }

    public interface IGH_ActiveObject : IGH_DocumentObject
    {
        GH_SolutionPhase Phase { get; set; }
        void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text);
        void ClearRuntimeMessages();
        void ClearData();
        void CollectData();
        void ComputeData();
    }

    public interface IGH_PreviewObject
    {
        bool Hidden { get; set; }
        bool IsPreviewCapable { get; }
        BoundingBox ClippingBox { get; }
    }

    public interface IGH_PreviewArgs
    {
        Rhino.Display.DisplayPipeline Display { get; }
    }

    public interface IGH_Component : IGH_ActiveObject
    {
        GH_ComponentParamServer Params { get; }
    }

    public interface IGH_VariableParameterComponent { }

    public abstract class GH_DocumentObject : IGH_DocumentObject
    {
        protected IGH_Attributes m_attributes;
        internal GH_Document m_document;

        protected GH_DocumentObject(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name; NickName = nickname; Description = description; Category = category; SubCategory = subCategory;
        }

        public string Name { get; set; }
        public string NickName { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
        /// <summary>
        /// InstanceGuid is fixed at construction from Guid.NewGuid and has no setter, and Read
        /// below never restores it, so an object read back gets a new id. Grasshopper's own
        /// GH_DocumentObject also writes and reads its InstanceGuid and Description.
        /// </summary>
        public Guid InstanceGuid { get; } = Guid.NewGuid();
        public abstract Guid ComponentGuid { get; }
        public virtual GH_Exposure Exposure => GH_Exposure.primary;
        public virtual IEnumerable<string> Keywords => null;
        protected virtual Bitmap Icon => null;

        public IGH_Attributes Attributes { get => m_attributes; set => m_attributes = value; }
        public abstract void CreateAttributes();
        public virtual GH_Document OnPingDocument() => m_document;
        public virtual void ExpireSolution(bool recompute) { }
        public virtual void OnDisplayExpired(bool redraw) { }
        public void RecordUndoEvent(string name) => OnPingDocument()?.UndoUtil.RecordGenericObjectEvent(name, this);
        public virtual void AppendAdditionalMenuItems(ToolStripDropDown menu) { }

        /// <summary>
        /// Writes only Name and NickName, while Grasshopper's own Write also stores the object's
        /// InstanceGuid and Description.
        /// </summary>
        public virtual bool Write(GH_IWriter writer)
        {
            writer.SetString("Name", Name);
            writer.SetString("NickName", NickName);
            return true;
        }
        public virtual bool Read(GH_IReader reader)
        {
            string s = null;
            if (reader.TryGetString("Name", ref s)) Name = s;
            if (reader.TryGetString("NickName", ref s)) NickName = s;
            return true;
        }
        public override string ToString() => $"{GetType().Name} '{NickName}'";
    }

    public abstract class GH_ActiveObject : GH_DocumentObject, IGH_ActiveObject
    {
        private readonly List<KeyValuePair<GH_RuntimeMessageLevel, string>> m_messages = new List<KeyValuePair<GH_RuntimeMessageLevel, string>>();

        protected GH_ActiveObject(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory) { }

        public GH_SolutionPhase Phase { get; set; } = GH_SolutionPhase.Blank;
        public GH_RuntimeMessageLevel RuntimeMessageLevel => m_messages.Count == 0 ? GH_RuntimeMessageLevel.Blank : m_messages.Max(m => m.Key);
        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text)
        {
            if (!m_messages.Any(m => m.Key == level && m.Value == text)) m_messages.Add(new KeyValuePair<GH_RuntimeMessageLevel, string>(level, text));
        }
        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level) => m_messages.Where(m => m.Key == level).Select(m => m.Value).ToList();
        public virtual void ClearRuntimeMessages() => m_messages.Clear();

        public virtual void ClearData() { Phase = GH_SolutionPhase.Blank; }
        public virtual void CollectData() { }
        public virtual void ComputeData() { }

        // Expires this object and everything downstream; in a document, a new solution follows (or is queued, if one is running).
        public override void ExpireSolution(bool recompute)
        {
            ExpireDownStreamObjects();
            var doc = OnPingDocument();
            if (recompute && doc != null) doc.NewSolutionOrQueue();
        }
        internal virtual void ExpireDownStreamObjects() { ClearData(); }
    }

    public abstract class GH_Component : GH_ActiveObject, IGH_Component, IGH_PreviewObject
    {
        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
            Params = new GH_ComponentParamServer(this);
            RegisterInputParams(new GH_InputParamManager(this));
            RegisterOutputParams(new GH_OutputParamManager(this));
        }

        public GH_ComponentParamServer Params { get; }
        public string Message { get; set; }
        public bool Hidden { get; set; }
        public virtual bool IsPreviewCapable => Params.Output.Any(p => p is IGH_PreviewObject po && po.IsPreviewCapable);
        public virtual BoundingBox ClippingBox => BoundingBox.Empty;
        public virtual void DrawViewportWires(IGH_PreviewArgs args) { }
        public virtual void DrawViewportMeshes(IGH_PreviewArgs args) { }

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);
        protected virtual void BeforeSolveInstance() { }
        protected virtual void AfterSolveInstance() { }

        public override void CreateAttributes() { m_attributes = new Grasshopper.Kernel.Attributes.GH_ComponentAttributes(this); }

        public override void ClearData()
        {
            base.ClearData();
            foreach (var p in Params.Output) p.ClearData();
        }

        internal override void ExpireDownStreamObjects()
        {
            ClearData();
            foreach (var p in Params.Output) foreach (var r in p.Recipients.ToList()) ((GH_ActiveObject)GH_Document.OwnerOf(r)).ExpireDownStreamObjects();
        }

        public override void CollectData() { foreach (var p in Params.Input) p.CollectData(); }

        // One solution of this component: collect inputs, then SolveInstance once per iteration (Grasshopper's longest-list matching).
        public override void ComputeData()
        {
            ClearRuntimeMessages();
            foreach (var p in Params.Output) { p.ClearData(); p.ClearRuntimeMessages(); }
            Phase = GH_SolutionPhase.Collecting;
            CollectData();
            Phase = GH_SolutionPhase.Computing;
            BeforeSolveInstance();
            var missing = Params.Input.Where(p => !p.Optional && p.VolatileData.IsEmpty).ToList();
            foreach (var p in missing) AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Input parameter {p.NickName} failed to collect data");
            if (missing.Count == 0)
            {
                var access = new GH_DataAccess(this);
                foreach (var _ in access.Iterations())
                {
                    try { SolveInstance(access); }
                    catch (Exception ex) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Solution exception:" + ex.Message); }
                    access.Iteration++;
                }
            }
            AfterSolveInstance();
            foreach (var p in Params.Output) p.Phase = GH_SolutionPhase.Computed;
            Phase = RuntimeMessageLevel == GH_RuntimeMessageLevel.Error ? GH_SolutionPhase.Failed : GH_SolutionPhase.Computed;
        }

        public abstract class GH_ParamManager
        {
            protected readonly GH_Component m_owner;
            internal GH_ParamManager(GH_Component owner) { m_owner = owner; }
            protected abstract List<IGH_Param> List { get; }
            protected abstract bool Register(IGH_Param param);
            public int ParamCount => List.Count;
            public IGH_Param this[int index] => List[index];
            private int AddParameter(IGH_Param param, string name, string nickname, string description, GH_ParamAccess access)
            {
                param.Name = name; param.NickName = nickname; param.Description = description; param.Access = access;
                Register(param);
                return List.Count - 1;
            }
            protected int Add<T>(GH_Param<T> param, string name, string nickname, string description, GH_ParamAccess access, object[] defaults) where T : class, IGH_Goo
            {
                int index = AddParameter(param, name, nickname, description, access);
                if (defaults != null && param is GH_PersistentParam<T> pp) pp.SetPersistentData(defaults);
                return index;
            }
            public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access)
                => Add(new Param_GenericObject(), name, nickname, description, access, null);
            public int AddGeometryParameter(string name, string nickname, string description, GH_ParamAccess access)
                => Add(new Param_Geometry(), name, nickname, description, access, null);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access)
                => Add(new Param_Number(), name, nickname, description, access, null);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, double @default)
                => Add(new Param_Number(), name, nickname, description, access, new object[] { @default });
            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access, int @default)
                => Add(new Param_Integer(), name, nickname, description, access, new object[] { @default });
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access)
                => Add(new Param_String(), name, nickname, description, access, null);
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access, string @default)
                => Add(new Param_String(), name, nickname, description, access, new object[] { @default });
            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, bool @default)
                => Add(new Param_Boolean(), name, nickname, description, access, new object[] { @default });
            public int AddIntervalParameter(string name, string nickname, string description, GH_ParamAccess access)
                => Add(new Param_Interval(), name, nickname, description, access, null);
            public int AddIntervalParameter(string name, string nickname, string description, GH_ParamAccess access, Interval @default)
                => Add(new Param_Interval(), name, nickname, description, access, new object[] { @default });
            public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access)
                => Add(new Param_Point(), name, nickname, description, access, null);
            public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access, Point3d @default)
                => Add(new Param_Point(), name, nickname, description, access, new object[] { @default });
            public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access, Plane @default)
                => Add(new Param_Plane(), name, nickname, description, access, new object[] { @default });
            public int AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access)
                => Add(new Param_Curve(), name, nickname, description, access, null);
            public int AddMeshParameter(string name, string nickname, string description, GH_ParamAccess access)
                => Add(new Param_Mesh(), name, nickname, description, access, null);
            public void HideParameter(int index) { if (List[index] is IGH_PreviewObject p) p.Hidden = true; }
        }

        public class GH_InputParamManager : GH_ParamManager
        {
            internal GH_InputParamManager(GH_Component owner) : base(owner) { }
            protected override List<IGH_Param> List => m_owner.Params.Input;
            protected override bool Register(IGH_Param param) => m_owner.Params.RegisterInputParam(param);
        }

        public class GH_OutputParamManager : GH_ParamManager
        {
            internal GH_OutputParamManager(GH_Component owner) : base(owner) { }
            protected override List<IGH_Param> List => m_owner.Params.Output;
            protected override bool Register(IGH_Param param) => m_owner.Params.RegisterOutputParam(param);
        }
    }

    public class GH_ComponentParamServer : IEnumerable<IGH_Param>
    {
        internal GH_ComponentParamServer(IGH_Component owner) { Owner = owner; }
        public IGH_Component Owner { get; }
        public List<IGH_Param> Input { get; } = new List<IGH_Param>();
        public List<IGH_Param> Output { get; } = new List<IGH_Param>();

        public bool RegisterInputParam(IGH_Param param) { Attach(param); Input.Add(param); return true; }
        public bool RegisterOutputParam(IGH_Param param) { Attach(param); Output.Add(param); return true; }
        public bool UnregisterInputParameter(IGH_Param param) => UnregisterInputParameter(param, true);
        public bool UnregisterInputParameter(IGH_Param param, bool isolate) { if (isolate) param.RemoveAllSources(); return Input.Remove(param); }
        public bool UnregisterOutputParameter(IGH_Param param)
        {
            foreach (var r in param.Recipients.ToList()) r.RemoveSource(param);
            return Output.Remove(param);
        }
        public void OnParametersChanged() { }
        public IEnumerator<IGH_Param> GetEnumerator() => Input.Concat(Output).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private void Attach(IGH_Param param)
        {
            if (param is IGH_ParamInternal pi) pi.OwnerObject = Owner;
            if (param is GH_DocumentObject pd) pd.m_document = (Owner as GH_DocumentObject)?.m_document;
        }
    }

    public interface IGH_DataAccess
    {
        bool GetData<T>(int index, ref T destination);
        bool GetDataList<T>(int index, List<T> list);
        bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo;
        bool SetData(int index, object data);
        bool SetDataList(int index, IEnumerable data);
        bool SetDataTree(int index, IGH_DataTree tree);
    }

    // Iterates a component's inputs as Grasshopper does: branch by branch, and within a branch once per item of the
    // longest item-access input (shorter inputs repeat their last item); list inputs get the whole branch.
    internal class GH_DataAccess : IGH_DataAccess
    {
        private readonly GH_Component m_owner;
        private readonly IGH_Goo[] m_items;
        private readonly IList[] m_lists;
        private GH_Path m_path = new GH_Path(0);
        private int m_itemIndex, m_itemCount;

        internal GH_DataAccess(GH_Component owner)
        {
            m_owner = owner;
            m_items = new IGH_Goo[owner.Params.Input.Count];
            m_lists = new IList[owner.Params.Input.Count];
        }

        public int Iteration { get; internal set; }

        internal IEnumerable<int> Iterations()
        {
            var inputs = m_owner.Params.Input;
            var iterated = inputs.Where(p => p.Access != GH_ParamAccess.tree).ToList();
            int branchCount = iterated.Count == 0 ? 1 : Math.Max(1, iterated.Max(p => p.VolatileData.PathCount));
            var master = iterated.OrderByDescending(p => p.VolatileData.PathCount).FirstOrDefault();
            for (int b = 0; b < branchCount; b++)
            {
                m_path = master != null && master.VolatileData.PathCount > 0 ? master.VolatileData.Paths[Math.Min(b, master.VolatileData.PathCount - 1)] : new GH_Path(0);
                var branches = new IList[inputs.Count];
                for (int i = 0; i < inputs.Count; i++)
                {
                    var data = inputs[i].VolatileData;
                    branches[i] = data.PathCount == 0 ? new List<IGH_Goo>() : data.get_Branch(Math.Min(b, data.PathCount - 1));
                }
                var itemInputs = Enumerable.Range(0, inputs.Count).Where(i => inputs[i].Access == GH_ParamAccess.item).ToList();
                m_itemCount = itemInputs.Count == 0 ? 1 : itemInputs.Max(i => branches[i].Count);
                if (itemInputs.Any(i => branches[i].Count == 0 && !inputs[i].Optional)) continue;
                for (m_itemIndex = 0; m_itemIndex < Math.Max(1, m_itemCount); m_itemIndex++)
                {
                    for (int i = 0; i < inputs.Count; i++)
                    {
                        m_lists[i] = branches[i];
                        m_items[i] = branches[i].Count == 0 ? null : (IGH_Goo)branches[i][Math.Min(m_itemIndex, branches[i].Count - 1)];
                    }
                    yield return Iteration;
                }
            }
        }

        private bool Convert<T>(IGH_Goo goo, IGH_Param param, out T value)
        {
            value = default;
            if (goo == null) return false;
            if (goo is T t) { value = t; return true; }
            if (goo.CastTo(out value)) return true;
            if (GH_Convert.TryConvert(goo, out value)) return true;
            param.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Data conversion failed from {goo.TypeName} to {typeof(T).Name}");
            m_owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Input parameter {param.NickName}: data conversion failed from {goo.TypeName} to {typeof(T).Name}");
            return false;
        }

        public bool GetData<T>(int index, ref T destination)
        {
            if (index < 0 || index >= m_items.Length) return false;
            if (!Convert(m_items[index], m_owner.Params.Input[index], out T value)) return false;
            destination = value;
            return true;
        }

        public bool GetDataList<T>(int index, List<T> list)
        {
            if (index < 0 || index >= m_lists.Length || m_lists[index] == null || m_lists[index].Count == 0) return false;
            foreach (IGH_Goo goo in m_lists[index])
                if (Convert(goo, m_owner.Params.Input[index], out T value)) list.Add(value);
            return true;
        }

        public bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo
        {
            tree = new GH_Structure<T>();
            if (index < 0 || index >= m_owner.Params.Input.Count) return false;
            var data = m_owner.Params.Input[index].VolatileData;
            foreach (var path in data.Paths)
            {
                var branch = tree.EnsurePath(path);
                foreach (IGH_Goo goo in data.get_Branch(path))
                    branch.Add(goo == null ? default : Convert(goo, m_owner.Params.Input[index], out T v) ? v : default);
            }
            return true;
        }

        private IGH_ParamInternal Output(int index) => index >= 0 && index < m_owner.Params.Output.Count ? m_owner.Params.Output[index] as IGH_ParamInternal : null;

        public bool SetData(int index, object data)
        {
            var p = Output(index);
            if (p == null) return false;
            p.AppendVolatile(m_path, data);
            return true;
        }

        public bool SetDataList(int index, IEnumerable data)
        {
            var p = Output(index);
            if (p == null) return false;
            var path = m_itemCount > 1 ? m_path.AppendElement(m_itemIndex) : m_path;
            p.EnsureVolatilePath(path);
            if (data != null) foreach (var item in data) p.AppendVolatile(path, item);
            return true;
        }

        public bool SetDataTree(int index, IGH_DataTree tree)
        {
            var p = Output(index);
            if (p == null || tree == null) return false;
            foreach (var path in tree.Paths) { p.EnsureVolatilePath(path); foreach (var item in tree.Branch(path)) p.AppendVolatile(path, item); }
            return true;
        }
    }
}
