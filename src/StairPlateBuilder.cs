/*
 * Builds plates that follow the edges of stair steps in a Tekla model, working from each step's
 * outline and chamfer points. CreateStairParts splits every step outline into two side runs and
 * joins the runs into closed outlines per side. It offsets or fillets those outlines by the plate
 * thickness and turns them into ContourPlates at FRONT or BEHIND depth, plus a start plate and an
 * end plate. Heights and local planes come from vertical line intersections with the existing
 * plates passed in. SplitPolygonsByDepth must fill the corner-point lists before
 * CollectCoordinateSystems reads them, and InsertPlates reads the collected coordinate systems by
 * index, so the steps only work in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using cs_net_lib.Extensions;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model.Operations;
using cs_net_lib;
using Tekla.Structures.Model;
using CS_Spiral_concrete_stairs_Net_m006;
using static CS_Spiral_concrete_stairs_Net_m006.CS_Spiral_concrete_stairs_Net_m006;
using Polygon = Tekla.Structures.Model.Polygon;
using Model = Tekla.Structures.Model.Model;


/// <summary>
/// Holds the inputs for one stair and the lists that pass data between the outline steps; the lists
/// only grow, so one instance serves one CreateStairParts call.
/// </summary>
internal class StairPlateBuilder
{
    /// <summary>
    /// Existing plates: vertical lines are cast through their solids to find heights and the plate
    /// under a point, plates[0] and the last plate give the planes for the start and end plates,
    /// and all of them join the assembly when requested.
    /// </summary>
    private List<ContourPlate> plates;
	private Model model;
    private PluginData data;
    /// <summary>
    /// Chooses between the corner-extension path and the fillet path in BuildOffsetOutlines.
    /// </summary>
    private bool roundCorners;

    /// <summary>
    /// Plan positions from the reference line; entries 0 and 1 mark where the last step's outline
    /// is split, so the line needs at least two points.
    /// </summary>
    private List<Point> referencePoints;

    /// <summary>
    /// Filled by CollectCoordinateSystems, one entry appended per outline per call and never
    /// cleared; InsertPlates reads entry i for contour plate i of the matching side.
    /// </summary>
    private List<CoordinateSystem> frontCoordinateSystems;
    private List<CoordinateSystem> behindCoordinateSystems;
    /// <summary>
    /// Last point of each segment found by SplitPolygonsByDepth, per side; CollectCoordinateSystems
    /// probes entry i to find the plate under outline i.
    /// </summary>
    private List<Point> frontCornerPoints;
    private List<Point> behindCornerPoints;
    private List<StairStep> steps;

    public StairPlateBuilder(Model model, PluginData data, List<ContourPlate> plates, ArrayList referenceLine, bool roundCorners, List<StairStep> steps)
    {
        this.steps = steps;
        this.plates = plates;
        this.model = model;
        this.data = data;
        this.roundCorners = roundCorners;
        referencePoints = cs_net_lib.Extensions.Extensions.ToPointList(referenceLine);
        frontCoordinateSystems = new List<CoordinateSystem>();
        behindCoordinateSystems = new List<CoordinateSystem>();
        frontCornerPoints = new List<Point>();
        behindCornerPoints = new List<Point>();
    }

    /// <summary>
    /// bottomPoint and topPoint are used only when isSpiral is set. The FRONT outlines pair the
    /// first-side edge runs with the first-side chamfer runs (resultBottomEdge with
    /// resultTopPoints), and the BEHIND outlines pair the second-side runs (resultTopEdge with
    /// resultBottomPoints).
    /// </summary>
    public void CreateStairParts(Point bottomPoint, Point topPoint, bool isSpiral)
    {
        var bottomEdge = new List<List<Point>>();
        var topEdge = new List<List<Point>>();
        
        for (var i = 0; i < steps.Count; i++)
        {
            bottomEdge.Add(new List<Point>());
            topEdge.Add(new List<Point>());
            // Index i refers to the same step in both lists: its outline in bottomEdge and its
            // chamfer points in topEdge.
            bottomEdge[bottomEdge.Count - 1].AddRange(steps[i].Outline);
            topEdge[topEdge.Count - 1].AddRange(steps[i].ChamferPoints);
        }
        
        var resultBottomEdge = new List<List<Point>>();
        var resultTopEdge = new List<List<Point>>();
        var resultTopPoints = new List<List<Point>>();
        var resultBottomPoints = new List<List<Point>>();
        
        // Each call appends one run per step on each side; the last step is split at the reference
        // points instead of at the next step.
        SplitOutlinesByDirection(bottomEdge, ref resultBottomEdge, ref resultTopEdge, false);
        SplitOutlinesByDirection(topEdge, ref resultTopPoints, ref resultBottomPoints, true);

        for (var i = 0; i < resultBottomEdge.Count; i++)
        {
            resultBottomEdge[i].Reverse();
        }
        
        // Run 0 loses its first point and keeps its order, middle runs lose their first point and
        // are reversed, and the last run is only reversed. With four steps, runs 0 to 2 drop a
        // point and runs 1 to 3 are reversed.
        resultTopPoints[0].RemoveAt(0);
        
        for (var i = 1; i < resultTopPoints.Count; i++)
        {
            if (i != resultTopPoints.Count - 1)
            {
                resultTopPoints[i].RemoveAt(0);
            }
            
            resultTopPoints[i].Reverse();
        }
        
        // Every second-side chamfer run except the last drops its final point.
        for (var i = 0; i < resultBottomPoints.Count - 1; i++)
        {
            resultBottomPoints[i].RemoveAt(resultBottomPoints[i].Count - 1);
        }
            
        // Spiral stairs get an extra point where each side crosses the plan position of a level
        // point; bottomPoint goes to the first-side chamfer runs and topPoint to the second-side
        // runs.
        if (isSpiral)
        {
            InsertLevelPoint(ref resultTopPoints, bottomPoint);
            InsertLevelPoint(ref resultBottomPoints, topPoint);
        }
            
        // The last point of the last edge run on each side and the first point of run 0 on each
        // side fix where the first and last outlines are extended, but only in the fillet path of
        // BuildOffsetOutlines.
        var lastBottomEdgePoint = resultBottomEdge[resultBottomEdge.Count - 1][resultBottomEdge[resultBottomEdge.Count - 1].Count - 1];
        var lastTopEdgePoint = resultTopEdge[resultTopEdge.Count - 1][resultTopEdge[resultTopEdge.Count - 1].Count - 1];
        
        var bottomContours = BuildOffsetOutlines(resultBottomEdge, resultTopPoints, Position.DepthEnum.FRONT, lastBottomEdgePoint, lastTopEdgePoint, resultBottomEdge[0][0], resultTopEdge[0][0]);
        var topContours = BuildOffsetOutlines(resultTopEdge, resultBottomPoints, Position.DepthEnum.BEHIND, lastBottomEdgePoint, lastTopEdgePoint, resultBottomEdge[0][0], resultTopEdge[0][0]);
            
            
        var bottomContourPlates = new List<ContourPlate>();
        var topContourPlates = new List<ContourPlate>();

        // Must follow BuildOffsetOutlines, which fills the corner-point lists read here.
        CollectCoordinateSystems(bottomContours, Position.DepthEnum.FRONT);
        CollectCoordinateSystems(topContours, Position.DepthEnum.BEHIND);
            
        for (var i = 0; i < bottomContours.Count; i++)
        {
            bottomContourPlates.Add(CreateContourPlate(bottomContours[i], Position.DepthEnum.FRONT));
        }

        for (var i = 0; i < topContours.Count; i++)
        {
            topContourPlates.Add(CreateContourPlate(topContours[i], Position.DepthEnum.BEHIND));
        }

        // The start plate spans the first two points of the first step's outline and chamfer; the
        // end plate uses the final point of each of the four last runs.
        var supportPoints = CreateSupportPoints(bottomEdge[0], topEdge[0]);
        var cornerPoints = CreateCornerPoints(resultBottomEdge[resultBottomEdge.Count - 1][resultBottomEdge[resultBottomEdge.Count - 1].Count - 1], resultTopPoints[resultTopPoints.Count - 1][resultTopPoints[resultTopPoints.Count - 1].Count - 1],
            resultBottomPoints[resultBottomPoints.Count - 1][resultBottomPoints[resultBottomPoints.Count - 1].Count - 1], resultTopEdge[resultTopEdge.Count - 1][resultTopEdge[resultTopEdge.Count - 1].Count - 1]);

        var bottomPlate = CreateContourPlate(supportPoints, Position.DepthEnum.BEHIND);
        var topPlate = CreateContourPlate(cornerPoints, Position.DepthEnum.BEHIND);
            
        // The temporary beam is inserted to obtain an assembly to collect plates into, and it is
        // deleted at the end whether or not that assembly was used.
        var referenceBeam = CreateReferenceBeam();
        referenceBeam.Insert();
            
        var assembly = referenceBeam.GetAssembly();
            
        // InsertPlates reads plates[0] and the last plate, so the existing plate list must not be
        // empty here.
        InsertPlates(bottomPlate, topPlate, bottomContourPlates, topContourPlates);

        // Only when CastPLConnect is 1 are the existing and new plates added to the assembly,
        // numbered with the start number and prefix from the plugin data, and saved with Modify.
        if (data.CastPLConnect == 1 && plates.Count > 0)
        {
            for (var i = 0; i < plates.Count; i++)
            {
                assembly.Add(plates[i]);
            }

            assembly.Add(bottomPlate);
            assembly.Add(topPlate);

            for (var i = 0; i < bottomContourPlates.Count; i++)
            {
                assembly.Add(bottomContourPlates[i]);
            }

            for (var i = 0; i < topContourPlates.Count; i++)
            {
                assembly.Add(topContourPlates[i]);
            }
                
            assembly.AssemblyNumber.StartNumber = data.CastPLStNr;
                
            assembly.AssemblyNumber.Prefix = data.CastPLAssPref;
                
            assembly.Modify();
        }
            
        referenceBeam.Delete();
    }

    /// <summary>
    /// Adds one point at the level's plan position, with the level's Z, to the run holding the
    /// first crossed segment; nothing is added if no segment is crossed. With more than three runs
    /// only the first three are searched, otherwise all but the last: two runs search run 0 only,
    /// and one run searches nothing.
    /// </summary>
    private void InsertLevelPoint(ref List<List<Point>> points, Point point)
    {
        var allPoints = new List<Point>();
        
        var count = points.Count > 3 ? 3 : points.Count - 1;

        for (var i = 0; i < count; i++)
        {
            allPoints.AddRange(points[i]);
        }

        for (var i = 0; i < allPoints.Count - 1; i++)
        {
            var intersects = new List<Point>();
            var point1 = new Point(allPoints[i]);
            var point2 = new Point(allPoints[i + 1]);
            var linePoint1 = new Point(point);
            var linePoint2 = new Point(point);
                
            // Segment and level point are compared in plan only; both line ends are the same
            // flattened copy of the level point, and a hit counts only when it lies on the
            // segment.
            point1.Z = point2.Z = linePoint1.Z = linePoint2.Z = 0.0;

            Intersect.IntersectLineToLineSegment3D(point1, point2, linePoint1, linePoint2, ref intersects);

            if (intersects.Count > 0 && Geo.IsPointInLineSegment3D(point1, point2, intersects[0]))
            {
                intersects[0].Z = point.Z;

                // The hit goes right after the first point, in any run, that is equal in 3D to the
                // segment start, or is appended when that point ends its run.
                for (var j = 0; j < points.Count; j++)
                {
                    for (var k = 0; k < points[j].Count; k++)
                    {
                        if (Geo.CompareTwoPoints3D(allPoints[i], points[j][k]))
                        {
                            if (k == points[j].Count - 1)
                            {
                                points[j].Add(intersects[0]);
                            }
                            else
                            {
                                points[j].Insert(k + 1, intersects[0]);
                            }

                            return;
                        }
                    }
                }

                return;
            }

            // Each segment start passed before a hit is given the level Z.
            allPoints[i].Z = point.Z;
        }
    }

    /// <summary>
    /// Merges the parts pairwise in list order into one bent plate and gives it the same class,
    /// profile, material, name, numbering and comment as CreateContourPlate. Returns null when
    /// fewer than two parts are given.
    /// </summary>
    internal BentPlate CreateBentPlate(List<ContourPlate> parts)
    {
        if (parts.Count >= 2)
        {
            var bentPlate = Operation.CreateBentPlateByParts(parts[0], parts[1]);
            
            for (var i = 2; i < parts.Count; i++)
            {
                bentPlate = Operation.CreateBentPlateByParts(bentPlate, parts[i]);
            }

            bentPlate.Class = data.CastPLClass;
            bentPlate.Finish = "oil";
            bentPlate.Profile.ProfileString = "P" + data.CastPLT.ToString();
            bentPlate.Material.MaterialString = data.CastPLMaterial;
            bentPlate.Name = data.CastPLName;
            bentPlate.PartNumber.Prefix = data.CastPLPartPref;
            bentPlate.SetUserProperty("DOC_TITLE", data.CastPLComment);
            bentPlate.PartNumber.StartNumber = data.CastPLPartNr;
            bentPlate.Modify();

            return bentPlate;
        }

        return null;
    }

    private double GetHypotenuse(double a, double b)
    {
        return Math.Sqrt(a * a + b * b);
    }
    
    /// <summary>
    /// Returns the direction from firstPoint to secondPoint turned 90 degrees counterclockwise, in
    /// degrees within [0, 360) or as radians, and 0 for points equal in plan. For a rotated offset
    /// of (1, -1), Atan gives -45, the two 180 corrections cancel, and adding 360 gives 315.
    /// </summary>
    private double GetAngle(Point firstPoint, Point secondPoint, bool isRadian = true)
    {
        if (Geo.CompareTwoPoints2D(firstPoint, secondPoint))
        {
            return 0;
        }
        
        var rotated = RotatePoint(firstPoint, secondPoint, 90.0);

        var dx = rotated.X - firstPoint.X;
        var dy = rotated.Y - firstPoint.Y;
        
        var angle = Math.Atan(dy / dx) / Math.PI * 180.0;

        if (dx < 0 || dy < 0)
        {
            angle += 180.0;
        }

        if (dx > 0 && dy < 0)
        {
            angle -= 180.0;
        }
        
        if (angle < 0)
        {
            angle += 360.0;
        }

        angle %= 360.0;
        
        // A straight-down offset has dx of zero, so dy / dx is negative infinity and Atan gives
        // -90; the first correction turns that into 90 and this test into 270.
        if (Compare.EQ(angle, 90.0) && Compare.LT(rotated.Y, firstPoint.Y))
        {
            angle += 180.0;
        }

        return angle * (isRadian ? Constants.DEG_TO_RAD : 1.0);
    }

    /// <summary>
    /// Steps from point against (dx, dy) by distance, with length as the vector's length, and
    /// returns a plan point. Point (0, 0), vector (-10, 0), length 10 and distance 3 give (3, 0).
    /// </summary>
    private Point GetPointAlongVector(Point point, double distance, double length, double dx, double dy)
    {
        var ratio = distance / length;

        return new Point(point.X - dx * ratio, point.Y - dy * ratio);
    }
    
    /// <summary>
    /// Rotates b around a counterclockwise by value degrees in plan; values of 360 or more are
    /// treated as 0 rather than wrapped, so 450 gives no turn.
    /// </summary>
    private Point RotatePoint(Point a, Point b, double value)
    {
        var angle = Compare.GE(value, 360.0) ? 0.0 : value;

        var d = (angle * Math.PI / 180);
        
        var sin = Math.Sin(d);
        var cos = Math.Cos(d);

        
        var c = new Point(b.X - a.X, b.Y - a.Y);

        return new Point(
            c.X * cos - c.Y * sin + a.X,
            c.X * sin + c.Y * cos + a.Y);
    }

    /// <summary>
    /// Rounds the corner between the legs to firstPoint and secondPoint and returns six plan points
    /// on the fillet circle. [0] and [3] are the tangent points at the lower and higher GetAngle
    /// value, [1] and [2] lie a quarter turn outside that range, and [4] and [5] a quarter turn
    /// inside it. CreateInnerOffsetPoints reads [0] to [2] and CreateOuterOffsetPoints reads [3] to
    /// [5].
    /// </summary>
    private List<Point> CreateFilletPoints(Point corner, Point firstPoint, Point secondPoint, double radius, bool reversed)
    {
        var firstVector = new Point(corner - firstPoint);
        var secondVector = new Point(corner - secondPoint);

        // tan is the tangent of half the angle between the legs, so radius / tan is the distance
        // from corner to each tangent point. For legs from (0, 0) to (10, 0) and (0, 10) with
        // radius 3, the tangent points are (3, 0) and (0, 3) and the centre is (3, 3).
        var tan = Math.Abs(Math.Tan((Math.Atan2(firstVector.Y, firstVector.X) - Math.Atan2(secondVector.Y, secondVector.X)) / 2.0));
        var segment = radius / tan;
        var filletRadius = radius;

        var firstLength = GetHypotenuse(firstVector.X, firstVector.Y);
        var secondLength = GetHypotenuse(secondVector.X, secondVector.Y);
        var minLength = Math.Min(firstLength, secondLength);

        // When the tangent distance exceeds the shorter leg, it is clamped to that leg and the
        // radius shrinks so the arc still touches both legs.
        if (segment > minLength)
        {
            segment = minLength;
            filletRadius = minLength * tan;
        }

        var firstTangent = GetPointAlongVector(corner, segment, firstLength, firstVector.X, firstVector.Y);
        var secondTangent = GetPointAlongVector(corner, segment, secondLength, secondVector.X, secondVector.Y);

        // sum adds the two vectors from the tangent points to the corner and so lies along the
        // bisector; the centre is moved from the corner against it by sqrt(segment² + radius²).
        var sum = new Point(corner.X * 2.0 - firstTangent.X - secondTangent.X, corner.Y * 2.0 - firstTangent.Y - secondTangent.Y);
        var sumLength = GetHypotenuse(sum.X, sum.Y);
        var centerDistance = GetHypotenuse(segment, filletRadius);
        var center = GetPointAlongVector(corner, centerDistance, sumLength, sum.X, sum.Y);

        var min = Math.Min(GetAngle(center, secondTangent, false), GetAngle(center, firstTangent, false));
        var max = Math.Max(GetAngle(center, secondTangent, false), GetAngle(center, firstTangent, false));

        var result = new List<Point>();
        var angles = new List<double>();

        angles.Add(min);
        angles.Add(min - 90.0);
        angles.Add(max + 90.0);
        angles.Add(max);
        angles.Add(min + 90.0);
        angles.Add(max - 90.0);
        
        foreach (var angle in angles)
        {
            var x = 0.0;
            var y = 0.0;

            if (reversed)
            {
                // Subtracting 90 degrees undoes the quarter turn in GetAngle, so min and max map
                // back to the tangent points themselves.
                x = center.X + Math.Cos(angle * Math.PI / 180.0 - Math.PI / 2.0) * filletRadius;
                y = center.Y + Math.Sin(angle * Math.PI / 180.0 - Math.PI / 2.0) * filletRadius;
            }
            else
            {
                x = center.X + Math.Cos(angle * Math.PI / 180.0 - Math.PI / 2.0) * filletRadius;
                y = center.Y + Math.Sin(angle * Math.PI / 180.0 - Math.PI / 2.0) * filletRadius;
            }

            result.Add(new Point(x, y));
        }

        // When the inner points are closer to the corner than [1], they replace [1] and [2]; [4]
        // and [5] keep their values.
        if (Compare.LT(Geo.GetDistanceBeetveenTwoPoints2D(result[4], corner),
            Geo.GetDistanceBeetveenTwoPoints2D(result[1], corner)))
        {
            result[1] = result[4];
            result[2] = result[5];
        }
        
        return result;
    }

    /// <summary>
    /// Returns an uninserted beam 10 long along X with a fixed class and profile; the caller
    /// inserts it and later deletes it.
    /// </summary>
    internal Beam CreateReferenceBeam()
    {
        var beam = new Beam();
        
        beam.Class = "5";
        beam.StartPoint = new Point(0.0, 0.0, 0.0);
        beam.EndPoint = new Point(10.0, 0.0, 0.0);
        beam.Profile.ProfileString = "H191.5";
        
        return beam;
    }

    /// <summary>
    /// Inserts each new plate while a SetPlane is open on a coordinate system taken from an
    /// existing plate, after registering the plate's contour points with that plane. The start
    /// plate uses plates[0], the end plate uses the last existing plate, and contour plate i uses
    /// entry i of its side's list. For the start plate and the contour plates, the system is
    /// rebuilt with the plate normal (X cross Y) as its X axis and the same Y axis.
    /// </summary>
    internal void InsertPlates(ContourPlate bottomPlate, ContourPlate topPlate, List<ContourPlate> bottomContourPlates, List<ContourPlate> topContourPlates)
    {
        var setPlane = new SetPlane(model);
        setPlane.Add(bottomPlate.Contour.ContourPoints);
        var coordinateSystem = new CoordinateSystem(plates[0].GetCoordinateSystem().Origin, plates[0].GetCoordinateSystem().AxisX.Cross(plates[0].GetCoordinateSystem().AxisY).GetNormal(), plates[0].GetCoordinateSystem().AxisY);
        
        setPlane.Begin(coordinateSystem);
        bottomPlate.Insert();
        setPlane.End();

        var secondSetPlane = new SetPlane(model);
        secondSetPlane.Add(topPlate.Contour.ContourPoints);
            
        var lastPlate = plates[plates.Count - 1];
        
        secondSetPlane.Begin(lastPlate.GetCoordinateSystem());
        topPlate.Insert();
        secondSetPlane.End();

        for (var i = 0; i < bottomContourPlates.Count; i++)
        {
            var plateSetPlane = new SetPlane(model);
            plateSetPlane.Add(bottomContourPlates[i].Contour.ContourPoints);
            var stepSystem = frontCoordinateSystems[i];
            var plateCoordinateSystem = new CoordinateSystem(stepSystem.Origin, stepSystem.AxisX.Cross(stepSystem.AxisY).GetNormal(), stepSystem.AxisY);
                
            plateSetPlane.Begin(plateCoordinateSystem);
            
            bottomContourPlates[i].Insert();
            plateSetPlane.End();
        }

        for (var i = 0; i < topContourPlates.Count; i++)
        {
            var plateSetPlane = new SetPlane(model);
            plateSetPlane.Add(topContourPlates[i].Contour.ContourPoints);

            var stepSystem = behindCoordinateSystems[i];
            var plateCoordinateSystem = new CoordinateSystem(stepSystem.Origin, stepSystem.AxisX.Cross(stepSystem.AxisY).GetNormal(), stepSystem.AxisY);
                
            plateSetPlane.Begin(plateCoordinateSystem);
            topContourPlates[i].Insert();
            plateSetPlane.End();
        }
    }
    
    /// <summary>
    /// Returns the plan direction from firstPoint to secondPoint in radians within [0, 2π), or 0
    /// for equal points. For second at (1, -1) from first, x = -1 and y = 1: Atan gives -π/4, plus
    /// π twice makes 7π/4. For second at (-1, 0), x = 1: Atan gives 0, plus π makes π.
    /// </summary>
    private static double GetPlaneAngle(Point firstPoint, Point secondPoint)
    {
        if (Geo.CompareTwoPoints2D(firstPoint, secondPoint))
        {
            return 0.0;
        }

        var x = firstPoint.X - secondPoint.X;
        var y = firstPoint.Y - secondPoint.Y;
        
        var angle = Math.Atan(y / x);
        
        if (x < 0.0 && y > 0.0)
        {
            angle += Math.PI;
        }

        if (x > 0.0)
        {
            angle += Math.PI;
            
            return Math.Abs(angle % (Math.PI * 2));
        }

        if (!(y > 0.0))
        {
            return Math.Abs(angle % (Math.PI * 2));
        }

        angle += Math.PI;
            
        return Math.Abs(angle % (Math.PI * 2));
    }

    /// <summary>
    /// Builds an uninserted plate with the plugin's class, material, name, numbering and comment, a
    /// profile of "P" plus the thickness (CastPLT 10 gives P10), one plain contour point per input
    /// point and the given depth.
    /// </summary>
    internal ContourPlate CreateContourPlate(List<Point> points, Position.DepthEnum position)
    {
        var plate = new ContourPlate();
        
        plate.Class = data.CastPLClass;
        plate.Finish = "oil";
        plate.Profile.ProfileString = "P" + data.CastPLT.ToString();
        plate.Material.MaterialString = data.CastPLMaterial;
        plate.Name = data.CastPLName;
        plate.PartNumber.Prefix = data.CastPLPartPref;
        plate.SetUserProperty("DOC_TITLE", data.CastPLComment);
        plate.PartNumber.StartNumber = data.CastPLPartNr;
        
        for (var i = 0; i < points.Count; i++)
        {
            ContourPoint point = new ContourPoint(points[i], null);
            plate.AddContourPoint(point);
        }

        plate.Position.Depth = position;

        return plate;
    }

    /// <summary>
    /// Joins the edge runs into one polygon and the chamfer runs into another, then cuts them into
    /// closed outlines with SplitPolygonsByDepth. Without rounded corners the outlines are shifted
    /// and extended at the marked corners. With rounded corners, a half-thickness offset path with
    /// one fillet per joint between neighbouring outlines decides where outline ends are snapped
    /// onto the existing solids.
    /// </summary>
    internal List<List<Point>> BuildOffsetOutlines(List<List<Point>> bottomEdge, List<List<Point>> topEdge, Position.DepthEnum insertDirection, Point lastBottomEdgePoint, Point lastTopEdgePoint, Point firstBottomEdgePoint, Point firstTopEdgePoint)
    {
        var resultOutlines = new List<List<Point>>();
        var firstPolygon = new Polygon();
        var secondPolygon = new Polygon();
        
        var backwardPoints = new List<Point>();
        var cornerPoints = new List<Point>();
        var forwardPoints = new List<Point>();
        
        bottomEdge.ForEach(wall => firstPolygon.Points.AddRange(wall));
        topEdge.ForEach(wall => secondPolygon.Points.AddRange(wall));
        
        var polygons = new List<Polygon>();

        SplitPolygonsByDepth(firstPolygon, secondPolygon, ref backwardPoints, ref cornerPoints, ref polygons, ref forwardPoints, insertDirection, bottomEdge);

        // Consecutive points equal in 3D are dropped before offsetting.
        if (!roundCorners)
        {
            for (var i = 0; i < polygons.Count; i++)
            {
                for (var j = 1; j < polygons[i].Points.Count; j++)
                {
                    if (Geo.CompareTwoPoints3D(polygons[i].Points[j] as Point, polygons[i].Points[j - 1] as Point))
                    {
                        polygons[i].Points.RemoveAt(j);
                    }
                }
            }

            // OffsetPolygons changes every outline except the last.
            OffsetPolygons(ref polygons, backwardPoints, cornerPoints, forwardPoints, insertDirection);

            for (var i = 0; i < polygons.Count; i++)
            {
                resultOutlines.Add(new List<Point>());
                resultOutlines[resultOutlines.Count - 1].AddRange(polygons[i].Points.ToPointList());
            }

            RemoveCollinearPoints(resultOutlines);

            return resultOutlines;
        }

        for (var i = 0; i < polygons.Count; i++)
        {
            resultOutlines.Add(new List<Point>());
            resultOutlines[resultOutlines.Count - 1].AddRange(polygons[i].Points.ToPointList());
        }

        // One start point per outline (its first point) plus one appended point, so n outlines
        // give n + 1 points and CreateOffsetPolyline returns 2n points.
        var startPoints = new List<Point>();

        for (var i = 0; i < resultOutlines.Count; i++)
        {
            startPoints.Add(new Point(resultOutlines[i][0]));
        }

        // The first and last start points are replaced by points moved along the first and last
        // edge/chamfer pairs by the pair's length plus half the thickness: from the top point
        // toward the bottom point for FRONT, the other way for BEHIND. With a gap of 200 and
        // CastPLT 10, the move is 205.
        var lineLength = Geo.GetDistanceBeetveenTwoPoints2D(lastBottomEdgePoint, lastTopEdgePoint);
        var edgeLength = Geo.GetDistanceBeetveenTwoPoints2D(firstTopEdgePoint, firstBottomEdgePoint);

        if (insertDirection == Position.DepthEnum.FRONT)
        {
            startPoints.Add(Geo.MovePointOnLine(lastTopEdgePoint, lastBottomEdgePoint, lineLength + data.CastPLT / 2));
            startPoints[0] = Geo.MovePointOnLine(firstTopEdgePoint, firstBottomEdgePoint, edgeLength + data.CastPLT / 2);
        }
        else
        {
            startPoints.Add(Geo.MovePointOnLine(lastBottomEdgePoint, lastTopEdgePoint, lineLength + data.CastPLT / 2));
            startPoints[0] = Geo.MovePointOnLine(firstBottomEdgePoint, firstTopEdgePoint, edgeLength + data.CastPLT / 2);
        }

        // The offset path is built in plan, so Z is zeroed on every start point.
        startPoints.ForEach(point => point.Z = 0.0);

        var offsetPoints = CreateOffsetPolyline(startPoints, insertDirection);
        var filletPolygons = new List<Polygon>();

        // For even i, offsets i - 1 and i belong to one interior start point; their midpoint is
        // the fillet corner, and offsets i - 2 and i + 1 are its legs. With 3 outlines there are 6
        // offsets and fillets at i = 2 and 4, one per pair of neighbouring outlines, which keeps
        // index + 1 in range below.
        for (var i = 2; i < offsetPoints.Count - 1; i++)
        {
            if (i % 2 == 0)
            {
                var previousPoint = offsetPoints[i - 2];
                var nextPoint = offsetPoints[i + 1];
                var cornerPoint = Geo.GetCenterPoint2D(offsetPoints[i], offsetPoints[i - 1]);
                // The fillet radius is one and a half plate thicknesses: 15 for CastPLT 10.
                var radius = 1.5 * data.CastPLT;
                var filletPoints = CreateFilletPoints(cornerPoint, previousPoint, nextPoint, radius, false);

                filletPolygons.Add(new Polygon());
                filletPolygons[filletPolygons.Count - 1].Points.AddRange(filletPoints);
            }
        }

        for (var index = 0; index < filletPolygons.Count; index++)
        {
            var nextOutline = resultOutlines[index + 1];
            // startIndex is where the next outline's first point sits in this outline, found by an
            // exact 3D match; a miss gives -1.
            var startIndex = resultOutlines[index].FindIndex(point => Geo.CompareTwoPoints3D(point, nextOutline[0]));

            var outerPoints = CreateOuterOffsetPoints(filletPolygons[index].Points.ToPointList(), insertDirection, resultOutlines[index], resultOutlines[index + 1]);
            var innerPoints = CreateInnerOffsetPoints(filletPolygons[index].Points.ToPointList(), insertDirection, resultOutlines[index], resultOutlines[index + 1]);

            // The outer hit snaps two consecutive points of this outline onto the solid under it,
            // and the inner hit moves the start of the next outline.
            if (outerPoints.Count > 0)
            {
                SnapEndpointToSolids(resultOutlines[index], startIndex, startIndex + 1, outerPoints[0]);
            }

            if (innerPoints.Count > 0)
            {
                AdjustPointToSolids(resultOutlines[index], resultOutlines[index + 1], startIndex, innerPoints[0]);
            }
        }

        RemoveCollinearPoints(resultOutlines);
        // This call appends to the same lists that CreateStairParts fills again after this method
        // returns, so entries from both calls end up in the lists.
        CollectCoordinateSystems(resultOutlines, insertDirection);
        
        return resultOutlines;
    }

    /// <summary>
    /// Treats each outline as closed and deletes every point lying on the segment between its
    /// neighbours, wrapping at both ends. After a removal the same index is tested again against
    /// its new neighbours, so a run of collinear points collapses fully. Always returns true.
    /// </summary>
    private bool RemoveCollinearPoints(List<List<Point>> outlines)
    {
        for (var i = 0; i < outlines.Count; i++)
        {
            var index = 0;

            while (index != outlines[i].Count)
            {
                var next = index == outlines[i].Count - 1 ? 0 : index + 1;
                var previous = index == 0 ? outlines[i].Count - 1 : index - 1;

                if (Geo.IsPointInLineSegment3D(outlines[i][previous], outlines[i][next], outlines[i][index]))
                {
                    outlines[i].RemoveAt(index);
                }
                else
                {
                    index++;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// For outline i, casts a vertical line from Z -10000 to 10000 through corner point i of the
    /// side and appends the coordinate system of the first existing plate whose solid it hits, or
    /// of the last plate if none is hit. Needs a corner point for every outline and at least one
    /// plate.
    /// </summary>
    private void CollectCoordinateSystems(List<List<Point>> outlines, Position.DepthEnum position)
    {
        for (var i = 0; i < outlines.Count; i++)
        {
            var topPoint = position == Position.DepthEnum.FRONT ? new Point(frontCornerPoints[i]) : new Point(behindCornerPoints[i]);
            var bottomPoint = new Point(topPoint);

            topPoint.Z = 10000.0;
            bottomPoint.Z = -10000.0;

            var found = false;
            var index = 0;

            while (!found)
            {
                var lineSolidIntersect = new Intersect.LineSolidIntersect(model);
                var intersects = lineSolidIntersect.LineIntersect(plates[index], bottomPoint, topPoint, Solid.SolidCreationTypeEnum.PLANECUTTED);

                if (plates.Count - 1 == index || intersects.Count > 0)
                {
                    if (position == Position.DepthEnum.FRONT)
                    {
                        frontCoordinateSystems.Add(plates[index].GetCoordinateSystem());
                    }
                    else
                    {
                        behindCoordinateSystems.Add(plates[index].GetCoordinateSystem());
                    }

                    found = true;
                }

                index++;
            }
        }
    }

    /// <summary>
    /// Keeps the first and last points and replaces each interior point by two points half a plate
    /// thickness to one side: nextOffset beside the segment toward the next point, then
    /// previousOffset beside the segment from the previous point. n points give 2n - 2 results, so
    /// 4 points give 6.
    /// </summary>
    internal List<Point> CreateOffsetPolyline(List<Point> points, Position.DepthEnum position)
    {
        var result = new List<Point>();
        result.Add(points[0]);

        for (var i = 1; i < points.Count - 1; i++)
        {
            var setPlane = new SetPlane(model);
            var current = new Point(points[i].X, points[i].Y, 0.0);
            var previous = new Point(points[i - 1].X, points[i - 1].Y, 0.0);
            var below = new Point(current.X, current.Y, -10000.0);
            var offset = data.CastPLT / 2.0;

            Point previousOffset = null;
            Point nextOffset = null;

            // Each plane has X along a segment and Y straight down, so local Z is horizontal and
            // normal to that segment. X reverses between the two segments and the offset sign
            // reverses with it (-T/2, then +T/2), so both points land on the same side. BEHIND
            // negates both X axes, which puts its points on the opposite side from FRONT.
            if (position == Position.DepthEnum.FRONT)
            {
                setPlane.Begin(current, new Vector(previous - current), new Vector(below - current));
                offset *= -1.0;
            }
            else
            {
                setPlane.Begin(current, new Vector(current - previous), new Vector(below - current));
                offset *= -1.0;
            }

            // The offset point is made at local (0, 0, offset) and registered with the open plane
            // before End.
            previousOffset = Geo.MovePoint(new Point(0.0, 0.0, 0.0), new Vector(0.0, 0.0, 1.0), offset);
            setPlane.Add(new Point[] { previousOffset });
            setPlane.End();

            var next = new Point(points[i + 1].X, points[i + 1].Y, 0.0);
            below = new Point(current.X, current.Y, -10000.0);

            var axisX = position == Position.DepthEnum.FRONT ? new Vector(next - current) : new Vector(current - next);
            var axisY = new Vector(below - current);

            setPlane.Begin(current, axisX, axisY);
            nextOffset = Geo.MovePoint(new Point(0.0, 0.0, 0.0), new Vector(0.0, 0.0, 1.0), data.CastPLT / 2);
            setPlane.Add(new Point[] { nextOffset });
            setPlane.End();

            result.Add(nextOffset);
            result.Add(previousOffset);
        }

        result.Add(points[points.Count - 1]);

        return result;
    }

    /// <summary>
    /// Moves the start of nextOutline onto the existing solids under point. The anchor is point's
    /// plan position at a Z from the first plate hit, and the loop finds the first segment where
    /// the cumulative plan length of nextOutline reaches the anchor's distance from its start. Past
    /// the first segment, the points at nextOutline[0]'s plan position move to the anchor's plan
    /// position and the last of them takes a Z from the solid. On the first segment, the first and
    /// last points become the two hits under the anchor. Always returns true.
    /// </summary>
    internal bool AdjustPointToSolids(List<Point> outline, List<Point> nextOutline, int index, Point point)
    {
        var anchorPoint = new Point();
        var endPoint = new Point();

        FindSolidZRange(point, ref anchorPoint, ref endPoint);

        var length = 0.0;
        var anchorDistance = Geo.GetDistanceBeetveenTwoPoints2D(nextOutline[0], anchorPoint);
        var segmentIndex = index;

        // With segment lengths 100 and 200 and the anchor 150 from the start, the running total
        // first passes 150 at i = 1; with the anchor at 50 it stops at i = 0. If the total never
        // reaches the distance, segmentIndex keeps the index that was passed in.
        for (var i = 0; i < nextOutline.Count - 1; i++)
        {
            length += Geo.GetDistanceBeetveenTwoPoints2D(nextOutline[i + 1], nextOutline[i]);

            if (Compare.GT(length, anchorDistance))
            {
                segmentIndex = i;
                break;
            }

            if (Compare.EQ(length, anchorDistance))
            {
                segmentIndex = i;
                break;
            }
        }

        if (segmentIndex != 0)
        {
            // FindAll always includes nextOutline[0] itself, so startPoints is never empty and
            // every point sharing that plan position moves with it.
            var startPoints = nextOutline.FindAll(x => Geo.CompareTwoPoints2D(x, nextOutline[0]));
            startPoints.ForEach(x => x.X = anchorPoint.X);
            startPoints.ForEach(x => x.Y = anchorPoint.Y);

            var lineSolidIntersect = new Intersect.LineSolidIntersect(model);
            var highPoint = new Point(startPoints[startPoints.Count - 1]);
            var lowPoint = new Point(startPoints[startPoints.Count - 1]);

            highPoint.Z = 10000.0;
            lowPoint.Z = -10000.0;

            var intersects = new List<Point>();
            var searching = true;
            var plateIndex = 0;

            while (searching)
            {
                intersects = lineSolidIntersect.LineIntersect(plates[plateIndex], highPoint, lowPoint, Solid.SolidCreationTypeEnum.PLANECUTTED);

                if (intersects.Count > 0)
                {
                    startPoints[startPoints.Count - 1].Z = intersects[intersects.Count - 1].Z;
                    searching = false;
                }
                else if (plateIndex == plates.Count - 1)
                {
                    searching = false;
                }

                plateIndex++;
            }

            return true;
        }

        var intersect = new Intersect.LineSolidIntersect(model);
        var topPoint = new Point(anchorPoint);
        var bottomPoint = new Point(anchorPoint);

        topPoint.Z = 10000.0;
        bottomPoint.Z = -10000.0;

        var hits = new List<Point>();
        var isSearching = true;
        var solidIndex = 0;

        while (isSearching)
        {
            hits = intersect.LineIntersect(plates[solidIndex], topPoint, bottomPoint, Solid.SolidCreationTypeEnum.PLANECUTTED);

            // A hit must hold at least two points; if no plate is hit, the anchor and end from
            // FindSolidZRange are kept.
            if (hits.Count > 0)
            {
                anchorPoint = hits[0];
                endPoint = hits[1];
                isSearching = false;
            }
            else if (solidIndex == plates.Count - 1)
            {
                isSearching = false;
            }

            solidIndex++;
        }

        nextOutline[0] = anchorPoint;
        nextOutline[nextOutline.Count - 1] = endPoint;

        return true;
    }

    /// <summary>
    /// Replaces outline[index] and outline[index + 1] with the two hits of a vertical line, at
    /// point's plan position, on the first existing plate it meets. If no plate is met, both keep
    /// point's plan position with the Z values from FindSolidZRange. index + 1 must lie inside
    /// outline. Always returns true.
    /// </summary>
    internal bool SnapEndpointToSolids(List<Point> outline, int index, int index2, Point point)
    {
        var firstEdgePoint = new Point();
        var secondEdgePoint = new Point();

        FindSolidZRange(point, ref firstEdgePoint, ref secondEdgePoint);

        var lineSolidIntersect = new Intersect.LineSolidIntersect(model);
        var topPoint = new Point(firstEdgePoint);
        var bottomPoint = new Point(firstEdgePoint);

        // FindSolidZRange casts from low to high and stores hit [1] first; here the line runs from
        // high to low and hit [0] is stored first.
        topPoint.Z = 10000.0;
        bottomPoint.Z = -10000.0;

        var intersects = new List<Point>();
        var searching = true;
        var plateIndex = 0;

        while (searching)
        {
            intersects = lineSolidIntersect.LineIntersect(plates[plateIndex], topPoint, bottomPoint, Solid.SolidCreationTypeEnum.PLANECUTTED);

            if (intersects.Count > 0)
            {
                firstEdgePoint = intersects[0];
                secondEdgePoint = intersects[1];
                searching = false;
            }
            else if (plateIndex == plates.Count - 1)
            {
                searching = false;
            }

            plateIndex++;
        }
        
        outline[index] = firstEdgePoint;
        outline[index + 1] = secondEdgePoint;
        
        return true;
    }

    /// <summary>
    /// Projects fillet point [0] onto the line from [1] toward [2], using the cosine of the angle
    /// at [1], and forms a segment from that foot to [0]; for BEHIND the foot moves 50 toward [0].
    /// The segment is intersected in plan with the first segment of pathPoints, whose ends are
    /// moved by -1000 and -1500 along it. Returns the hits, which may be empty. pathPoints needs a
    /// point that differs in plan from its first point.
    /// </summary>
    internal List<Point> CreateInnerOffsetPoints(List<Point> points, Position.DepthEnum position, List<Point> outline, List<Point> pathPoints)
    {
        var point = points[0];
        var lineStart = points[1];
        var lineEnd = points[2];
        var distance = Geo.GetDistanceBeetveenTwoPoints2D(point, lineStart);
        var projectedLength = Math.Cos(Geo.GetAngle2D(lineStart, point, lineEnd)) * distance;
        var projectedPoint = new Point(Geo.MovePointOnLine(lineStart, lineEnd, projectedLength));
        
        if (position == Position.DepthEnum.BEHIND)
        {
            projectedPoint = Geo.MovePointOnLine(projectedPoint, point, 50.0);
        }

        var lineSegment = new LineSegment(new Point(projectedPoint), new Point(point));
        var offPathPoint = pathPoints.Find(x => !Geo.CompareTwoPoints2D(x, pathPoints[0]) && !Geo.CompareTwoPoints3D(x, pathPoints[0]));
        var pathSegment = new LineSegment(new Point(pathPoints[0]), new Point(offPathPoint));
        
        var intersects = new List<Point>();

        pathSegment.Point2.Z = 0.0;
        pathSegment.Point1.Z = 0.0;
        lineSegment.Point1.Z = 0.0;
        lineSegment.Point2.Z = 0.0;
        
        pathSegment.Point1 = Geo.MovePointOnLine(pathSegment.Point1, pathSegment.Point2, -1000.0);
        pathSegment.Point2 = Geo.MovePointOnLine(pathSegment.Point2, pathSegment.Point1, -1500.0);
        
        Intersect.IntersectLineSegmentToLineSegment2D(lineSegment, pathSegment, ref intersects, false);
        
        return intersects;
    }

    /// <summary>
    /// Builds the same projected segment from fillet points [3] to [5] and intersects it in plan
    /// with the outline segment that ends at pathPoints[0], after moving both of that segment's
    /// ends by -1000 along it. pathPoints[0] must appear in outline at index 1 or later.
    /// </summary>
    internal List<Point> CreateOuterOffsetPoints(List<Point> points, Position.DepthEnum position, List<Point> outline, List<Point> pathPoints)
    {
        var point = points[3];
        var lineStart = points[4];
        var lineEnd = points[5];
        var distance = Geo.GetDistanceBeetveenTwoPoints2D(point, lineStart);
        var projectedLength = Math.Cos(Geo.GetAngle2D(lineStart, point, lineEnd)) * distance;
        var projectedPoint = new Point(Geo.MovePointOnLine(lineStart, lineEnd, projectedLength));
        
        if (position == Position.DepthEnum.BEHIND)
        {
            projectedPoint = Geo.MovePointOnLine(projectedPoint, point, 50.0);
        }

        var index = outline.FindIndex(x => Geo.CompareTwoPoints3D(x, pathPoints[0]));
        
        var lineSegment = new LineSegment(projectedPoint, point);
        var outlineSegment = new LineSegment(outline[index], outline[index - 1]);
        
        var intersects = new List<Point>();
        
        outlineSegment.Point1 = Geo.MovePointOnLine(outlineSegment.Point1, outlineSegment.Point2, -1000.0);
        outlineSegment.Point2 = Geo.MovePointOnLine(outlineSegment.Point2, outlineSegment.Point1, -1000.0);
        
        Intersect.IntersectLineSegmentToLineSegment2D(lineSegment, outlineSegment, ref intersects, false);
        
        return intersects;
    }

    /// <summary>
    /// Sets both out points to point's position and, for the first existing plate that a vertical
    /// line through the point hits, takes their Z from hits [1] and [0]. If no plate is hit, both
    /// keep point's own Z. A hit must hold two points. Always returns true.
    /// </summary>
    internal bool FindSolidZRange(Point point, ref Point firstEdgePoint, ref Point secondEdgePoint)
    {
        var lowPoint = new Point(point.X, point.Y, -10000.0);
        var highPoint = new Point(point.X, point.Y, 10000.0);
        
        var lineSolidIntersect = new Intersect.LineSolidIntersect(model);
        var intersects = new List<Point>();
        
        firstEdgePoint = new Point(point);
        secondEdgePoint = new Point(point);
        
        for (var i = 0; i < plates.Count; i++)
        {
            intersects = lineSolidIntersect.LineIntersect(plates[i], lowPoint, highPoint, Solid.SolidCreationTypeEnum.PLANECUTTED);

            if (intersects.Count != 0)
            {
                firstEdgePoint.Z = intersects[1].Z;
                secondEdgePoint.Z = intersects[0].Z;
                
                break;
            }
        }

        return true;
    }
    
    /// <summary>
    /// Draws the three points and a vertical plane through the plan positions of the first two
    /// points.
    /// </summary>
    internal void DrawDebugPoints(Point firstPoint, Point secondPoint, Point thirdPoint)
    {
        UI.DrawPoint(firstPoint, "20");
        UI.DrawPoint(secondPoint, "0");
        UI.DrawPoint(thirdPoint, "9");

        var setPlane = new SetPlane(model);
        var origin = new Point(firstPoint.X, firstPoint.Y, 0.0);
        var xPoint = new Point(secondPoint.X, secondPoint.Y, 0.0);
        var below = new Point(firstPoint.X, firstPoint.Y, -10000.0);
        
        setPlane.Begin(origin, new Vector(xPoint - origin), new Vector(below - origin));
        UI.DrawPlane();
        setPlane.End();
    }

    /// <summary>
    /// Cuts polygon at its corners into segments, cuts secondPolygon at the points that match
    /// segment ends, and joins segment i with the reversed back segment i into closed outline i. A
    /// corner is a point whose plan angle is neither 0 nor within half a degree of 180; the corner
    /// point ends one segment and starts the next. Corners whose local direction to the following
    /// point lies between 250 and 360 degrees go to cornerPoints.
    /// </summary>
    internal void SplitPolygonsByDepth(Polygon polygon, Polygon secondPolygon, ref List<Point> backwardPoints, ref List<Point> cornerPoints, ref List<Polygon> polygons, ref List<Point> forwardPoints, Position.DepthEnum position, List<List<Point>> outlines)
    {
        var segments = new List<Polygon>();
        var backSegments = new List<Polygon>();
        
        segments.Add(new Polygon());
        segments[segments.Count - 1].Points.Add(polygon.Points[0]);

        for (var i = 1; i < polygon.Points.Count - 1; i++)
        {
            var angle = 0.0;

            // When point i and the next point share a plan position, the angle is taken at the
            // second point of the pair, between i - 1 and i + 2, or set to 180 (no cut) at the end
            // of the polygon. A point repeating the previous one in plan never cuts.
            if (Geo.CompareTwoPoints2D(polygon.Points[i] as Point, polygon.Points[i + 1] as Point))
            {
                if (polygon.Points.Count > i + 2)
                {
                    angle = Geo.GetAngle2D(polygon.Points[i + 1] as Point, polygon.Points[i - 1] as Point, polygon.Points[i + 2] as Point);
                    angle = angle.ToDegree();
                }
                else
                {
                    angle = 180.0;
                }
            }
            else if (Geo.CompareTwoPoints2D(polygon.Points[i] as Point, polygon.Points[i - 1] as Point))
            {
                angle = 180.0;
            }
            else
            {
                angle = Geo.GetAngle2D(polygon.Points[i] as Point, polygon.Points[i - 1] as Point, polygon.Points[i + 1] as Point);
                angle = angle.ToDegree();
                angle = Math.Round(angle, 2);
            }
            
            // A right angle (90) cuts; 179.8 does not. In the plain case the angle is rounded to
            // two decimals first.
            if (!(Compare.LE(angle, 180.5) && Compare.GE(angle, 179.5)))
            {
                if (!Compare.EQ(angle, 0.0))
                {
                    segments[segments.Count - 1].Points.Add(polygon.Points[i]);
                    segments.Add(new Polygon());

                    // For a pair of points sharing a plan position, the second point becomes the
                    // corner and the first is skipped.
                    if (i < polygon.Points.Count - 1 && Geo.CompareTwoPoints2D(polygon.Points[i] as Point, polygon.Points[i + 1] as Point))
                    {
                        i++;
                    }

                    var corner = new Point(polygon.Points[i] as Point);

                    var outlineIndex = 0;
                    var pointIndex = 0;

                    var pointFound = false;
                    
                    // previous is the point before the corner in the first outline run that holds
                    // the corner in plan; a corner at the start of its run falls back to the run's
                    // first point.
                    for (var j = 0; j < outlines.Count; j++)
                    {
                        for (var k = 0; k < outlines[j].Count; k++)
                        {
                            var candidate = new Point(outlines[j][k]);
                            var flatCorner = new Point(corner);

                            candidate.Z = flatCorner.Z = 0.0;

                            if (Geo.CompareTwoPoints2D(candidate, flatCorner))
                            {
                                outlineIndex = j;
                                pointIndex = k - 1;

                                pointFound = true;
                                break;
                            }
                        }

                        if (pointFound)
                        {
                            break;
                        }
                    }

                    if (pointIndex == -1)
                    {
                        pointIndex = 0;
                    }
                    
                    var previous = new Point(outlines[outlineIndex][pointIndex]);
                    var next = new Point(polygon.Points[i + 1] as Point);

                    corner.Z = next.Z = previous.Z = 0.0;

                    var axisX = new Vector(previous - corner);
                    var axisY = new Vector(corner - next);

                    var setPlane = new SetPlane(model);

                    setPlane.Add(new Point[] { next });
                    setPlane.Add(new Point[] { corner });
                    setPlane.Add(new Point[] { previous });
                    
                    // The plane has X toward previous and Y from next toward corner, flipped when
                    // needed so that X cross Y has positive Z; GetPlaneAngle is taken while the
                    // plane is open.
                    setPlane.Begin(corner, axisX, axisX.Cross(axisY).Z < 0.0 ? axisY * -1.0 : axisY);
                    angle = GetPlaneAngle(corner, next);
                    angle = Math.Round(angle.ToDegree(), 2);
                    setPlane.End();

                    // BEHIND mirrors the angle, so 300 on one side reads as 60 on the other. Only
                    // angles from 250 to 360 mark a corner for ExtendPolygonCorners.
                    if (position == Position.DepthEnum.BEHIND)
                    {
                        angle = 360 - angle;
                    }

                    if (!Compare.GE(angle, 0.0) || !Compare.LE(angle, 120.0))
                    {
                        if (Compare.LE(angle, 360.0) && Compare.GE(angle, 250.0))
                        {
                            cornerPoints.Add(polygon.Points[i] as Point);
                        }
                    }
                }
            }
            
            segments[segments.Count - 1].Points.Add(polygon.Points[i]);
            
            if (i == polygon.Points.Count - 2)
            {
                segments[segments.Count - 1].Points.Add(polygon.Points[i + 1]);
            }
        }
        
        backSegments.Add(new Polygon());
        backSegments[backSegments.Count - 1].Points.Add(secondPolygon.Points[0]);
        
        // Segments are scanned from the last match onward, and the matching point ends one back
        // segment and starts the next.
        var searchStart = 0;
        
        for (var i = 1; i < secondPolygon.Points.Count; i++)
        {
            for (var j = searchStart; j < segments.Count; j++)
            {
                if (Geo.CompareTwoPoints2D(segments[j].Points[segments[j].Points.Count - 1] as Point, secondPolygon.Points[i] as Point))
                {
                    backSegments[backSegments.Count - 1].Points.Add(secondPolygon.Points[i]);
                    backSegments.Add(new Polygon());
                    
                    searchStart = j + 1;
                    
                    break;
                }
            }

            backSegments[backSegments.Count - 1].Points.Add(secondPolygon.Points[i]);
        }

        // Reversing the back segments makes each closed outline run out along the first polygon
        // and return along the second.
        for (var i = 0; i < backSegments.Count; i++)
        {
            backSegments[i].Points.Reverse();
        }

        for (var i = 0; i < segments.Count; i++)
        {
            polygons.Add(new Polygon());
            polygons[i].Points.AddRange(segments[i].Points);

            // If secondPolygon yields fewer pieces than there are segments, the trailing outlines
            // are open runs of the first polygon only.
            if (i < backSegments.Count)
            {
                polygons[i].Points.AddRange(backSegments[i].Points);
            }

            if (position == Position.DepthEnum.FRONT)
            {
                frontCornerPoints.Add(segments[i].Points[segments[i].Points.Count - 1] as Point);
            }
            else
            {
                behindCornerPoints.Add(segments[i].Points[segments[i].Points.Count - 1] as Point);
            }
        }
    }

    /// <summary>
    /// Applies the backward shift, the corner extension and the forward shift, in that order, to
    /// every outline except the last, which is left as built.
    /// </summary>
    internal void OffsetPolygons(ref List<Polygon> polygons, List<Point> backwardPoints, List<Point> cornerPoints, List<Point> forwardPoints, Position.DepthEnum position)
    {
        for (var i = 0; i < polygons.Count - 1; i++)
        {
            polygons[i] = ShiftPolygonEdgesBackward(polygons[i], backwardPoints, position);
            polygons[i] = ExtendPolygonCorners(polygons[i], cornerPoints, position);
            polygons[i] = ShiftPolygonEdgesForward(polygons[i], forwardPoints, position);
        }
    }

    /// <summary>
    /// Collects interior points equal in 3D to an edge point and interior points equal to one only
    /// in plan, then pairs the two lists by position. The i-th exact match moves CastPLT toward its
    /// previous point, and the i-th plan-only match moves CastPLT toward its next point. There must
    /// be at least as many plan-only matches as exact ones. With no edge points, the result is just
    /// a copy of the point list.
    /// </summary>
    private Polygon ShiftPolygonEdgesForward(Polygon polygon, List<Point> edges, Position.DepthEnum position)
    {
        var result = new Polygon();
        result.Points.AddRange(polygon.Points);

        var exactIndices = new List<int>();
        var planOnlyIndices = new List<int>();

        for (var i = 1; i < result.Points.Count - 1; i++)
        {
            for (var j = 0; j < edges.Count; j++)
            {
                if (Geo.CompareTwoPoints3D(result.Points[i] as Point, edges[j]))
                {
                    exactIndices.Add(i);
                }
                else if (Geo.CompareTwoPoints2D(result.Points[i] as Point, edges[j]))
                {
                    planOnlyIndices.Add(i);
                }
            }
        }

        for (var i = 0; i < exactIndices.Count; i++)
        {
            var distance = exactIndices[i] == 0 ? 0.0 : data.CastPLT;
            result.Points[exactIndices[i]] = Geo.MovePointOnLine(result.Points[exactIndices[i]] as Point, result.Points[exactIndices[i] - 1] as Point, distance);
            result.Points[planOnlyIndices[i]] = Geo.MovePointOnLine(result.Points[planOnlyIndices[i]] as Point, result.Points[planOnlyIndices[i] + 1] as Point, distance);
        }

        return result;
    }

    /// <summary>
    /// Uses the same matching and pairing as ShiftPolygonEdgesForward; interior indices start at 1,
    /// so the distance is always +CastPLT.
    /// </summary>
    internal Polygon ShiftPolygonEdgesBackward(Polygon polygon, List<Point> edges, Position.DepthEnum position)
    {
        var result = new Polygon();
        result.Points.AddRange(polygon.Points);

        var exactIndices = new List<int>();
        var planOnlyIndices = new List<int>();
        
        for (var i = 1; i < result.Points.Count - 1; i++)
        {
            for (var j = 0; j < edges.Count; j++)
            {
                if (Geo.CompareTwoPoints3D(result.Points[i] as Point, edges[j]))
                {
                    exactIndices.Add(i);
                }
                else if (Geo.CompareTwoPoints2D(result.Points[i] as Point, edges[j]))
                {
                    planOnlyIndices.Add(i);
                }
            }
        }

        for (var i = 0; i < exactIndices.Count; i++)
        {
            var distance = exactIndices[i] == 0 ? -data.CastPLT : data.CastPLT;
            result.Points[exactIndices[i]] = Geo.MovePointOnLine(result.Points[exactIndices[i]] as Point, result.Points[exactIndices[i] - 1] as Point, distance);
            result.Points[planOnlyIndices[i]] = Geo.MovePointOnLine(result.Points[planOnlyIndices[i]] as Point, result.Points[planOnlyIndices[i] + 1] as Point, distance);
        }

        return result;
    }

    /// <summary>
    /// For each marked corner found in the polygon (matched in plan, not at either end), pulls the
    /// corner back one thickness toward its previous point and moves the following point to match.
    /// Indices come from the input polygon, and they equal result's because only point values
    /// change. The following point needs another point after it.
    /// </summary>
    internal Polygon ExtendPolygonCorners(Polygon polygon, List<Point> edges, Position.DepthEnum position)
    {
        var result = new Polygon();
        result.Points.AddRange(polygon.Points);
        
        for (var i = 0; i < edges.Count; i++)
        {
            var index = FindPointIndex(polygon, edges[i]);

            if (index <= 0)
            {
                continue;
            }

            var nextIndex = index + 1;

            var current = new Point(result.Points[index] as Point);
            var previous = new Point(result.Points[index - 1] as Point);
            var next = new Point(result.Points[nextIndex] as Point);
            var afterNext = new Point(result.Points[nextIndex + 1] as Point);

            var line = new LineSegment(current, Geo.MovePointOnLine(current, previous, 10000.0));
            var nextLine = new LineSegment(next, Geo.MovePointOnLine(next, afterNext, 10000.0));

            var intersects = new List<Point>();
            // One line runs 10000 from the corner toward its previous point, the other from the
            // following point toward the point after it. Where they meet, the following point
            // moves toward the meeting point by the thickness times the ratio of its distance to
            // the corner's distance. With CastPLT 10, the corner 100 and the next point 50 from
            // the meeting point, the corner moves 10 and the next point moves 5.
            Intersect.IntersectLineSegmentToLineSegment3D(line, nextLine, ref intersects);

            if (intersects.Count > 0)
            {
                var length = Geo.GetDistanceBeetveenTwoPoints3D(line.Point1, intersects[0]);
                var ratio = Geo.GetDistanceBeetveenTwoPoints3D(nextLine.Point1, intersects[0]) / length;

                var distance = data.CastPLT * ratio;

                result.Points[index] = Geo.MovePointOnLine(current, previous, data.CastPLT);
                result.Points[nextIndex] = Geo.MovePointOnLine(nextLine.Point1, intersects[0], distance);
                
                continue;
            }
            
            // Without a meeting point, both move a full thickness: the corner toward its previous
            // point and the next point toward the one after it.
            result.Points[index] = Geo.MovePointOnLine(result.Points[index] as Point, result.Points[index - 1] as Point, data.CastPLT);
            result.Points[nextIndex] = Geo.MovePointOnLine(result.Points[nextIndex] as Point, result.Points[nextIndex + 1] as Point, data.CastPLT);
        }

        return result;
    }

    /// <summary>
    /// Returns the index of the first point equal in plan to point, ignoring the first and last
    /// points, or -1 when there is none.
    /// </summary>
    internal int FindPointIndex(Polygon polygon, Point point)
    {
        var result = -1;
        var found = false;
        var index = 0;

        foreach (Point item in polygon.Points)
        {
            if (index > 0 && polygon.Points.Count - 1 != index && !found && Geo.CompareTwoPoints2D(point, item))
            {
                result = index;
                found = true;
            }

            index++;
        }

        return result;
    }

    /// <summary>
    /// For each existing plate, lists its contour points and, beside them, the first hit of a
    /// vertical line at each point on that plate's own solid. A contour point without a hit adds
    /// nothing to the second list, so the two lists' indices can drift apart.
    /// </summary>
    internal void CollectPlateOutlines(ref List<List<Point>> outlines, ref List<List<Point>> bottomOutlines)
    {
        for (var i = 0; i < plates.Count; i++)
        {
            var outline = new List<Point>();
            var bottomOutline = new List<Point>();

            for (var j = 0; j < plates[i].Contour.ContourPoints.Count; j++)
            {
                outline.Add(plates[i].Contour.ContourPoints[j] as Point);

                var lineSolidIntersect = new Intersect.LineSolidIntersect(model);
                var lowPoint = new Point(outline[j].X, outline[j].Y, -10000.0);
                var highPoint = new Point(outline[j].X, outline[j].Y, 10000.0);

                var intersects = lineSolidIntersect.LineIntersect(plates[i], lowPoint, highPoint, Solid.SolidCreationTypeEnum.PLANECUTTED);

                if (intersects.Count > 0)
                {
                    bottomOutline.Add(intersects[0]);
                }
            }

            outlines.Add(outline);
            bottomOutlines.Add(bottomOutline);
        }
    }

    /// <summary>
    /// Splits each step outline using point 0 and point 1 of that step and of the next step. The
    /// second-side run goes from the step's own point 1 up to and including the point matching the
    /// next step's point 1. The first-side run starts at the point matching the next step's point
    /// 0, runs to the end and closes with the step's point 0; it stops early, that point included,
    /// at any later point that matches point 0 in plan. The last step has no next step and is split
    /// at the reference points.
    /// </summary>
    internal void SplitOutlinesByDirection(List<List<Point>> edges, ref List<List<Point>> firstSideEdges, ref List<List<Point>> secondSideEdges, bool isTop)
    {
        List<Point> firstPoints = CollectFirstPoints(edges);
        List<Point> secondPoints = CollectSecondPoints(edges);

        for (int i = 0; i < edges.Count - 1; i++)
        {
            bool vectorFound = false;
            bool isRootPointFound = false;

            firstSideEdges.Add(new List<Point>());
            secondSideEdges.Add(new List<Point>());

            for (int j = 0; j < edges[i].Count; j++)
            {
                if (Geo.CompareTwoPoints2D(secondPoints[i], edges[i][j]))
                {
                    vectorFound = true;
                }

                if (vectorFound)
                {
                    secondSideEdges[secondSideEdges.Count - 1].Add(edges[i][j]);
                }

                if (Geo.CompareTwoPoints2D(secondPoints[i + 1], edges[i][j]))
                {
                    vectorFound = false;
                }

                if (Geo.CompareTwoPoints2D(firstPoints[i + 1], edges[i][j]))
                {
                    isRootPointFound = true;
                }
                
                if (isRootPointFound)
                {
                    firstSideEdges[firstSideEdges.Count - 1].Add(edges[i][j]);

                    if (j == edges[i].Count - 1)
                    {
                        firstSideEdges[firstSideEdges.Count - 1].Add(edges[i][0]);
                    }
                }

                if (Geo.CompareTwoPoints2D(firstPoints[i], edges[i][j]))
                {
                    isRootPointFound = false;
                }
            }
        }

        // The two reference points are located in plan on the last outline and ordered so that
        // iTop is the smaller index. Points 1 to iTop go to the second side, and the rest,
        // followed by point 0, go to the first side. With 6 points and matches at 4 and 2, the
        // second side gets p1, p2 and the first side gets p3, p4, p5, p0.
        int iTop = edges[edges.Count - 1].FindIndex(point => Geo.CompareTwoPoints2D(point, referencePoints[0]));
        int iBottom = edges[edges.Count - 1].FindIndex(point => Geo.CompareTwoPoints2D(point, referencePoints[1]));

        var listTop = new List<Point>();
        var listBottom = new List<Point>();

        if (iTop > iBottom)
        {
            int swap = iTop;
            iTop = iBottom;
            iBottom = swap;
        }
            
        bool passed = false;
            
        for (int i = 1; i < edges[edges.Count - 1].Count; i++)
        {
            if (!passed)
            {
                listBottom.Add(edges[edges.Count - 1][i]);
                    
                if (i == iTop)
                {
                    passed = true;
                }
            }
            else
            {
                listTop.Add(edges[edges.Count - 1][i]);
            }
        }
            
        listTop.Add(edges[edges.Count - 1][0]);

        secondSideEdges.Add(new List<Point>());
        firstSideEdges.Add(new List<Point>());
        secondSideEdges[secondSideEdges.Count - 1].AddRange(listBottom);
        firstSideEdges[firstSideEdges.Count - 1].AddRange(listTop);
    }
    
    /// <summary>
    /// Point 0 of every outline, in outline order.
    /// </summary>
    internal List<Point> CollectFirstPoints(List<List<Point>> edges)
    {
        var firstPoints = new List<Point>();
        
        for (var i = 0; i < edges.Count; i++)
        {
            firstPoints.Add(edges[i][0]);
        }

        return firstPoints;
    }

    /// <summary>
    /// Point 1 of every outline, so every outline needs at least two points.
    /// </summary>
    internal List<Point> CollectSecondPoints(List<List<Point>> edges)
    {
        var secondPoints = new List<Point>();
        
        for (var i = 0; i < edges.Count; i++)
        {
            secondPoints.Add(edges[i][1]);
        }

        return secondPoints;
    }

    /// <summary>
    /// Makes the start plate outline from the first two points of the first step's outline and
    /// chamfer: each end is moved by -CastPLT along the line to the other end, and the points are
    /// ordered bottom 0, bottom 1, top 1, top 0 so they run round the quad.
    /// </summary>
    internal List<Point> CreateSupportPoints(List<Point> bottomPoints, List<Point> topPoints)
    {
        var supportPoints = new List<Point>();
        
        var firstBottom = new Point(Geo.MovePointOnLine(bottomPoints[0], bottomPoints[1], -data.CastPLT));
        var secondBottom = new Point(Geo.MovePointOnLine(bottomPoints[1], bottomPoints[0], -data.CastPLT));
        var secondTop = new Point(Geo.MovePointOnLine(topPoints[1], topPoints[0], -data.CastPLT));
        var firstTop = new Point(Geo.MovePointOnLine(topPoints[0], topPoints[1], -data.CastPLT));

        supportPoints.Add(firstBottom);
        supportPoints.Add(secondBottom);
        supportPoints.Add(secondTop);
        supportPoints.Add(firstTop);
        
        return supportPoints;
    }

    /// <summary>
    /// Returns an empty list, and so an end plate without contour points, when there are fewer than
    /// two existing plates or the last one has fewer than three contour points. Otherwise the four
    /// points are registered with a SetPlane opened on the last plate's coordinate system and
    /// closed at once, then listed as fourth, first, second, third to run round the end plate.
    /// </summary>
    internal List<Point> CreateCornerPoints(Point firstPoint, Point secondPoint, Point thirdPoint, Point fourthPoint)
    {
        var points = new List<Point>();

        if (plates.Count < 2)
        {
            return points;
        }

        if (plates[plates.Count - 1].Contour.ContourPoints.Count < 3)
        {
            return points;
        }

        var setPlane = new SetPlane(model);
                
        setPlane.Add(points);
        setPlane.Add(new Point[] { fourthPoint, firstPoint, secondPoint, thirdPoint });
                
        setPlane.Begin(plates[plates.Count - 1].GetCoordinateSystem());
        setPlane.End();
                
        points.Add(fourthPoint);
        points.Add(firstPoint);
        points.Add(secondPoint);
        points.Add(thirdPoint);
        
        return points;
    }
}
