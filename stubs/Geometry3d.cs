// Stand-in for the host program's API (the host can't be had here): 3D geometry.
// Points are mutable shared objects; == compares coordinates exactly, Equals stays identity.
using System;
using System.Globalization;

namespace Tekla.Structures.Geometry3d
{
    /// <summary>
    /// Vector builds on Point's coordinate arithmetic with Dot, Cross, GetLength and GetNormal, and
    /// Distance, Intersection and Parallel are computed from those operations. The plane-crossing
    /// and line-to-line queries return null when the directions are parallel within a relative
    /// tolerance. Matrix holds a rigid 3x4 transform built from an origin and three axes; Inverse
    /// transposes the rotation and recomputes the translation, so it is valid only for orthonormal
    /// axes.
    /// </summary>
    public class Point
    {
        public double X, Y, Z;

        public Point() { }
        public Point(double x, double y) { X = x; Y = y; }
        public Point(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Point(Point p) { X = p.X; Y = p.Y; Z = p.Z; }

        public static Point operator +(Point a, Point b) { return new Point(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Point operator -(Point a, Point b) { return new Point(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }

        public static bool operator ==(Point a, Point b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (a is null || b is null) return false;
            return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        }
        public static bool operator !=(Point a, Point b) { return !(a == b); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:0.###}, {1:0.###}, {2:0.###})", X, Y, Z);
        }
    }

    public class Vector : Point
    {
        public Vector() { }
        public Vector(double x, double y, double z) : base(x, y, z) { }
        public Vector(Point p) : base(p) { }

        public double GetLength() { return Math.Sqrt(X * X + Y * Y + Z * Z); }

        /// <summary>A new unit vector; a zero vector stays zero.</summary>
        public Vector GetNormal()
        {
            double l = GetLength();
            return l > 0 ? new Vector(X / l, Y / l, Z / l) : new Vector();
        }

        public Vector Cross(Vector v) { return new Vector(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X); }
        public double Dot(Vector v) { return X * v.X + Y * v.Y + Z * v.Z; }

        /// <summary>Angle in radians, 0 when either vector is zero.</summary>
        public double GetAngleBetween(Vector v)
        {
            double l = GetLength() * v.GetLength();
            return l > 0 ? Math.Acos(Math.Max(-1.0, Math.Min(1.0, Dot(v) / l))) : 0.0;
        }

        public static Vector operator *(Vector v, double d) { return new Vector(v.X * d, v.Y * d, v.Z * d); }
    }

    public class LineSegment
    {
        public Point Point1 { get; set; }
        public Point Point2 { get; set; }

        public LineSegment() { Point1 = new Point(); Point2 = new Point(); }
        public LineSegment(Point p1, Point p2) { Point1 = p1; Point2 = p2; }

        public double Length() { return Distance.PointToPoint(Point1, Point2); }
    }

    /// <summary>Infinite line through Origin along Direction.</summary>
    public class Line
    {
        public Point Origin { get; set; }
        public Vector Direction { get; set; }

        public Line() { Origin = new Point(); Direction = new Vector(); }
        public Line(Point p1, Point p2) { Origin = new Point(p1); Direction = new Vector(p2 - p1); }
    }

    public class Plane { }

    public class GeometricPlane
    {
        internal readonly Point Origin;
        internal readonly Vector Normal;

        /// <summary>The global XY plane.</summary>
        public GeometricPlane() : this(new Point(), new Vector(1, 0, 0), new Vector(0, 1, 0)) { }
        public GeometricPlane(Point origin, Vector axisX, Vector axisY)
        {
            Origin = new Point(origin);
            Normal = axisX.Cross(axisY).GetNormal();
        }
        public GeometricPlane(CoordinateSystem cs) : this(cs.Origin, cs.AxisX, cs.AxisY) { }
    }

    /// <summary>Keeps its own copies of the origin and axes it is given.</summary>
    public class CoordinateSystem
    {
        private Point origin;
        private Vector axisX, axisY;

        public CoordinateSystem() : this(new Point(), new Vector(1, 0, 0), new Vector(0, 1, 0)) { }
        public CoordinateSystem(Point origin, Vector axisX, Vector axisY) { Origin = origin; AxisX = axisX; AxisY = axisY; }

        public Point Origin { get { return origin; } set { origin = new Point(value); } }
        public Vector AxisX { get { return axisX; } set { axisX = new Vector(value); } }
        public Vector AxisY { get { return axisY; } set { axisY = new Vector(value); } }
    }

    /// <summary>Rigid 3x4 transformation (rotation and translation).</summary>
    public class Matrix
    {
        private readonly double[,] m = new double[3, 4];

        internal Matrix() { m[0, 0] = m[1, 1] = m[2, 2] = 1; }

        /// <summary>Local (x, y, z) to the frame's parent coordinates: origin + x*ax + y*ay + z*az.</summary>
        internal static Matrix FromFrame(Point origin, Vector ax, Vector ay, Vector az)
        {
            var r = new Matrix();
            Vector[] axes = { ax, ay, az };
            for (int c = 0; c < 3; c++)
            {
                r.m[0, c] = axes[c].X; r.m[1, c] = axes[c].Y; r.m[2, c] = axes[c].Z;
            }
            r.m[0, 3] = origin.X; r.m[1, 3] = origin.Y; r.m[2, 3] = origin.Z;
            return r;
        }

        /// <summary>Inverse of a rigid transformation: transpose of the rotation.</summary>
        internal Matrix Inverse()
        {
            var r = new Matrix();
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                    r.m[i, j] = m[j, i];
                r.m[i, 3] = -(m[0, i] * m[0, 3] + m[1, i] * m[1, 3] + m[2, i] * m[2, 3]);
            }
            return r;
        }

        /// <summary>A new transformed point; p is left unchanged.</summary>
        public Point Transform(Point p)
        {
            return new Point(
                m[0, 0] * p.X + m[0, 1] * p.Y + m[0, 2] * p.Z + m[0, 3],
                m[1, 0] * p.X + m[1, 1] * p.Y + m[1, 2] * p.Z + m[1, 3],
                m[2, 0] * p.X + m[2, 1] * p.Y + m[2, 2] * p.Z + m[2, 3]);
        }

        /// <summary>Rotation only (for directions).</summary>
        internal Vector TransformVector(Point v)
        {
            return new Vector(
                m[0, 0] * v.X + m[0, 1] * v.Y + m[0, 2] * v.Z,
                m[1, 0] * v.X + m[1, 1] * v.Y + m[1, 2] * v.Z,
                m[2, 0] * v.X + m[2, 1] * v.Y + m[2, 2] * v.Z);
        }

        /// <summary>Writes the transformed coordinates into the given point.</summary>
        internal void TransformInPlace(Point p)
        {
            Point t = Transform(p);
            p.X = t.X; p.Y = t.Y; p.Z = t.Z;
        }
    }

    public static class Distance
    {
        public static double PointToPoint(Point a, Point b)
        {
            return new Vector(a - b).GetLength();
        }

        /// <summary>Distance to the finite segment.</summary>
        public static double PointToLineSegment(Point p, LineSegment s)
        {
            var d = new Vector(s.Point2 - s.Point1);
            double ll = d.Dot(d);
            if (ll == 0) return PointToPoint(p, s.Point1);
            double t = Math.Max(0.0, Math.Min(1.0, new Vector(p - s.Point1).Dot(d) / ll));
            return PointToPoint(p, s.Point1 + d * t);
        }

        /// <summary>Distance to the infinite line.</summary>
        public static double PointToLine(Point p, Line l)
        {
            double len = l.Direction.GetLength();
            var w = new Vector(p - l.Origin);
            return len == 0 ? w.GetLength() : w.Cross(l.Direction).GetLength() / len;
        }
    }

    public static class Intersection
    {
        private const double Eps = 1e-10;

        /// <summary>Crossing of the segment with the plane; null if it does not reach it or is parallel.</summary>
        public static Point LineSegmentToPlane(LineSegment s, GeometricPlane p)
        {
            var d = new Vector(s.Point2 - s.Point1);
            double t;
            if (!Parameter(s.Point1, d, p, out t) || t < -1e-9 || t > 1 + 1e-9) return null;
            return s.Point1 + d * t;
        }

        /// <summary>Crossing of the infinite line with the plane; null if parallel.</summary>
        public static Point LineToPlane(Line l, GeometricPlane p)
        {
            double t;
            if (!Parameter(l.Origin, l.Direction, p, out t)) return null;
            return l.Origin + l.Direction * t;
        }

        private static bool Parameter(Point o, Vector d, GeometricPlane p, out double t)
        {
            t = 0;
            double dn = d.Dot(p.Normal);
            if (Math.Abs(dn) <= Eps * d.GetLength() || p.Normal.GetLength() == 0) return false;
            t = new Vector(p.Origin - o).Dot(p.Normal) / dn;
            return true;
        }

        /// <summary>Shortest segment between two lines (Point1 on a, Point2 on b); null if parallel.</summary>
        public static LineSegment LineToLine(Line a, Line b)
        {
            Vector d1 = a.Direction, d2 = b.Direction;
            double aa = d1.Dot(d1), bb = d1.Dot(d2), cc = d2.Dot(d2);
            double den = aa * cc - bb * bb;
            if (aa == 0 || cc == 0 || den <= Eps * aa * cc) return null;
            var w = new Vector(a.Origin - b.Origin);
            double d = d1.Dot(w), e = d2.Dot(w);
            double s = (bb * e - cc * d) / den;
            double t = (aa * e - bb * d) / den;
            return new LineSegment(a.Origin + d1 * s, b.Origin + d2 * t);
        }
    }

    public static class Parallel
    {
        /// <summary>True when the directions are parallel (either sense); zero-length segments are not.</summary>
        public static bool LineSegmentToLineSegment(LineSegment a, LineSegment b)
        {
            Vector u = new Vector(a.Point2 - a.Point1).GetNormal(), v = new Vector(b.Point2 - b.Point1).GetNormal();
            if (u.GetLength() == 0 || v.GetLength() == 0) return false;
            return u.Cross(v).GetLength() < 1e-6;
        }
    }
}
