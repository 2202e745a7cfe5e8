// Stand-in for Grasshopper (not served here): parameters (IGH_Param, GH_Param<T>, GH_PersistentParam<T>, Grasshopper.Kernel.Parameters.Param_*).
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public interface IGH_Param : IGH_ActiveObject
    {
        GH_ParamAccess Access { get; set; }
        bool Optional { get; set; }
        GH_DataMapping DataMapping { get; set; }
        GH_ParamWireDisplay WireDisplay { get; set; }
        bool MutableNickName { get; set; }
        IList<IGH_Param> Sources { get; }
        IList<IGH_Param> Recipients { get; }
        int SourceCount { get; }
        void AddSource(IGH_Param source);
        void RemoveSource(IGH_Param source);
        void RemoveAllSources();
        IGH_Structure VolatileData { get; }
    }

    // What the stand-in's solution needs from any parameter, whatever its goo type.
    internal interface IGH_ParamInternal
    {
        IGH_DocumentObject OwnerObject { get; set; }
        void AppendVolatile(GH_Path path, object data);
        void EnsureVolatilePath(GH_Path path);
        void SetPersistentValues(object[] values);
    }

    public abstract class GH_Param<T> : GH_ActiveObject, IGH_Param, IGH_ParamInternal where T : class, IGH_Goo
    {
        protected GH_Structure<T> m_data = new GH_Structure<T>();
        private readonly List<IGH_Param> m_sources = new List<IGH_Param>();
        private readonly List<IGH_Param> m_recipients = new List<IGH_Param>();
        private IGH_DocumentObject m_owner;

        protected GH_Param(string name, string nickname, string description, string category, string subCategory, GH_ParamAccess access)
            : base(name, nickname, description, category, subCategory) { Access = access; }

        IGH_DocumentObject IGH_ParamInternal.OwnerObject { get => m_owner ?? this; set => m_owner = value; }
        /// <summary>
        /// This stub takes the runtime type's GUID, while each Grasshopper parameter class returns
        /// a fixed id of its own that documents use to identify the object kind.
        /// </summary>
        public override Guid ComponentGuid => GetType().GUID;
        public virtual string TypeName => typeof(T).Name;
        public GH_ParamAccess Access { get; set; }
        public bool Optional { get; set; }
        public GH_DataMapping DataMapping { get; set; }
        public GH_ParamWireDisplay WireDisplay { get; set; }
        public bool MutableNickName { get; set; } = true;
        public IList<IGH_Param> Sources => m_sources;
        public IList<IGH_Param> Recipients => m_recipients;
        public int SourceCount => m_sources.Count;
        public GH_Structure<T> VolatileData => m_data;
        IGH_Structure IGH_Param.VolatileData => m_data;

        public override GH_Document OnPingDocument() => m_owner != null && m_owner != this ? m_owner.OnPingDocument() : m_document;
        public override void CreateAttributes() { m_attributes = new GH_FloatingParamAttributes(this); }

        public void AddSource(IGH_Param source)
        {
            if (source == null || m_sources.Contains(source)) return;
            m_sources.Add(source);
            if (!source.Recipients.Contains(this)) source.Recipients.Add(this);
        }
        public void RemoveSource(IGH_Param source)
        {
            if (m_sources.Remove(source)) source.Recipients.Remove(this);
        }
        public void RemoveAllSources() { foreach (var s in m_sources.ToList()) RemoveSource(s); }

        public override void ClearData() { base.ClearData(); m_data.Clear(); }

        internal override void ExpireDownStreamObjects()
        {
            ClearData();
            if (m_owner is GH_Component c && c.Params.Input.Contains(this)) { c.ExpireDownStreamObjects(); return; }
            foreach (var r in m_recipients.ToList()) ((GH_ActiveObject)GH_Document.OwnerOf(r)).ExpireDownStreamObjects();
        }

        protected virtual T PreferredCast(object data) => GH_Convert.TryConvert(data, out T value) ? value : null;

        private T Cast(object data)
        {
            if (data == null) return null;
            if (data is T t) return t;
            var value = PreferredCast(data);
            if (value == null)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Data conversion failed from {(data as IGH_Goo)?.TypeName ?? data.GetType().Name} to {TypeName}");
            return value;
        }

        void IGH_ParamInternal.AppendVolatile(GH_Path path, object data) => m_data.Append(Cast(data), path);
        void IGH_ParamInternal.EnsureVolatilePath(GH_Path path) => m_data.EnsurePath(path);
        void IGH_ParamInternal.SetPersistentValues(object[] values) => SetPersistentValues(values);
        internal virtual void SetPersistentValues(object[] values) => throw new InvalidOperationException(GetType().Name + " keeps no persistent data.");

        protected virtual void CollectVolatileData_Custom() { }

        // An input's data: its sources' data if wired, else its own (persistent) data; then flattened/grafted as asked.
        public override void CollectData()
        {
            m_data.Clear();
            if (m_sources.Count > 0)
            {
                foreach (var source in m_sources)
                    foreach (var path in source.VolatileData.Paths)
                    {
                        var branch = m_data.EnsurePath(path);
                        foreach (var item in source.VolatileData.get_Branch(path)) branch.Add(Cast(item));
                    }
            }
            else CollectVolatileData_Custom();
            // Only Flatten and Graft are applied in this stub, while Grasshopper parameters also
            // honour their Simplify and Reverse settings when collecting data.
            if (DataMapping == GH_DataMapping.Flatten) m_data.Flatten();
            else if (DataMapping == GH_DataMapping.Graft)
            {
                var old = new GH_Structure<T>(m_data, true);
                m_data.Clear();
                foreach (var path in old.Paths) { int i = 0; foreach (var item in old[path]) m_data.Append(item, path.AppendElement(i++)); }
            }
        }

        public override void ComputeData()
        {
            ClearRuntimeMessages();
            CollectData();
            Phase = GH_SolutionPhase.Computed;
        }
    }

    public abstract class GH_PersistentParam<T> : GH_Param<T> where T : class, IGH_Goo
    {
        protected GH_PersistentParam(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory, GH_ParamAccess.item) { }

        public GH_Structure<T> PersistentData { get; } = new GH_Structure<T>();

        public void SetPersistentData(params object[] values) => SetPersistentValues(values);
        public void SetPersistentData(GH_Structure<T> data)
        {
            PersistentData.Clear();
            foreach (var path in data.Paths) PersistentData.AppendRange(data[path], path);
        }
        internal override void SetPersistentValues(object[] values)
        {
            PersistentData.Clear();
            foreach (var v in values ?? new object[] { null }) PersistentData.Append(v == null ? null : v as T ?? PreferredCast(v), new GH_Path(0));
        }
        protected override void CollectVolatileData_Custom()
        {
            foreach (var path in PersistentData.Paths) m_data.AppendRange(PersistentData[path].Select(x => x == null ? null : (T)x.Duplicate()), path);
        }
    }

    public abstract class GH_PersistentGeometryParam<T> : GH_PersistentParam<T>, IGH_PreviewObject where T : class, IGH_GeometricGoo
    {
        protected GH_PersistentGeometryParam(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory) { }
        public bool Hidden { get; set; }
        public bool IsPreviewCapable => true;
        /// <summary>
        /// Always empty in this stub, whereas Grasshopper returns a box enclosing the geometry the
        /// parameter previews.
        /// </summary>
        public BoundingBox ClippingBox => BoundingBox.Empty;
    }
}

namespace Grasshopper.Kernel.Parameters
{
    public class Param_GenericObject : GH_PersistentParam<IGH_Goo>
    {
        public Param_GenericObject() : base("Data", "D", "Contains a collection of generic data", "Params", "Primitive") { }
    }

    public class Param_Number : GH_PersistentParam<GH_Number>
    {
        public Param_Number() : base("Number", "Num", "Contains a collection of floating point numbers", "Params", "Primitive") { }
    }

    public class Param_Integer : GH_PersistentParam<GH_Integer>
    {
        public Param_Integer() : base("Integer", "Int", "Contains a collection of integer numbers", "Params", "Primitive") { }
    }

    public class Param_String : GH_PersistentParam<GH_String>
    {
        public Param_String() : base("Text", "Txt", "Contains a collection of text fragments", "Params", "Primitive") { }
    }

    public class Param_Boolean : GH_PersistentParam<GH_Boolean>
    {
        public Param_Boolean() : base("Boolean", "Bool", "Contains a collection of boolean values", "Params", "Primitive") { }
    }

    public class Param_Interval : GH_PersistentParam<GH_Interval>
    {
        public Param_Interval() : base("Domain", "Dom", "Contains a collection of numeric domains", "Params", "Primitive") { }
    }

    public class Param_Plane : GH_PersistentParam<GH_Plane>
    {
        public Param_Plane() : base("Plane", "Pln", "Contains a collection of planes", "Params", "Geometry") { }
    }

    public class Param_Point : GH_PersistentGeometryParam<GH_Point>
    {
        public Param_Point() : base("Point", "Pt", "Contains a collection of points", "Params", "Geometry") { }
    }

    public class Param_Curve : GH_PersistentGeometryParam<GH_Curve>
    {
        public Param_Curve() : base("Curve", "Crv", "Contains a collection of generic curves", "Params", "Geometry") { }
    }

    public class Param_Mesh : GH_PersistentGeometryParam<GH_Mesh>
    {
        public Param_Mesh() : base("Mesh", "Mesh", "Contains a collection of polygon meshes", "Params", "Geometry") { }
    }

    public class Param_Geometry : GH_PersistentGeometryParam<IGH_GeometricGoo>
    {
        public Param_Geometry() : base("Geometry", "Geo", "Contains a collection of generic geometry", "Params", "Geometry") { }
    }
}
