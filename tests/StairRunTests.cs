using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CS_Spiral_concrete_stairs_Net_m006;
using Tekla.Structures;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Plugins;
using Xunit;
using static Tests.TestSupport;

namespace Tests
{
    /// <summary>BuildStairs from a landing plate and step lines: step plates, anti-slip profiles,
    /// assemblies and welds, the bottom offset cut; and DefineInput.</summary>
    public class StairRunTests
    {
        /// <summary>The data with rebars (RebarCreate 1) and cast plates (CastPLCreate 1) left out, and a depth of 150.</summary>
        private static PluginData D(params (string, object)[] attributes)
        {
            var all = attributes.ToList();
            all.Add(("RebarCreate", 1));
            all.Add(("CastPLCreate", 1));
            all.Add(("depthBox", 150));
            return Data(all.ToArray());
        }

        /// <summary>The step plates, in the order they were made (the landing plate left out).</summary>
        private static List<ContourPlate> Steps(ContourPlate plate)
        {
            return AllObjects().OfType<ContourPlate>().Where(c => c.Identifier.ID != plate.Identifier.ID).ToList();
        }

        private static List<ContourPoint> Points(ContourPlate step)
        {
            return step.Contour.ContourPoints.Cast<ContourPoint>().ToList();
        }

        private static double Level(ContourPlate step)
        {
            return Points(step)[0].Z;
        }

        private static void Near(double expected, double actual)
        {
            Assert.Equal(expected, actual, 2);
        }

        private static void Near(Point expected, Point actual)
        {
            Assert.True(Distance.PointToPoint(expected, actual) < 0.01, "expected " + expected + ", was " + actual);
        }

        [Fact]
        public void StepPlates_LieBetweenNeighbouringLines_AtTheStepLevels_WithTheDataProperties()
        {
            ContourPlate plate = Build(D(("nameBox", "STEP"), ("materialBox", "C25/30"), ("classBox", "7"), ("prefixBox", "ST"), ("startNumberBox", 5),
                ("bottomOffsetBox", 100), ("topOffsetBox", 100), ("firstStepBox", 150), ("lastStepBox", 150)));
            List<ContourPlate> steps = Steps(plate);
            // 6 lines every 600 give 5 plates, from 0 + 100 to the end point's 1200 - 100. Less the
            // first and last heights, (1000 - 300) / (6 - 2 - 2) = 350 is left for the others.
            double[] levels = { 100, 250, 600, 950, 1100 };
            Assert.Equal(5, steps.Count);
            for (int i = 0; i < 5; i++)
            {
                Assert.All(Points(steps[i]), p => Near(levels[i], p.Z));
                Near(600 * i, Points(steps[i]).Min(p => p.X));
                Near(600 * (i + 1), Points(steps[i]).Max(p => p.X));
                Assert.Equal(("STEP", "C25/30", "7", "ST", 5), (steps[i].Name, steps[i].Material.MaterialString, steps[i].Class, steps[i].AssemblyNumber.Prefix, steps[i].AssemblyNumber.StartNumber));
            }
            // The underside runs at the depth 150 square to the line through the back corners (rise
            // 350 over 600 there), so at step 2's back corners it lies 150 * sqrt(1 + (350/600)^2) below the top.
            List<ContourPoint> back = Points(steps[2]).Where(p => Math.Abs(p.X - 1800) < 0.01).ToList();
            Assert.Equal(2, back.Count);
            Assert.All(back, p => Near(-150 * Math.Sqrt(1 + Math.Pow(350.0 / 600, 2)), p.Chamfer.DZ2));
        }

        [Fact]
        public void AntiSlipProfiles_FollowTheData_AndAreCutOutOfTheirSteps()
        {
            ContourPlate plate = Build(D(("antiScrtCbox", 1), ("footAntiBox", 1), ("cutOutBox", 1), ("profileBox", "FL50*6"), ("rotationCBox", 1),
                ("planeOffBox", 20), ("depthOffBox", 3), ("noseStartOffBox", 60), ("noseEndOffBox", 70),
                ("antiSNameBox", "AS"), ("antiSMatBox", "S235JR"), ("antiSClassBox", "4"), ("antiSPrefixBox", "A"), ("antiSStartNBox", 9)));
            List<ContourPlate> steps = Steps(plate);
            List<Beam> beams = AllObjects().OfType<Beam>().ToList();
            // footAntiBox 1: the first step has one too. Each lies 20 behind its step's front line,
            // which runs from Y 1200 to Y 0, 60 in from its start and 70 in from its end.
            Assert.Equal(5, beams.Count);
            for (int i = 0; i < 5; i++)
            {
                Near(new Point(600 * i + 20, 1140, 300 * i), beams[i].StartPoint);
                Near(new Point(600 * i + 20, 70, 300 * i), beams[i].EndPoint);
                Assert.Equal(("FL50*6", Position.RotationEnum.TOP, -3.0), (beams[i].Profile.ProfileString, beams[i].Position.Rotation, beams[i].Position.DepthOffset));
                Assert.Equal(("AS", "S235JR", "4", "A", 9), (beams[i].Name, beams[i].Material.MaterialString, beams[i].Class, beams[i].PartNumber.Prefix, beams[i].PartNumber.StartNumber));
                Beam cutter = (Beam)Assert.Single(steps[i].GetBooleans()).OperativePart;
                Near(beams[i].StartPoint, cutter.StartPoint);
                Near(beams[i].EndPoint, cutter.EndPoint);
            }
        }

        [Fact]
        public void Assemblies_HoldConcreteSteps_WeldSteelSteps_OrAreRemoved()
        {
            var anti = new (string, object)[] { ("antiScrtCbox", 1), ("footAntiBox", 1), ("profileBox", "FL50*6"), ("incInCastUBox", 1) };
            ContourPlate plate = Build(D(anti.Concat(new (string, object)[] { ("crtAsmblyBox", 1), ("materialBox", "C30/37") }).ToArray()));
            List<ContourPlate> steps = Steps(plate);
            Assembly stairs = steps[0].GetAssembly();
            Assert.All(steps, s => Assert.Equal(stairs.Identifier.ID, s.GetAssembly().Identifier.ID));
            // incInCastUBox 1: each profile's assembly is in it, and the profile takes the step's assembly numbering.
            List<Beam> beams = AllObjects().OfType<Beam>().ToList();
            Assert.Equal(5, beams.Count);
            Assert.All(beams, b => Assert.Contains(stairs.Members, m => m.Identifier.ID == b.GetAssembly().Identifier.ID));
            Assert.All(beams, b => Assert.Equal(steps[0].AssemblyNumber.Prefix, b.AssemblyNumber.Prefix));

            plate = Build(D(("crtAsmblyBox", 1), ("materialBox", "S235JR")));
            steps = Steps(plate);
            List<Weld> welds = AllObjects().OfType<Weld>().ToList();
            Assert.Equal(4, welds.Count);
            for (int i = 1; i < 5; i++)
                Assert.Contains(welds, w => w.ShopWeld && w.MainObject.Identifier.ID == steps[i - 1].Identifier.ID && w.SecondaryObject.Identifier.ID == steps[i].Identifier.ID);

            plate = Build(D(anti.Concat(new (string, object)[] { ("crtAsmblyBox", 0) }).ToArray()));
            Assert.Equal(5, Steps(plate).Count(s => s.GetAssembly() == null));
            Assert.Equal(5, AllObjects().OfType<Beam>().Count(b => b.GetAssembly() == null));
        }

        [Fact]
        public void BottomOffset_CutsTheStepsReachingBelowTheLowestTopLessTheOffset()
        {
            ContourPlate plate = Build(D(("bottomStepBox", 50)));
            List<ContourPlate> steps = Steps(plate);
            // Lowest top 0, less 50: the undersides at the fronts of steps 0 (0 - 304.6) and 1
            // (300 - 454.6) reach below -50; step 2's (600 - 467.7) and the later ones do not.
            for (int i = 0; i < 5; i++)
                Assert.Equal(i < 2 ? 1 : 0, steps[i].GetBooleans().Count);
            for (int i = 0; i < 2; i++)
                Assert.All(Points((ContourPlate)steps[i].GetBooleans()[0].OperativePart), p => Near(-50, p.Z));
        }

        [Fact]
        public void DefineInput_ReturnsThePlateAndOnePointList_UntilPickingEnds()
        {
            ClearModel();
            ContourPlate plate = InsertPlate(0, 0, 3000, 0, 3000, 1200, 0, 1200);
            TextReader stdin = Console.In;
            List<PluginBase.InputDefinition> input;
            try
            {
                Console.SetIn(new StringReader(plate.Identifier.ID + "\n0 600 0\n3000 600 1200\n0 -100 0 0 1300 0\n600 -100 0 600 1300 0\n\n1200 -100 0 1200 1300 0\n"));
                input = new CS_Spiral_concrete_stairs_Net_m006.CS_Spiral_concrete_stairs_Net_m006(D()).DefineInput();
            }
            finally
            {
                Console.SetIn(stdin);
            }
            Assert.Equal(2, input.Count);
            Assert.Equal(plate.Identifier.ID, ((Identifier)input[0].GetInput()).ID);
            var expected = new[] { new Point(0, 600, 0), new Point(3000, 600, 1200), new Point(0, -100, 0), new Point(0, 1300, 0), new Point(600, -100, 0), new Point(600, 1300, 0) };
            ArrayList points = (ArrayList)input[1].GetInput();
            Assert.Equal(expected.Length, points.Count);
            for (int i = 0; i < expected.Length; i++)
                Near(expected[i], (Point)points[i]);
        }

        /// <summary>Like Build, with the plate and the picks raised by z (the work plane stays the global one).</summary>
        private static ContourPlate BuildRaised(PluginData data, double z)
        {
            ClearModel();
            new WorkPlaneHandler().SetCurrentTransformationPlane(new TransformationPlane(new CoordinateSystem(new Point(0, 0, z), new Vector(1, 0, 0), new Vector(0, 1, 0))));
            ContourPlate plate = InsertPlate(0, 0, 3000, 0, 3000, 1200, 0, 1200);
            new WorkPlaneHandler().SetCurrentTransformationPlane(new TransformationPlane());
            var points = new ArrayList { new Point(0, 600, z), new Point(3000, 600, z + 1200) };
            for (int i = 0; i < 6; i++)
            {
                points.Add(new Point(600 * i, -100, z));
                points.Add(new Point(600 * i, 1300, z));
            }
            new CS_Spiral_concrete_stairs_Net_m006.CS_Spiral_concrete_stairs_Net_m006(data).BuildStairs(
                new List<PluginBase.InputDefinition> { new PluginBase.InputDefinition(plate.Identifier), new PluginBase.InputDefinition(points) });
            return plate;
        }

        [Fact]
        public void StepLevels_OnARaisedPlate_StartAtTheStartPoint()
        {
            // Top style 0 and bottom style 0: from the start point's Z 1000 to the end point's 2200.
            List<ContourPlate> steps = Steps(BuildRaised(D(), 1000));
            Assert.Equal(new[] { 1000.0, 1300, 1600, 1900, 2200 }, steps.Select(s => Math.Round(Level(s), 2)));
            // Bottom style 1 and top style 1 take the absolute levels 1100 and 1900.
            steps = Steps(BuildRaised(D(("botCBox", 1), ("bottomBox", 1100), ("topCBox", 1), ("topBox", 1900)), 1000));
            Assert.Equal(new[] { 1100.0, 1300, 1500, 1700, 1900 }, steps.Select(s => Math.Round(Level(s), 2)));
        }

        [Fact]
        public void StepPlates_OnAnAnnularSector_TakeTheLinesCrossingsWithThePlate()
        {
            // Radii 1000 and 2200 over 0 to 90 degrees, the arcs in 6 pieces; 7 radial lines every
            // 15 degrees reach past both arcs, so they cross the plate at its corners; the rise of 1200
            // is split over 7 - 2 steps of 240.
            ClearModel();
            Func<double, int, Point> at = (r, k) => new Point(r * Math.Cos(k * Math.PI / 12), r * Math.Sin(k * Math.PI / 12), 0);
            var xy = new List<double>();
            for (int k = 0; k <= 6; k++)
                xy.AddRange(new[] { at(2200, k).X, at(2200, k).Y });
            for (int k = 6; k >= 0; k--)
                xy.AddRange(new[] { at(1000, k).X, at(1000, k).Y });
            ContourPlate plate = InsertPlate(xy.ToArray());
            var points = new ArrayList { new Point(1600, 0, 0), new Point(0, 1600, 1200) };
            for (int k = 0; k <= 6; k++)
                points.AddRange(new[] { at(900, k), at(2300, k) });
            new CS_Spiral_concrete_stairs_Net_m006.CS_Spiral_concrete_stairs_Net_m006(D()).BuildStairs(
                new List<PluginBase.InputDefinition> { new PluginBase.InputDefinition(plate.Identifier), new PluginBase.InputDefinition(points) });
            List<ContourPlate> steps = Steps(plate);
            Assert.Equal(6, steps.Count);
            for (int i = 0; i < 6; i++)
            {
                Assert.Equal(4, Points(steps[i]).Count);
                foreach (Point corner in new[] { at(1000, i), at(2200, i), at(2200, i + 1), at(1000, i + 1) })
                    Assert.Contains(Points(steps[i]), p => Distance.PointToPoint(p, new Point(corner.X, corner.Y, 240 * i)) < 0.01);
            }
        }
    }
}
