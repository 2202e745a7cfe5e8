// Stand-in for RhinoCommon (not served here): Rhino.Geometry value types - points, vectors, interval, plane, line, bounding box, transform, sphere.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Rhino.Geometry
{
    [Serializable]
    public struct Point3d : IEquatable<Point3d>
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Point3d(Point3d p) : this(p.X, p.Y, p.Z) { }

        public static Point3d Origin => new Point3d(0, 0, 0);
        public static Point3d Unset => new Point3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);
        public bool IsValid => RhinoMath.IsValidDouble(X) && RhinoMath.IsValidDouble(Y) && RhinoMath.IsValidDouble(Z);

        public double DistanceTo(Point3d other) => Math.Sqrt(DistanceToSquared(other));
        public double DistanceToSquared(Point3d other)
        {
            double dx = X - other.X, dy = Y - other.Y, dz = Z - other.Z;
            return dx * dx + dy * dy + dz * dz;
        }

        public static Point3d operator +(Point3d a, Vector3d b) => new Point3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d operator -(Point3d a, Vector3d b) => new Point3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static bool operator ==(Point3d a, Point3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Point3d a, Point3d b) => !(a == b);
        public static implicit operator Point3d(Point3f p) => new Point3d(p.X, p.Y, p.Z);
        public static explicit operator Vector3d(Point3d p) => new Vector3d(p.X, p.Y, p.Z);

        public static Point3d[] CullDuplicates(IEnumerable<Point3d> points, double tolerance)
        {
            var kept = new List<Point3d>();
            double t2 = tolerance * tolerance;
            foreach (var p in points)
            {
                bool dup = false;
                foreach (var k in kept) if (k.DistanceToSquared(p) <= t2) { dup = true; break; }
                if (!dup) kept.Add(p);
            }
            return kept.ToArray();
        }

        public bool Equals(Point3d other) => this == other;
        public override bool Equals(object obj) => obj is Point3d p && this == p;
        // 0.0 and -0.0 are equal under ==, so they must hash alike (points are dictionary keys).
        public override int GetHashCode() => H(X) ^ (H(Y) * 397) ^ (H(Z) * 7919);
        private static int H(double v) => v == 0 ? 0 : v.GetHashCode();
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", X, Y, Z);
    }

    [Serializable]
    public struct Point3f
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
        public Point3f(float x, float y, float z) { X = x; Y = y; Z = z; }
        public static explicit operator Point3f(Point3d p) => new Point3f((float)p.X, (float)p.Y, (float)p.Z);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", X, Y, Z);
    }

    [Serializable]
    public struct Point2d
    {
        public double X { get; set; }
        public double Y { get; set; }
        public Point2d(double x, double y) { X = x; Y = y; }
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1}", X, Y);
    }

    [Serializable]
    public struct Vector3d
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Vector3d(Vector3d v) : this(v.X, v.Y, v.Z) { }

        public static Vector3d Zero => new Vector3d(0, 0, 0);
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public static Vector3d Unset => new Vector3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        internal double SquareLength => X * X + Y * Y + Z * Z;
        public bool IsZero => X == 0 && Y == 0 && Z == 0;

        public bool Unitize()
        {
            double l = Length;
            if (l <= 0 || double.IsNaN(l) || double.IsInfinity(l)) return false;
            X /= l; Y /= l; Z /= l;
            return true;
        }

        public static Vector3d CrossProduct(Vector3d a, Vector3d b) =>
            new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        public static double Multiply(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3d operator -(Vector3d a) => new Vector3d(-a.X, -a.Y, -a.Z);
        public static Vector3d operator *(Vector3d a, double t) => new Vector3d(a.X * t, a.Y * t, a.Z * t);
        public static Vector3d operator *(double t, Vector3d a) => new Vector3d(a.X * t, a.Y * t, a.Z * t);
        public static double operator *(Vector3d a, Vector3d b) => Multiply(a, b);
        public static Vector3d operator /(Vector3d a, double t) => new Vector3d(a.X / t, a.Y / t, a.Z / t);
        public static explicit operator Point3d(Vector3d v) => new Point3d(v.X, v.Y, v.Z);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", X, Y, Z);
    }

    [Serializable]
    public struct Interval
    {
        public double T0 { get; set; }
        public double T1 { get; set; }
        public Interval(double t0, double t1) { T0 = t0; T1 = t1; }
        public Interval(Interval other) : this(other.T0, other.T1) { }

        public double Min => Math.Min(T0, T1);
        public double Max => Math.Max(T0, T1);
        internal double Length => T1 - T0;
        public bool IsValid => RhinoMath.IsValidDouble(T0) && RhinoMath.IsValidDouble(T1);
        public double ParameterAt(double normalized) => (1.0 - normalized) * T0 + normalized * T1;
        internal bool IncludesParameter(double t) => t >= Min && t <= Max;
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1}", T0, T1);
    }

    [Serializable]
    public struct Plane
    {
        public Point3d Origin { get; set; }
        public Vector3d XAxis { get; set; }
        public Vector3d YAxis { get; set; }
        public Vector3d ZAxis { get; set; }

        public Plane(Plane other) { Origin = other.Origin; XAxis = other.XAxis; YAxis = other.YAxis; ZAxis = other.ZAxis; }

        // Rhino: X is unitized, Y is made perpendicular to X within the plane of xDirection/yDirection.
        public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
        {
            Origin = origin;
            var x = xDirection; x.Unitize();
            var y = yDirection - x * Vector3d.Multiply(yDirection, x); y.Unitize();
            var z = Vector3d.CrossProduct(x, y); z.Unitize();
            XAxis = x; YAxis = y; ZAxis = z;
        }

        internal Plane(Point3d origin, Vector3d normal)
        {
            Origin = origin;
            var z = normal; z.Unitize();
            var x = Math.Abs(z.Z) > 0.9 ? Vector3d.CrossProduct(Vector3d.YAxis, z) : Vector3d.CrossProduct(z, Vector3d.ZAxis);
            x.Unitize();
            var y = Vector3d.CrossProduct(z, x); y.Unitize();
            XAxis = x; YAxis = y; ZAxis = z;
        }

        public static Plane WorldXY => new Plane { Origin = Point3d.Origin, XAxis = Vector3d.XAxis, YAxis = Vector3d.YAxis, ZAxis = Vector3d.ZAxis };
        /// <summary>
        /// This stub checks only for a valid origin and a nonzero Z axis. RhinoCommon's
        /// Plane.IsValid also requires unit axes that are mutually perpendicular.
        /// </summary>
        public bool IsValid => Origin.IsValid && !ZAxis.IsZero;

        internal void ClosestParameter(Point3d p, out double s, out double t)
        {
            var d = p - Origin;
            s = d * XAxis; t = d * YAxis;
        }

        public override string ToString() => $"Origin={Origin} XAxis={XAxis}, YAxis={YAxis}, ZAxis={ZAxis}";
    }

    [Serializable]
    public struct Line
    {
        public Point3d From { get; set; }
        public Point3d To { get; set; }
        public Line(Point3d from, Point3d to) { From = from; To = to; }

        public Point3d PointAt(double t) => From + (To - From) * t;
        public double ClosestParameter(Point3d p)
        {
            var d = To - From;
            double l2 = d.SquareLength;
            return l2 <= 0 ? 0.0 : ((p - From) * d) / l2;
        }
        // Distance to the segment between From and To.
        internal double DistanceTo(Point3d p) => PointAt(Math.Max(0.0, Math.Min(1.0, ClosestParameter(p)))).DistanceTo(p);
        public NurbsCurve ToNurbsCurve() => new NurbsCurve(new[] { From, To });
        public override string ToString() => $"{From},{To}";
    }

    [Serializable]
    public struct BoundingBox
    {
        public Point3d Min { get; set; }
        public Point3d Max { get; set; }

        public BoundingBox(Point3d min, Point3d max) { Min = min; Max = max; }
        public BoundingBox(IEnumerable<Point3d> points)
        {
            this = Empty;
            foreach (var p in points) Union(p);
        }

        public static BoundingBox Empty => new BoundingBox(new Point3d(1, 0, 0), new Point3d(-1, 0, 0));
        public static BoundingBox Unset => new BoundingBox(Point3d.Unset, Point3d.Unset);
        public bool IsValid => Min.IsValid && Max.IsValid && Min.X <= Max.X && Min.Y <= Max.Y && Min.Z <= Max.Z;
        public Point3d Center => new Point3d(0.5 * (Min.X + Max.X), 0.5 * (Min.Y + Max.Y), 0.5 * (Min.Z + Max.Z));
        public Vector3d Diagonal => Max - Min;

        public void Union(Point3d p)
        {
            if (!p.IsValid) return;
            if (!IsValid) { Min = p; Max = p; return; }
            Min = new Point3d(Math.Min(Min.X, p.X), Math.Min(Min.Y, p.Y), Math.Min(Min.Z, p.Z));
            Max = new Point3d(Math.Max(Max.X, p.X), Math.Max(Max.Y, p.Y), Math.Max(Max.Z, p.Z));
        }
        public void Union(BoundingBox other)
        {
            if (!other.IsValid) return;
            if (!IsValid) { this = other; return; }
            Union(other.Min); Union(other.Max);
        }

        public static BoundingBox Intersection(BoundingBox a, BoundingBox b)
        {
            if (!a.IsValid || !b.IsValid) return Empty;
            var min = new Point3d(Math.Max(a.Min.X, b.Min.X), Math.Max(a.Min.Y, b.Min.Y), Math.Max(a.Min.Z, b.Min.Z));
            var max = new Point3d(Math.Min(a.Max.X, b.Max.X), Math.Min(a.Max.Y, b.Max.Y), Math.Min(a.Max.Z, b.Max.Z));
            var r = new BoundingBox(min, max);
            return r.IsValid ? r : Empty;
        }

        internal bool Contains(Point3d p, bool strict) => strict
            ? p.X > Min.X && p.X < Max.X && p.Y > Min.Y && p.Y < Max.Y && p.Z > Min.Z && p.Z < Max.Z
            : p.X >= Min.X && p.X <= Max.X && p.Y >= Min.Y && p.Y <= Max.Y && p.Z >= Min.Z && p.Z <= Max.Z;

        public void Inflate(double amount) => Inflate(amount, amount, amount);
        public void Inflate(double x, double y, double z)
        {
            if (!IsValid) return;
            Min = new Point3d(Min.X - x, Min.Y - y, Min.Z - z);
            Max = new Point3d(Max.X + x, Max.Y + y, Max.Z + z);
        }

        internal Point3d ClosestPoint(Point3d p) => new Point3d(
            Math.Max(Min.X, Math.Min(Max.X, p.X)), Math.Max(Min.Y, Math.Min(Max.Y, p.Y)), Math.Max(Min.Z, Math.Min(Max.Z, p.Z)));

        public override string ToString() => $"{Min} - {Max}";
    }

    [Serializable]
    public struct Transform
    {
        private double[] _m; // row major 4x4

        private double[] M => _m ?? (_m = new double[16]);
        internal double this[int row, int column]
        {
            get => M[row * 4 + column];
            set => M[row * 4 + column] = value;
        }

        private static Transform Identity()
        {
            var t = new Transform();
            t[0, 0] = t[1, 1] = t[2, 2] = t[3, 3] = 1.0;
            return t;
        }

        public static Transform Translation(Vector3d motion)
        {
            var t = Identity();
            t[0, 3] = motion.X; t[1, 3] = motion.Y; t[2, 3] = motion.Z;
            return t;
        }

        // p -> to.Origin + sum_i ((p - from.Origin) . from.Axis_i) * to.Axis_i
        public static Transform PlaneToPlane(Plane from, Plane to)
        {
            var fa = new[] { from.XAxis, from.YAxis, from.ZAxis };
            var ta = new[] { to.XAxis, to.YAxis, to.ZAxis };
            var t = Identity();
            for (int r = 0; r < 3; r++)
                for (int c = 0; c < 3; c++)
                {
                    double v = 0;
                    for (int i = 0; i < 3; i++) v += Get(ta[i], r) * Get(fa[i], c);
                    t[r, c] = v;
                }
            var o = from.Origin;
            for (int r = 0; r < 3; r++)
                t[r, 3] = Get((Vector3d)to.Origin, r) - (t[r, 0] * o.X + t[r, 1] * o.Y + t[r, 2] * o.Z);
            return t;
        }

        // p -> p - ((p - O) . N) N
        public static Transform PlanarProjection(Plane plane)
        {
            var n = plane.ZAxis; n.Unitize();
            var t = Identity();
            for (int r = 0; r < 3; r++)
                for (int c = 0; c < 3; c++)
                    t[r, c] = (r == c ? 1.0 : 0.0) - Get(n, r) * Get(n, c);
            double on = (Vector3d)plane.Origin * n;
            for (int r = 0; r < 3; r++) t[r, 3] = on * Get(n, r);
            return t;
        }

        private static double Get(Vector3d v, int i) => i == 0 ? v.X : i == 1 ? v.Y : v.Z;

        public static Point3d operator *(Transform m, Point3d p)
        {
            double x = m[0, 0] * p.X + m[0, 1] * p.Y + m[0, 2] * p.Z + m[0, 3];
            double y = m[1, 0] * p.X + m[1, 1] * p.Y + m[1, 2] * p.Z + m[1, 3];
            double z = m[2, 0] * p.X + m[2, 1] * p.Y + m[2, 2] * p.Z + m[2, 3];
            double w = m[3, 0] * p.X + m[3, 1] * p.Y + m[3, 2] * p.Z + m[3, 3];
            if (w != 0 && w != 1) { x /= w; y /= w; z /= w; }
            return new Point3d(x, y, z);
        }
    }

    [Serializable]
    public struct Sphere
    {
        public Sphere(Point3d center, double radius) { Center = center; Radius = radius; }
        /// <summary>
        /// Center and Radius are internal and read-only in this stub. RhinoCommon's Sphere exposes
        /// both as public properties that can be set.
        /// </summary>
        internal Point3d Center { get; }
        internal double Radius { get; }
    }
}
