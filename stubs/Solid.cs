// Stand-in for the host program's API (the host can't be had here): part solids as polyhedra, and
// the face / loop / vertex enumerators. Solids are built from a part's global copy and handed out
// in the current work plane.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model
{
    public class Solid
    {
        public enum SolidCreationTypeEnum { RAW, FITTED, NORMAL, PLANECUTTED }

        private readonly List<Point> vertices;
        private readonly List<int[]> faces;
        private readonly List<int[]> triangles = new List<int[]>();
        private readonly int partId;

        internal Solid(Shape shape, Matrix toLocal, int partId)
        {
            vertices = shape.V.Select(toLocal.Transform).ToList();
            faces = shape.Faces;
            this.partId = partId;
            foreach (int[] f in faces)
                triangles.AddRange(f.Length == 3 ? new List<int[]> { f } : Shapes.Triangulate(vertices, f, Shapes.Newell(vertices, f)));
        }

        /// <summary>Corner of the bounding box (a new point).</summary>
        public Point MinimumPoint { get { return Corner(Math.Min); } }
        public Point MaximumPoint { get { return Corner(Math.Max); } }

        private Point Corner(Func<double, double, double> pick)
        {
            if (vertices.Count == 0) return new Point();
            var r = new Point(vertices[0]);
            foreach (Point v in vertices)
            {
                r.X = pick(r.X, v.X); r.Y = pick(r.Y, v.Y); r.Z = pick(r.Z, v.Z);
            }
            return r;
        }

        /// <summary>Points where the segment p1-p2 crosses the surface, ordered from p1; never null.</summary>
        public ArrayList Intersect(Point p1, Point p2)
        {
            var d = new Vector(p2 - p1);
            double len = d.GetLength();
            var hits = new List<double>();
            if (len > 0)
            {
                foreach (int[] t in triangles)
                {
                    double s;
                    if (Shapes.SegmentTriangle(p1, d, vertices[t[0]], vertices[t[1]], vertices[t[2]], out s)) hits.Add(s);
                }
            }
            hits.Sort();
            var result = new ArrayList();
            double last = double.NegativeInfinity;
            foreach (double s in hits)
            {
                if ((s - last) * len > 1e-6) result.Add(p1 + d * s);
                last = s;
            }
            return result;
        }

        /// <summary>Faces with one loop each (outer loop, counter-clockwise seen from outside).</summary>
        public global::Tekla.Structures.Solid.FaceEnumerator GetFaceEnumerator()
        {
            var list = faces.Select(f => new global::Tekla.Structures.Solid.Face(new Identifier(partId),
                new List<List<Point>> { f.Select(i => vertices[i]).ToList() })).ToList();
            return new global::Tekla.Structures.Solid.FaceEnumerator(list);
        }
    }

    /// <summary>A polyhedron: vertices and faces (vertex index loops, outward by the right-hand rule).</summary>
    internal class Shape
    {
        internal List<Point> V = new List<Point>();
        internal List<int[]> Faces = new List<int[]>();

        internal void Add(Shape other)
        {
            int n = V.Count;
            V.AddRange(other.V);
            Faces.AddRange(other.Faces.Select(f => f.Select(i => i + n).ToArray()));
        }
    }

    internal static class Shapes
    {
        internal static Vector Perpendicular(Vector v)
        {
            Vector a = Math.Abs(v.X) < 0.9 * v.GetLength() ? new Vector(1, 0, 0) : new Vector(0, 1, 0);
            return v.Cross(a).GetNormal();
        }

        /// <summary>The points without consecutive repeats (also last = first).</summary>
        internal static List<Point> Distinct(List<Point> pts)
        {
            var r = new List<Point>();
            foreach (Point p in pts)
                if (r.Count == 0 || Distance.PointToPoint(r[r.Count - 1], p) > 1e-9) r.Add(p);
            while (r.Count > 1 && Distance.PointToPoint(r[0], r[r.Count - 1]) <= 1e-9) r.RemoveAt(r.Count - 1);
            return r;
        }

        /// <summary>Area normal of a loop (length = twice its area).</summary>
        internal static Vector Newell(IList<Point> v, IList<int> loop)
        {
            var n = new Vector();
            Point o = v[loop[0]];
            for (int k = 0; k < loop.Count; k++)
            {
                var a = new Vector(v[loop[k]] - o);
                var b = new Vector(v[loop[(k + 1) % loop.Count]] - o);
                n = new Vector(n + a.Cross(b));
            }
            return n;
        }

        /// <summary>Numbers in a profile string, in the invariant culture.</summary>
        internal static List<double> Numbers(string profile)
        {
            return Regex.Matches(profile ?? string.Empty, @"\d+(\.\d+)?").Cast<Match>()
                .Select(m => double.Parse(m.Value, CultureInfo.InvariantCulture)).ToList();
        }

        /// <summary>Plate thickness: the number of a PL&lt;n&gt; profile, else 0.</summary>
        internal static double Thickness(string profile)
        {
            Match m = Regex.Match(profile ?? string.Empty, @"^\s*PL\s*(\d+(\.\d+)?)", RegexOptions.IgnoreCase);
            return m.Success ? double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) : 0.0;
        }

        /// <summary>Unit normal of the contour's plane, on the side of the work plane's Z at insertion;
        /// ccw tells whether the contour runs counter-clockwise about it.</summary>
        internal static Vector PlateNormal(ContourPlate p, out bool ccw)
        {
            Vector refZ = (p.RefZ ?? new Vector(0, 0, 1)).GetNormal();
            List<Point> pts = Distinct(p.Contour.ContourPoints.OfType<Point>().ToList());
            Vector n = pts.Count < 3 ? new Vector() : Newell(pts, Enumerable.Range(0, pts.Count).ToList()).GetNormal();
            ccw = true;
            if (n.GetLength() == 0) return refZ;
            if (n.Dot(refZ) < -1e-9)
            {
                ccw = false;
                return n * -1;
            }
            return n;
        }

        /// <summary>The prism over the contour: at each point the top is at DZ1 and the bottom at DZ2
        /// along the plate normal, the thickness below (BEHIND), above (FRONT) or halved about (MIDDLE) the contour.</summary>
        internal static Shape Plate(ContourPlate p)
        {
            bool ccw;
            Vector n = PlateNormal(p, out ccw);
            List<Point> pts = Distinct(p.Contour.ContourPoints.OfType<Point>().ToList());
            if (pts.Count < 3) return new Shape();
            if (!ccw) pts.Reverse();
            double t = Thickness(p.Profile.ProfileString);
            double top = 0, bottom = 0;
            switch (p.Position.Depth)
            {
                case Position.DepthEnum.BEHIND: bottom = -t; break;
                case Position.DepthEnum.FRONT: top = t; break;
                default: top = t / 2; bottom = -t / 2; break;
            }
            top += p.Position.DepthOffset;
            bottom += p.Position.DepthOffset;
            int m = pts.Count;
            var s = new Shape();
            foreach (Point q in pts) s.V.Add(q + n * (Dz(q, true) + top));
            foreach (Point q in pts) s.V.Add(q + n * (Dz(q, false) + bottom));
            var topLoop = Enumerable.Range(0, m).ToArray();
            var bottomLoop = Enumerable.Range(0, m).Select(k => 2 * m - 1 - k).ToArray();
            AddCap(s, topLoop, n);
            AddCap(s, bottomLoop, n * -1);
            for (int i = 0; i < m; i++)
            {
                int j = (i + 1) % m;
                s.Faces.Add(new[] { m + i, m + j, j, i });
            }
            return s;
        }

        private static double Dz(Point q, bool top)
        {
            Chamfer c = (q as ContourPoint)?.Chamfer;
            return c == null ? 0 : top ? c.DZ1 : c.DZ2;
        }

        /// <summary>A planar cap is one face; a warped one (DZ varying) is split into triangles.</summary>
        private static void AddCap(Shape s, int[] loop, Vector normal)
        {
            Vector nn = Newell(s.V, loop).GetNormal();
            bool planar = nn.GetLength() == 0 || loop.All(i => Math.Abs(new Vector(s.V[i] - s.V[loop[0]]).Dot(nn)) <= 1e-6);
            if (planar) s.Faces.Add(loop);
            else s.Faces.AddRange(Triangulate(s.V, loop, normal));
        }

        /// <summary>Beam axes: x along the beam, d the work plane's Z made normal to x (Depth), l = d x x
        /// (left, Plane) and t the profile's height direction (d turned toward l by the rotation).</summary>
        internal static void BeamAxes(Beam b, out Vector x, out Vector d, out Vector l, out Vector t)
        {
            x = new Vector(b.EndPoint - b.StartPoint).GetNormal();
            Vector refZ = b.RefZ ?? new Vector(0, 0, 1);
            d = new Vector(refZ - x * refZ.Dot(x)).GetNormal();
            if (d.GetLength() == 0) d = Perpendicular(x);
            l = d.Cross(x);
            double a = ((int)b.Position.Rotation * 90.0 + b.Position.RotationOffset) * Math.PI / 180.0;
            t = new Vector(d * Math.Cos(a) + l * Math.Sin(a));
        }

        /// <summary>The box between the beam's end points (moved by their offsets), its section sized by
        /// the first two numbers of the profile (height along t, width across; one number: square).</summary>
        internal static Shape Beam(Beam b)
        {
            Vector x, d, l, t;
            BeamAxes(b, out x, out d, out l, out t);
            Vector w = x.Cross(t);
            List<double> dims = Numbers(b.Profile.ProfileString);
            double h = dims.Count > 0 ? dims[0] : 0, bw = dims.Count > 1 ? dims[1] : h;
            double el = Math.Abs(h / 2 * t.Dot(l)) + Math.Abs(bw / 2 * w.Dot(l));
            double ed = Math.Abs(h / 2 * t.Dot(d)) + Math.Abs(bw / 2 * w.Dot(d));
            Position p = b.Position;
            double side = p.Plane == Position.PlaneEnum.LEFT ? 1 : p.Plane == Position.PlaneEnum.RIGHT ? -1 : 0;
            double depth = p.Depth == Position.DepthEnum.FRONT ? 1 : p.Depth == Position.DepthEnum.BEHIND ? -1 : 0;
            Vector shift = new Vector(l * (side * el + p.PlaneOffset) + d * (depth * ed + p.DepthOffset));
            Point start = b.StartPoint + x * b.StartPointOffset.Dx, end = b.EndPoint + x * b.EndPointOffset.Dx;
            double[,] ring = { { -1, -1 }, { 1, -1 }, { 1, 1 }, { -1, 1 } };
            var s = new Shape();
            foreach (Point o in new[] { start, end })
                for (int k = 0; k < 4; k++)
                    s.V.Add(o + shift + t * (ring[k, 0] * h / 2) + w * (ring[k, 1] * bw / 2));
            s.Faces.Add(new[] { 3, 2, 1, 0 });
            s.Faces.Add(new[] { 4, 5, 6, 7 });
            for (int k = 0; k < 4; k++)
            {
                int k1 = (k + 1) % 4;
                s.Faces.Add(new[] { k, k1, 4 + k1, 4 + k });
            }
            return s;
        }

        /// <summary>Ear clipping of a loop projected on the plane normal to `normal`; triangles keep the loop's sense.</summary>
        internal static List<int[]> Triangulate(IList<Point> v, IList<int> loop, Vector normal)
        {
            var result = new List<int[]>();
            if (loop.Count < 3 || normal.GetLength() == 0) return result;
            Vector nz = normal.GetNormal(), u = Perpendicular(nz), w = nz.Cross(u);
            var uv = new Dictionary<int, double[]>();
            foreach (int i in loop) uv[i] = new[] { new Vector(v[i]).Dot(u), new Vector(v[i]).Dot(w) };
            Func<int, int, int, double> orient = (a, b, c) =>
                (uv[b][0] - uv[a][0]) * (uv[c][1] - uv[a][1]) - (uv[b][1] - uv[a][1]) * (uv[c][0] - uv[a][0]);
            var idx = loop.ToList();
            double area = 0, size = 0;
            for (int k = 0; k < idx.Count; k++)
            {
                area += orient(idx[0], idx[k], idx[(k + 1) % idx.Count]);
                size = Math.Max(size, Math.Abs(uv[idx[k]][0] - uv[idx[0]][0]) + Math.Abs(uv[idx[k]][1] - uv[idx[0]][1]));
            }
            bool flip = area < 0;
            if (flip) idx.Reverse();
            double eps = 1e-12 * size * size;
            Action<int, int, int> emit = (a, b, c) => result.Add(flip ? new[] { c, b, a } : new[] { a, b, c });
            while (idx.Count > 3)
            {
                bool clipped = false;
                // Ears first: a vertex in line with its neighbours (in plan) may still differ in height, so
                // it is dropped only when no ear is left.
                for (int k = 0; k < idx.Count && !clipped; k++)
                {
                    int a = idx[(k + idx.Count - 1) % idx.Count], b = idx[k], c = idx[(k + 1) % idx.Count];
                    double cr = orient(a, b, c);
                    if (cr > eps && !idx.Any(q => q != a && q != b && q != c
                        && orient(a, b, q) >= -eps && orient(b, c, q) >= -eps && orient(c, a, q) >= -eps))
                    {
                        emit(a, b, c);
                        idx.RemoveAt(k);
                        clipped = true;
                    }
                }
                for (int k = 0; k < idx.Count && !clipped; k++)
                {
                    if (Math.Abs(orient(idx[(k + idx.Count - 1) % idx.Count], idx[k], idx[(k + 1) % idx.Count])) <= eps)
                    {
                        idx.RemoveAt(k);
                        clipped = true;
                    }
                }
                if (!clipped)
                {
                    for (int k = 1; k + 1 < idx.Count; k++) emit(idx[0], idx[k], idx[k + 1]);
                    return result;
                }
            }
            if (idx.Count == 3 && Math.Abs(orient(idx[0], idx[1], idx[2])) > eps) emit(idx[0], idx[1], idx[2]);
            return result;
        }

        /// <summary>Segment o + s*d (0 &lt;= s &lt;= 1) against triangle a, b, c; a segment lying in its plane does not count.</summary>
        internal static bool SegmentTriangle(Point o, Vector d, Point a, Point b, Point c, out double s)
        {
            s = 0;
            Vector e1 = new Vector(b - a), e2 = new Vector(c - a);
            Vector h = d.Cross(e2);
            double det = e1.Dot(h);
            if (Math.Abs(det) <= 1e-12 * d.GetLength() * e1.GetLength() * e2.GetLength()) return false;
            const double tol = 1e-9;
            var q = new Vector(o - a);
            double bu = q.Dot(h) / det;
            if (bu < -tol || bu > 1 + tol) return false;
            Vector r = q.Cross(e1);
            double bv = d.Dot(r) / det;
            if (bv < -tol || bu + bv > 1 + tol) return false;
            s = e2.Dot(r) / det;
            return s >= -tol && s <= 1 + tol;
        }
    }
}

namespace Tekla.Structures.Solid
{
    using Tekla.Structures.Geometry3d;

    public class Face
    {
        private readonly List<List<Point>> loops;

        internal Face(Identifier origin, List<List<Point>> loops) { OriginPartId = origin; this.loops = loops; }

        /// <summary>The part the face belongs to.</summary>
        public Identifier OriginPartId { get; }
        /// <summary>Loops, the outer one first.</summary>
        public LoopEnumerator GetLoopEnumerator() { return new LoopEnumerator(loops.Select(l => new Loop(l)).ToList()); }
    }

    public class Loop
    {
        private readonly List<Point> vertices;
        internal Loop(List<Point> vertices) { this.vertices = vertices; }
        /// <summary>Each vertex as a new point; corners shared by faces have equal coordinates.</summary>
        public VertexEnumerator GetVertexEnumerator() { return new VertexEnumerator(vertices); }
    }

    public class FaceEnumerator : ListEnumerator<Face>
    {
        internal FaceEnumerator(List<Face> items) : base(items) { }
    }

    public class LoopEnumerator : ListEnumerator<Loop>
    {
        internal LoopEnumerator(List<Loop> items) : base(items) { }
    }

    public class VertexEnumerator
    {
        private readonly List<Point> items;
        private int index = -1;
        private Point current;
        internal VertexEnumerator(List<Point> items) { this.items = items; }
        public bool MoveNext()
        {
            current = ++index < items.Count ? new Point(items[index]) : null;
            return current != null;
        }
        public Point Current { get { return current; } }
    }
}
