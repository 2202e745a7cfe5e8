// Stand-in for RhinoCommon (not served here): Rhino.Geometry.RTree (a plain linear search), Ray3d, and Rhino.Geometry.Intersect (polyline/polyline intersections, ray shooting against the faces the geometry holds).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    [Serializable]
    public struct Ray3d
    {
        public Ray3d(Point3d position, Vector3d direction) { Position = position; Direction = direction; }
        public Point3d Position { get; }
        public Vector3d Direction { get; }
    }

    /// <summary>
    /// RhinoCommon's RTreeEventArgs also has a Cancel flag that stops a search early. This stub has
    /// none, so both Search methods call the callback for every matching item.
    /// </summary>
    public class RTreeEventArgs : EventArgs
    {
        public int Id { get; internal set; }
        public Sphere SearchSphere { get; set; }
    }

    // Not a tree: items are kept in a list and every search walks it.
    public class RTree
    {
        private readonly List<(BoundingBox Box, int Id)> _items = new List<(BoundingBox, int)>();
        private readonly object _lock = new object();

        public bool Insert(BoundingBox box, int elementId)
        {
            lock (_lock) _items.Add((box, elementId));
            return true;
        }

        public bool Insert(Point3d point, int elementId) => Insert(new BoundingBox(point, point), elementId);

        public bool Search(BoundingBox box, EventHandler<RTreeEventArgs> callback)
        {
            bool found = false;
            var args = new RTreeEventArgs();
            foreach (var (b, id) in Snapshot())
            {
                var s = box;
                bool hit = b.Min.X <= s.Max.X && b.Max.X >= s.Min.X && b.Min.Y <= s.Max.Y && b.Max.Y >= s.Min.Y && b.Min.Z <= s.Max.Z && b.Max.Z >= s.Min.Z;
                if (!hit) continue;
                found = true;
                args.Id = id;
                callback(this, args);
            }
            return found;
        }

        // The callback may shrink args.SearchSphere; later items are tested against the new sphere.
        public bool Search(Sphere sphere, EventHandler<RTreeEventArgs> callback)
        {
            bool found = false;
            var args = new RTreeEventArgs { SearchSphere = sphere };
            foreach (var (b, id) in Snapshot())
            {
                var s = args.SearchSphere;
                if (b.ClosestPoint(s.Center).DistanceTo(s.Center) > s.Radius) continue;
                found = true;
                args.Id = id;
                callback(this, args);
            }
            return found;
        }

        private List<(BoundingBox, int)> Snapshot() { lock (_lock) return new List<(BoundingBox, int)>(_items); }
    }
}

namespace Rhino.Geometry.Intersect
{
    public class IntersectionEvent
    {
        public bool IsPoint { get; internal set; }
        public bool IsOverlap => !IsPoint;
        /// <summary>
        /// PointA is internal here and there is no PointB. In RhinoCommon, both PointA and PointB
        /// are public.
        /// </summary>
        internal Point3d PointA { get; set; }
        public double ParameterA { get; internal set; }
        public double ParameterB { get; internal set; }
        public Interval OverlapA { get; internal set; }
    }

    public class CurveIntersections : IEnumerable<IntersectionEvent>
    {
        private readonly List<IntersectionEvent> _events;
        internal CurveIntersections(List<IntersectionEvent> events) { _events = events; }
        public int Count => _events.Count;
        public IEnumerator<IntersectionEvent> GetEnumerator() => _events.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _events.GetEnumerator();
    }

    public static class Intersection
    {
        // Segment by segment: crossings (closest approach within tolerance) become point events,
        // collinear stretches longer than the overlap tolerance become overlap events.
        public static CurveIntersections CurveCurve(Curve curveA, Curve curveB, double tolerance, double overlapTolerance)
        {
            if (curveA == null || curveB == null) return null;
            // Each curve is read only as straight segments between consecutive stored points, so
            // any curvature between them is ignored. RhinoCommon intersects the curves' exact
            // geometry.
            var a = curveA._points; var b = curveB._points;
            var events = new List<IntersectionEvent>();
            for (int i = 0; i + 1 < a.Count; i++)
                for (int j = 0; j + 1 < b.Count; j++)
                    SegmentSegment(curveA, i, curveB, j, tolerance, overlapTolerance, events);

            // the same crossing found on two neighbouring segments counts once
            var result = new List<IntersectionEvent>();
            foreach (var e in events)
            {
                if (e.IsPoint && result.Any(r => r.IsPoint && r.PointA.DistanceTo(e.PointA) <= tolerance)) continue;
                if (e.IsPoint && result.Any(r => r.IsOverlap && r.OverlapA.IncludesParameter(e.ParameterA))) continue;
                result.Add(e);
            }
            return new CurveIntersections(result);
        }

        private static void SegmentSegment(Curve ca, int i, Curve cb, int j, double tol, double overlapTol, List<IntersectionEvent> events)
        {
            Point3d p0 = ca._points[i], p1 = ca._points[i + 1], q0 = cb._points[j], q1 = cb._points[j + 1];
            Vector3d u = p1 - p0, v = q1 - q0, w = p0 - q0;
            double uu = u * u, vv = v * v, uv = u * v;
            if (uu <= 0 || vv <= 0) return;
            var lineB = new Line(q0, q1);
            var lineA = new Line(p0, p1);
            double denom = uu * vv - uv * uv;
            bool parallel = denom <= 1e-12 * uu * vv;

            if (parallel)
            {
                if (lineB.PointAt(lineB.ClosestParameter(p0)).DistanceTo(p0) > tol) return; // not on B's infinite line
                // collinear: project B's ends onto A
                double s0 = Math.Max(0, Math.Min(1, lineA.ClosestParameter(q0)));
                double s1 = Math.Max(0, Math.Min(1, lineA.ClosestParameter(q1)));
                double lo = Math.Min(s0, s1), hi = Math.Max(s0, s1);
                Point3d from = lineA.PointAt(lo), to = lineA.PointAt(hi);
                if (lineB.DistanceTo(from) > tol || lineB.DistanceTo(to) > tol) return;
                double tb0 = lineB.ClosestParameter(from);
                if (from.DistanceTo(to) > Math.Max(overlapTol, tol))
                {
                    events.Add(new IntersectionEvent
                    {
                        IsPoint = false, PointA = from,
                        ParameterA = Param(ca, i, lo), ParameterB = Param(cb, j, tb0),
                        OverlapA = new Interval(Param(ca, i, lo), Param(ca, i, hi)),
                    });
                }
                else
                {
                    events.Add(PointEvent(ca, i, lo, cb, j, Math.Max(0, Math.Min(1, tb0))));
                }
                return;
            }

            double d = u * w, e = v * w;
            double s = (uv * e - vv * d) / denom;
            double t = (uu * e - uv * d) / denom;
            s = Math.Max(0, Math.Min(1, s));
            t = Math.Max(0, Math.Min(1, (v * (lineA.PointAt(s) - q0)) / vv));
            s = Math.Max(0, Math.Min(1, (u * (lineB.PointAt(t) - p0)) / uu));
            if (lineA.PointAt(s).DistanceTo(lineB.PointAt(t)) > tol) return;
            events.Add(PointEvent(ca, i, s, cb, j, t));
        }

        private static IntersectionEvent PointEvent(Curve ca, int i, double s, Curve cb, int j, double t) => new IntersectionEvent
        {
            IsPoint = true,
            PointA = ca._points[i] + (ca._points[i + 1] - ca._points[i]) * s,
            ParameterA = Param(ca, i, s),
            ParameterB = Param(cb, j, t),
        };

        private static double Param(Curve c, int seg, double local) => c.ParameterOf(seg, local);

        // The first point where the ray hits the faces of the given geometry (reflections are not followed).
        public static Point3d[] RayShoot(Ray3d ray, IEnumerable<GeometryBase> geometry, int maxReflections)
        {
            double best = double.MaxValue;
            var dir = ray.Direction;
            if (!dir.Unitize()) return new Point3d[0];
            foreach (var g in geometry)
            {
                if (g == null) continue;
                foreach (var tri in g.Triangles())
                {
                    double t = RayTriangle(ray.Position, dir, tri[0], tri[1], tri[2]);
                    if (t > RhinoMath.ZeroTolerance * 1e3 && t < best) best = t;
                }
            }
            return best == double.MaxValue ? new Point3d[0] : new[] { ray.Position + dir * best };
        }

        // Moller-Trumbore; distance along the unit direction, or -1.
        private static double RayTriangle(Point3d o, Vector3d d, Point3d a, Point3d b, Point3d c)
        {
            Vector3d e1 = b - a, e2 = c - a;
            var p = Vector3d.CrossProduct(d, e2);
            double det = e1 * p;
            if (Math.Abs(det) < 1e-14) return -1;
            double inv = 1.0 / det;
            Vector3d s = o - a;
            double u = (s * p) * inv;
            if (u < 0 || u > 1) return -1;
            var q = Vector3d.CrossProduct(s, e1);
            double v = (d * q) * inv;
            if (v < 0 || u + v > 1) return -1;
            return (e2 * q) * inv;
        }
    }
}
