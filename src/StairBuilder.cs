/*
 * Turns a set of concrete step plates into StairStep records and, when chamfers are enabled, cuts
 * a profiled groove under each step's front edge. The constructor builds boundary lines from the
 * point pairs and fills unset plugin values with defaults. BuildSteps then orders the plates by
 * height, matches each plate's contour edges to the boundary lines on either side of it, and
 * records heights, probe points and face outlines. It passes a parallel set of steps to
 * ApplyChamfers, which picks bottom, middle or top settings for each step and calls AddChamferCut.
 * AddChamferCut first moves the plate's edge-end contour points with AdjustEdgeChamfers and then
 * subtracts a temporary cut plate. Each cut appends one entry to the public point lists and
 * StepCoordinateSystems, so these lists grow across all steps of a run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Tekla.Structures;
using Tekla.Structures.Catalogs;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using CS_Spiral_concrete_stairs_Net_m006;
using static CS_Spiral_concrete_stairs_Net_m006.CS_Spiral_concrete_stairs_Net_m006;
using cs_net_lib;
using cs_net_lib.Extensions;
using static cs_net_lib.Intersect;
using Point = Tekla.Structures.Geometry3d.Point;
using Line = Tekla.Structures.Geometry3d.Line;
using Plane = Tekla.Structures.Geometry3d.Plane;
using Model = Tekla.Structures.Model.Model;

internal class StairBuilder
{
	private PluginData pluginData;

	private Model model;

	private List<LineSegment> stepLines;

	/// <summary>
	/// One entry per cut: the groove corner at the far end of its lower run, offset by the cut
	/// width from under the edge.
	/// </summary>
	public List<Point> StepEndPoints;

	/// <summary>
	/// Per cut, the midpoint of the primary edge with its X moved to the middle of the plate's
	/// bounding box.
	/// </summary>
	public List<Point> CenterPoints;

	public List<Point> PendingPoints;

	public List<Point> SecondaryPoints;

	/// <summary>
	/// Per cut, the groove corner lying Elevation below the edge point. AddChamferCut sets the
	/// newest entry's X to 0 in the plate's coordinate system.
	/// </summary>
	public List<Point> LowerPoints;

	/// <summary>
	/// Per cut, the same corner as StepEndPoints, but with X zeroed in the plate's coordinate
	/// system.
	/// </summary>
	public List<Point> OffsetPoints;

	/// <summary>
	/// Per cut, the corner BFlangeHeight above the offset corner, with X zeroed in the same way.
	/// </summary>
	public List<Point> TopPoints;

	/// <summary>
	/// Per cut, a system with its origin at the primary edge's Point1, X along the edge and Y
	/// across it.
	/// </summary>
	public List<CoordinateSystem> StepCoordinateSystems;

	/// <summary>
	/// This is the caller's list. BuildSteps appends to it and reads it back by loop index, so it
	/// must be empty when BuildSteps starts.
	/// </summary>
	public List<StairStep> Steps;

	/// <summary>
	/// Each element of pointsA must be an ArrayList whose first two items are Points; any further
	/// items are ignored. SetDefaults runs last and writes into P, so the caller's plugin data
	/// keeps the fallbacks.
	/// </summary>
	internal StairBuilder(PluginData P, Model M, ArrayList pointsA, List<StairStep> ListOfStairsteps)
	{
		Steps = ListOfStairsteps;
		pluginData = P;
		model = M;
		stepLines = new List<LineSegment>();
		CenterPoints = new List<Point>();
		PendingPoints = new List<Point>();
		SecondaryPoints = new List<Point>();
		LowerPoints = new List<Point>();
		OffsetPoints = new List<Point>();
		TopPoints = new List<Point>();
		StepEndPoints = new List<Point>();
		StepCoordinateSystems = new List<CoordinateSystem>();
		foreach (ArrayList pair in pointsA)
		{
			stepLines.Add(new LineSegment(pair[0] as Point, pair[1] as Point));
		}
		SetDefaults();
	}

	internal void BuildSteps(List<ContourPlate> plates)
	{
		List<StairStep> chamferSteps = new List<StairStep>();
		plates = (from plate in plates
			orderby plate.GetSolid().MaximumPoint.Z
			select plate).ToList();
		LineSegment primaryEdge = new LineSegment();
		LineSegment secondaryEdge = new LineSegment();
		List<Point> stepPoints;
		List<Point> previousPoints = new List<Point>();
		// This second ordering, by the first contour point's Z, decides the final order. LINQ
		// ordering is stable, so the earlier maximum-Z order only breaks ties.
		plates = (from plate in plates
			orderby (plate.Contour.ContourPoints[0] as Point).Z
			select plate).ToList();
		for (int index = 0; index < plates.Count; index++)
		{
			stepPoints = cs_net_lib.Geo.ConvertPolygon(new Tekla.Structures.Model.Polygon
			{
				Points = plates[index].Contour.ContourPoints
			});
			// Reads stepLines[index] and stepLines[index + 1].
			primaryEdge = FindStepEdges(stepPoints, index, out secondaryEdge);
			double height = 0.0;
			StairStep.StepPosition position;
			// With exactly two plates the upper one is classed as second, not top, because the
			// index 1 branch is tested first. A top step needs at least three plates.
			if (index == 0)
			{
				position = StairStep.StepPosition.first;
				height = pluginData.BottomStepHeight;
			}
			else if (index == 1)
			{
				position = StairStep.StepPosition.second;
				// Example: if this contour's first point is at Z 1800 and the previous one's is at
				// 1600, the height is 200.
				height = GetHeightDifference(stepPoints, previousPoints);
			}
			else if (index == plates.Count - 1)
			{
				position = StairStep.StepPosition.top;
				height = GetHeightDifference(stepPoints, previousPoints);
			}
			else
			{
				position = StairStep.StepPosition.middle;
				height = GetHeightDifference(stepPoints, previousPoints);
			}
			// Two separate StairStep objects share the same plate. chamferSteps feeds
			// ApplyChamfers, while Steps receives the probe points and face outlines filled in
			// below.
			chamferSteps.Add(new StairStep(plates[index], height, position, primaryEdge, stepPoints, secondaryEdge));
			Steps.Add(new StairStep(plates[index], height, position, primaryEdge, stepPoints, secondaryEdge));
			previousPoints = stepPoints;
			LineSolidIntersect lineSolidIntersect = new LineSolidIntersect(model);
			for (int k = 0; k < Steps[index].Outline.Count; k++)
			{
				// A vertical probe from Z -10000 to 10000 passes through each outline corner. Only
				// the first hit on the plate's solid is kept, and a corner with no hit adds
				// nothing, so ChamferPoints can be shorter than Outline.
				Point lowerPoint = new Point(Steps[index].Outline[k].X, Steps[index].Outline[k].Y, -10000.0);
				Point upperPoint = new Point(Steps[index].Outline[k].X, Steps[index].Outline[k].Y, 10000.0);
				List<Point> intersections = lineSolidIntersect.LineIntersect(Steps[index].Plate, lowerPoint, upperPoint, Solid.SolidCreationTypeEnum.NORMAL);
				if (intersections.Count > 0)
				{
					Steps[index].ChamferPoints.Add(intersections[0]);
				}
			}
			// Each face of the solid becomes its own copied point list in Contours.
			List<List<Point>> solidFacesPoints = cs_net_lib.Extensions.Extensions.GetSolidFacesPoints(Steps[index].Plate.GetSolid());
			for (int l = 0; l < solidFacesPoints.Count; l++)
			{
				Steps[index].Contours.Add(new List<Point>(solidFacesPoints[l]));
			}
		}
		// Chamfers are skipped when there are no plates or when ChamferSettings is 0, which is
		// also the SetDefaults fallback.
		if (plates.Count <= 0 || pluginData.ChamferSettings == 0)
		{
			return;
		}
		ApplyChamfers(chamferSteps);
	}

	private void ApplyChamfers(List<StairStep> steps)
	{
		foreach (StairStep step in steps)
		{
			// Steps for which Compare.NZ on Elevation is false get no cut.
			bool hasElevation = cs_net_lib.Compare.NZ(step.Elevation);
			if (!hasElevation)
			{
				continue;
			}
			StairStep.StepPosition position = step.Position;
			// ChamferSettings 3 or 4 enables the bottom settings, and 2 or 4 enables the top ones.
			// With FirstStepOption 0 the first step takes the bottom settings with StepBottomS.
			// With option 1 the second step takes them with StepBottom, and the first step gets no
			// cut. Every other step falls through to the middle settings, including the first step
			// under option 0 with settings 1 or 2, and the top step under settings 1 or 3.
			if (position == StairStep.StepPosition.first && pluginData.FirstStepOption == 0)
			{
				if (pluginData.ChamferSettings == 4 || pluginData.ChamferSettings == 3)
				{
					Chamfer firstChamfer = new Chamfer(pluginData.BottomChamferX1, pluginData.BottomChamferY1, (Chamfer.ChamferTypeEnum)pluginData.BottomChamferType1);
					Chamfer secondChamfer = new Chamfer(pluginData.BottomChamferX2, pluginData.BottomChamferY2, (Chamfer.ChamferTypeEnum)pluginData.BottomChamferType2);
					Chamfer thirdChamfer = new Chamfer(pluginData.BottomChamferX3, pluginData.BottomChamferY3, (Chamfer.ChamferTypeEnum)pluginData.BottomChamferType3);
					StepDimensions dimensions = new StepDimensions(pluginData.BottomTHeight, pluginData.BottomBHeight, pluginData.BottomWidth, pluginData.StepBottomS);
					AddChamferCut(step, firstChamfer, secondChamfer, thirdChamfer, dimensions);
					// Without this continue, the chain below would also give the first step a
					// middle cut.
					continue;
				}
			}
			if (step.Position == StairStep.StepPosition.second && pluginData.FirstStepOption == 1 && (pluginData.ChamferSettings == 4 || pluginData.ChamferSettings == 3))
			{
				Chamfer firstChamfer = new Chamfer(pluginData.BottomChamferX1, pluginData.BottomChamferY1, (Chamfer.ChamferTypeEnum)pluginData.BottomChamferType1);
				Chamfer secondChamfer = new Chamfer(pluginData.BottomChamferX2, pluginData.BottomChamferY2, (Chamfer.ChamferTypeEnum)pluginData.BottomChamferType2);
				Chamfer thirdChamfer = new Chamfer(pluginData.BottomChamferX3, pluginData.BottomChamferY3, (Chamfer.ChamferTypeEnum)pluginData.BottomChamferType3);
				StepDimensions dimensions = new StepDimensions(pluginData.BottomTHeight, pluginData.BottomBHeight, pluginData.BottomWidth, pluginData.StepBottom);
				AddChamferCut(step, firstChamfer, secondChamfer, thirdChamfer, dimensions);
			}
			else if (step.Position == StairStep.StepPosition.top && (pluginData.ChamferSettings == 4 || pluginData.ChamferSettings == 2))
			{
				Chamfer firstChamfer = new Chamfer(pluginData.TopChamferX1, pluginData.TopChamferY1, (Chamfer.ChamferTypeEnum)pluginData.TopChamferType1);
				Chamfer secondChamfer = new Chamfer(pluginData.TopChamferX2, pluginData.TopChamferY2, (Chamfer.ChamferTypeEnum)pluginData.TopChamferType2);
				Chamfer thirdChamfer = new Chamfer(pluginData.TopChamferX3, pluginData.TopChamferY3, (Chamfer.ChamferTypeEnum)pluginData.TopChamferType3);
				StepDimensions dimensions = new StepDimensions(pluginData.TopTHeight, pluginData.TopBHeight, pluginData.TopWidth, pluginData.StepTop);
				AddChamferCut(step, firstChamfer, secondChamfer, thirdChamfer, dimensions);
			}
			else if (step.Position != StairStep.StepPosition.first || pluginData.FirstStepOption != 1)
			{
				Chamfer firstChamfer = new Chamfer(pluginData.MiddleChamferX1, pluginData.MiddleChamferY1, (Chamfer.ChamferTypeEnum)pluginData.MiddleChamferType1);
				Chamfer secondChamfer = new Chamfer(pluginData.MiddleChamferX2, pluginData.MiddleChamferY2, (Chamfer.ChamferTypeEnum)pluginData.MiddleChamferType2);
				Chamfer thirdChamfer = new Chamfer(pluginData.MiddleChamferX3, pluginData.MiddleChamferY3, (Chamfer.ChamferTypeEnum)pluginData.MiddleChamferType3);
				StepDimensions dimensions = new StepDimensions(pluginData.MiddleTHeight, pluginData.MiddleBHeight, pluginData.MiddleWidth, pluginData.MiddleStep);
				AddChamferCut(step, firstChamfer, secondChamfer, thirdChamfer, dimensions);
			}
		}
	}

	private void AddChamferCut(StairStep S, Chamfer Bottom, Chamfer Middle, Chamfer Top, StepDimensions Slot)
	{
		// The local X axis points from Point2 to Point1. acrossDirection swaps X and Y and negates
		// the new X, turning the edge direction 90 degrees in plan, so local Y runs across the
		// edge.
		Vector edgeDirection = new Vector(S.PrimaryEdge.Point1 - S.PrimaryEdge.Point2);
		Vector acrossDirection = new Vector(0.0 - edgeDirection.Y, edgeDirection.X, edgeDirection.Z);
		CoordinateSystem coordinateSystem = new CoordinateSystem(S.PrimaryEdge.Point1, edgeDirection, acrossDirection);
		// Stored before the cut is made, so the list gains one entry per call.
		StepCoordinateSystems.Add(coordinateSystem);
		Point endPoint = new Point();
		SetPlane setPlane = new SetPlane(model);
		setPlane.Add(new Point[] { endPoint });
		setPlane.Add(CenterPoints);
		setPlane.Add(S.Outline);
		setPlane.Add(new LineSegment[] { S.PrimaryEdge, S.SecondaryEdge });
		// The arithmetic below treats Y as across the edge and Z as vertical in this edge-based
		// system, measured from Point1.
		setPlane.Begin(coordinateSystem);
		// Example: outline Y values 0, 0, 250 and 250 sum to 500, giving side 1, so the groove is
		// drawn toward positive Y. A negative sum gives -1.
		double sumY = S.Outline.Sum((Point p) => p.Y);
		int side = -1;
		if (sumY >= 0.0)
		{
			side = 1;
		}
		// AdjustEdgeChamfers rewrites and modifies the plate's contour before the cut plate is
		// built. Its returned DZ2 only deepens the margin boxed around the edge.
		double width = Math.Abs(GetCutWidth(S, Slot, side));
		double edgeChamfer = AdjustEdgeChamfers(S, side);
		S.Plate.Select();
		// Example: a bounding box X extent of 1198.6 plus 2 gives 1200.6, which rounds to 1201 and
		// is appended to the profile string as the cut plate's thickness.
		int thickness = (int)Math.Round(Math.Abs(S.Plate.GetSolid().MaximumPoint.X - S.Plate.GetSolid().MinimumPoint.X + 2.0));
		ContourPlate contourPlate = new ContourPlate();
		contourPlate.Name = StringResolver.LookupString(8591);
		contourPlate.Material.MaterialString = StringResolver.LookupString(8568);
		contourPlate.Class = StringResolver.LookupString(8640);
		contourPlate.Profile.ProfileString = StringResolver.LookupString(8661) + thickness;
		contourPlate.Position.Depth = Position.DepthEnum.MIDDLE;
		Point point = cs_net_lib.Geo.GetCenterPoint3D(S.PrimaryEdge.Point1, S.PrimaryEdge.Point2);
		// Every profile point shares this X. With MIDDLE depth and a thickness 2 more than the
		// box's X extent, the cut reaches about 1 past each end of the step along the edge.
		point.X = (S.Plate.GetSolid().MaximumPoint.X - S.Plate.GetSolid().MinimumPoint.X) / 2.0 + S.Plate.GetSolid().MinimumPoint.X;
		CenterPoints.Add(new Point(point));
		// topPoint is TFlangeHeight below the starting point. It closes the profile only when
		// Compare.NZ holds for TFlangeHeight.
		Point topPoint = new Point(point.X, point.Y, point.Z - Slot.TFlangeHeight);
		// Trace, in (Y,Z) relative to the start, with side 1, Bottom.X 0, edgeChamfer 0, Elevation
		// 300, width 30, BFlangeHeight 100 and TFlangeHeight 100: (0,0), (11,0), (11,11),
		// (-11,11), (-11,-11), (0,-11), (0,-300), (30,-300), (30,-200), then (0,-100). The first
		// six points box the edge with an 11 margin. The Y and Z moves cancel, so the seventh
		// point sits exactly Elevation below the start.
		contourPlate.AddContourPoint(new ContourPoint(new Point(point), Bottom));
		point.Y += (11.0 + Bottom.X) * side;
		contourPlate.AddContourPoint(new ContourPoint(new Point(point), null));
		point.Z += 11.0;
		contourPlate.AddContourPoint(new ContourPoint(new Point(point), null));
		point.Y -= (Bottom.X + 22.0) * side;
		contourPlate.AddContourPoint(new ContourPoint(new Point(point), null));
		point.Z -= 22.0 + Math.Abs(edgeChamfer);
		contourPlate.AddContourPoint(new ContourPoint(new Point(point), null));
		point.Y += 11 * side;
		contourPlate.AddContourPoint(new ContourPoint(new Point(point), null));
		point.Z += 11.0 + Math.Abs(edgeChamfer) - S.Elevation;
		LowerPoints.Add(new Point(point));
		contourPlate.AddContourPoint(new ContourPoint(new Point(point), null));
		// width is already non-negative, so side alone decides the direction.
		point.Y += width * side;
		OffsetPoints.Add(new Point(point));
		endPoint = new Point(point);
		contourPlate.AddContourPoint(new ContourPoint(new Point(point), Middle));
		point.Z += Slot.BFlangeHeight;
		TopPoints.Add(new Point(point));
		contourPlate.AddContourPoint(new ContourPoint(new Point(point), null));
		if (cs_net_lib.Compare.NZ(Slot.TFlangeHeight))
		{
			contourPlate.AddContourPoint(new ContourPoint(topPoint, Top));
		}
		// The cut plate exists only to act as the boolean's operative part. After the BooleanPart
		// is inserted, the plate is deleted and the cut stays on the father plate.
		contourPlate.Insert();
		BooleanPart booleanPart = new BooleanPart();
		booleanPart.Father = S.Plate;
		booleanPart.SetOperativePart(contourPlate);
		booleanPart.Insert();
		contourPlate.Delete();
		// The new entries and endPoint are registered before End, so they are handled like the
		// objects registered before Begin.
		setPlane.Add(CenterPoints);
		setPlane.Add(OffsetPoints);
		setPlane.Add(TopPoints);
		setPlane.Add(LowerPoints);
		setPlane.Add(new Point[] { endPoint });
		setPlane.End();
		StepEndPoints.Add(endPoint);
		// A second pass in the plate's own coordinate system sets X to 0 only on the newest entry
		// of each list. Earlier entries are registered but their X is not changed here.
		setPlane.Begin(S.Plate.GetCoordinateSystem());
		setPlane.Add(OffsetPoints);
		setPlane.Add(TopPoints);
		setPlane.Add(LowerPoints);
		OffsetPoints[OffsetPoints.Count - 1].X = 0.0;
		TopPoints[TopPoints.Count - 1].X = 0.0;
		LowerPoints[LowerPoints.Count - 1].X = 0.0;
		setPlane.End();
	}

	private double GetCutWidth(StairStep step, StepDimensions dimensions, int side)
	{
		double result = 0.0;
		// IsRotated comes from the StepBottomS, StepBottom, MiddleStep or StepTop flag. When it is
		// set, Width is read as an angle in degrees rather than a length.
		if (dimensions.IsRotated)
		{
			// Both points are relative to the edge point used in AddChamferCut. pivot is where
			// topPoint sits, and start is where the raised groove corner would be at zero width.
			// end lies 100 toward the opposite side, so the probe is horizontal.
			Point pivot = new Point(0.0, 0.0, 0.0 - dimensions.TFlangeHeight);
			Point start = new Point(0.0, 0.0, 0.0 - step.Elevation + dimensions.BFlangeHeight);
			Point end = new Point(start.X, start.Y - 100 * side, start.Z);
			// Only Y is used, and AddChamferCut takes its absolute value.
			result = GetRotatedIntersection(end, start, pivot, dimensions.Width, side).Y;
		}
		else
		{
			result = dimensions.Width;
		}
		return result;
	}

	/// <summary>
	/// Rotates start about the pivot in the local YZ plane by angle degrees, using a sign opposite to
	/// the side. It returns the closest point between the probe segment and the
	/// pivot-to-rotated-point segment.
	/// </summary>
	private Point GetRotatedIntersection(Point end, Point start, Point pivot, double angle, int side)
	{
		Point point = new Point();
		// When Compare.GT(angle, 80) holds, 15 degrees is used instead.
		if (cs_net_lib.Compare.GT(angle, 80.0))
		{
			angle = 15.0;
		}
		// Negating by side turns the rotated point toward the step on either side: with side 1 or
		// side -1 its Y moves in the same direction as side.
		angle = -side * angle * cs_net_lib.Constants.DEG_TO_RAD;
		// Example: pivot (0,0,-100), start (0,0,-200), side 1 and 30 degrees give the rotated
		// point (0, 50, -186.6). The line through the pivot and this point crosses the probe's
		// height of -200 at Y ≈ 57.7, which is 100·tan 30°.
		double rotatedZ = Math.Cos(angle) * (start.Z - pivot.Z) - Math.Sin(angle) * (start.Y - pivot.Y) + pivot.Z;
		double rotatedY = Math.Sin(angle) * (start.Z - pivot.Z) + Math.Cos(angle) * (start.Y - pivot.Y) + pivot.Y;
		point.Z = rotatedZ;
		point.Y = rotatedY;
		point.X = start.X;
		return cs_net_lib.Geo.GetClosestPointsBetweenTwoLineSegments3D(new LineSegment(end, start), new LineSegment(point, pivot), true)[0];
	}

	private double AdjustEdgeChamfers(StairStep step, int side)
	{
		// Select reloads the plate, so the contour read below reflects the model.
		step.Plate.Select();
		// If an edge end matches no contour point, its index stays 0 or 1 and its ContourPoint is
		// a new object that is not in the contour.
		int firstIndex = 0;
		int secondIndex = 1;
		ContourPoint left = new ContourPoint();
		ContourPoint right = new ContourPoint();
		int count = step.Plate.Contour.ContourPoints.Count;
		LineSegment axis = new LineSegment(new Point(step.PrimaryEdge.Point1), new Point(step.PrimaryEdge.Point2));
		// The axis is a copy of the primary edge shifted 10 away from the step side in Y. The edge
		// itself is not moved.
		axis.Point1.Y -= 10 * side;
		axis.Point2.Y -= 10 * side;
		for (int index = 0; index < count; index++)
		{
			ContourPoint contourPoint = step.Plate.Contour.ContourPoints[index] as ContourPoint;
			// Matching compares positions in plan only. A point that matches Point1 is not also
			// tested against Point2.
			if (cs_net_lib.Geo.CompareTwoPoints2D(contourPoint, step.PrimaryEdge.Point1))
			{
				firstIndex = index;
				left = contourPoint;
			}
			else if (cs_net_lib.Geo.CompareTwoPoints2D(contourPoint, step.PrimaryEdge.Point2))
			{
				secondIndex = index;
				right = contourPoint;
			}
		}
		ContourPoint leftNeighbour;
		ContourPoint rightNeighbour;
		// Each neighbour is the contour point next to an edge end on the side away from the other
		// end, wrapping around the closed contour. The closing side (last point to point 0) runs
		// forward like the others.
		if (firstIndex < secondIndex || firstIndex == count - 1 && secondIndex == 0)
		{
			// Example with 4 points: indices 0 and 1 take neighbours 3 and 2, and indices 3 and 0
			// reach the else branch and take neighbours 2 and 1.
			if (secondIndex == count - 1)
			{
				leftNeighbour = step.Plate.Contour.ContourPoints[firstIndex - 1] as ContourPoint;
				rightNeighbour = step.Plate.Contour.ContourPoints[0] as ContourPoint;
			}
			else if (firstIndex == 0)
			{
				leftNeighbour = step.Plate.Contour.ContourPoints[count - 1] as ContourPoint;
				rightNeighbour = step.Plate.Contour.ContourPoints[secondIndex + 1] as ContourPoint;
			}
			else
			{
				leftNeighbour = step.Plate.Contour.ContourPoints[firstIndex - 1] as ContourPoint;
				rightNeighbour = step.Plate.Contour.ContourPoints[secondIndex + 1] as ContourPoint;
			}
		}
		else if (firstIndex == count - 1)
		{
			leftNeighbour = step.Plate.Contour.ContourPoints[0] as ContourPoint;
			rightNeighbour = step.Plate.Contour.ContourPoints[secondIndex - 1] as ContourPoint;
		}
		else if (secondIndex == 0)
		{
			leftNeighbour = step.Plate.Contour.ContourPoints[firstIndex + 1] as ContourPoint;
			rightNeighbour = step.Plate.Contour.ContourPoints[count - 1] as ContourPoint;
		}
		else
		{
			leftNeighbour = step.Plate.Contour.ContourPoints[firstIndex + 1] as ContourPoint;
			rightNeighbour = step.Plate.Contour.ContourPoints[secondIndex - 1] as ContourPoint;
		}
		// Both calls change the ContourPoint objects held in the plate's contour, and Modify
		// writes them back to the model.
		ProjectChamfer(left, leftNeighbour, axis);
		ProjectChamfer(right, rightNeighbour, axis);
		step.Plate.Modify();
		// Returns the new DZ2 of whichever end has the larger magnitude, or the left one on a tie.
		if (!(Math.Abs(left.Chamfer.DZ2) >= Math.Abs(right.Chamfer.DZ2)))
		{
			return right.Chamfer.DZ2;
		}
		return left.Chamfer.DZ2;
	}

	private void ProjectChamfer(ContourPoint POINT_A, ContourPoint POINT_B, LineSegment axis)
	{
		// point is where the edge from POINT_B to POINT_A comes closest to the shifted axis, taken
		// on the axis.
		Point point = cs_net_lib.Geo.GetClosestPointsBetweenTwoLineSegments3D(axis, new LineSegment(POINT_B, POINT_A), true)[0];
		Point other = new Point(point.X, point.Y, point.Z + Math.Abs(POINT_A.Chamfer.DZ2));
		Point raisedA = new Point(POINT_A.X, POINT_A.Y, POINT_A.Z + Math.Abs(POINT_A.Chamfer.DZ2));
		Point raisedB = new Point(POINT_B.X, POINT_B.Y, POINT_B.Z + Math.Abs(POINT_B.Chamfer.DZ2));
		// height is read where a vertical probe, as tall as POINT_A's chamfer, meets the line
		// joining the two raised ends. Example: with A and B at Z 0, A's DZ2 -40, B's -20 and
		// point halfway between them, the raised line is 30 high there, so height is 30.
		double height = cs_net_lib.Geo.GetClosestPointsBetweenTwoLineSegments3D(point, other, raisedB, raisedA, true)[0].Z - point.Z;
		// POINT_A moves onto the axis, and its DZ2 is set to the sloping top's height at that new
		// position.
		POINT_A.X = point.X;
		POINT_A.Y = point.Y;
		POINT_A.Z = point.Z;
		POINT_A.Chamfer.DZ2 = 0.0 - height;
	}

	private double GetHeightDifference(List<Point> C0, List<Point> C1)
	{
		// Only the first point of each contour is compared. BuildSteps sorted the plates by that
		// Z, so a later plate gives a result that is not negative.
		return C0[0].Z - C1[0].Z;
	}

	private LineSegment FindStepEdges(List<Point> STAIR, int I, out LineSegment secondEdge)
	{
		LineSegment result = new LineSegment();
		secondEdge = new LineSegment();
		int previousIndex = STAIR.Count - 1;
		bool firstFound = false;
		bool secondFound = false;
		// Both boundary lines are flattened to Z 0 and used as unbounded lines, so an edge can
		// match anywhere along them.
		Line firstLine = new Line(new Point(stepLines[I].Point1.X, stepLines[I].Point1.Y, 0.0), new Point(stepLines[I].Point2.X, stepLines[I].Point2.Y, 0.0));
		Line secondLine = new Line(new Point(stepLines[I + 1].Point1.X, stepLines[I + 1].Point1.Y, 0.0), new Point(stepLines[I + 1].Point2.X, stepLines[I + 1].Point2.Y, 0.0));
		// Walks the closed contour edge by edge: (last,0), then (0,1), (1,2) and so on.
		// previousIndex jumps to 0 after the first pass and then trails j by one.
		for (int j = 0; j < STAIR.Count; j++)
		{
			Point previousPoint = new Point(STAIR[previousIndex].X, STAIR[previousIndex].Y, 0.0);
			Point currentPoint = new Point(STAIR[j].X, STAIR[j].Y, 0.0);
			// An edge counts when Compare.ZR holds for the distance of both its ends to the line.
			// A later matching edge replaces an earlier one until both edges are found.
			if (cs_net_lib.Compare.ZR(cs_net_lib.Geo.GetDistancePointFromLine(previousPoint, firstLine)) && cs_net_lib.Compare.ZR(cs_net_lib.Geo.GetDistancePointFromLine(currentPoint, firstLine)))
			{
				result = new LineSegment(new Point(STAIR[previousIndex]), new Point(STAIR[j]));
				firstFound = true;
			}
			if (cs_net_lib.Compare.ZR(cs_net_lib.Geo.GetDistancePointFromLine(previousPoint, secondLine)) && cs_net_lib.Compare.ZR(cs_net_lib.Geo.GetDistancePointFromLine(currentPoint, secondLine)))
			{
				secondEdge = new LineSegment(new Point(STAIR[previousIndex]), new Point(STAIR[j]));
				secondFound = true;
			}
			if (j > 0)
			{
				previousIndex++;
			}
			else
			{
				previousIndex = 0;
			}
			if (firstFound && secondFound)
			{
				break;
			}
		}
		// If no edge matches, result and secondEdge stay as default segments.
		return result;
	}

	private void SetDefaults()
	{
		// Every field that still compares equal to Constants.DEF under Compare.EQ gets a fallback.
		// Options, flags, chamfer types and chamfer sizes become 0, flange heights 100, widths 30
		// and the bottom step height 300.
		if (cs_net_lib.Compare.EQ(pluginData.ChamferSettings, cs_net_lib.Constants.DEF))
		{
			pluginData.ChamferSettings = 0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.FirstStepOption, cs_net_lib.Constants.DEF))
		{
			pluginData.FirstStepOption = 0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.StepBottomS, cs_net_lib.Constants.DEF))
		{
			pluginData.StepBottomS = 0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.StepBottom, cs_net_lib.Constants.DEF))
		{
			pluginData.StepBottom = 0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.MiddleStep, cs_net_lib.Constants.DEF))
		{
			pluginData.MiddleStep = 0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.StepTop, cs_net_lib.Constants.DEF))
		{
			pluginData.StepTop = 0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.BottomTHeight, cs_net_lib.Constants.DEF))
		{
			pluginData.BottomTHeight = 100.0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.BottomBHeight, cs_net_lib.Constants.DEF))
		{
			pluginData.BottomBHeight = 100.0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.BottomWidth, cs_net_lib.Constants.DEF))
		{
			pluginData.BottomWidth = 30.0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.BottomStepHeight, cs_net_lib.Constants.DEF))
		{
			// BuildSteps uses this value as the first step's height instead of measuring it.
			pluginData.BottomStepHeight = 300.0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.MiddleTHeight, cs_net_lib.Constants.DEF))
		{
			pluginData.MiddleTHeight = 100.0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.MiddleBHeight, cs_net_lib.Constants.DEF))
		{
			pluginData.MiddleBHeight = 100.0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.MiddleWidth, cs_net_lib.Constants.DEF))
		{
			pluginData.MiddleWidth = 30.0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.TopTHeight, cs_net_lib.Constants.DEF))
		{
			pluginData.TopTHeight = 100.0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.TopBHeight, cs_net_lib.Constants.DEF))
		{
			pluginData.TopBHeight = 100.0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.TopWidth, cs_net_lib.Constants.DEF))
		{
			pluginData.TopWidth = 30.0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.BottomChamferType1, cs_net_lib.Constants.DEF))
		{
			pluginData.BottomChamferType1 = 0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.BottomChamferType2, cs_net_lib.Constants.DEF))
		{
			pluginData.BottomChamferType2 = 0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.BottomChamferType3, cs_net_lib.Constants.DEF))
		{
			pluginData.BottomChamferType3 = 0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.MiddleChamferType1, cs_net_lib.Constants.DEF))
		{
			pluginData.MiddleChamferType1 = 0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.MiddleChamferType2, cs_net_lib.Constants.DEF))
		{
			pluginData.MiddleChamferType2 = 0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.MiddleChamferType3, cs_net_lib.Constants.DEF))
		{
			pluginData.MiddleChamferType3 = 0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.TopChamferType1, cs_net_lib.Constants.DEF))
		{
			pluginData.TopChamferType1 = 0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.TopChamferType2, cs_net_lib.Constants.DEF))
		{
			pluginData.TopChamferType2 = 0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.TopChamferType3, cs_net_lib.Constants.DEF))
		{
			pluginData.TopChamferType3 = 0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.BottomChamferX1, cs_net_lib.Constants.DEF))
		{
			pluginData.BottomChamferX1 = 0.0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.BottomChamferX2, cs_net_lib.Constants.DEF))
		{
			pluginData.BottomChamferX2 = 0.0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.BottomChamferX3, cs_net_lib.Constants.DEF))
		{
			pluginData.BottomChamferX3 = 0.0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.BottomChamferY1, cs_net_lib.Constants.DEF))
		{
			pluginData.BottomChamferY1 = 0.0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.BottomChamferY2, cs_net_lib.Constants.DEF))
		{
			pluginData.BottomChamferY2 = 0.0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.BottomChamferY3, cs_net_lib.Constants.DEF))
		{
			pluginData.BottomChamferY3 = 0.0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.MiddleChamferX1, cs_net_lib.Constants.DEF))
		{
			pluginData.MiddleChamferX1 = 0.0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.MiddleChamferX2, cs_net_lib.Constants.DEF))
		{
			pluginData.MiddleChamferX2 = 0.0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.MiddleChamferX3, cs_net_lib.Constants.DEF))
		{
			pluginData.MiddleChamferX3 = 0.0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.MiddleChamferY1, cs_net_lib.Constants.DEF))
		{
			pluginData.MiddleChamferY1 = 0.0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.MiddleChamferY2, cs_net_lib.Constants.DEF))
		{
			pluginData.MiddleChamferY2 = 0.0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.MiddleChamferY3, cs_net_lib.Constants.DEF))
		{
			pluginData.MiddleChamferY3 = 0.0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.TopChamferX1, cs_net_lib.Constants.DEF))
		{
			pluginData.TopChamferX1 = 0.0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.TopChamferX2, cs_net_lib.Constants.DEF))
		{
			pluginData.TopChamferX2 = 0.0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.TopChamferX3, cs_net_lib.Constants.DEF))
		{
			pluginData.TopChamferX3 = 0.0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.TopChamferY1, cs_net_lib.Constants.DEF))
		{
			pluginData.TopChamferY1 = 0.0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.TopChamferY2, cs_net_lib.Constants.DEF))
		{
			pluginData.TopChamferY2 = 0.0;
		}
		if (cs_net_lib.Compare.EQ(pluginData.TopChamferY3, cs_net_lib.Constants.DEF))
		{
			pluginData.TopChamferY3 = 0.0;
		}
	}

	/// <summary>
	/// Groups the settings for one cut. Width is a length unless IsRotated is set, in which case
	/// GetCutWidth reads it as degrees.
	/// </summary>
	private class StepDimensions
	{
		internal StepDimensions(double tFlangeHeight, double bFlangeHeight, double width, int rotated)
		{
			TFlangeHeight = tFlangeHeight;
			BFlangeHeight = bFlangeHeight;
			Width = width;
			// Only a flag value of exactly 1 turns rotation on.
			IsRotated = rotated == 1;
		}

		internal double TFlangeHeight { get; private set; }

		internal double BFlangeHeight { get; private set; }

		internal double Width { get; private set; }

		internal bool IsRotated { get; private set; }
	}
}
