// Stand-in for RhinoCommon (not served here): Rhino.Geometry.Mesh made of tri/quad faces, its vertex/face/normal/colour lists (Rhino.Geometry.Collections), MeshPoint and meshing parameters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    [Serializable]
    public struct MeshFace
    {
        public int A { get; set; }
        public int B { get; set; }
        public int C { get; set; }
        public int D { get; set; }
        public MeshFace(int a, int b, int c) { A = a; B = b; C = c; D = c; }
        public MeshFace(int a, int b, int c, int d) { A = a; B = b; C = c; D = d; }
        public bool IsQuad => C != D;
        internal int[] Indices => IsQuad ? new[] { A, B, C, D } : new[] { A, B, C };
    }

    public class MeshPoint
    {
        public int FaceIndex { get; internal set; }
        internal Point3d Point { get; set; }
    }

    public class MeshingParameters
    {
        /// <summary>
        /// Both presets are empty objects with no settings, and no meshing method here reads them,
        /// whereas in RhinoCommon they carry different density and quality settings.
        /// </summary>
        public static MeshingParameters Default => new MeshingParameters();
        public static MeshingParameters FastRenderMesh => new MeshingParameters();
    }

    public class QuadRemeshParameters
    {
        public double TargetEdgeLength { get; set; }
        public bool DetectHardEdges { get; set; }
        public int PreserveMeshArrayEdgesMode { get; set; }
    }

    [Serializable]
    public class Mesh : GeometryBase
    {
        public Mesh()
        {
            Vertices = new MeshVertexList();
            Faces = new MeshFaceList(this);
            Normals = new MeshVertexNormalList();
            FaceNormals = new MeshFaceNormalList();
            VertexColors = new MeshVertexColorList(this);
        }

        public MeshVertexList Vertices { get; }
        public MeshFaceList Faces { get; }
        public MeshVertexNormalList Normals { get; }
        public MeshFaceNormalList FaceNormals { get; }
        public MeshVertexColorList VertexColors { get; }

        /// <summary>
        /// Only the vertex and face counts are checked here, whereas RhinoCommon's check also
        /// covers face indices and other mesh data.
        /// </summary>
        public override bool IsValid => Vertices.Count > 0 && Faces.Count > 0;

        public override bool Transform(Transform xform)
        {
            for (int i = 0; i < Vertices.Count; i++) Vertices[i] = (Point3f)(xform * (Point3d)Vertices[i]);
            return true;
        }

        public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(Vertices.Select(v => (Point3d)v));
        public override GeometryBase Duplicate() => DuplicateMesh();
        internal override IEnumerable<double> GeometryKey() =>
            Vertices.SelectMany(v => new double[] { v.X, v.Y, v.Z }).Concat(Faces.SelectMany(f => new double[] { f.A, f.B, f.C, f.D }));

        internal override IEnumerable<Point3d[]> Triangles() => Enumerable.Range(0, Faces.Count).SelectMany(i => Faces.Triangles(i));

        public Mesh DuplicateMesh()
        {
            var m = new Mesh();
            m.Append(this);
            return m;
        }

        public void Append(Mesh other)
        {
            if (other == null) return;
            int offset = Vertices.Count;
            bool colours = other.VertexColors.Count == other.Vertices.Count && VertexColors.Count == Vertices.Count;
            for (int i = 0; i < other.Vertices.Count; i++) Vertices.Add(other.Vertices[i]);
            foreach (var f in other.Faces) Faces.AddFace(new MeshFace(f.A + offset, f.B + offset, f.C + offset, f.D + offset));
            if (colours) foreach (var c in other.VertexColors) VertexColors.Add(c);
        }

        // Removes vertices no face uses.
        public bool Compact()
        {
            var used = new SortedSet<int>(Faces.SelectMany(f => f.Indices));
            if (used.Count == Vertices.Count) return true;
            var map = new Dictionary<int, int>();
            var verts = new List<Point3f>();
            var cols = new List<Color>();
            bool colours = VertexColors.Count == Vertices.Count;
            foreach (int i in used) { map[i] = verts.Count; verts.Add(Vertices[i]); if (colours) cols.Add(VertexColors[i]); }
            var faces = Faces.Select(f => new MeshFace(map[f.A], map[f.B], map[f.C], map[f.D])).ToList();
            Vertices.Clear(); Faces.Clear(); VertexColors.Clear();
            foreach (var v in verts) Vertices.Add(v);
            foreach (var f in faces) Faces.AddFace(f);
            foreach (var c in cols) VertexColors.Add(c);
            return true;
        }

        // maximumDistance <= 0 means no limit; null when no face is within the distance.
        public MeshPoint ClosestMeshPoint(Point3d testPoint, double maximumDistance)
        {
            int bestFace = -1; Point3d bestPoint = Point3d.Unset; double best = double.MaxValue;
            for (int i = 0; i < Faces.Count; i++)
            {
                var p = Faces.ClosestPointOnFace(i, testPoint);
                double d = p.DistanceToSquared(testPoint);
                if (d < best) { best = d; bestFace = i; bestPoint = p; }
            }
            if (bestFace < 0 || (maximumDistance > 0 && Math.Sqrt(best) > maximumDistance)) return null;
            return new MeshPoint { FaceIndex = bestFace, Point = bestPoint };
        }

        // Not the vendor's quad remesher: a grid of squares of the target edge length over the mesh's XY extent,
        // keeping the squares whose centre lies over a face of the mesh (heights taken from the mesh).
        public Mesh QuadRemesh(QuadRemeshParameters parameters)
        {
            var box = GetBoundingBox(true);
            double size = parameters?.TargetEdgeLength > 0 ? parameters.TargetEdgeLength : Math.Max(box.Diagonal.X, box.Diagonal.Y) / 10.0;
            if (!box.IsValid || size <= 0) return DuplicateMesh();
            int nx = Math.Max(1, (int)Math.Round((box.Max.X - box.Min.X) / size));
            int ny = Math.Max(1, (int)Math.Round((box.Max.Y - box.Min.Y) / size));
            double dx = (box.Max.X - box.Min.X) / nx, dy = (box.Max.Y - box.Min.Y) / ny;
            var result = new Mesh();
            var index = new Dictionary<(int, int), int>();
            int Vertex(int i, int j)
            {
                if (index.TryGetValue((i, j), out int k)) return k;
                double x = box.Min.X + i * dx, y = box.Min.Y + j * dy;
                k = result.Vertices.Add(x, y, HeightAt(x, y, box.Min.Z));
                index[(i, j)] = k;
                return k;
            }
            for (int j = 0; j < ny; j++)
                for (int i = 0; i < nx; i++)
                {
                    var centre = new Point3d(box.Min.X + (i + 0.5) * dx, box.Min.Y + (j + 0.5) * dy, 0);
                    if (!Faces.Any((f, fi) => Faces.ContainsXY(fi, centre))) continue;
                    result.Faces.AddFace(Vertex(i, j), Vertex(i + 1, j), Vertex(i + 1, j + 1), Vertex(i, j + 1));
                }
            return result;
        }

        private double HeightAt(double x, double y, double fallback)
        {
            var p = ClosestMeshPoint(new Point3d(x, y, fallback), 0.0);
            return p == null ? fallback : p.Point.Z;
        }

        // Meshing of Breps/Surfaces/SubDs is not rebuilt: the mesh they hold (if any) is returned,
        // else a planar mesh over each closed curve they hold.
        public static Mesh[] CreateFromBrep(Brep brep, MeshingParameters meshingParameters)
        {
            var meshes = brep?._faces.Select(f => FromHeld(f._mesh, f._curves)).Where(m => m != null).ToArray();
            return meshes == null || meshes.Length == 0 ? null : meshes;
        }

        public static Mesh CreateFromSurface(Surface surface, MeshingParameters meshingParameters) => FromHeld(surface?._mesh, surface?._curves);
        /// <summary>
        /// The display density is ignored and the held mesh is copied as it is, whereas RhinoCommon
        /// subdivides the SubD to that density.
        /// </summary>
        public static Mesh CreateFromSubD(SubD subd, int displayDensity) => subd?._mesh?.DuplicateMesh();

        private static Mesh FromHeld(Mesh mesh, List<Curve> curves)
        {
            if (mesh != null) return mesh.DuplicateMesh();
            if (curves == null) return null;
            var result = new Mesh();
            foreach (var c in curves.Where(c => c.IsClosed)) result.Append(CreateFromClosedPolyline(new Polyline(c._points)));
            return result.Faces.Count > 0 ? result : null;
        }

        // A planar mesh over a closed polyline: one quad for four corners, else triangles by ear clipping.
        public static Mesh CreateFromClosedPolyline(Polyline polyline)
        {
            if (polyline == null || !polyline.IsClosed) return null;
            var pts = polyline.Take(polyline.Count - 1).ToList();
            var mesh = new Mesh();
            foreach (var p in pts) mesh.Vertices.Add(p);
            if (pts.Count == 3) { mesh.Faces.AddFace(0, 1, 2); return mesh; }

            // work in the polygon's own plane (Newell normal)
            var normal = new Vector3d();
            for (int i = 0; i < pts.Count; i++)
            {
                var a = pts[i]; var b = pts[(i + 1) % pts.Count];
                normal += new Vector3d((a.Y - b.Y) * (a.Z + b.Z), (a.Z - b.Z) * (a.X + b.X), (a.X - b.X) * (a.Y + b.Y));
            }
            if (!normal.Unitize()) return null;
            var plane = new Plane(pts[0], normal);
            var uv = pts.Select(p => { plane.ClosestParameter(p, out double u, out double v); return new Point2d(u, v); }).ToList();

            var remaining = Enumerable.Range(0, pts.Count).ToList();
            int guard = 0;
            while (remaining.Count > 3 && guard++ < 10000)
            {
                bool clipped = false;
                for (int k = 0; k < remaining.Count; k++)
                {
                    int ip = remaining[(k + remaining.Count - 1) % remaining.Count], ic = remaining[k], inx = remaining[(k + 1) % remaining.Count];
                    if (Cross(uv[ip], uv[ic], uv[inx]) <= 0) continue;
                    bool empty = true;
                    foreach (int o in remaining)
                        if (o != ip && o != ic && o != inx && InTriangle(uv[o], uv[ip], uv[ic], uv[inx])) { empty = false; break; }
                    if (!empty) continue;
                    mesh.Faces.AddFace(ip, ic, inx);
                    remaining.RemoveAt(k);
                    clipped = true;
                    break;
                }
                if (!clipped) break;
            }
            if (remaining.Count == 3) mesh.Faces.AddFace(remaining[0], remaining[1], remaining[2]);
            return mesh;
        }

        private static double Cross(Point2d a, Point2d b, Point2d c) => (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
        private static bool InTriangle(Point2d p, Point2d a, Point2d b, Point2d c) => Cross(a, b, p) >= 0 && Cross(b, c, p) >= 0 && Cross(c, a, p) >= 0;
    }
}

namespace Rhino.Geometry.Collections
{
    public class MeshVertexList : IEnumerable<Point3f>
    {
        private readonly List<Point3f> _v = new List<Point3f>();
        internal MeshVertexList() { }

        public int Count => _v.Count;
        public Point3f this[int index] { get => _v[index]; set => _v[index] = value; }
        public int Add(Point3f vertex) { _v.Add(vertex); return _v.Count - 1; }
        public int Add(Point3d vertex) => Add((Point3f)vertex);
        public int Add(double x, double y, double z) => Add(new Point3f((float)x, (float)y, (float)z));
        internal void Clear() => _v.Clear();
        public IEnumerator<Point3f> GetEnumerator() => _v.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _v.GetEnumerator();
    }

    public class MeshFaceList : IEnumerable<MeshFace>
    {
        private readonly Mesh _mesh;
        private readonly List<MeshFace> _f = new List<MeshFace>();
        internal MeshFaceList(Mesh mesh) { _mesh = mesh; }

        public int Count => _f.Count;
        public MeshFace this[int index] => _f[index];
        internal int AddFace(MeshFace face) { _f.Add(face); _edgeFaces = null; return _f.Count - 1; }
        public int AddFace(int a, int b, int c) => AddFace(new MeshFace(a, b, c));
        public int AddFace(int a, int b, int c, int d) => AddFace(new MeshFace(a, b, c, d));
        internal void Clear() { _f.Clear(); _edgeFaces = null; }

        public bool GetFaceVertices(int faceIndex, out Point3f a, out Point3f b, out Point3f c, out Point3f d)
        {
            var f = _f[faceIndex];
            var v = _mesh.Vertices;
            a = v[f.A]; b = v[f.B]; c = v[f.C]; d = v[f.D];
            return true;
        }

        public Point3d GetFaceCenter(int faceIndex)
        {
            var idx = _f[faceIndex].Indices;
            double x = 0, y = 0, z = 0;
            foreach (int i in idx) { var p = _mesh.Vertices[i]; x += p.X; y += p.Y; z += p.Z; }
            return new Point3d(x / idx.Length, y / idx.Length, z / idx.Length);
        }

        private Dictionary<(int, int), List<int>> _edgeFaces; // edge -> faces, built on first use

        // Faces that share an edge with the given face, in increasing order.
        public int[] AdjacentFaces(int faceIndex)
        {
            var map = _edgeFaces;
            if (map == null)
            {
                map = new Dictionary<(int, int), List<int>>();
                for (int i = 0; i < _f.Count; i++)
                    foreach (var e in Edges(_f[i]))
                    {
                        if (!map.TryGetValue(e, out var list)) map[e] = list = new List<int>();
                        list.Add(i);
                    }
                _edgeFaces = map;
            }
            return Edges(_f[faceIndex]).SelectMany(e => map[e]).Where(i => i != faceIndex).Distinct().OrderBy(i => i).ToArray();
        }

        private IEnumerable<(int, int)> Edges(MeshFace f)
        {
            var idx = f.Indices;
            for (int k = 0; k < idx.Length; k++)
            {
                int a = idx[k], b = idx[(k + 1) % idx.Length];
                yield return a < b ? (a, b) : (b, a);
            }
        }

        internal IEnumerable<Point3d[]> Triangles(int faceIndex)
        {
            var f = _f[faceIndex]; var v = _mesh.Vertices;
            yield return new Point3d[] { v[f.A], v[f.B], v[f.C] };
            if (f.IsQuad) yield return new Point3d[] { v[f.A], v[f.C], v[f.D] };
        }

        internal Point3d ClosestPointOnFace(int faceIndex, Point3d p)
        {
            Point3d best = Point3d.Unset; double bd = double.MaxValue;
            foreach (var t in Triangles(faceIndex))
            {
                var q = ClosestPointOnTriangle(p, t[0], t[1], t[2]);
                double d = q.DistanceToSquared(p);
                if (d < bd) { bd = d; best = q; }
            }
            return best;
        }

        internal bool ContainsXY(int faceIndex, Point3d p)
        {
            foreach (var t in Triangles(faceIndex))
            {
                double c1 = CrossXY(t[0], t[1], p), c2 = CrossXY(t[1], t[2], p), c3 = CrossXY(t[2], t[0], p);
                bool neg = c1 < 0 || c2 < 0 || c3 < 0, pos = c1 > 0 || c2 > 0 || c3 > 0;
                if (!(neg && pos)) return true;
            }
            return false;
        }

        internal bool Any(Func<MeshFace, int, bool> predicate)
        {
            for (int i = 0; i < _f.Count; i++) if (predicate(_f[i], i)) return true;
            return false;
        }

        private static double CrossXY(Point3d a, Point3d b, Point3d p) => (b.X - a.X) * (p.Y - a.Y) - (b.Y - a.Y) * (p.X - a.X);

        // Ericson, Real-Time Collision Detection, 5.1.5
        private static Point3d ClosestPointOnTriangle(Point3d p, Point3d a, Point3d b, Point3d c)
        {
            Vector3d ab = b - a, ac = c - a, ap = p - a;
            double d1 = ab * ap, d2 = ac * ap;
            if (d1 <= 0 && d2 <= 0) return a;
            Vector3d bp = p - b;
            double d3 = ab * bp, d4 = ac * bp;
            if (d3 >= 0 && d4 <= d3) return b;
            double vc = d1 * d4 - d3 * d2;
            if (vc <= 0 && d1 >= 0 && d3 <= 0) return a + ab * (d1 / (d1 - d3));
            Vector3d cp = p - c;
            double d5 = ab * cp, d6 = ac * cp;
            if (d6 >= 0 && d5 <= d6) return c;
            double vb = d5 * d2 - d1 * d6;
            if (vb <= 0 && d2 >= 0 && d6 <= 0) return a + ac * (d2 / (d2 - d6));
            double va = d3 * d6 - d5 * d4;
            if (va <= 0 && (d4 - d3) >= 0 && (d5 - d6) >= 0) return b + (c - b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
            double denom = 1.0 / (va + vb + vc);
            double v = vb * denom, w = vc * denom;
            return a + ab * v + ac * w;
        }

        public IEnumerator<MeshFace> GetEnumerator() => _f.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _f.GetEnumerator();
    }

    // Normals are not kept: nothing reads them.
    public class MeshVertexNormalList
    {
        public bool ComputeNormals() => true;
    }

    public class MeshFaceNormalList
    {
        public bool ComputeFaceNormals() => true;
    }

    public class MeshVertexColorList : IEnumerable<Color>
    {
        private readonly Mesh _mesh;
        private readonly List<Color> _c = new List<Color>();
        internal MeshVertexColorList(Mesh mesh) { _mesh = mesh; }
        public int Count => _c.Count;
        internal Color this[int index] => _c[index];
        public int Add(Color color) { _c.Add(color); return _c.Count - 1; }
        public void Clear() => _c.Clear();
        public bool CreateMonotoneMesh(Color baseColor)
        {
            _c.Clear();
            for (int i = 0; i < _mesh.Vertices.Count; i++) _c.Add(baseColor);
            return true;
        }
        public IEnumerator<Color> GetEnumerator() => _c.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _c.GetEnumerator();
    }
}
