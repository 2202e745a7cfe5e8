// Stand-in for RhinoCommon (not served here): Rhino.Geometry base geometry, curves (all held as polylines), polyline, point, point cloud, and plain Brep/Surface/Extrusion/SubD holders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public enum PointContainment { Unset, Inside, Outside, Coincident }
    public enum CurveOffsetCornerStyle { Sharp = 1 }
    public enum Continuity { C1_continuous = 2 }

    [Serializable]
    public abstract class GeometryBase : IDisposable
    {
        /// <summary>
        /// Every geometry counts as valid here unless a subclass overrides this, whereas
        /// RhinoCommon has the native object check the geometry.
        /// </summary>
        public virtual bool IsValid => true;
        public abstract bool Transform(Transform xform);
        public abstract BoundingBox GetBoundingBox(bool accurate);
        public abstract GeometryBase Duplicate();
        /// <summary>
        /// Dispose does nothing here because these objects hold only managed lists, whereas
        /// RhinoCommon's Dispose frees the native object behind the geometry.
        /// </summary>
        public void Dispose() { }

        public static bool GeometryEquals(GeometryBase first, GeometryBase second)
        {
            if (ReferenceEquals(first, second)) return true;
            if (first == null || second == null || first.GetType() != second.GetType()) return false;
            return first.GeometryKey().SequenceEqual(second.GeometryKey());
        }

        // The coordinates that define the geometry; used by GeometryEquals.
        internal abstract IEnumerable<double> GeometryKey();

        // The triangles of the faces the geometry holds; used by Intersection.RayShoot.
        internal virtual IEnumerable<Point3d[]> Triangles() => Enumerable.Empty<Point3d[]>();
    }

    // A curve here is a polyline under the hood: a list of vertices, each with its parameter
    // (linear in between).
    [Serializable]
    public abstract class Curve : GeometryBase
    {
        internal List<Point3d> _points;
        internal double[] _params;

        // Vertex i at parameter i, unless given.
        internal Curve(IEnumerable<Point3d> points, IEnumerable<double> parameters = null)
        {
            _points = points.ToList();
            _params = parameters?.ToArray() ?? Enumerable.Range(0, _points.Count).Select(i => (double)i).ToArray();
        }

        public Interval Domain => _params.Length == 0 ? new Interval(0, 0) : new Interval(_params[0], _params[_params.Length - 1]);
        public override bool IsValid => _points.Count >= 2 && Domain.Length != 0;
        public bool IsClosed => _points.Count > 2 && _points[0].DistanceTo(_points[_points.Count - 1]) <= RhinoMath.ZeroTolerance;
        public Point3d PointAtStart => _points.Count > 0 ? _points[0] : Point3d.Unset;
        public Point3d PointAtEnd => _points.Count > 0 ? _points[_points.Count - 1] : Point3d.Unset;
        internal int SegmentCount => Math.Max(0, _points.Count - 1);

        // parameter -> (segment index, local 0..1; outside the domain the end segments are extended)
        private void Locate(double t, out int seg, out double local)
        {
            int n = SegmentCount;
            seg = 0;
            while (seg < n - 1 && t > _params[seg + 1]) seg++;
            double span = _params[seg + 1] - _params[seg];
            local = span == 0 ? 0 : (t - _params[seg]) / span;
        }
        internal double ParameterOf(int seg, double local) => _params[seg] + local * (_params[seg + 1] - _params[seg]);

        public Point3d PointAt(double t)
        {
            if (_points.Count == 0) return Point3d.Unset;
            if (_points.Count == 1) return _points[0];
            Locate(t, out int seg, out double local);
            return _points[seg] + (_points[seg + 1] - _points[seg]) * local;
        }

        // Unit direction of the segment the parameter falls on.
        public Vector3d TangentAt(double t)
        {
            if (_points.Count < 2) return Vector3d.Zero;
            Locate(t, out int seg, out double local);
            var d = _points[seg + 1] - _points[seg];
            d.Unitize();
            return d;
        }

        public double GetLength()
        {
            double l = 0;
            for (int i = 1; i < _points.Count; i++) l += _points[i - 1].DistanceTo(_points[i]);
            return l;
        }

        public bool ClosestPoint(Point3d testPoint, out double t) => ClosestPoint(testPoint, out t, 0.0);

        // maximumDistance <= 0 means no limit; otherwise false when the curve is farther away.
        public bool ClosestPoint(Point3d testPoint, out double t, double maximumDistance)
        {
            t = Domain.T0;
            if (_points.Count == 0) return false;
            if (_points.Count == 1) { t = Domain.T0; return maximumDistance <= 0 || _points[0].DistanceTo(testPoint) <= maximumDistance; }
            double best = double.MaxValue;
            for (int i = 0; i < SegmentCount; i++)
            {
                var seg = new Line(_points[i], _points[i + 1]);
                double u = Math.Max(0.0, Math.Min(1.0, seg.ClosestParameter(testPoint)));
                double d = seg.PointAt(u).DistanceToSquared(testPoint);
                if (d < best) { best = d; t = ParameterOf(i, u); }
            }
            return maximumDistance <= 0 || Math.Sqrt(best) <= maximumDistance;
        }

        // Parameter at a given arc length from the start.
        private double ParameterAtLength(double length)
        {
            if (_points.Count < 2) return Domain.T0;
            double acc = 0;
            for (int i = 0; i < SegmentCount; i++)
            {
                double sl = _points[i].DistanceTo(_points[i + 1]);
                if (acc + sl >= length && sl > 0) return ParameterOf(i, (length - acc) / sl);
                acc += sl;
            }
            return Domain.T1;
        }

        public Point3d PointAtNormalizedLength(double length) => PointAt(ParameterAtLength(length * GetLength()));

        public bool TryGetPolyline(out Polyline polyline)
        {
            polyline = new Polyline(_points);
            return _points.Count >= 2;
        }

        public Curve DuplicateCurve() => Copy();
        public override GeometryBase Duplicate() => Copy();
        internal abstract Curve Copy();
        internal T CopyParams<T>(T curve) where T : Curve { curve._params = (double[])_params.Clone(); return curve; }

        public override bool Transform(Transform xform)
        {
            for (int i = 0; i < _points.Count; i++) _points[i] = xform * _points[i];
            return true;
        }

        public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(_points);
        internal override IEnumerable<double> GeometryKey() => _points.SelectMany(p => new[] { p.X, p.Y, p.Z });

        // Splits at the given parameters (those strictly inside the domain) into consecutive pieces;
        // on a closed curve the pieces on both sides of the seam stay one piece (the last).
        public Curve[] Split(IEnumerable<double> t)
        {
            var cuts = t.Where(x => x > Domain.Min && x < Domain.Max).Distinct().OrderBy(x => x).ToList();
            if (cuts.Count == 0 || _points.Count < 2) return new Curve[0];
            var bounds = new List<double> { Domain.T0 };
            bounds.AddRange(cuts);
            bounds.Add(Domain.T1);
            var pieces = new List<(List<Point3d> Pts, List<double> Ts)>();
            for (int k = 0; k + 1 < bounds.Count; k++)
            {
                double a = bounds[k], b = bounds[k + 1];
                var pts = new List<Point3d> { PointAt(a) };
                var ts = new List<double> { a };
                for (int i = 1; i < _points.Count - 1; i++)
                    if (_params[i] > a && _params[i] < b) { pts.Add(_points[i]); ts.Add(_params[i]); }
                pts.Add(PointAt(b)); ts.Add(b);
                pieces.Add((pts, ts));
            }
            if (IsClosed)
            {
                // the piece across the seam continues past the end of the domain
                var last = pieces[pieces.Count - 1]; var first = pieces[0];
                var joined = (last.Pts.Concat(first.Pts.Skip(1)).ToList(),
                              last.Ts.Concat(first.Ts.Skip(1).Select(x => x + Domain.Length)).ToList());
                pieces.RemoveAt(pieces.Count - 1);
                pieces.RemoveAt(0);
                pieces.Add(joined);
            }
            return pieces.Select(p => p.Pts.Count == 2
                ? (Curve)new LineCurve(p.Pts[0], p.Pts[1]) { _params = p.Ts.ToArray() }
                : new PolylineCurve(p.Pts) { _params = p.Ts.ToArray() }).ToArray();
        }

        // Point-in-polygon test on the curve projected to the plane (closed curves only).
        public PointContainment Contains(Point3d testPoint, Plane plane, double tolerance)
        {
            if (!IsClosed) return PointContainment.Unset;
            plane.ClosestParameter(testPoint, out double px, out double py);
            var poly = _points.Select(p => { plane.ClosestParameter(p, out double u, out double v); return new Point3d(u, v, 0); }).ToList();
            var q = new Point3d(px, py, 0);
            for (int i = 0; i + 1 < poly.Count; i++)
                if (new Line(poly[i], poly[i + 1]).DistanceTo(q) <= tolerance) return PointContainment.Coincident;
            bool inside = false;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
            {
                if ((poly[i].Y > q.Y) != (poly[j].Y > q.Y) &&
                    q.X < (poly[j].X - poly[i].X) * (q.Y - poly[i].Y) / (poly[j].Y - poly[i].Y) + poly[i].X)
                    inside = !inside;
            }
            return inside ? PointContainment.Inside : PointContainment.Outside;
        }

        // Polyline offset in the plane given by the normal, with sharp (mitred) corners, towards the side of
        // directionPoint (away from it for a negative distance). Other corner styles are treated as sharp.
        public Curve[] Offset(Point3d directionPoint, Vector3d normal, double distance, double tolerance, CurveOffsetCornerStyle cornerStyle)
        {
            // The tolerance argument is never read, so the result is the exact mitred polyline,
            // whereas in RhinoCommon the tolerance sets how closely the fitted offset must follow
            // the true offset.
            var n = normal;
            if (_points.Count < 2 || !n.Unitize()) return null;
            bool closed = IsClosed;
            var pts = closed ? _points.Take(_points.Count - 1).ToList() : _points.ToList();
            int count = pts.Count, segs = closed ? count : count - 1;
            var left = new Vector3d[segs];
            for (int i = 0; i < segs; i++)
            {
                var d = pts[(i + 1) % count] - pts[i];
                d = d - n * (d * n);
                left[i] = Vector3d.CrossProduct(n, d);
                if (!left[i].Unitize()) return null;
            }
            // side of directionPoint, judged at the nearest segment
            int near = 0; double nd = double.MaxValue;
            for (int i = 0; i < segs; i++)
            {
                double dd = new Line(pts[i], pts[(i + 1) % count]).DistanceTo(directionPoint);
                if (dd < nd) { nd = dd; near = i; }
            }
            double side = ((directionPoint - pts[near]) * left[near]) >= 0 ? 1.0 : -1.0;
            double dist = side * distance;
            var result = new List<Point3d>();
            for (int i = 0; i < count; i++)
            {
                Vector3d m;
                if (!closed && i == 0) m = left[0];
                else if (!closed && i == count - 1) m = left[segs - 1];
                else
                {
                    Vector3d l1 = left[(i - 1 + segs) % segs], l2 = left[i % segs];
                    double c = l1 * l2;
                    m = c <= -0.999999 ? l2 : (l1 + l2) / (1.0 + c);
                }
                result.Add(pts[i] + m * dist);
            }
            if (closed) result.Add(result[0]);
            return new Curve[] { new PolylineCurve(result) };
        }

        // The next kink (a vertex where the direction changes) strictly after t0 and before t1.
        public bool GetNextDiscontinuity(Continuity continuityType, double t0, double t1, out double t)
        {
            // The continuity type is ignored: any change of direction at a vertex counts as a
            // kink, whereas RhinoCommon tests the continuity level that is asked for.
            t = RhinoMath.UnsetValue;
            for (int i = 1; i + 1 < _points.Count; i++)
            {
                double pi = _params[i];
                if (pi <= t0 || pi >= t1) continue;
                var a = _points[i] - _points[i - 1]; var b = _points[i + 1] - _points[i];
                if (!a.Unitize() || !b.Unitize() || a * b < 1.0 - 1e-10) { t = pi; return true; }
            }
            return false;
        }

        // Not rebuilt: the boundary curve is returned as it is (the holes are not cut out).
        public static Curve[] CreateBooleanDifference(Curve curveA, IEnumerable<Curve> subtractors, double tolerance) => new[] { curveA.Copy() };

        // Not rebuilt: corners stay sharp; a copy of the curve is returned.
        public static Curve CreateFilletCornersCurve(Curve curve, double radius, double tolerance, double angleTolerance) => curve?.Copy();
    }

    [Serializable]
    public class PolylineCurve : Curve
    {
        public PolylineCurve(IEnumerable<Point3d> points) : base(points) { }
        internal override Curve Copy() => CopyParams(new PolylineCurve(_points));
    }

    [Serializable]
    public class LineCurve : Curve
    {
        public LineCurve(Point3d from, Point3d to) : base(new[] { from, to }, new[] { 0, from.DistanceTo(to) }) { }
        internal override Curve Copy() => CopyParams(new LineCurve(_points[0], _points[1]));
    }

    [Serializable]
    public class NurbsCurve : Curve
    {
        // parameters by chord length, from 0 to the length
        internal NurbsCurve(IEnumerable<Point3d> points) : base(points)
        {
            for (int i = 1; i < _points.Count; i++) _params[i] = _params[i - 1] + _points[i - 1].DistanceTo(_points[i]);
        }
        internal override Curve Copy() => CopyParams(new NurbsCurve(_points));
    }

    [Serializable]
    public class Polyline : List<Point3d>
    {
        public Polyline(IEnumerable<Point3d> points) : base(points) { }
        public bool IsClosed => Count > 2 && this[0].DistanceTo(this[Count - 1]) <= RhinoMath.ZeroTolerance;
    }

    [Serializable]
    public class Point : GeometryBase
    {
        public Point(Point3d location) { Location = location; }
        public Point3d Location { get; set; }
        public override bool IsValid => Location.IsValid;
        public override bool Transform(Transform xform) { Location = xform * Location; return true; }
        public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(Location, Location);
        public override GeometryBase Duplicate() => new Point(Location);
        internal override IEnumerable<double> GeometryKey() => new[] { Location.X, Location.Y, Location.Z };
    }

    [Serializable]
    public class PointCloud : GeometryBase
    {
        private readonly List<Point3d> _pts;
        public PointCloud(IEnumerable<Point3d> points) { _pts = points.ToList(); }

        public int ClosestPoint(Point3d testPoint)
        {
            int best = -1; double bd = double.MaxValue;
            for (int i = 0; i < _pts.Count; i++)
            {
                double d = _pts[i].DistanceToSquared(testPoint);
                if (d < bd) { bd = d; best = i; }
            }
            return best;
        }

        public override bool Transform(Transform xform) { for (int i = 0; i < _pts.Count; i++) _pts[i] = xform * _pts[i]; return true; }
        public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(_pts);
        public override GeometryBase Duplicate() => new PointCloud(_pts);
        internal override IEnumerable<double> GeometryKey() => _pts.SelectMany(p => new[] { p.X, p.Y, p.Z });
    }

    // Brep, Surface, Extrusion and SubD are not rebuilt: each holds the curves and/or mesh it was made from,
    // so that bounding boxes, transforms, meshing and ray shooting give plain answers.
    [Serializable]
    public class Brep : GeometryBase
    {
        internal List<BrepFace> _faces = new List<BrepFace>();

        public Collections.BrepFaceList Faces => new Collections.BrepFaceList(_faces);
        public bool IsSolid { get; internal set; }
        public override bool Transform(Transform xform) { foreach (var f in _faces) f.Transform(xform); return true; }
        public override BoundingBox GetBoundingBox(bool accurate)
        {
            var b = BoundingBox.Empty;
            foreach (var f in _faces) b.Union(f.GetBoundingBox(accurate));
            return b;
        }
        public override GeometryBase Duplicate() => new Brep { _faces = _faces.Select(f => (BrepFace)f.Duplicate()).ToList(), IsSolid = IsSolid };
        internal override IEnumerable<double> GeometryKey() => _faces.SelectMany(f => f.GeometryKey());
        internal override IEnumerable<Point3d[]> Triangles() => _faces.SelectMany(f => f.Triangles());

        // Not rebuilt: a point counts as inside when it lies in the Brep's bounding box (grown by the tolerance).
        public bool IsPointInside(Point3d point, double tolerance, bool strictlyIn)
        {
            var box = GetBoundingBox(true);
            if (!box.IsValid) return false;
            box.Inflate(strictlyIn ? -tolerance : tolerance);
            return box.Contains(point, strictlyIn);
        }

        // Each closed curve becomes one planar Brep with one face holding that curve and a mesh over it.
        public static Brep[] CreatePlanarBreps(IEnumerable<Curve> inputLoops, double tolerance)
        {
            // Unlike RhinoCommon, loops are not checked for planarity against the tolerance, and a
            // loop lying inside another becomes a Brep of its own rather than a hole in the outer
            // one.
            var result = inputLoops.Where(c => c != null && c.IsClosed)
                .Select(c => new Brep { _faces = { new BrepFace { _curves = { c.DuplicateCurve() }, _mesh = Mesh.CreateFromClosedPolyline(new Polyline(c._points)) } } })
                .ToArray();
            return result.Length == 0 ? null : result;
        }
    }

    [Serializable]
    public class BrepFace : Surface
    {
        public override GeometryBase Duplicate() => new BrepFace { _curves = _curves.Select(c => c.DuplicateCurve()).ToList(), _mesh = _mesh?.DuplicateMesh() };
    }

    [Serializable]
    public class Surface : GeometryBase
    {
        internal List<Curve> _curves = new List<Curve>();
        internal Mesh _mesh;

        public override bool Transform(Transform xform) { foreach (var c in _curves) c.Transform(xform); _mesh?.Transform(xform); return true; }
        public override BoundingBox GetBoundingBox(bool accurate)
        {
            var b = BoundingBox.Empty;
            foreach (var c in _curves) b.Union(c.GetBoundingBox(accurate));
            if (_mesh != null) b.Union(_mesh.GetBoundingBox(accurate));
            return b;
        }
        public override GeometryBase Duplicate() => new Surface { _curves = _curves.Select(c => c.DuplicateCurve()).ToList(), _mesh = _mesh?.DuplicateMesh() };
        internal override IEnumerable<double> GeometryKey() => _curves.SelectMany(c => c.GeometryKey());

        // Ruled faces between consecutive held curves of equal vertex count, plus the held mesh.
        internal override IEnumerable<Point3d[]> Triangles()
        {
            for (int k = 0; k + 1 < _curves.Count; k++)
            {
                var a = _curves[k]._points; var b = _curves[k + 1]._points;
                if (a.Count != b.Count) continue;
                for (int i = 0; i + 1 < a.Count; i++)
                {
                    yield return new[] { a[i], a[i + 1], b[i + 1] };
                    yield return new[] { a[i], b[i + 1], b[i] };
                }
            }
            if (_mesh != null) foreach (var t in _mesh.Triangles()) yield return t;
        }

        // The extrusion holds the profile and the profile moved by the direction.
        public static Surface CreateExtrusion(Curve profile, Vector3d direction)
        {
            if (profile == null) return null;
            var top = profile.DuplicateCurve();
            top.Transform(Geometry.Transform.Translation(direction));
            return new Surface { _curves = { profile.DuplicateCurve(), top } };
        }
    }

    [Serializable]
    public class Extrusion : Surface
    {
        public override GeometryBase Duplicate() => new Extrusion { _curves = _curves.Select(c => c.DuplicateCurve()).ToList(), _mesh = _mesh?.DuplicateMesh() };
    }

    [Serializable]
    public class SubD : GeometryBase
    {
        internal Mesh _mesh = new Mesh();
        public override bool Transform(Transform xform) => _mesh.Transform(xform);
        public override BoundingBox GetBoundingBox(bool accurate) => _mesh.GetBoundingBox(accurate);
        public override GeometryBase Duplicate() => new SubD { _mesh = _mesh.DuplicateMesh() };
        internal override IEnumerable<double> GeometryKey() => _mesh.GeometryKey();
        internal override IEnumerable<Point3d[]> Triangles() => _mesh.Triangles();
    }

    public class AreaMassProperties
    {
        /// <summary>
        /// Only the centroid is exposed here, whereas RhinoCommon's AreaMassProperties also gives
        /// the area and further moments.
        /// </summary>
        public Point3d Centroid { get; private set; }

        // Area and centroid of a closed planar curve (polygon, shoelace formula in the curve's best-fit XY frame).
        public static AreaMassProperties Compute(Curve closedPlanarCurve)
        {
            if (closedPlanarCurve == null || !closedPlanarCurve.IsClosed) return null;
            return Polygon(closedPlanarCurve._points);
        }

        // For a Brep: area and centroid of the meshes its faces hold.
        public static AreaMassProperties Compute(Brep brep)
        {
            // The result comes only from the meshes the faces hold, so a face without a mesh adds
            // nothing, whereas RhinoCommon integrates over the Brep's surfaces.
            if (brep == null) return null;
            var mesh = new Mesh();
            foreach (var f in brep._faces) mesh.Append(f._mesh);
            return mesh.Faces.Count > 0 ? Mesh(mesh) : null;
        }

        private static AreaMassProperties Mesh(Geometry.Mesh mesh)
        {
            double area = 0; var c = new Vector3d();
            for (int i = 0; i < mesh.Faces.Count; i++)
            {
                var f = mesh.Faces[i];
                var tris = f.IsQuad ? new[] { new[] { f.A, f.B, f.C }, new[] { f.A, f.C, f.D } } : new[] { new[] { f.A, f.B, f.C } };
                foreach (var t in tris)
                {
                    Point3d a = mesh.Vertices[t[0]], b = mesh.Vertices[t[1]], d = mesh.Vertices[t[2]];
                    double ar = 0.5 * Vector3d.CrossProduct(b - a, d - a).Length;
                    area += ar;
                    c += ((Vector3d)a + (Vector3d)b + (Vector3d)d) * (ar / 3.0);
                }
            }
            return area <= 0 ? null : new AreaMassProperties { Centroid = (Point3d)(c / area) };
        }

        private static AreaMassProperties Polygon(List<Point3d> pts)
        {
            // Newell normal, then area vector and centroid by triangle fan
            var origin = pts[0];
            var normal = new Vector3d(); var c = new Vector3d(); double area = 0;
            for (int i = 1; i + 1 < pts.Count; i++)
                normal += Vector3d.CrossProduct(pts[i] - origin, pts[i + 1] - origin);
            if (normal.Length <= 0) return null;
            var n = normal; n.Unitize();
            for (int i = 1; i + 1 < pts.Count; i++)
            {
                double ar = 0.5 * (Vector3d.CrossProduct(pts[i] - origin, pts[i + 1] - origin) * n);
                area += ar;
                c += ((Vector3d)origin + (Vector3d)pts[i] + (Vector3d)pts[i + 1]) * (ar / 3.0);
            }
            if (area == 0) return null;
            return new AreaMassProperties { Centroid = (Point3d)(c / area) };
        }
    }
}

namespace Rhino.Geometry.Collections
{
    public class BrepFaceList
    {
        private readonly List<BrepFace> _faces;
        internal BrepFaceList(List<BrepFace> faces) { _faces = faces; }
        public int Count => _faces.Count;
        public BrepFace this[int index] => _faces[index];
    }
}
