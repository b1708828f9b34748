/*
 * Checks the helper library the stair plug-in relies on: SetPlane moving registered points in and
 * out of nested work planes, plane and line cuts of a PL200 landing plate, ParseFloatList and the
 * tolerance tests of Compare. Tests that touch the model clear it first and last through
 * TestSupport, and compare points with Geo.CompareTwoPoints3D through AssertPoint and AssertLoop.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using cs_net_lib;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Xunit;
using Model = Tekla.Structures.Model.Model;

namespace Tests
{
    /// <summary>The helper library's rules the plug-in's jobs rest on.</summary>
    public class LibraryTests
    {
        /// <summary>
        /// Compares within the library's point tolerance, and the failure message shows the
        /// expected coordinates next to the point found.
        /// </summary>
        private static void AssertPoint(double x, double y, double z, Point p)
        {
            Assert.True(Geo.CompareTwoPoints3D(new Point(x, y, z), p), "expected (" + x + ", " + y + ", " + z + "), got " + p);
        }

        [Fact]
        public void SetPlaneNestedRoundTripRestoresPointsAndWorkPlane()
        {
            TestSupport.ClearModel();
            var handler = new WorkPlaneHandler();
            // A work plane other than the global one, so the test can check that End puts back
            // this very object.
            var start = new TransformationPlane(new CoordinateSystem(new Point(100, 0, 0), new Vector(0, 1, 0), new Vector(-1, 0, 0)));
            handler.SetCurrentTransformationPlane(start);
            var model = new Model();
            Point a = new Point(10, 20, 30), b = new Point(-5, 0, 7);
            var outer = new SetPlane(model);
            // b is registered only through the segment, yet it moves with a, so points held inside
            // a LineSegment are converted too.
            outer.Add(new ArrayList { a, new LineSegment(b, a) });
            outer.Begin(a, new Vector(0, 0, 1), new Vector(1, 0, 0)); // the origin is a registered point
            AssertPoint(0, 0, 0, a);
            // Relative to a, b is (-15, -20, -23). Local X is global Z, local Y is global X, and
            // local Z is their cross product, global Y, which gives (-23, -15, -20).
            AssertPoint(-23, -15, -20, b);
            Point d = new Point(0, 0, 1);
            outer.Add(new[] { d }); // added while begun: taken as local

            Point c = new Point(1, 2, 3);
            var inner = new SetPlane(model);
            inner.Add(new List<Point> { c, a });
            // Nested inside outer, c and a are taken in outer's local coordinates, where a is the
            // origin, so a becomes (-1, -2, -3).
            inner.Begin(new CoordinateSystem(new Point(1, 2, 3), new Vector(1, 0, 0), new Vector(0, 1, 0)));
            AssertPoint(0, 0, 0, c);
            AssertPoint(-1, -2, -3, a);
            inner.End();
            AssertPoint(1, 2, 3, c);
            AssertPoint(0, 0, 0, a);

            outer.End();
            AssertPoint(10, 20, 30, a);
            AssertPoint(-5, 0, 7, b);
            // d was local (0, 0, 1). Local Z is global Y, so from the origin (10, 20, 30) it ends
            // at (10, 21, 30).
            AssertPoint(10, 21, 30, d);
            Assert.Same(start, handler.GetCurrentTransformationPlane());
            TestSupport.ClearModel();
        }

        [Fact]
        public void PlaneCutOfAPlateGivesItsOutline()
        {
            TestSupport.ClearModel();
            ContourPlate plate = TestSupport.InsertPlate(0, 0, 3000, 0, 3000, 1200, 0, 1200); // 200 below its contour
            var cut = new Intersect.PlaneSolidIntersect(new Model());
            // The plane X = 1000 is given by three points. Element 0 of the result is the loop of
            // corners, here the 1200 by 200 section.
            var across = (ArrayList)cut.PlaneIntersect(plate, new Point(1000, 0, 0), new Point(1000, 1, 0), new Point(1000, 0, 1), Solid.SolidCreationTypeEnum.NORMAL)[0];
            AssertLoop(across, new Point(1000, 0, 0), new Point(1000, 1200, 0), new Point(1000, 1200, -200), new Point(1000, 0, -200));
            var inside = (ArrayList)cut.PlaneIntersect(plate, new Point(0, 0, -50), new Point(1, 0, -50), new Point(0, 1, -50), Solid.SolidCreationTypeEnum.NORMAL)[0];
            AssertLoop(inside, new Point(0, 0, -50), new Point(3000, 0, -50), new Point(3000, 1200, -50), new Point(0, 1200, -50));
            var onTop = (ArrayList)cut.PlaneIntersect(plate, new Point(0, 0, 0), new Point(1, 0, 0), new Point(0, 1, 0), Solid.SolidCreationTypeEnum.NORMAL)[0];
            AssertLoop(onTop, new Point(0, 0, 0), new Point(3000, 0, 0), new Point(3000, 1200, 0), new Point(0, 1200, 0));
            // A plane above the plate gives a result holding exactly one list, and that list is
            // empty.
            ArrayList missed = cut.PlaneIntersect(plate, new Point(0, 0, 500), new Point(1, 0, 500), new Point(0, 1, 500), Solid.SolidCreationTypeEnum.NORMAL);
            Assert.Empty((ArrayList)Assert.Single(missed));
            TestSupport.ClearModel();
        }

        /// <summary>The loop has exactly these corners, in order around it (either way, any start).</summary>
        private static void AssertLoop(ArrayList loop, params Point[] corners)
        {
            List<Point> points = loop.Cast<Point>().ToList();
            Assert.Equal(corners.Length, points.Count);
            int at = points.FindIndex(p => Geo.CompareTwoPoints3D(p, corners[0]));
            Assert.True(at >= 0, "first corner missing");
            // If the loop runs the other way, a step of Count - 1 is one step back modulo Count:
            // with 4 points, at 2 and step 3 visit 2, 1, 0, 3. corners needs at least two entries.
            int step = Geo.CompareTwoPoints3D(points[(at + 1) % points.Count], corners[1]) ? 1 : points.Count - 1;
            for (int i = 0; i < corners.Length; i++)
                AssertPoint(corners[i].X, corners[i].Y, corners[i].Z, points[(at + i * step) % points.Count]);
        }

        [Fact]
        public void LineHitsAreOrderedFromTheFirstPoint()
        {
            TestSupport.ClearModel();
            ContourPlate plate = TestSupport.InsertPlate(0, 0, 3000, 0, 3000, 1200, 0, 1200);
            var hits = new Intersect.LineSolidIntersect(new Model());
            // Hits come in the order met from the first point: the top face at Z 0, then the
            // underside at Z -200.
            List<Point> down = hits.LineIntersect(plate, new Point(1000, 300, 500), new Point(1000, 300, -500), Solid.SolidCreationTypeEnum.NORMAL);
            Assert.Equal(2, down.Count);
            AssertPoint(1000, 300, 0, down[0]);
            AssertPoint(1000, 300, -200, down[1]);
            List<Point> up = hits.LineIntersect(plate, new Point(1000, 300, -500), new Point(1000, 300, 500), Solid.SolidCreationTypeEnum.NORMAL);
            AssertPoint(1000, 300, -200, up[0]);
            AssertPoint(1000, 300, 0, up[1]);
            // The Line overload is not clipped to its two points, since both hits lie outside
            // them. X 3000, 1000 from the first point, comes before X 0, which is 2000 away.
            List<Point> along = hits.LineIntersect(plate, new Line(new Point(2000, 300, -100), new Point(1000, 300, -100)), Solid.SolidCreationTypeEnum.NORMAL);
            Assert.Equal(2, along.Count);
            AssertPoint(3000, 300, -100, along[0]);
            AssertPoint(0, 300, -100, along[1]);
            Assert.Empty(hits.LineIntersect(plate, new Point(-10, 300, 500), new Point(-10, 300, -500), Solid.SolidCreationTypeEnum.NORMAL));
            TestSupport.ClearModel();
        }

        [Fact]
        public void ParseFloatListAppendsOrLeavesTheListUnchanged()
        {
            var values = new List<double> { 1 };
            // Space, semicolon and comma all separate values, 2*250 repeats 250 twice and 1.5e2
            // reads as 150. The results are appended after the existing 1.
            Assert.True(Input.ParseFloatList("100 2*250;300,50 1.5e2", ref values));
            Assert.Equal(new double[] { 1, 100, 250, 250, 300, 50, 150 }, values);
            foreach (string text in new[] { "", "  ", "abc", "100 x", "2*", "-1*5", "2*3*4", "NaN", "100 1,5.5.5" })
            {
                // Each bad input returns false and appends nothing, even where a valid value comes
                // first, as in "100 x". Blank input counts as bad too.
                Assert.False(Input.ParseFloatList(text, ref values), text);
                Assert.Equal(7, values.Count);
            }
        }

        [Fact]
        public void CompareComplementsHoldAtTheToleranceEdge()
        {
            double e = Compare.EPS;
            // Differences below, at and beyond EPS, each tried both ways at 0 and at 1000, must
            // keep each pair of opposite tests exact complements.
            foreach (double d in new[] { 0, e / 2, e, 1.5 * e, 2 * e })
            {
                foreach (double a in new[] { 0.0, 1000.0 })
                {
                    foreach (double b in new[] { a + d, a - d })
                    {
                        Assert.Equal(!Compare.GE(a, b), Compare.LT(a, b));
                        Assert.Equal(!Compare.LE(a, b), Compare.GT(a, b));
                        Assert.Equal(!Compare.EQ(a, b), Compare.NE(a, b));
                        Assert.Equal(!Compare.ZR(b - a), Compare.NZ(b - a));
                    }
                }
            }
            // A difference of exactly EPS still counts as equal or zero.
            Assert.True(Compare.EQ(0, e) && Compare.ZR(-e) && Compare.LE(e, 0) && Compare.GE(0, e));
            Assert.False(Compare.NE(0, e) || Compare.NZ(e) || Compare.GT(e, 0) || Compare.LT(0, e));
            Assert.True(Compare.NE(0, 2 * e) && Compare.NZ(2 * e) && Compare.GT(2 * e, 0) && Compare.LT(0, 2 * e));
        }
    }
}
