// Stand-in for Grasshopper (not served here): Grasshopper.Kernel.Types (IGH_Goo, GH_Goo<T>, the goo types) and GH_Convert.
using System;
using System.Globalization;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Types
{
    public interface IGH_Goo
    {
        string TypeName { get; }
        IGH_Goo Duplicate();
        bool CastFrom(object source);
        bool CastTo<Q>(out Q target);
        object ScriptVariable();
    }

    public interface IGH_GeometricGoo : IGH_Goo
    {
        Guid ReferenceID { get; set; }
        bool IsReferencedGeometry { get; }
        bool LoadGeometry();
        IGH_GeometricGoo DuplicateGeometry();
    }

    public abstract class GH_Goo<T> : IGH_Goo
    {
        protected T m_value;
        protected GH_Goo() { }
        protected GH_Goo(T value) { m_value = value; }
        /// <summary>
        /// Read-only in this stub, while the Value property of a Grasshopper goo also has a setter.
        /// </summary>
        public virtual T Value => m_value;
        /// <summary>
        /// Gives the CLR name of the wrapped type, such as Double or Int32, where Grasshopper's goo
        /// types report names of their own, such as Number or Integer; the conversion error text
        /// written by GH_Param shows this name.
        /// </summary>
        public virtual string TypeName => typeof(T).Name;
        public abstract IGH_Goo Duplicate();
        public virtual object ScriptVariable() => m_value;
        public virtual bool CastFrom(object source)
        {
            if (GH_Convert.TryConvert(GH_Convert.Unwrap(source), out T value)) { m_value = value; return true; }
            return false;
        }
        public virtual bool CastTo<Q>(out Q target) => GH_Convert.TryConvert(m_value, out target);
        public override string ToString() => m_value == null ? "Null" : Convert.ToString(m_value, CultureInfo.InvariantCulture);
    }

    public abstract class GH_GeometricGoo<T> : GH_Goo<T>, IGH_GeometricGoo
    {
        protected GH_GeometricGoo() { }
        protected GH_GeometricGoo(T value) : base(value) { }
        public Guid ReferenceID { get; set; }
        public bool IsReferencedGeometry => ReferenceID != Guid.Empty;
        // Referenced geometry is (re)loaded from the Rhino document's object of that id.
        public bool LoadGeometry()
        {
            if (!IsReferencedGeometry) return true;
            var geometry = Rhino.RhinoDoc.ActiveDoc.Objects.FindId(ReferenceID)?.Geometry;
            if (geometry == null || !GH_Convert.TryConvert(geometry is Point p ? (object)p.Location : geometry.Duplicate(), out T value)) return false;
            m_value = value;
            return true;
        }
        public IGH_GeometricGoo DuplicateGeometry() => (IGH_GeometricGoo)Duplicate();
    }

    public class GH_ObjectWrapper : GH_Goo<object>
    {
        public GH_ObjectWrapper(object value) : base(value) { }
        public override string TypeName => m_value == null ? "Null" : m_value.GetType().Name;
        public override IGH_Goo Duplicate() => new GH_ObjectWrapper(m_value);
        public override bool CastFrom(object source) { m_value = GH_Convert.Unwrap(source); return true; }
        public override string ToString() => m_value == null ? "Null" : m_value.ToString();
    }

    public class GH_Number : GH_Goo<double>
    {
        public GH_Number() { }
        public GH_Number(double value) : base(value) { }
        public override IGH_Goo Duplicate() => new GH_Number(m_value);
    }

    public class GH_Integer : GH_Goo<int>
    {
        public GH_Integer() { }
        public GH_Integer(int value) : base(value) { }
        public override IGH_Goo Duplicate() => new GH_Integer(m_value);
    }

    public class GH_String : GH_Goo<string>
    {
        public GH_String() { }
        public GH_String(string value) : base(value) { }
        public override IGH_Goo Duplicate() => new GH_String(m_value);
        public override string ToString() => m_value;
    }

    public class GH_Boolean : GH_Goo<bool>
    {
        public GH_Boolean() { }
        public GH_Boolean(bool value) : base(value) { }
        public override IGH_Goo Duplicate() => new GH_Boolean(m_value);
        public override string ToString() => m_value ? "True" : "False";
    }

    public class GH_Interval : GH_Goo<Interval>
    {
        public GH_Interval() { }
        public GH_Interval(Interval value) : base(value) { }
        public override IGH_Goo Duplicate() => new GH_Interval(m_value);
    }

    public class GH_Plane : GH_Goo<Plane>
    {
        public GH_Plane() { }
        public GH_Plane(Plane value) : base(value) { }
        public override IGH_Goo Duplicate() => new GH_Plane(m_value);
    }

    public class GH_Point : GH_GeometricGoo<Point3d>
    {
        public GH_Point() { }
        public GH_Point(Point3d value) : base(value) { }
        public override IGH_Goo Duplicate() => new GH_Point(m_value) { ReferenceID = ReferenceID };
    }

    public class GH_Curve : GH_GeometricGoo<Curve>
    {
        public GH_Curve() { }
        public GH_Curve(Curve value) : base(value) { }
        public override IGH_Goo Duplicate() => new GH_Curve((Curve)m_value?.Duplicate()) { ReferenceID = ReferenceID };
    }

    public class GH_Mesh : GH_GeometricGoo<Mesh>
    {
        public GH_Mesh() { }
        public GH_Mesh(Mesh value) : base(value) { }
        public override IGH_Goo Duplicate() => new GH_Mesh((Mesh)m_value?.Duplicate()) { ReferenceID = ReferenceID };
    }

    public class GH_Brep : GH_GeometricGoo<Brep>
    {
        public GH_Brep(Brep value) : base(value) { }
        public override IGH_Goo Duplicate() => new GH_Brep((Brep)m_value?.Duplicate()) { ReferenceID = ReferenceID };
    }

    // Geometry of any kind (what Param_Geometry holds when the value is no point/curve/mesh/brep).
    public class GH_GeometryGoo : GH_GeometricGoo<GeometryBase>
    {
        public GH_GeometryGoo(GeometryBase value) : base(value) { }
        public override IGH_Goo Duplicate() => new GH_GeometryGoo(m_value?.Duplicate()) { ReferenceID = ReferenceID };
    }
}

namespace Grasshopper.Kernel
{
    public static class GH_Convert
    {
        public static GeometryBase ToGeometryBase(object data) => Unwrap(data) as GeometryBase;

        public static IGH_GeometricGoo ToGeometricGoo(object data)
        {
            // Only points, curves, meshes, breps and other GeometryBase values are wrapped in this
            // stub, so a Line, Circle, Arc or Box gives null, whereas Grasshopper wraps each of
            // these in its own goo type.
            switch (Unwrap(data))
            {
                case Point3d p: return new GH_Point(p);
                case Curve c: return new GH_Curve(c);
                case Mesh m: return new GH_Mesh(m);
                case Brep b: return new GH_Brep(b);
                case GeometryBase g: return new GH_GeometryGoo(g);
                default: return null;
            }
        }

        // Wraps a plain value into the goo Grasshopper would make of it (a generic parameter's output).
        public static IGH_Goo ToGoo(object data)
        {
            switch (data)
            {
                case null: return null;
                case IGH_Goo goo: return goo;
                case double d: return new GH_Number(d);
                case float f: return new GH_Number(f);
                case int i: return new GH_Integer(i);
                case string s: return new GH_String(s);
                case bool b: return new GH_Boolean(b);
                case Interval iv: return new GH_Interval(iv);
                case Plane pl: return new GH_Plane(pl);
                default: return (IGH_Goo)ToGeometricGoo(data) ?? new GH_ObjectWrapper(data);
            }
        }

        internal static object Unwrap(object data) => data is IGH_Goo goo ? goo.ScriptVariable() : data;

        // The conversions Grasshopper makes between plain values (number <-> integer <-> text <-> boolean, number -> domain...).
        internal static bool TryConvert<Q>(object value, out Q target)
        {
            target = default;
            value = Unwrap(value);
            if (value is Q q) { target = q; return true; }
            if (value == null) return false;
            object result = null;
            var t = typeof(Q);
            var ci = CultureInfo.InvariantCulture;
            if (t == typeof(double))
            {
                if (value is IConvertible && !(value is string)) { try { result = Convert.ToDouble(value, ci); } catch { } }
                else if (value is string s && (double.TryParse(s, NumberStyles.Float, ci, out var d) || double.TryParse(s, out d))) result = d;
            }
            else if (t == typeof(int))
            {
                if (value is IConvertible && !(value is string)) { try { result = Convert.ToInt32(value, ci); } catch { } }
                else if (value is string s)
                {
                    if (int.TryParse(s, NumberStyles.Integer, ci, out var i)) result = i;
                    else if (double.TryParse(s, NumberStyles.Float, ci, out var d)) result = (int)Math.Round(d);
                }
            }
            else if (t == typeof(bool))
            {
                if (value is string s)
                {
                    s = s.Trim().ToLowerInvariant();
                    if (s == "true" || s == "yes" || s == "1") result = true;
                    else if (s == "false" || s == "no" || s == "0") result = false;
                }
                else if (value is IConvertible) { try { result = Convert.ToDouble(value, ci) != 0.0; } catch { } }
            }
            else if (t == typeof(string))
                result = Convert.ToString(value, ci);
            else if (t == typeof(Interval))
            {
                if (value is IConvertible && !(value is string)) { try { result = new Interval(0.0, Convert.ToDouble(value, ci)); } catch { } }
            }
            else if (typeof(IGH_Goo).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface)
            {
                var goo = (IGH_Goo)Activator.CreateInstance(t);
                if (goo.CastFrom(value)) result = goo;
            }
            else if (t == typeof(IGH_Goo) || t == typeof(IGH_GeometricGoo))
                result = t == typeof(IGH_Goo) ? ToGoo(value) : ToGeometricGoo(value);
            if (result is Q r) { target = r; return true; }
            return false;
        }
    }
}
