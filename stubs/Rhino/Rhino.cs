// Stand-in for RhinoCommon (not served here): namespace Rhino - RhinoApp (writes to the console), RhinoDoc.ActiveDoc with its view and object tables, RhinoMath, UnitSystem; plus the namespaces Rhino.DocObjects(.Tables) and Rhino.Collections the callers import.
using System;
using System.Collections.Generic;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;

namespace Rhino
{
    public enum UnitSystem { None = 0, Millimeters = 2, Centimeters = 3, Meters = 4, Inches = 8, Feet = 9 }

    public static class RhinoApp
    {
        public static void WriteLine(string message) => Console.WriteLine(message);
    }

    public static class RhinoMath
    {
        public const double UnsetValue = -1.23432101234321e+308;
        public const double ZeroTolerance = 2.32830643653869629E-10;
        public static bool IsValidDouble(double x) => x != UnsetValue && !double.IsNaN(x) && !double.IsInfinity(x);
    }

    // The single document of this stand-in.
    public class RhinoDoc
    {
        public static RhinoDoc ActiveDoc { get; } = new RhinoDoc();

        public double ModelAbsoluteTolerance { get; } = 0.01;
        public double ModelAngleToleranceRadians { get; } = Math.PI / 180.0;
        public UnitSystem ModelUnitSystem { get; } = UnitSystem.Meters;
        public ViewTable Views { get; } = new ViewTable();
        public ObjectTable Objects { get; } = new ObjectTable();
    }
}

namespace Rhino.DocObjects.Tables
{
    public class ViewTable
    {
        public RhinoView ActiveView { get; } = new RhinoView();
        public void Redraw() { }
    }

    // The document's objects: geometry added to it (by the host, as a person draws it), found again by its id.
    public class ObjectTable
    {
        private readonly Dictionary<Guid, RhinoObject> m_objects = new Dictionary<Guid, RhinoObject>();

        public Guid Add(Rhino.Geometry.GeometryBase geometry)
        {
            var obj = new RhinoObject(geometry.Duplicate());
            m_objects[obj.Id] = obj;
            return obj.Id;
        }

        public RhinoObject FindId(Guid id) => m_objects.TryGetValue(id, out var obj) ? obj : null;
    }
}

namespace Rhino.DocObjects
{
    public class RhinoObject
    {
        internal RhinoObject(Rhino.Geometry.GeometryBase geometry) { Geometry = geometry; }
        public Guid Id { get; } = Guid.NewGuid();
        public Rhino.Geometry.GeometryBase Geometry { get; }
    }
}

namespace Rhino.Collections
{
    // Present so that `using Rhino.Collections;` resolves; no member is called.
    internal static class Point3dList { }
}
