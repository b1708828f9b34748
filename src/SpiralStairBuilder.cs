/*
 * Builds the geometry and reinforcement of a spiral concrete stair in a Tekla Structures model
 * from a list of steps and one bottom contour plate per step. BuildStairGeometry is the main path.
 * It reads each plate's chamfered contour into top outlines, finds where each step is cut and
 * traces continuous outer and inner edge polylines. It resamples those polylines to matching
 * stations and writes probed top and bottom edge rows back into the steps. Most helpers read state
 * that this call sets (the bottom plates, the boundary point lists and the row segments), so they
 * depend on it having run first. Unless RebarCreate is 1, it then lays one bar path per distance
 * from the chosen distribution across the width, shapes each path to the plate surfaces, and
 * inserts top and bottom bars that are offset by cover, trimmed at both ends and welded piece to
 * piece.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Tekla.Structures.Model.UI;
using System.Windows.Forms;
using System.Collections;
using T3D = Tekla.Structures.Geometry3d;
using Tekla.Structures.Solid;
using cs_net_lib;
using cs_net_lib.Extensions;
using CS_Spiral_concrete_stairs_Net_m006;
using static CS_Spiral_concrete_stairs_Net_m006.CS_Spiral_concrete_stairs_Net_m006;

class SpiralStairBuilder
{
    private PluginData data;
    private double ichangle;
    private List<T3D.LineSegment> ichline = new List<T3D.LineSegment>();
    private List<List<Tekla.Structures.Model.Polygon>> plycontour = new List<List<Tekla.Structures.Model.Polygon>>();
    private List<List<Tekla.Structures.Model.Polygon>> plycontourout = new List<List<Tekla.Structures.Model.Polygon>>();
    private List<T3D.Point> tapps = new List<T3D.Point>();
    private List<T3D.Point> tappe = new List<T3D.Point>();
    /// <summary>
    /// Both start at 0 and set the vertical probe bounds in SnapPointsToSolids, where each probe
    /// runs from Z upperangle - 100 to Z dvec + 100.
    /// </summary>
    private double dvec;
    private double upperangle;
    private Tekla.Structures.Model.Model model;
    /// <summary>
    /// Ratio of the first total length to the second total length from the last
    /// MergeNormalizedDistances call; an outer contour of 3000 and an inner one of 1500 leave it at
    /// 2.
    /// </summary>
    private double alengthscale = 0;
    /// <summary>
    /// Number of bar distances from the last distribution call; GetEvenDistances first sets it to
    /// the requested count and then fills that many slots.
    /// </summary>
    private int nreb = 0;
    private ArrayList base_plate;
    /// <summary>
    /// Outer edge points per step, filled by BuildStairGeometry with each step's closing point
    /// dropped; its count sets how many boundary lines ResamplePoints tests for every path point.
    /// </summary>
    private List<List<T3D.Point>> plypontsbase = new List<List<T3D.Point>>();
    /// <summary>
    /// Inner edge points per step, built the same way as plypontsbase from the inner runs.
    /// </summary>
    private List<List<T3D.Point>> plypontsbasesec = new List<List<T3D.Point>>();
    private List<double> radlist = new List<double>();
    /// <summary>
    /// Row segments from BuildRowSegments; ResamplePoints sets their Z to 0 in place and adds a
    /// path point wherever a bar path crosses one of them in plan.
    /// </summary>
    private List<List<T3D.LineSegment>> larrbase = new List<List<T3D.LineSegment>>();
    /// <summary>
    /// Bottom contour plates, one per step, assigned at the start of BuildStairGeometry.
    /// SnapPointsToPlateZ, SplitPointsBySteps, SnapPointsToSolids, GetSolidFacePolygons and
    /// AdjustRowSlopes all probe these plates, so they need BuildStairGeometry to have set this
    /// field.
    /// </summary>
    private List<Tekla.Structures.Model.ContourPlate> olistbotcontour = new List<Tekla.Structures.Model.ContourPlate>();
    /// <summary>
    /// Outer ends of the boundary lines that ResamplePoints cuts paths at; combotsec holds the
    /// inner end at the same index. BuildStairGeometry first fills both with top-contour points
    /// nearest each step cut, then replaces them with every step's primary edge ends before the bar
    /// paths are built.
    /// </summary>
    private List<T3D.Point> combots = new List<T3D.Point>();
    private List<T3D.Point> combotsec = new List<T3D.Point>();
    private double estbottomdist = 0;
    /// <summary>
    /// Steps being built. BuildStairGeometry fills their edge point lists and StartPoint/EndPoint
    /// in place, and most helpers index this list in parallel with olistbotcontour, so step k and
    /// bottom plate k are expected to match.
    /// </summary>
    private List<StairStep> olist = new List<StairStep>();
    public SpiralStairBuilder(Tekla.Structures.Model.Model amodel, PluginData adata, ArrayList abase_plate,
    List<StairStep> alist)
    {
        olist = alist;
        model = amodel;
        data = adata;
        base_plate = abase_plate;
        dvec = 0;
        upperangle = 0;
        ichangle = 0;
    }

    /// <summary>
    /// Stores the distance as given and reports success in every case.
    /// </summary>
    public bool TrySetOffset(double acombotarrlen)
    {
        estbottomdist = acombotarrlen;
        return true;
    }

    /// <summary>
    /// Returns the angles, in whole degrees, at the interior points measured between the list's
    /// first and last points, leaving out near-straight readings. Through the ref parameters it
    /// also reports a point whose angle between its neighbours is a right angle.
    /// </summary>
    public static List<double> GetCornerAngles(T3D.Point apointfirst, T3D.Point apointsec,
    ref List<T3D.Point> listpoints,
      ref T3D.Point aidealpointx, ref bool aest)
    {
        List<double> aresult = new List<double>();

        T3D.Point idealpointzero = new T3D.Point();
        T3D.Point ideapointfirst = new T3D.Point();
        T3D.Point ideapointsec = new T3D.Point();
        if (listpoints.Count > 2)
        {
            for (int j = 1; j < listpoints.Count - 1; j++)
            {
                // The vertex is listpoints[j] and the arms go to the first and last points of the
                // list; a rounded value of 179, 180 or 181 counts as straight and is not added.
                double value = Math.Round(Geo.GetAngle3D(listpoints[j],
                listpoints[0], listpoints[listpoints.Count - 1]).ToDegree(), 0);
                if (!Compare.EQ(value, 180) && !Compare.EQ(value, 181) && !Compare.EQ(value, 179))
                {
                    aresult.Add(value);
                }
            }
        }

        // Neighbours are taken from the list, with apointfirst before index 0 and apointsec after
        // the last index; a single point uses both outside points. A right angle stores the point
        // in aidealpointx and sets aest. A later match overwrites an earlier one, and aest is only
        // ever set to true here, so the caller's value carries over when nothing matches.
        for (int j = 0; j < listpoints.Count; j++)
        {
            if (j == 0 && listpoints.Count == 1)
            {
                ideapointfirst = apointfirst;
                ideapointsec = apointsec;
            }
            else if (j == 0)
            {
                ideapointfirst = apointfirst;
                ideapointsec = listpoints[j + 1];
            }
            else if (j == listpoints.Count - 1)
            {
                ideapointfirst = listpoints[j - 1];
                ideapointsec = apointsec;
            }
            else
            {
                ideapointfirst = listpoints[j - 1];
                ideapointsec = listpoints[j + 1];
            }
            idealpointzero = listpoints[j];

            if (Compare.EQ(Math.Round(Geo.GetAngle3D(idealpointzero,
            ideapointfirst, ideapointsec).ToDegree(), 0), 90.0))
            {
                aidealpointx = idealpointzero;
                aest = true;
            }
        }
        return aresult;
    }

    /// <summary>
    /// Plain mean of the coordinates: (0,0,0), (2,0,0) and (4,6,0) give (2,2,0). An empty list
    /// divides zero by zero and yields NaN in each coordinate.
    /// </summary>
    public static T3D.Point GetCentroid(List<T3D.Point> points)
    {
        double xc = 0.0;
        double yc = 0.0;
        double zc = 0.0;

        int n = points.Count;
        for (int j = 0; j < n; j++)
        {
            xc += points[j].X;
            yc += points[j].Y;
            zc += points[j].Z;
        }

        xc /= n;
        yc /= n;
        zc /= n;

        return new T3D.Point(xc, yc, zc);
    }

    /// <summary>
    /// Draws the outline and edges of the face group connected to the face holding the given
    /// points. Neighbours tilted 45 degrees or more are cut off. The outline is drawn, and the
    /// edges inside it are numbered.
    /// </summary>
    internal static void DrawPartSegments(List<T3D.Point> points, Tekla.Structures.Model.Part base_plate)
    {
        var connectedfaces = ConnectedFace.GetFaces(base_plate.GetSolid(Tekla.Structures.Model.Solid.SolidCreationTypeEnum.RAW),
        true, null).ToList();
        // Starts from the first face whose loops contain every given point; the node walk then
        // spreads from it through neighbours whose normals stay within the tilt limit.
        var firstface = LowestFace(connectedfaces, points.ToArray());
        var nodes = firstface.GetAllNodeFaces(
                      (a, b) => Compare.LT(Math.Abs(b.Normal.GetAngleBetween(a.Normal)) * Constants.RAD_TO_DEG, 45));
        var uniqueIds = new SortedSet<Guid>(nodes.Select(f => f.Guid));
        // Links from group faces to faces outside the group are removed, so the face graph that
        // later neighbour queries see holds only the group.
        foreach (var face in nodes)
        {
            face.Neighbors
                .Where(f => !uniqueIds.Contains(f.Guid))
                .ToList()
                .ForEach(n => face.Disconnect(n));
        }
        // Outline segments are the face segments not shared with another face of the group, as
        // worked out in GetOutlineLines.
        var outlineLines = GetOutlineLines(nodes);
        outlineLines.ToList().ForEach(l => UI.DrawLine(l.Point1, l.Point2, "a", "b"));
        var innerEdges = new List<T3D.LineSegment>();
        foreach (var a in nodes)
        {
            // An edge is kept when it is neither on the outline nor already collected from an
            // earlier face, so an edge shared by two faces of the group is drawn once.
            innerEdges.AddRange(
                      a.GetAllSegments(false)
                      .Where(seg => !outlineLines.Any(outlineLine => Geo.CompareTwoLinesSegment3D(seg, outlineLine)))
                      .Where(seg => !innerEdges.Any(innerEdge => Geo.CompareTwoLinesSegment3D(seg, innerEdge)))
                      );
        }

        for (int i = 0; i < innerEdges.Count; i++)
        {
            // Labels come from the edge's index in collection order, so the numbers follow the
            // face order of the node walk.
            UI.DrawLine(innerEdges[i].Point1, innerEdges[i].Point2, i.ToString() + "base_dist",
                  i.ToString() + "base_dist_text");
        }
    }

    /// <summary>
    /// Builds one bar path between two paired polylines of equal length: each pair of points k
    /// gives a point moved from the first polyline toward the second by esstbottomdist scaled by
    /// the local width. The path is then cut at step boundaries and row segments and snapped onto
    /// the plate surfaces.
    /// </summary>
    internal List<T3D.Point> GetScaledPointPath(List<T3D.Point> points,
    List<T3D.Point> pointcontoursec, double esstbottomdist, List<T3D.Point> outerstarts,
    List<T3D.Point> innerstarts, List<T3D.LineSegment> tarray)
    {
        Tekla.Structures.Model.Polygon apathpolygon = new Tekla.Structures.Model.Polygon();

        List<List<T3D.Point>> newpoints = new List<List<T3D.Point>>();

        List<T3D.Point> pointscontourline;

        for (int i = 0; i < outerstarts.Count; i++)
        {
            newpoints.Add(new List<T3D.Point>());
        }
        pointscontourline = new List<T3D.Point>();
        if (points.Count == pointcontoursec.Count)
        {
            if (points.Count > 1)
            {
                double dist = Geo.GetDistanceBeetveenTwoPoints3D(points[0],
                  pointcontoursec[0]);

                for (int k = 0; k < points.Count; k++)
                {
                    // Local width divided by the width at index 0. With a start width of 1000, a
                    // bar 300 from the first polyline sits 360 from it where the width is 1200, so
                    // the bar keeps its share of the width.
                    double ascale = (Geo.GetDistanceBeetveenTwoPoints3D(points[k], pointcontoursec[k])) / dist;

                    pointscontourline.Add(Geo.MovePointOnLine(points[k], pointcontoursec[k], esstbottomdist * ascale));
                }
                List<T3D.Point> amarkers = new List<T3D.Point>();

                // Resampling flattens the points to Z 0 and rebuilds them from boundary and
                // row-segment crossings; SnapPointsToPlateZ then gives each point the height of
                // the first plate its vertical line hits.
                ResamplePoints(ref pointscontourline, ref amarkers, true);
                SnapPointsToPlateZ(ref pointscontourline);
                apathpolygon = pointscontourline.ToPolygon();
            }
        }
        // Lists of different lengths, or fewer than two points, leave the polygon empty, so the
        // caller receives an empty list.
        return apathpolygon.Points.ToPointList();
    }

    /// <summary>
    /// Same computation as GetScaledPointPath; BuildStairGeometry calls this one once per bar
    /// distance with the outer and inner offset polylines.
    /// </summary>
    internal List<T3D.Point> GetScaledPointPathAlternate(List<T3D.Point> points,
    List<T3D.Point> pointcontoursec, double esstbottomdist, List<T3D.Point> outerstarts,
    List<T3D.Point> innerstarts, List<T3D.LineSegment> tarray)
    {
        Tekla.Structures.Model.Polygon apathpolygon = new Tekla.Structures.Model.Polygon();
        List<T3D.Point> pointscontourline = new List<T3D.Point>();

        if (points.Count == pointcontoursec.Count)
        {
            if (points.Count > 1)
            {
                double dist = Geo.GetDistanceBeetveenTwoPoints3D(points[0],
                  pointcontoursec[0]);

                for (int k = 0; k < points.Count; k++)
                {
                    double ascale = (Geo.GetDistanceBeetveenTwoPoints3D(points[k],
                    pointcontoursec[k])) / dist;
                    pointscontourline.Add(Geo.MovePointOnLine(points[k], pointcontoursec[k], esstbottomdist * ascale));
                }
                List<T3D.Point> amarkers = new List<T3D.Point>();

                ResamplePoints(ref pointscontourline, ref amarkers, true);
                SnapPointsToPlateZ(ref pointscontourline);
                apathpolygon = pointscontourline.ToPolygon();
            }
        }
        return apathpolygon.Points.ToPointList();
    }

    /// <summary>
    /// Rebuilds the polygon with extra points at the given lengths measured along it from its first
    /// point. The scan for each segment resumes at the index of the last matched distance, so the
    /// distances must be in ascending order. Example: segments 0 to 100 and 100 to 300 with
    /// distances 50 and 250 give points at 0, 50, 100, 250 and 300.
    /// </summary>
    internal void InsertPointsAtDistances(
    ref Tekla.Structures.Model.Polygon basesurf, List<double> adistances)
    {
        Tekla.Structures.Model.Polygon asetpoints = new Tekla.Structures.Model.Polygon();
        double sum = 0;
        double aprevious = 0;
        int sub_start_point = 0;
        asetpoints.Points.Add(basesurf.Points[0]);
        for (int i = 1; i < basesurf.Points.Count; i++)
        {
            aprevious = sum;
            sum += Geo.GetDistanceBeetveenTwoPoints3D(basesurf.Points[i - 1] as T3D.Point,
              basesurf.Points[i] as T3D.Point);
            for (int j1 = sub_start_point; j1 < adistances.Count; j1++)
            {
                if (Compare.LE(aprevious, adistances[j1]) && Compare.GE(sum, adistances[j1]))
                {
                    T3D.Point setpointtrans = Geo.MovePointOnLine(basesurf.Points[i - 1] as T3D.Point,
                      basesurf.Points[i] as T3D.Point, adistances[j1] - aprevious);
                    sub_start_point = j1;
                    asetpoints.Points.Add(setpointtrans);
                }
            }
            asetpoints.Points.Add(basesurf.Points[i]);
        }

        // The ref argument is pointed at the new polygon; the polygon passed in keeps its own
        // point list.
        basesurf = asetpoints;
    }

    /// <summary>
    /// Row i is probed only against bottom plate i, so there can be no more rows than plates. A
    /// point whose vertical line misses that plate keeps its position; otherwise it takes the first
    /// hit.
    /// </summary>
    internal void SnapPointsToSolids(List<List<T3D.Point>> lispontbot)
    {
        for (int i = 0; i < lispontbot.Count; i++)
        {
            for (int k = 0; k < lispontbot[i].Count; k++)
            {
                T3D.Point start = new T3D.Point(lispontbot[i][k].X, lispontbot[i][k].Y, upperangle - 100);
                T3D.Point end = new T3D.Point(lispontbot[i][k].X, lispontbot[i][k].Y, dvec + 100);
                Intersect.LineSolidIntersect aintersectionbase =
                  new Intersect.LineSolidIntersect(model);
                List<T3D.Point> pointsibase = aintersectionbase.LineIntersect(olistbotcontour[i],
                  start, end,
                  Tekla.Structures.Model.Solid.SolidCreationTypeEnum.RAW);
                if (pointsibase.Count > 0)
                {
                    lispontbot[i][k] = pointsibase[0];
                }
            }
        }
    }

    /// <summary>
    /// Brings both cumulative length lists to the first list's total, merges and sorts them, then
    /// scales the merged stations back to the second total. Example: outer breaks at 1000 and 3000
    /// and inner breaks at 900 and 1500 give a scale of 2. The inner breaks become 1800 and 3000,
    /// merged is 1000, 1800, 3000, 3000, and amergedsecond is 500, 900, 1500, 1500. Both lists must
    /// be non-empty because their last entries are read as the totals.
    /// </summary>
    internal void MergeNormalizedDistances(List<double> afirstdistances, List<double> aseconddistances, ref List<double> amerged,
    ref List<double> amergedsecond)
    {
        double afirsttotal = afirstdistances[afirstdistances.Count - 1];
        double asecondtotal = aseconddistances[aseconddistances.Count - 1];

        double ascale = afirsttotal / asecondtotal;

        alengthscale = ascale;
        for (int l = 0; l < aseconddistances.Count; l++)
        {
            // The second list is rescaled in place, so the caller's list ends up in the first
            // list's units.
            aseconddistances[l] = aseconddistances[l] * ascale;
        }
        amerged.AddRange(afirstdistances);
        amerged.AddRange(aseconddistances);

        // Sorting interleaves the breakpoints of both contours, so each contour gets a station at
        // every corner of the other; the two equal totals both stay in the list.
        amerged.Sort();

        ascale = asecondtotal / afirsttotal;

        for (int l = 0; l < amerged.Count; l++)
        {
            amergedsecond.Add(amerged[l] * ascale);
        }
    }

    /// <summary>
    /// Collects outer and inner bottom-row points from the first two steps' face polygons and
    /// returns, for each step, a list of segments. These are two edges per face polygon plus every
    /// outer-to-inner point pair of the step's rows. The rows are filled into aouterrows and
    /// ainnerrows for the caller.
    /// </summary>
    internal List<List<T3D.LineSegment>> BuildRowSegments(List<List<Tekla.Structures.Model.Polygon>> apolylist,
    List<List<T3D.Point>> aouterrows,
    List<List<T3D.Point>> ainnerrows, ref double abottomline)
    {
        List<List<T3D.LineSegment>> arowsegments = new List<List<T3D.LineSegment>>();

        // Reset to 0 and not assigned again, so callers always receive 0.
        abottomline = 0;

        for (int k = 0; k < apolylist.Count; k++)
        {
            arowsegments.Add(new List<T3D.LineSegment>());

            // Only the first two steps are scanned for row points, in the first step plate's local
            // system, with the primary edge transformed alongside.
            if (k == 0 || k == 1)
            {
                cs_net_lib.SetPlane aplane = new cs_net_lib.SetPlane(model);
                aplane.Add(apolylist[k]);
                aplane.Add(new T3D.LineSegment[] { olist[0].PrimaryEdge });
                aplane.Begin(olist[0].Plate.GetCoordinateSystem());

                for (int i = 0; i < apolylist[k].Count; i++)
                {
                    for (int j1 = 0; j1 < apolylist[k][i].Points.Count; j1++)
                    {
                        // A point belongs to a row only at local Z -(stairsBottomOffset - 1); with
                        // stairsBottomOffset 200 that level is -199.
                        if (Compare.EQ((apolylist[k][i].Points[j1] as T3D.Point).Z,
                        -(data.stairsBottomOffset - 1)))
                        {
                            // X above 1 is an inner candidate, accepted only when it lies at or
                            // beyond 2 short of the primary edge end's X; X at or below 1 goes to
                            // the outer row.
                            if (Compare.GT((apolylist[k][i].Points[j1] as T3D.Point).X, 1))
                            {
                                // The row for step k is started on the first qualifying point,
                                // when the row list has exactly k entries.
                                if (ainnerrows.Count == k)
                                {
                                    ainnerrows.Add(new List<T3D.Point>());
                                }
                                if (Compare.GE((apolylist[k][i].Points[j1] as T3D.Point).X, olist[0].PrimaryEdge.Point2.X - 2))
                                {
                                    ainnerrows[ainnerrows.Count - 1].Add(apolylist[k][i].Points[j1] as T3D.Point);
                                }
                            }
                            else
                            {
                                if (aouterrows.Count == k)
                                {
                                    aouterrows.Add(new List<T3D.Point>());
                                }
                                aouterrows[aouterrows.Count - 1].Add(apolylist[k][i].Points[j1] as T3D.Point);
                            }
                        }
                    }
                }
                // Rows are sorted in plan from the matching primary edge end: outer from Point1
                // and inner from Point2.
                if (aouterrows.Count - 1 == k)
                {
                    if (aouterrows[k].Count > 0)
                        Geo.SortPoints2D(aouterrows[k], olist[0].PrimaryEdge.Point1);
                }

                if (ainnerrows.Count - 1 == k)
                {
                    if (ainnerrows[k].Count > 0)
                        Geo.SortPoints2D(ainnerrows[k], olist[0].PrimaryEdge.Point2);
                }

                aplane.End();
            }

            // Four-point faces contribute edges 0-3 and 1-2, other faces edges 0-1 and 1-2. The
            // point count is read from plycontourout, which is the same list as apolylist when
            // BuildStairGeometry calls this.
            for (int i = 0; i < apolylist[k].Count; i++)
            {
                if (plycontourout[k][i].Points.Count == 4)
                {
                    arowsegments[arowsegments.Count - 1].Add(new T3D.LineSegment(apolylist[k][i].Points[0] as T3D.Point, apolylist[k][i].Points[3] as T3D.Point));

                    arowsegments[arowsegments.Count - 1].Add(new T3D.LineSegment(apolylist[k][i].Points[1] as T3D.Point, apolylist[k][i].Points[2] as T3D.Point));

                }
                else
                {
                    arowsegments[arowsegments.Count - 1].Add(new T3D.LineSegment(apolylist[k][i].Points[0] as T3D.Point, apolylist[k][i].Points[1] as T3D.Point));

                    arowsegments[arowsegments.Count - 1].Add(new T3D.LineSegment(apolylist[k][i].Points[1] as T3D.Point, apolylist[k][i].Points[2] as T3D.Point));
                }

            }
            // When this step has an outer row, each outer point is joined to each point of the
            // last inner row, so 3 outer and 2 inner points add 6 segments.
            if (aouterrows.Count - 1 == k)
            {
                for (int i = 0; i < aouterrows[aouterrows.Count - 1].Count; i++)
                {
                    for (int j = 0; j < ainnerrows[ainnerrows.Count - 1].Count; j++)
                    {
                        arowsegments[arowsegments.Count - 1].Add(new T3D.LineSegment(
                          aouterrows[aouterrows.Count - 1][i],
                          ainnerrows[ainnerrows.Count - 1][j]));
                    }
                }
            }
        }

        // Rows are thinned only after the segments are built, so the segments use the full point
        // sets.
        for (int k = 0; k < aouterrows.Count; k++)
        {
            PolygonOperation.RemoveUnnecessaryPolygonPoints(aouterrows[k]);
            PolygonOperation.RemoveUnnecessaryPolygonPoints(ainnerrows[k]);
        }

        return arowsegments;
    }

    /// <summary>
    /// Resamples both contours at shared fractions of their lengths so the outputs pair up point by
    /// point, which GetScaledPointPathAlternate needs. Example: outer vertices at lengths 0, 1000
    /// and 3000 and inner vertices at 0, 900 and 1500 give outer stations 0, 1000, 1800, end and
    /// inner stations 0, 500, 900, end. Each output then has four points.
    /// </summary>
    internal void BuildOffsetPolygons(Tekla.Structures.Model.Polygon aoutercontour, Tekla.Structures.Model.Polygon ainnercontour,
    ref Tekla.Structures.Model.Polygon asetpoints, ref Tekla.Structures.Model.Polygon asetpointsec)
    {
        List<double> aouterlengths = new List<double>();
        List<double> ainnerlengths = new List<double>();

        double adist = GetCumulativeLengths(aoutercontour, ref aouterlengths);

        GetCumulativeLengths(ainnercontour, ref ainnerlengths);

        List<double> aouterdistances = new List<double>();
        List<double> ainnerdistances = new List<double>();

        MergeNormalizedDistances(aouterlengths, ainnerlengths, ref aouterdistances, ref ainnerdistances);
        // A leading 0 makes the first contour point the first output point on both sides.
        aouterdistances.Insert(0, 0);
        ainnerdistances.Insert(0, 0);

        List<T3D.Point> ainnerpoints, aouterpoints;
        ainnerpoints = GetPointsAtDistances(ainnerdistances, ainnercontour.Points.ToPointList());

        aouterpoints = GetPointsAtDistances(aouterdistances, aoutercontour.Points.ToPointList());
        asetpoints.Points.AddRange(aouterpoints);
        asetpointsec.Points.AddRange(ainnerpoints);
    }

    /// <summary>
    /// Main build: reads the plates' top outlines, traces the outer and inner stair edges, fills
    /// each step's edge rows and line points, and, unless RebarCreate is 1, inserts the bars.
    /// botpointfirst, botpointsec and besteck are written only when both bottom rows are found.
    /// </summary>
    internal void BuildStairGeometry(List<Tekla.Structures.Model.ContourPlate> base_bot,
    ArrayList default_base_plate, List<T3D.Point> centerpoints, List<T3D.Point> stependpoints, ref T3D.Point botpointfirst, ref T3D.Point botpointsec, ref bool besteck)
    {
        // Set before anything else because the helpers called below probe the plates through this
        // field.
        olistbotcontour = base_bot;
        List<T3D.Point> pointscontourbotfirst = new List<T3D.Point>();
        List<T3D.Point> pointscontourbotsec = new List<T3D.Point>();

        // One primary edge point per step plus the last step's secondary edge end, so each list
        // has one more point than there are steps; first collects the Point1 side and sec the
        // Point2 side.
        for (int k = 0; k < olist.Count; k++)
        {
            pointscontourbotfirst.Add(olist[k].PrimaryEdge.Point1);
            pointscontourbotsec.Add(olist[k].PrimaryEdge.Point2);
            if (k == olist.Count - 1)
            {
                pointscontourbotfirst.Add(olist[k].SecondaryEdge.Point2);
                pointscontourbotsec.Add(olist[k].SecondaryEdge.Point1);
            }
        }

        List<Tekla.Structures.Model.Polygon> topcontours = new List<Tekla.Structures.Model.Polygon>();
        List<Tekla.Structures.Model.Polygon> botcontours = new List<Tekla.Structures.Model.Polygon>();
        Tekla.Structures.Model.Polygon outercontour = new Tekla.Structures.Model.Polygon();
        Tekla.Structures.Model.Polygon innercontour = new Tekla.Structures.Model.Polygon();
        T3D.Point outerlast = new T3D.Point();
        T3D.Point innerlast = new T3D.Point();

        // Only contour points with a nonzero chamfer DZ2 are used: the bottom outline takes the
        // point and the top outline takes it raised by DZ2. A point at Z 0 with DZ2 150 gives a
        // top point at Z 150.
        for (int k = 0; k < base_bot.Count; k++)
        {
            topcontours.Add(new Tekla.Structures.Model.Polygon());
            botcontours.Add(new Tekla.Structures.Model.Polygon());
            // Select reads the plate from the model before its contour points are read.
            base_bot[k].Select();
            for (int j = 0; j < base_bot[k].Contour.ContourPoints.Count; j++)
            {
                Tekla.Structures.Model.ContourPoint apoint = base_bot[k].Contour.ContourPoints[j] as Tekla.Structures.Model.ContourPoint;
                if (apoint.Chamfer.DZ2 != 0)
                {
                    T3D.Point araised = new T3D.Point(apoint.X, apoint.Y, apoint.Z + apoint.Chamfer.DZ2);
                    botcontours[botcontours.Count - 1].Points.Add(new T3D.Point(apoint));
                    topcontours[topcontours.Count - 1].Points.Add(araised);
                }
            }
        }

        // The first top outline must have exactly four points; otherwise the method returns with
        // nothing built and the ref outputs unchanged.
        if (topcontours.Count == 0 || topcontours[0].Points.Count != 4)
        {
            return;
        }

        // There is one end point per cut. Steps left uncut at the start (FirstStepOption 1 or no
        // rise) have none, so the end points belong to the steps from index acut on.
        int acut = stependpoints.Count > 0 ? base_bot.Count - stependpoints.Count : 0;
        // Between Begin and End the registered points are handled in the plate's local system, so
        // setting X to 0 puts each end point on that plate's local YZ plane.
        cs_net_lib.SetPlane aplane = new cs_net_lib.SetPlane(model);
        aplane.Add(pointscontourbotfirst);
        aplane.Add(stependpoints);
        for (int k = 0; k < stependpoints.Count; k++)
        {
            aplane.Begin(olistbotcontour[k + acut].GetCoordinateSystem());
            stependpoints[k].X = 0;
            aplane.End();
        }

        // Steps before acut get empty hit lists, so hit list k stays aligned with step k.
        List<List<T3D.Point>> abothits = Enumerable.Range(0, acut).Select(i => new List<T3D.Point>()).ToList();
        for (int k = 0; k < stependpoints.Count; k++)
        {
            // Each cut is probed by a line from the end point, 10 below it, out along local X to
            // the step's edge width in plan plus 100. The probe ends and hits are registered
            // before End so they are handled like the other registered points.
            cs_net_lib.SetPlane asideplane = new cs_net_lib.SetPlane(model);
            asideplane.Add(pointscontourbotsec);
            asideplane.Add(pointscontourbotfirst);
            asideplane.Add(stependpoints);
            asideplane.Begin(olistbotcontour[k + acut].GetCoordinateSystem());
            T3D.Point astart = new T3D.Point(stependpoints[k]);
            T3D.Point aend = new T3D.Point(stependpoints[k]);
            aend.X = Geo.GetDistanceBeetveenTwoPoints2D(pointscontourbotfirst[k + acut], pointscontourbotsec[k + acut]) + 100;
            astart.Z -= 10;
            aend.Z -= 10;
            Intersect.LineSolidIntersect aintersection = new Intersect.LineSolidIntersect(model);
            List<T3D.Point> ahits = aintersection.LineIntersect(olistbotcontour[k + acut], astart, aend,
              Tekla.Structures.Model.Solid.SolidCreationTypeEnum.RAW);
            asideplane.Add(new T3D.Point[] { astart });
            asideplane.Add(new T3D.Point[] { aend });
            asideplane.Add(ahits);
            asideplane.End();
            abothits.Add(new List<T3D.Point>(ahits));
        }

        T3D.Point afirstouter = new T3D.Point();
        T3D.Point afirstinner = new T3D.Point();
        // combots[k] and combotsec[k] take the points of top outline k closest in plan to the
        // first and second hits of the next step's cut. The first step's own hits give the start
        // corners. Every hit list read here needs at least two hits.
        for (int k = 0; k < abothits.Count - 1; k++)
        {
            if (k == 0 && abothits[k].Count > 0)
            {
                afirstinner = GetClosestContourPoint(abothits[k][1], topcontours[k]);
                afirstouter = GetClosestContourPoint(abothits[k][0], topcontours[k]);
            }
            combotsec.Add(GetClosestContourPoint(abothits[k + 1][1], topcontours[k]));
            combots.Add(GetClosestContourPoint(abothits[k + 1][0], topcontours[k]));
        }

        List<T3D.Point> outerstarts = new List<T3D.Point>();
        List<T3D.Point> innerstarts = new List<T3D.Point>();
        int astep = 0;
        // Each top outline is walked twice, outer from contour point 0 and inner from point 1, up
        // to the step's far boundary. The last step ends at the stair end edge raised to its
        // outline's top Z, other steps at the cut points. Without cut points they end at the next
        // outline's corresponding corner.
        while (astep < topcontours.Count)
        {
            List<T3D.Point> aouter;
            List<T3D.Point> ainner;
            List<T3D.Point> acontourpoints = topcontours[astep].Points.ToPointList();
            if (astep == topcontours.Count - 1)
            {
                double xmin = 0;
                double xmax = 0;
                double zmin = 0;
                double zmax = 0;
                GetExtents(topcontours[topcontours.Count - 1].Points.ToPointList(), ref xmin, ref xmax, ref zmin, ref zmax);
                pointscontourbotfirst[pointscontourbotfirst.Count - 1].Z = zmax;
                pointscontourbotsec[pointscontourbotsec.Count - 1].Z = zmax;
                aouter = GetPointsBetween(pointscontourbotfirst[pointscontourbotfirst.Count - 1],
                  topcontours[astep].Points[0] as T3D.Point, acontourpoints);
                ainner = GetPointsBetween(topcontours[astep].Points[1] as T3D.Point,
                  pointscontourbotsec[pointscontourbotsec.Count - 1], acontourpoints);
            }
            else if (combots.Count > 0 && combotsec.Count > 0)
            {
                aouter = GetPointsBetween(combots[astep], topcontours[astep].Points[0] as T3D.Point, acontourpoints);
                ainner = GetPointsBetween(topcontours[astep].Points[1] as T3D.Point, combotsec[astep], acontourpoints);
            }
            else
            {
                aouter = GetPointsBetween(topcontours[astep + 1].Points[0] as T3D.Point,
                  topcontours[astep].Points[0] as T3D.Point, acontourpoints);
                ainner = GetPointsBetween(topcontours[astep].Points[1] as T3D.Point,
                  topcontours[astep + 1].Points[1] as T3D.Point, acontourpoints);
            }
            // The outer run is collected toward point 0 and then reversed, so both runs start at
            // the step's own corner and head toward the next step.
            aouter.Reverse();
            outercontour.Points.AddRange(aouter);
            innercontour.Points.AddRange(ainner);
            outerstarts.Add(aouter[0]);
            innerstarts.Add(ainner[0]);
            if (astep == topcontours.Count - 1)
            {
                outerlast = aouter[aouter.Count - 1];
                innerlast = ainner[ainner.Count - 1];
            }
            plypontsbase.Add(new List<T3D.Point>());
            plypontsbasesec.Add(new List<T3D.Point>());
            // The full runs already went into the continuous contours; the last point, which is
            // the next step's start, is dropped before filling the per-step lists and the steps'
            // Left and Right points.
            aouter.RemoveAt(aouter.Count - 1);
            ainner.RemoveAt(ainner.Count - 1);
            plypontsbase[plypontsbase.Count - 1].AddRange(aouter);
            plypontsbasesec[plypontsbasesec.Count - 1].AddRange(ainner);
            aouter.ForEach(p => olist[astep].LeftPoints.Add(new T3D.Point(p)));
            ainner.ForEach(p => olist[astep].RightPoints.Add(new T3D.Point(p)));
            astep++;
        }

        if (outercontour.Points.Count == 0 || innercontour.Points.Count == 0)
        {
            return;
        }

        // Consecutive repeats come from the shared step boundaries. Points closer than twice the
        // bend radius are then thinned, keeping the stair edge points when they are involved.
        RemoveConsecutiveDuplicates(outercontour);
        RemoveConsecutiveDuplicates(innercontour);
        RemoveDuplicatePolygonPoints(outercontour, pointscontourbotfirst);
        RemoveDuplicatePolygonPoints(innercontour, pointscontourbotsec);
        Tekla.Structures.Model.Polygon outeroffset = new Tekla.Structures.Model.Polygon();
        Tekla.Structures.Model.Polygon inneroffset = new Tekla.Structures.Model.Polygon();
        BuildOffsetPolygons(outercontour, innercontour, ref outeroffset, ref inneroffset);
        // Width at the stair start; the bar distances are laid out across this width.
        double awidthdist = Geo.GetDistanceBeetveenTwoPoints3D(outercontour.Points[0] as T3D.Point, innercontour.Points[0] as T3D.Point);
        List<double> adistances = new List<double>();
        GetRebarDistances(ref adistances, awidthdist);
        List<List<Tekla.Structures.Model.Polygon>> afaces = GetSolidFacePolygons();
        ichline = new List<T3D.LineSegment>();
        outerstarts.Add(outerlast);
        innerstarts.Add(innerlast);
        // For each step, the quad from its start corners to the next step's start corners is
        // snapped onto the plates. The higher of the two far corners is the limit for which face
        // loops of that step's plate go into plycontourout.
        for (int k = 0; k < outerstarts.Count - 1; k++)
        {
            List<T3D.Point> aquad = new List<T3D.Point>();
            aquad.Add(outerstarts[k]);
            aquad.Add(outerstarts[k + 1]);
            aquad.Add(innerstarts[k + 1]);
            aquad.Add(innerstarts[k]);
            SnapPointsToPlateZ(ref aquad);
            double atopz = 0;
            if (aquad[1].Z > aquad[2].Z)
            {
                atopz = aquad[1].Z;
            }
            else
            {
                atopz = aquad[2].Z;
            }
            plycontourout.Add(GetPolygonsBelowZ(atopz, afaces[k]));
        }

        List<List<T3D.Point>> outerrows = new List<List<T3D.Point>>();
        List<List<T3D.Point>> innerrows = new List<List<T3D.Point>>();
        double abottomline = 0;
        larrbase = BuildRowSegments(plycontourout, outerrows, innerrows, ref abottomline);
        if (outerrows.Count > 0 && innerrows.Count > 0)
        {
            botpointfirst = new T3D.Point(outerrows[outerrows.Count - 1][outerrows[outerrows.Count - 1].Count - 1]);
            botpointsec = new T3D.Point(innerrows[innerrows.Count - 1][innerrows[innerrows.Count - 1].Count - 1]);
            besteck = true;
        }

        // The start corners are moved 10 along the first plate's local Y and put at the front of
        // the boundary lists.
        if (combots.Count > 0)
        {
            cs_net_lib.SetPlane acornerplane = new cs_net_lib.SetPlane(model);
            acornerplane.Add(new T3D.Point[] { afirstouter });
            acornerplane.Add(new T3D.Point[] { afirstinner });
            acornerplane.Begin(olistbotcontour[0].GetCoordinateSystem());
            afirstouter.Y += 10;
            afirstinner.Y += 10;
            acornerplane.End();
            combots.Insert(0, afirstouter);
            combotsec.Insert(0, afirstinner);
        }

        // The plates are read from the model again before the edge rows are probed.
        for (int k = 0; k < olistbotcontour.Count; k++)
        {
            olistbotcontour[k].Select();
        }

        cs_net_lib.SetPlane astepplane = new cs_net_lib.SetPlane(model);
        astepplane.Add(larrbase);
        astepplane.Add(new Tekla.Structures.Model.Polygon[] { inneroffset });
        astepplane.Add(new Tekla.Structures.Model.Polygon[] { outeroffset });
        astepplane.Add(plycontourout);
        // In the first step's local system, the first points of both offset polylines are moved to
        // local Z -(stairsBottomOffset - 1), the level BuildRowSegments uses for row points.
        astepplane.Begin(olist[0].Plate.GetCoordinateSystem());
        (inneroffset.Points[0] as T3D.Point).Z = -(data.stairsBottomOffset - 1);
        (outeroffset.Points[0] as T3D.Point).Z = -(data.stairsBottomOffset - 1);
        astepplane.End();

        List<List<T3D.Point>> outertop = new List<List<T3D.Point>>();
        List<List<T3D.Point>> outerbottom = new List<List<T3D.Point>>();
        List<List<T3D.Point>> innertop = new List<List<T3D.Point>>();
        List<List<T3D.Point>> innerbottom = new List<List<T3D.Point>>();
        // The outer side uses the Point1 edge with FRONT and the inner side the Point2 edge with
        // BEHIND; each call yields one top row and one bottom row per step.
        CollectStepEdgePoints(outeroffset.Points.ToPointList(), outertop, outerbottom, outeroffset.Points[0] as T3D.Point,
          Tekla.Structures.Model.Position.DepthEnum.FRONT, outerrows, abottomline);
        CollectStepEdgePoints(inneroffset.Points.ToPointList(), innertop, innerbottom, inneroffset.Points[0] as T3D.Point,
          Tekla.Structures.Model.Position.DepthEnum.BEHIND, innerrows, abottomline);
        // The traced edge points are replaced by the probed rows: Left and Right get the bottom
        // rows, Outer and Inner the top rows.
        for (int k = 0; k < olist.Count; k++)
        {
            olist[k].LeftPoints.Clear();
            olist[k].OuterPoints.Clear();
            olist[k].RightPoints.Clear();
            olist[k].InnerPoints.Clear();
            olist[k].LeftPoints.AddRange(outerbottom[k]);
            olist[k].OuterPoints.AddRange(outertop[k]);
            olist[k].RightPoints.AddRange(innerbottom[k]);
            olist[k].InnerPoints.AddRange(innertop[k]);
        }

        combots.Clear();
        combotsec.Clear();
        // From here on the boundary lists hold each step's primary edge ends, which are the cuts
        // ResamplePoints uses for the bar paths.
        for (int k = 0; k < olist.Count; k++)
        {
            combots.Add(olist[k].PrimaryEdge.Point1);
            combotsec.Add(olist[k].PrimaryEdge.Point2);
        }
        // Local Y of each step line: MiddleWidth when ChamferSettings is nonzero, otherwise 0.
        double aliney = data.ChamferSettings != 0 ? data.MiddleWidth : 0;
        // For each step after the first, a line is built at local Y aliney and Z 0 from the local
        // origin toward the first inner top point. The frame uses the previous step's origin
        // height. The line is lengthened at both ends and stored as the step's StartPoint and
        // EndPoint, which AdjustTopRebarPolygon crosses.
        for (int k = 1; k < olist.Count; k++)
        {
            cs_net_lib.SetPlane alineplane = new cs_net_lib.SetPlane(model);
            T3D.CoordinateSystem acoordsys = olist[k].Plate.GetCoordinateSystem();
            acoordsys.Origin.Z = olist[k - 1].Plate.GetCoordinateSystem().Origin.Z;
            alineplane.Add(new T3D.Point[] { olist[k].InnerPoints[0] });
            alineplane.Begin(acoordsys);
            T3D.Point alinestart = new T3D.Point();
            T3D.Point alineend = new T3D.Point(olist[k].InnerPoints[0]);
            alineend.Y = alinestart.Y = aliney;
            alineend.Z = alinestart.Z = 0;
            alinestart = Geo.MovePointOnLine(alinestart, alineend, -400);
            alineend = Geo.MovePointOnLine(alineend, alinestart, -400);
            alineplane.Add(new T3D.Point[] { alinestart });
            alineplane.Add(new T3D.Point[] { alineend });
            alineplane.End();
            Geo.CopyPointPosition(olist[k].StartPoint, alinestart);
            Geo.CopyPointPosition(olist[k].EndPoint, alineend);
        }

        // RebarCreate 1 stops here with the geometry filled but no bars.
        if (data.RebarCreate == 1)
        {
            return;
        }

        // One bar path per distance, measured from the outer offset polyline toward the inner one.
        for (int k = 0; k < adistances.Count; k++)
        {
            List<T3D.Point> apath = GetScaledPointPathAlternate(outeroffset.Points.ToPointList(), inneroffset.Points.ToPointList(),
              adistances[k], outerstarts, innerstarts, ichline);
            // A first path point higher than the second is lowered to the second point's height.
            if (apath.Count > 2 && olist[0].LeftPoints.Count > 1 && Compare.GT(apath[0].Z, apath[1].Z))
            {
                apath[0].Z = apath[1].Z;
            }

            List<Tekla.Structures.Model.Polygon> aparts = new List<Tekla.Structures.Model.Polygon>();
            aparts.Add(new Tekla.Structures.Model.Polygon());
            // Paths are split every 100 points, and the point at index 100, 200 and so on ends one
            // part and starts the next. With 250 points the parts hold 0-100, 100-200 and 200-249.
            for (int j = 0; j < apath.Count; j++)
            {
                if (j == 100 * aparts.Count)
                {
                    aparts[aparts.Count - 1].Points.Add(apath[j]);
                    aparts.Add(new Tekla.Structures.Model.Polygon());
                }
                aparts[aparts.Count - 1].Points.Add(apath[j]);
            }

            List<Tekla.Structures.Model.SingleRebar> abotrebars = new List<Tekla.Structures.Model.SingleRebar>();
            for (int j = 0; j < aparts.Count; j++)
            {
                // Both bars of a part share one setup; the top bar is a clone taken after setup.
                Tekla.Structures.Model.SingleRebar abotrebar = new Tekla.Structures.Model.SingleRebar();
                Tekla.Structures.Model.SingleRebar atoprebar = new Tekla.Structures.Model.SingleRebar();
                SetupRebar(ref abotrebar, aparts[j], base_bot[0]);
                atoprebar = abotrebar.CloneObject();
                // RebarCreate 3 or 0 inserts top bars, which are reshaped, lowered and trimmed.
                // OffsetRebarZ adds half the bar size, so cover 25 and size 12 move the top bar by
                // -(25 + 12) + 6 = -31.
                if (data.RebarCreate == 3 || data.RebarCreate == 0)
                {
                    if (atoprebar.Insert())
                    {
                        AdjustTopRebarPolygon(atoprebar);
                        atoprebar.Modify();
                        OffsetRebarZ(atoprebar, -(data.RebarTopCoverTh + Convert.ToDouble(data.RebarSize)));
                        TrimRebarStart(atoprebar, data.RebarStartOffset);
                        TrimRebarEnd(atoprebar, data.RebarEndOffset);
                    }
                }
                // RebarCreate 2 or 0 inserts bottom bars, raised by cover plus half the size
                // (cover 25, size 12 gives +31). A bottom bar joins the weld list whether or not
                // its insert succeeded.
                if (data.RebarCreate == 2 || data.RebarCreate == 0)
                {
                    if (abotrebar.Insert())
                    {
                        OffsetRebarZ(abotrebar, data.RebarBotCoverTh);
                        TrimRebarStart(abotrebar, data.RebarStartOffset);
                        TrimRebarEnd(abotrebar, data.RebarEndOffset);
                    }
                    abotrebars.Add(abotrebar);
                }
                // Once two bottom parts exist, the newest one is welded to the one before it.
                if (abotrebars.Count > 1)
                {
                    Tekla.Structures.Model.Weld aweld = new Tekla.Structures.Model.Weld();
                    Connection.CreateWeld(abotrebars[abotrebars.Count - 1], abotrebars[abotrebars.Count - 2], aweld);
                }
            }
        }
    }

    /// <summary>
    /// Nearest contour point in plan, with distances rounded to two decimals; on a tie the earlier
    /// point stays. Only points closer than 1000 in plan can be chosen.
    /// </summary>
    private static T3D.Point GetClosestContourPoint(T3D.Point apoint, Tekla.Structures.Model.Polygon acontour)
    {
        double amindist = 1000;
        int aindex = -1;
        for (int i = 0; i < acontour.Points.Count; i++)
        {
            double adist = Math.Round(Geo.GetDistanceBeetveenTwoPoints2D(apoint, acontour.Points[i] as T3D.Point), 2);
            if (Compare.LT(adist, amindist))
            {
                aindex = i;
                amindist = adist;
            }
        }
        return acontour.Points[aindex] as T3D.Point;
    }

    /// <summary>
    /// Probes each offset point vertically through every step plate and fills one top row and one
    /// bottom row per step. It then aligns the first points with the edge on the given side and
    /// pairs every top point with a bottom point at the same plan position.
    /// </summary>
    private void CollectStepEdgePoints(List<T3D.Point> apoints, List<List<T3D.Point>> atoprows,
    List<List<T3D.Point>> abottomrows, T3D.Point aorigin, Tekla.Structures.Model.Position.DepthEnum aside,
    List<List<T3D.Point>> arows, double abottomline)
    {
        for (int i = 0; i < olist.Count; i++)
        {
            atoprows.Add(new List<T3D.Point>());
            abottomrows.Add(new List<T3D.Point>());
        }

        // The first offset point takes the height of the first row point when one exists.
        if (arows.Count > 0)
        {
            if (arows[0].Count > 0)
            {
                apoints[0].Z = arows[0][0].Z;
            }
        }

        // The probe runs from Z 10000 to Z -10000; the first hit goes to the step's top row and
        // the last hit to its bottom row. Only the first point over no first plate is used for
        // both rows of step 0.
        for (int i = 0; i < apoints.Count; i++)
        {
            Intersect.LineSolidIntersect aintersection = new Intersect.LineSolidIntersect(model);
            T3D.Point ahigh = new T3D.Point(apoints[i]);
            T3D.Point alow = new T3D.Point(ahigh);
            ahigh.Z = 10000;
            alow.Z = -10000;
            for (int j = 0; j < olist.Count; j++)
            {
                List<T3D.Point> ahits = aintersection.LineIntersect(olist[j].Plate, ahigh, alow,
                  Tekla.Structures.Model.Solid.SolidCreationTypeEnum.RAW);
                if (ahits.Count > 0)
                {
                    atoprows[j].Add(new T3D.Point(ahits[0]));
                    abottomrows[j].Add(new T3D.Point(ahits[ahits.Count - 1]));
                }
                else if (j == 0 && i == 0)
                {
                    abottomrows[j].Add(new T3D.Point(apoints[i]));
                    atoprows[j].Add(new T3D.Point(apoints[i]));
                }
            }
        }

        // Each top row is levelled to the height of its last point.
        for (int i = 0; i < atoprows.Count; i++)
        {
            for (int j = 0; j < atoprows[i].Count - 1; j++)
            {
                if (!Geo.CompareTwoPoints3D(atoprows[i][atoprows[i].Count - 1], atoprows[i][j]))
                {
                    atoprows[i][j].Z = atoprows[i][atoprows[i].Count - 1].Z;
                }
            }
        }

        // With chamfering and a bottom offset, in the first base plate's system, bottom rows are
        // gathered in order until two points are collected. The line through those two points is
        // extended 10000 past the first. Where it crosses the vertical at the edge point, step 0's
        // first top and bottom points are moved, and the top one takes the edge point's height.
        if (data.ChamferSettings != 0 && data.stairsBottomOffset != 0)
        {
            T3D.Point aedgepoint = null;
            if (aside == Tekla.Structures.Model.Position.DepthEnum.FRONT)
            {
                aedgepoint = new T3D.Point(olist[0].PrimaryEdge.Point1);
            }
            else
            {
                aedgepoint = new T3D.Point(olist[0].PrimaryEdge.Point2);
            }
            cs_net_lib.SetPlane aplane = new cs_net_lib.SetPlane(model);
            aplane.Add(abottomrows);
            aplane.Add(atoprows);
            aplane.Add(new T3D.Point[] { aedgepoint });
            aplane.Begin(olistbotcontour[0].GetCoordinateSystem());
            List<T3D.Point> acollected = new List<T3D.Point>();
            bool asearching = true;
            int arowindex = 0;
            T3D.Point alinestart = new T3D.Point(aedgepoint);
            T3D.Point alineend = new T3D.Point(aedgepoint);
            alineend.Z = -10000;
            while (asearching)
            {
                acollected.AddRange(abottomrows[arowindex]);
                if (acollected.Count > 1)
                {
                    T3D.Point afar = Geo.MovePointOnLine(acollected[1], acollected[0], 10000);
                    List<T3D.Point> acrossing = new List<T3D.Point>();
                    Intersect.IntersectLineToLineSegment3D(acollected[1], afar, alinestart, alineend, ref acrossing);
                    if (acrossing.Count > 0)
                    {
                        atoprows[0][0] = new T3D.Point(acrossing[0]);
                        atoprows[0][0].Z = aedgepoint.Z;
                        abottomrows[0][0] = new T3D.Point(acrossing[0]);
                    }
                    asearching = false;
                }
                else
                {
                    arowindex++;
                    if (arowindex > abottomrows.Count - 1)
                    {
                        asearching = false;
                    }
                }
            }
            aplane.Add(new T3D.Point[] { atoprows[0][0] });
            aplane.Add(new T3D.Point[] { abottomrows[0][0] });
            aplane.End();
        }

        // Each step's top row must start at its primary edge point on this side; a first point at
        // a different plan position gets the edge point inserted before it.
        List<T3D.Point> aedgepoints = new List<T3D.Point>();
        if (aside == Tekla.Structures.Model.Position.DepthEnum.FRONT)
        {
            olist.ForEach(s => aedgepoints.Add(s.PrimaryEdge.Point1));
        }
        else
        {
            olist.ForEach(s => aedgepoints.Add(s.PrimaryEdge.Point2));
        }

        for (int i = 0; i < atoprows.Count; i++)
        {
            if (!Geo.CompareTwoPoints3D(atoprows[i][0], aedgepoints[i]))
            {
                T3D.Point aflatfirst = new T3D.Point(atoprows[i][0]);
                T3D.Point aflatedge = new T3D.Point(aedgepoints[i]);
                aflatfirst.Z = aflatedge.Z = 0;
                if (!Geo.CompareTwoPoints2D(aflatfirst, aflatedge))
                {
                    atoprows[i].Insert(0, new T3D.Point(aedgepoints[i]));
                }
            }
        }

        // Keeps the rows paired: any top point without a bottom point at the same plan position is
        // probed through its step plate, and the last hit is inserted at the same index in the
        // bottom row.
        for (int i = 0; i < atoprows.Count; i++)
        {
            for (int j = 0; j < atoprows[i].Count; j++)
            {
                T3D.Point aflat = new T3D.Point(atoprows[i][j]);
                aflat.Z = 0;
                bool afound = false;
                for (int k = 0; k < abottomrows[i].Count; k++)
                {
                    T3D.Point aflatbottom = new T3D.Point(abottomrows[i][k]);
                    aflatbottom.Z = 0;
                    if (Geo.CompareTwoPoints2D(aflat, aflatbottom))
                    {
                        afound = true;
                    }
                }
                if (!afound)
                {
                    Intersect.LineSolidIntersect aintersection = new Intersect.LineSolidIntersect(model);
                    T3D.Point ahigh = new T3D.Point(atoprows[i][j]);
                    T3D.Point alow = new T3D.Point(atoprows[i][j]);
                    ahigh.Z = 10000;
                    alow.Z = -10000;
                    List<T3D.Point> ahits = aintersection.LineIntersect(olist[i].Plate, ahigh, alow,
                      Tekla.Structures.Model.Solid.SolidCreationTypeEnum.RAW);
                    if (ahits.Count > 0)
                    {
                        abottomrows[i].Insert(j, new T3D.Point(ahits[ahits.Count - 1]));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Keeps the first point of each plan position and removes later points at the same X and Y,
    /// working in place and returning the same list. Example: A, B, A' with A' over A, then C gives
    /// A, B, C.
    /// </summary>
    private List<T3D.Point> RemoveXYDuplicates(List<T3D.Point> apoints)
    {
        int acurrent = 0;
        while (acurrent < apoints.Count)
        {
            int aindex = apoints.FindLastIndex(p => IsSameXY(p, apoints[acurrent]));
            while (aindex != acurrent)
            {
                apoints.RemoveAt(aindex);
                aindex = apoints.FindLastIndex(p => IsSameXY(p, apoints[acurrent]));
            }
            acurrent++;
        }
        return apoints;
    }

    private static bool IsSameXY(T3D.Point apoint, T3D.Point areference)
    {
        return Geo.CompareTwoPoints2D(new T3D.Point(apoint.X, apoint.Y, 0), new T3D.Point(areference.X, areference.Y, 0));
    }

    /// <summary>
    /// Reshapes an inserted top bar. It splits the polygon into one row per step at boundary
    /// crossings and sets heights along each step. With chamfering it cuts rows at the step lines.
    /// It then levels the slopes and writes the thinned points back into the bar's polygon.
    /// </summary>
    private void AdjustTopRebarPolygon(Tekla.Structures.Model.SingleRebar arebar)
    {
        // The bar's first point as inserted, reused at the end in the chamfer case.
        T3D.Point afirstpoint = new T3D.Point(arebar.Polygon.Points[0] as T3D.Point);
        List<List<T3D.Point>> arows = new List<List<T3D.Point>>();
        List<T3D.Point> apoints = arebar.Polygon.Points.ToPointList();
        List<T3D.Point> amarkers = new List<T3D.Point>();
        bool aremove = false;
        // Resampling without removal records the boundary crossings as markers. Plan duplicates
        // are dropped from both lists before the points are split into rows and given interpolated
        // heights.
        ResamplePoints(ref apoints, ref amarkers, aremove);
        amarkers = RemoveXYDuplicates(amarkers);
        apoints = RemoveXYDuplicates(apoints);
        arows = SplitPointsBySteps(apoints, amarkers);
        InterpolateRowHeights(arows);

        // With chamfering, each row after the first is cut where its plan line from its first
        // point crosses the step's StartPoint-EndPoint line. The crossing gets the row's start
        // height. In the step's local system, every later point whose Y is at or below the
        // crossing's Y is removed.
        if (data.ChamferSettings != 0)
        {
            for (int i = 1; i < arows.Count; i++)
            {
                T3D.Point astart = new T3D.Point(arows[i][0]);
                T3D.Point aend = null;
                T3D.Point alinestart = new T3D.Point(olist[i].StartPoint);
                T3D.Point alineend = new T3D.Point(olist[i].EndPoint);
                astart.Z = alinestart.Z = alineend.Z = 0;
                List<T3D.Point> acrossing = new List<T3D.Point>();
                int ainsertindex = 0;
                List<T3D.Point> acandidates = new List<T3D.Point>();
                acandidates.AddRange(arows[i]);
                // A row with a single point borrows the next row's first point so there is a
                // segment to test.
                if (acandidates.Count == 1 && arows.Count > i + 1 && arows[i].Count != 0)
                {
                    acandidates.Add(arows[i + 1][0]);
                }
                for (int k = 1; k < acandidates.Count; k++)
                {
                    aend = new T3D.Point(acandidates[k]);
                    aend.Z = 0;
                    ainsertindex = k;
                    Intersect.IntersectLineToLineSegment2D(astart, aend, alinestart, alineend, ref acrossing);
                    if (acrossing.Count > 0)
                    {
                        break;
                    }
                }
                if (acrossing.Count > 0)
                {
                    acrossing[0].Z = arows[i][0].Z;
                    arows[i].Insert(ainsertindex, acrossing[0]);
                    cs_net_lib.SetPlane aplane = new cs_net_lib.SetPlane(model);
                    aplane.Add(arows);
                    aplane.Begin(olist[i].Plate.GetCoordinateSystem());
                    List<T3D.Point> atoremove = new List<T3D.Point>();
                    for (int k = 1; k < arows[i].Count; k++)
                    {
                        if (ainsertindex != k && Compare.LE(arows[i][k].Y, arows[i][ainsertindex].Y))
                        {
                            atoremove.Add(arows[i][k]);
                        }
                    }
                    for (int k = 0; k < atoremove.Count; k++)
                    {
                        arows[i].Remove(atoremove[k]);
                    }
                    aplane.End();
                }
            }
            // Each next row's first point is moved to the end of the current row, so every row
            // ends where the next one began.
            for (int i = 0; i < arows.Count - 1; i++)
            {
                arows[i].Add(new T3D.Point(arows[i + 1][0]));
                arows[i + 1].RemoveAt(0);
            }
        }

        // AdjustRowSlopes resets the heights before the rows are flattened, collinear points
        // removed and near points thinned, with the markers protected.
        AdjustRowSlopes(arows);
        List<T3D.Point> aresult = new List<T3D.Point>();
        for (int i = 0; i < arows.Count; i++)
        {
            aresult.AddRange(arows[i]);
        }
        arebar.Polygon.Points.Clear();
        RemoveCollinearPoints(aresult);
        RemoveNearDuplicatePoints(ref aresult, ref amarkers);

        // With chamfering, when the second point lies over no part of the second step's plate, the
        // first point is dropped. The new first point takes the inserted bar's first plan position
        // and keeps its own height.
        if (data.ChamferSettings != 0)
        {
            Intersect.LineSolidIntersect aintersection = new Intersect.LineSolidIntersect(model);
            if (olist.Count > 1 && aintersection.LineIntersect(olist[1].Plate,
              new T3D.Point(aresult[1].X, aresult[1].Y, 10000),
              new T3D.Point(aresult[1].X, aresult[1].Y, -10000),
              Tekla.Structures.Model.Solid.SolidCreationTypeEnum.RAW).Count == 0)
            {
                aresult.RemoveAt(0);
                double az = aresult[0].Z;
                aresult[0] = new T3D.Point(afirstpoint);
                aresult[0].Z = az;
            }
        }
        arebar.Polygon.Points.AddRange(aresult);
    }

    /// <summary>
    /// Row 0 is set to Z 0. In middle rows, each point after the first takes the height reached by
    /// moving its plan distance along the 3D line from its row's start to the next row's start.
    /// Example: start Z 100, next start 500 away in plan at Z 200, a point 250 out gets about 149.
    /// In the last row the line runs to the row's own last point, which keeps its height.
    /// </summary>
    private void InterpolateRowHeights(List<List<T3D.Point>> arows)
    {
        for (int i = 0; i < arows.Count; i++)
        {
            for (int j = 0; j < arows[i].Count; j++)
            {
                double adistance = Geo.GetDistanceBeetveenTwoPoints2D(arows[i][j], arows[i][0]);
                T3D.Point amoved = null;
                if (i == 0)
                {
                    arows[i][j].Z = 0;
                }
                else if (i != arows.Count - 1 && j != 0)
                {
                    amoved = Geo.MovePointOnLine(arows[i][0], arows[i + 1][0], adistance);
                    arows[i][j].Z = amoved.Z;
                }
                else if (j != 0)
                {
                    if (j != arows[i].Count - 1)
                    {
                        adistance = Geo.GetDistanceBeetveenTwoPoints2D(arows[i][j], arows[i][0]);
                    }
                    else
                    {
                        adistance = Geo.GetDistanceBeetveenTwoPoints3D(arows[i][j], arows[i][0]);
                    }
                    amoved = Geo.MovePointOnLine(arows[i][0], arows[i][arows[i].Count - 1], adistance);
                    arows[i][j].Z = amoved.Z;
                }
            }
        }
    }

    /// <summary>
    /// Returns, for a vertical line through the point, the top hit and the lowest kept hit on the
    /// step plate. Fewer than two hits are returned unchanged.
    /// </summary>
    private List<T3D.Point> GetStepVerticalIntersections(T3D.Point apoint, StairStep astep)
    {
        List<T3D.Point> aresult = new List<T3D.Point>();
        Intersect.LineSolidIntersect aintersection = new Intersect.LineSolidIntersect(model);
        T3D.Line aline = new T3D.Line(new T3D.Point(apoint.X, apoint.Y, 10000), new T3D.Point(apoint.X, apoint.Y, -10000));
        aresult = aintersection.LineIntersect(astep.Plate, aline, Tekla.Structures.Model.Solid.SolidCreationTypeEnum.RAW);
        if (aresult.Count > 1)
        {
            cs_net_lib.SetPlane aplane = new cs_net_lib.SetPlane(model);
            aplane.Add(aresult);
            aplane.Begin(astep.Plate.GetCoordinateSystem());
            List<T3D.Point> afiltered = new List<T3D.Point>();
            for (int i = 0; i < aresult.Count; i++)
            {
                // The first hit is always kept; when ChamferSettings is nonzero, later hits stay
                // only if their local Z is below stairsBottomOffset.
                if (data.ChamferSettings == 0 || i == 0 || Compare.LT(aresult[i].Z, data.stairsBottomOffset))
                {
                    afiltered.Add(aresult[i]);
                }
            }
            // When the first two kept hits are depthOffBoxValue apart, the second one is dropped
            // if more than two remain.
            if (Compare.EQ(Geo.GetDistanceBeetveenTwoPoints3D(afiltered[0], afiltered[1]), data.depthOffBoxValue))
            {
                afiltered[0].Z = 0.5;
                if (afiltered.Count != 2)
                {
                    afiltered.RemoveAt(1);
                }
            }
            // The top point ends at local Z 0.5 in every case; the result holds it and the last
            // kept hit.
            afiltered[0].Z = !Compare.EQ(afiltered[0].Z, 0.5) ? 0.5 : afiltered[0].Z;
            aplane.End();
            aresult.Clear();
            aresult.Add(afiltered[0]);
            aresult.Add(afiltered[afiltered.Count - 1]);
        }
        return aresult;
    }

    /// <summary>
    /// Rebuilds row 0 from step depths probed at its points and then gives the other rows heights
    /// that rise linearly along each step.
    /// </summary>
    private void AdjustRowSlopes(List<List<T3D.Point>> arows)
    {
        double aheightdiff = 0;
        List<T3D.Point> afirstrow = new List<T3D.Point>();
        // Lowest hit on step 1 under row 1's start; with no hit there, row 0 is replaced by an
        // empty row below.
        List<T3D.Point> anexthits = GetStepVerticalIntersections(arows[1][0], olist[1]);
        if (anexthits.Count > 0)
        {
            for (int j = arows[0].Count - 1; j >= 0; j--)
            {
                List<T3D.Point> ahits = GetStepVerticalIntersections(arows[0][j], olist[0]);
                // The walk runs from the end of row 0 backward and stops at the first point with
                // no hit on step 0; points before it are not carried into the new row 0.
                if (ahits.Count == 0)
                {
                    break;
                }
                T3D.Point amoved = new T3D.Point();
                cs_net_lib.SetPlane aplane = new cs_net_lib.SetPlane(model);
                aplane.Add(arows);
                aplane.Begin(olistbotcontour[0].GetCoordinateSystem());
                // aheightdiff is step 1's lowest hit minus step 0's second hit. The new height is
                // minus the absolute value of row 1's start Z minus aheightdiff, so it is never
                // above 0. For 30 and 50 that gives -20; for 80 and 50 it gives -30.
                aheightdiff = anexthits[anexthits.Count - 1].Z - ahits[1].Z;
                amoved = new T3D.Point(arows[0][j]);
                if (Compare.GT(arows[1][0].Z - aheightdiff, 0))
                {
                    amoved.Z = -(arows[1][0].Z - aheightdiff);
                }
                else
                {
                    amoved.Z = arows[1][0].Z - aheightdiff;
                }
                aplane.Add(new T3D.Point[] { amoved });
                aplane.End();
                afirstrow.Add(amoved);
            }
        }

        cs_net_lib.SetPlane arowplane = new cs_net_lib.SetPlane(model);
        arowplane.Add(arows);
        arowplane.Add(afirstrow);
        arowplane.Begin(olistbotcontour[0].GetCoordinateSystem());
        // Points were gathered end first, so reversing restores the row order before the list
        // replaces row 0.
        afirstrow.Reverse();
        arows[0] = afirstrow;
        arowplane.End();

        // Heights rise with plan distance from the row's first point to the end of its path, which
        // includes the next row's first point. Example: path length 400, rise 50, a point 100
        // along gets start Z + 12.5.
        for (int i = 1; i < arows.Count; i++)
        {
            double acovered = 0;
            for (int j = 0; j < arows[i].Count; j++)
            {
                double alength = 0;
                double arise = 0;
                Tekla.Structures.Model.Polygon apath = new Tekla.Structures.Model.Polygon();
                apath.Points.AddRange(arows[i]);
                if (i != arows.Count - 1)
                {
                    apath.Points.Add(arows[i + 1][0]);
                }
                for (int k = 0; k < apath.Points.Count - 1; k++)
                {
                    alength += Geo.GetDistanceBeetveenTwoPoints2D(apath.Points[k] as T3D.Point, apath.Points[k + 1] as T3D.Point);
                }
                arise = (apath.Points[apath.Points.Count - 1] as T3D.Point).Z - (apath.Points[0] as T3D.Point).Z;
                if (j > 0)
                {
                    acovered += Geo.GetDistanceBeetveenTwoPoints2D(arows[i][j], arows[i][j - 1]);
                }
                double aoffset = 100 * acovered / alength * arise / 100;
                double az = (apath.Points[0] as T3D.Point).Z + aoffset;
                arows[i][j].Z = az;
            }
        }
    }

    /// <summary>
    /// From each point, following points that lie on the segment to the point after them are
    /// removed until one does not. The loop never reaches the last point, so it is kept. Example:
    /// A, B, C on a line, then D off it, gives A, C, D.
    /// </summary>
    private void RemoveCollinearPoints(List<T3D.Point> apoints)
    {
        for (int i = 0; i < apoints.Count - 2; i++)
        {
            T3D.Point astart = new T3D.Point(apoints[i]);
            for (int j = i + 1; j < apoints.Count - 2; j++)
            {
                if (!Geo.IsPointInLineSegment3D(astart, apoints[j + 1], apoints[j]))
                {
                    break;
                }
                apoints.Remove(apoints[j--]);
            }
        }
    }

    /// <summary>
    /// Starts a new row at each point that matches a marker in plan and lies over a bottom plate,
    /// and replaces that point with the first hit of the first plate found. The last point is
    /// probed the same way without starting a row. Example: P0, P1, M1, P2, M2, P3 give rows P0 P1,
    /// M1 P2 and M2 P3.
    /// </summary>
    private List<List<T3D.Point>> SplitPointsBySteps(List<T3D.Point> apoints, List<T3D.Point> amarkers)
    {
        List<List<T3D.Point>> arows = new List<List<T3D.Point>>();
        for (int i = 0; i < apoints.Count; i++)
        {
            bool aismarker = false;
            for (int j = 0; j < amarkers.Count; j++)
            {
                T3D.Point aflat = new T3D.Point(apoints[i].X, apoints[i].Y, 0);
                T3D.Point aflatmarker = new T3D.Point(amarkers[j].X, amarkers[j].Y, 0);
                if (Geo.CompareTwoPoints2D(aflat, aflatmarker))
                {
                    aismarker = true;
                    break;
                }
            }
            if (aismarker || apoints.Count - 1 == i)
            {
                Intersect.LineSolidIntersect aintersection = new Intersect.LineSolidIntersect(model);
                T3D.Point ahigh = new T3D.Point(apoints[i].X, apoints[i].Y, 10000);
                T3D.Point alow = new T3D.Point(apoints[i].X, apoints[i].Y, -10000);
                for (int k = 0; k < olistbotcontour.Count; k++)
                {
                    List<T3D.Point> ahits = aintersection.LineIntersect(olistbotcontour[k], ahigh, alow,
                      Tekla.Structures.Model.Solid.SolidCreationTypeEnum.RAW);
                    if (ahits.Count > 0)
                    {
                        if (apoints.Count - 1 != i)
                        {
                            arows.Add(new List<T3D.Point>());
                        }
                        apoints[i] = ahits[0];
                        break;
                    }
                }
            }
            if (arows.Count == 0)
            {
                arows.Add(new List<T3D.Point>());
            }
            arows[arows.Count - 1].Add(apoints[i]);
        }
        return arows;
    }

    /// <summary>
    /// Drops near-straight corner points, joins the rows into one polygon and thins close points
    /// while keeping each row's first point.
    /// </summary>
    internal Tekla.Structures.Model.Polygon BuildPolygonFromRows(List<List<T3D.Point>> arows)
    {
        RemoveStraightCornerPoints(arows);
        Tekla.Structures.Model.Polygon apolygon = new Tekla.Structures.Model.Polygon();
        apolygon.Points.AddRange(FlattenPointRows(arows));
        List<T3D.Point> astarts = GetRowStartPoints(arows);
        RemoveDuplicatePolygonPoints(apolygon, astarts);
        return apolygon;
    }

    /// <summary>
    /// Flattens the points to Z 0 and cuts them at every step boundary in combots/combotsec and
    /// every row segment in larrbase. With aremove it also thins points within 10 in plan; amarkers
    /// gains the boundary crossings.
    /// </summary>
    internal void ResamplePoints(ref List<T3D.Point> apoints, ref List<T3D.Point> amarkers, bool aremove)
    {
        List<T3D.Point> aadded = new List<T3D.Point>();
        for (int i = 0; i < apoints.Count; i++)
        {
            // The input points are flattened in place, so the caller's points lose their heights.
            apoints[i].Z = 0;
            // Boundary k runs from combots[k] to combotsec[k]. Crossings are inserted into the
            // list being scanned, so inserted points are visited as well.
            for (int k = 0; k < plypontsbase.Count; k++)
            {
                if (combots.Count > 0 && combotsec.Count > 0)
                {
                    List<T3D.Point> astarts = new List<T3D.Point>();
                    List<T3D.Point> aends = new List<T3D.Point>();
                    astarts.Add(combots[k]);
                    aends.Add(combotsec[k]);
                    InsertBoundaryIntersections(ref apoints, i, astarts, aends, ref aadded, ref amarkers, aremove);
                }
            }
        }

        // Row segments are flattened in place so they can be crossed in plan.
        for (int i = 0; i < larrbase.Count; i++)
        {
            for (int j = 0; j < larrbase[i].Count; j++)
            {
                larrbase[i][j].Point1.Z = 0;
                larrbase[i][j].Point2.Z = 0;
            }
        }

        // The output holds, for each segment and in order of distance from its start, every
        // crossing with a boundary or row segment, and then the final point. A vertex on no
        // boundary or row segment is not carried over, while a vertex on one yields a crossing at
        // distance 0.
        List<T3D.Point> aresult = new List<T3D.Point>();
        for (int i = 0; i < apoints.Count - 1; i++)
        {
            List<double> adistances = new List<double>();
            for (int k = 0; k < combots.Count; k++)
            {
                List<T3D.Point> acrossing = new List<T3D.Point>();
                T3D.Point aedgestart = new T3D.Point(combots[k].X, combots[k].Y, 0);
                T3D.Point aedgeend = new T3D.Point(combotsec[k].X, combotsec[k].Y, 0);
                T3D.Point asegstart = new T3D.Point(apoints[i].X, apoints[i].Y, 0);
                T3D.Point asegend = new T3D.Point(apoints[i + 1].X, apoints[i + 1].Y, 0);
                Intersect.IntersectLineSegmentToLineSegment2D(aedgestart, aedgeend, asegstart, asegend, ref acrossing);
                for (int n = 0; n < acrossing.Count; n++)
                {
                    adistances.Add(Geo.GetDistanceBeetveenTwoPoints2D(apoints[i], acrossing[n]));
                }
            }
            for (int k = 0; k < larrbase.Count; k++)
            {
                for (int j = 0; j < larrbase[k].Count; j++)
                {
                    List<T3D.Point> acrossing = new List<T3D.Point>();
                    Intersect.IntersectLineSegmentToLineSegment2D(larrbase[k][j].Point1, larrbase[k][j].Point2,
                      apoints[i], apoints[i + 1], ref acrossing);
                    for (int n = 0; n < acrossing.Count; n++)
                    {
                        adistances.Add(Geo.GetDistanceBeetveenTwoPoints2D(apoints[i], acrossing[n]));
                    }
                }
            }
            adistances.Sort();
            for (int n = 0; n < adistances.Count; n++)
            {
                aresult.Add(Geo.MovePointOnLine(apoints[i], apoints[i + 1], adistances[n]));
            }
        }
        aresult.Add(apoints[apoints.Count - 1]);

        List<T3D.Point> anomarkers = new List<T3D.Point>();
        // The marker list passed here is empty, so any point within 10 in plan of the one before
        // it is removed.
        if (aremove)
        {
            RemoveNearDuplicatePoints(ref aresult, ref anomarkers);
        }
        // Without aremove and with no boundaries, the input list stays, with only its heights
        // flattened.
        if (aremove || combots.Count > 0)
        {
            apoints = aresult;
        }
    }

    /// <summary>
    /// Returns a point at each listed length along the polyline, then its last point. A length
    /// strictly inside a segment is interpolated, a length equal to a segment start takes that
    /// vertex, and the last listed length is skipped because the end point is added anyway.
    /// </summary>
    internal List<T3D.Point> GetPointsAtDistances(List<double> adistances, List<T3D.Point> apoints)
    {
        List<T3D.Point> aresult = new List<T3D.Point>();
        double acovered = 0;
        double aprevious = 0;
        for (int i = 0; i < apoints.Count - 1; i++)
        {
            aprevious = acovered;
            acovered += Geo.GetDistanceBeetveenTwoPoints3D(apoints[i], apoints[i + 1]);
            for (int k = 0; k < adistances.Count - 1; k++)
            {
                if (Compare.GT(adistances[k], aprevious) && Compare.LT(adistances[k], acovered))
                {
                    aresult.Add(Geo.MovePointOnLine(apoints[i], apoints[i + 1], adistances[k] - aprevious));
                }
                else if (Compare.EQ(adistances[k], aprevious))
                {
                    aresult.Add(apoints[i]);
                }
            }
        }
        aresult.Add(apoints[apoints.Count - 1]);
        return aresult;
    }

    /// <summary>
    /// One list per bottom plate, holding a polygon for every loop of every face of its solid, so a
    /// face with a hole yields two polygons.
    /// </summary>
    internal List<List<Tekla.Structures.Model.Polygon>> GetSolidFacePolygons()
    {
        List<List<Tekla.Structures.Model.Polygon>> aresult = new List<List<Tekla.Structures.Model.Polygon>>();
        for (int i = 0; i < olistbotcontour.Count; i++)
        {
            aresult.Add(new List<Tekla.Structures.Model.Polygon>());
            FaceEnumerator afaces = olistbotcontour[i].GetSolid().GetFaceEnumerator();
            while (afaces.MoveNext())
            {
                LoopEnumerator aloops = afaces.Current.GetLoopEnumerator();
                while (aloops.MoveNext())
                {
                    VertexEnumerator avertices = aloops.Current.GetVertexEnumerator();
                    List<T3D.Point> aloopoints = new List<T3D.Point>();
                    while (avertices.MoveNext())
                    {
                        aloopoints.Add(avertices.Current);
                    }
                    aresult[aresult.Count - 1].Add(aloopoints.ToPolygon());
                }
            }
        }
        return aresult;
    }

    /// <summary>
    /// Keeps the polygons whose every point has Z at or below az, as new polygons. With az 500, a
    /// loop that reaches 501 is left out.
    /// </summary>
    internal List<Tekla.Structures.Model.Polygon> GetPolygonsBelowZ(double az, List<Tekla.Structures.Model.Polygon> apolygons)
    {
        List<Tekla.Structures.Model.Polygon> aresult = new List<Tekla.Structures.Model.Polygon>();
        for (int i = 0; i < apolygons.Count; i++)
        {
            int abelow = 0;
            for (int j = 0; j < apolygons[i].Points.Count; j++)
            {
                if (Compare.GE(az, (apolygons[i].Points[j] as T3D.Point).Z))
                {
                    abelow++;
                }
            }
            if (abelow == apolygons[i].Points.Count)
            {
                aresult.Add(new Tekla.Structures.Model.Polygon());
                aresult[aresult.Count - 1].Points.AddRange(apolygons[i].Points.ToPointList());
            }
        }
        return aresult;
    }

    /// <summary>
    /// Keeps the polygons with no point above az, the same test as GetPolygonsBelowZ, each as a new
    /// polygon.
    /// </summary>
    internal List<Tekla.Structures.Model.Polygon> GetPolygonsAboveZ(List<Tekla.Structures.Model.Polygon> apolygons, double az)
    {
        List<Tekla.Structures.Model.Polygon> aresult = new List<Tekla.Structures.Model.Polygon>();
        for (int i = 0; i < apolygons.Count; i++)
        {
            bool aaccepted = true;
            for (int j = 0; j < apolygons[i].Points.Count; j++)
            {
                if (Compare.GT((apolygons[i].Points[j] as T3D.Point).Z, az))
                {
                    aaccepted = false;
                }
            }
            if (aaccepted)
            {
                aresult.Add(new Tekla.Structures.Model.Polygon());
                aresult[aresult.Count - 1].Points.AddRange(apolygons[i].Points);
            }
        }
        return aresult;
    }

    /// <summary>
    /// Fills alengths with the running length after each vertex, without the leading 0, and returns
    /// the total. Points with gaps of 3 and 4 give 3, 7 and return 7.
    /// </summary>
    internal double GetCumulativeLengths(Tekla.Structures.Model.Polygon apolygon, ref List<double> alengths)
    {
        double atotal = 0;
        for (int i = 1; i < apolygon.Points.Count; i++)
        {
            atotal += Geo.GetDistanceBeetveenTwoPoints3D(apolygon.Points[i] as T3D.Point, apolygon.Points[i - 1] as T3D.Point);
            alengths.Add(atotal);
        }
        return atotal;
    }

    /// <summary>
    /// Works like InsertBoundaryIntersections, except that a first crossing within 10 of the
    /// segment start replaces that point without counting as an insertion. The next crossing is
    /// therefore tested against the segment start again.
    /// </summary>
    internal bool InsertIntersectionPoints(ref List<T3D.Point> apoints, int aindex, List<T3D.Point> astarts,
    List<T3D.Point> aends, ref List<T3D.Point> aadded, ref List<T3D.Point> amarkers)
    {
        T3D.Point asegstart = new T3D.Point();
        T3D.Point asegend = new T3D.Point();
        T3D.Point aedgestart = new T3D.Point();
        T3D.Point aedgeend = new T3D.Point();
        int ainsertat = aindex;
        if (aindex == apoints.Count - 1)
        {
            asegstart = new T3D.Point(apoints[aindex - 1].X, apoints[aindex - 1].Y, 0);
            asegend = new T3D.Point(apoints[aindex].X, apoints[aindex].Y, 0);
            ainsertat--;
        }
        else
        {
            asegstart = new T3D.Point(apoints[aindex].X, apoints[aindex].Y, 0);
            asegend = new T3D.Point(apoints[aindex + 1].X, apoints[aindex + 1].Y, 0);
        }
        aedgestart = new T3D.Point(astarts[0].X, astarts[0].Y, 0);
        aedgeend = new T3D.Point(aends[0].X, aends[0].Y, 0);
        List<T3D.Point> acrossing = new List<T3D.Point>();
        bool afound = Intersect.IntersectLineSegmentToLineSegment2D(asegstart, asegend, aedgestart, aedgeend, ref acrossing);
        int ainserted = 0;
        for (int k = 0; k < acrossing.Count; k++)
        {
            if (ainserted == 0)
            {
                if (!IsFarApart(asegstart, acrossing[k]))
                {
                    apoints[ainsertat] = acrossing[k];
                    amarkers.Add(acrossing[k]);
                }
                else
                {
                    apoints.Insert(ainsertat + 1, acrossing[k]);
                    amarkers.Add(acrossing[k]);
                    ainserted++;
                }
            }
            else if (IsFarApart(apoints[ainsertat + ainserted], acrossing[k]))
            {
                apoints.Insert(ainsertat + ainserted + 1, acrossing[k]);
                amarkers.Add(acrossing[k]);
                ainserted++;
            }
        }
        return afound;
    }

    internal bool CheckMinimumDistance(ref List<T3D.Point> apoints, int aindex, List<T3D.Point> astarts,
    List<T3D.Point> aends, ref List<T3D.Point> aadded, ref List<T3D.Point> amarkers)
    {
        bool aresult = false;
        List<T3D.Point> alonger;
        List<T3D.Point> ashorter;
        if (astarts.Count <= aends.Count)
        {
            alonger = aends;
            ashorter = astarts;
        }
        else
        {
            alonger = astarts;
            ashorter = aends;
        }
        double amindistance = 10000;
        for (int i = 0; i < ashorter.Count; i++)
        {
            for (int j = 0; j < alonger.Count; j++)
            {
                if (Compare.LT(Geo.GetDistanceBeetveenTwoPoints3D(ashorter[i], alonger[j]), amindistance))
                {
                    amindistance = Geo.GetDistanceBeetveenTwoPoints3D(ashorter[i], alonger[j]);
                }
            }
        }
        return aresult;
    }

    /// <summary>
    /// Crosses the segment that starts at aindex (or, for the last index, the segment ending there)
    /// with the first boundary line in plan. The first crossing replaces the segment start when
    /// within 10 of it and is otherwise inserted after it. Each further crossing is inserted after
    /// the last one placed if it is more than 10 from it. Every placed crossing is added to
    /// amarkers, and the return value is the intersection test's result.
    /// </summary>
    internal bool InsertBoundaryIntersections(ref List<T3D.Point> apoints, int aindex, List<T3D.Point> astarts,
    List<T3D.Point> aends, ref List<T3D.Point> aadded, ref List<T3D.Point> amarkers, bool aremove)
    {
        T3D.Point asegstart = new T3D.Point();
        T3D.Point asegend = new T3D.Point();
        T3D.Point aedgestart = new T3D.Point();
        T3D.Point aedgeend = new T3D.Point();
        int ainsertat = aindex;
        if (aindex == apoints.Count - 1)
        {
            asegstart = new T3D.Point(apoints[aindex - 1].X, apoints[aindex - 1].Y, 0);
            asegend = new T3D.Point(apoints[aindex].X, apoints[aindex].Y, 0);
            ainsertat--;
        }
        else
        {
            asegstart = new T3D.Point(apoints[aindex].X, apoints[aindex].Y, 0);
            asegend = new T3D.Point(apoints[aindex + 1].X, apoints[aindex + 1].Y, 0);
        }
        int ainserted = 0;
        aedgestart = new T3D.Point(astarts[0].X, astarts[0].Y, 0);
        aedgeend = new T3D.Point(aends[0].X, aends[0].Y, 0);
        List<T3D.Point> acrossing = new List<T3D.Point>();
        bool afound = Intersect.IntersectLineSegmentToLineSegment2D(asegstart, asegend, aedgestart, aedgeend, ref acrossing);
        for (int k = 0; k < acrossing.Count; k++)
        {
            if (ainserted == 0)
            {
                if (!IsFarApart(asegstart, acrossing[k]))
                {
                    apoints[ainsertat] = acrossing[k];
                    ainserted++;
                    amarkers.Add(acrossing[k]);
                }
                else
                {
                    apoints.Insert(ainsertat + 1, acrossing[k]);
                    ainserted++;
                    amarkers.Add(acrossing[k]);
                }
            }
            else if (IsFarApart(apoints[ainsertat + ainserted], acrossing[k]))
            {
                apoints.Insert(ainsertat + ainserted + 1, acrossing[k]);
                amarkers.Add(acrossing[k]);
                ainserted++;
            }
        }
        return afound;
    }

    internal List<T3D.Point> FlattenPointRows(List<List<T3D.Point>> arows)
    {
        List<T3D.Point> aresult = new List<T3D.Point>();
        for (int i = 0; i < arows.Count; i++)
        {
            aresult.AddRange(arows[i]);
        }
        return aresult;
    }

    internal List<List<T3D.Point>> SplitPointsAtMarkers(List<T3D.Point> apoints, List<T3D.Point> amarkers)
    {
        List<List<T3D.Point>> aresult = new List<List<T3D.Point>>();
        for (int i = 0; i < apoints.Count; i++)
        {
            for (int j = 0; j < amarkers.Count; j++)
            {
                if (Geo.CompareTwoPoints3D(apoints[i], amarkers[j]))
                {
                    aresult.Add(new List<T3D.Point>());
                }
            }
        }
        return aresult;
    }

    /// <summary>
    /// First point of each non-empty row, in row order.
    /// </summary>
    internal List<T3D.Point> GetRowStartPoints(List<List<T3D.Point>> arows)
    {
        List<T3D.Point> aresult = new List<T3D.Point>();
        for (int i = 0; i < arows.Count; i++)
        {
            if (arows[i].Count > 0)
            {
                aresult.Add(arows[i][0]);
            }
        }
        return aresult;
    }

    /// <summary>
    /// True when the points are more than 10 apart in plan; exactly 10 counts as near.
    /// </summary>
    internal bool IsFarApart(T3D.Point apoint, T3D.Point aother)
    {
        if (Compare.LE(Geo.GetDistanceBeetveenTwoPoints2D(apoint, aother), 10))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Keeps the first and last points and each interior point whose angle between its neighbours,
    /// rounded to 0.1 degree, falls outside 179 to 181. Lists of two or fewer points give an empty
    /// result.
    /// </summary>
    internal List<T3D.Point> RemoveStraightAnglePoints(List<T3D.Point> apoints)
    {
        List<T3D.Point> aresult = new List<T3D.Point>();
        if (apoints.Count > 2)
        {
            for (int i = 1; i < apoints.Count - 1; i++)
            {
                double aangle = Geo.GetAngle3D(apoints[i], apoints[i - 1], apoints[i + 1]).ToDegree();
                aangle = Math.Round(aangle, 1);
                if (!Compare.GE(aangle, 179) || !Compare.LE(aangle, 181))
                {
                    aresult.Add(apoints[i]);
                }
            }
            aresult.Insert(0, apoints[0]);
            aresult.Add(apoints[apoints.Count - 1]);
        }
        return aresult;
    }

    /// <summary>
    /// A point that is not a marker is removed when within 10 in plan of the point before it. A
    /// marker is removed only when it sits exactly on the previous point in plan. Returns true in
    /// every case.
    /// </summary>
    internal bool RemoveNearDuplicatePoints(ref List<T3D.Point> apoints, ref List<T3D.Point> amarkers)
    {
        for (int i = 1; i < apoints.Count; i++)
        {
            bool aismarker = false;
            for (int j = 0; j < amarkers.Count; j++)
            {
                if (Geo.CompareTwoPoints2D(apoints[i], amarkers[j]))
                {
                    aismarker = true;
                    break;
                }
            }
            if (!aismarker)
            {
                if (!IsFarApart(apoints[i], apoints[i - 1]))
                {
                    apoints.RemoveAt(i);
                    i--;
                }
            }
            else if (Geo.CompareTwoPoints2D(apoints[i], apoints[i - 1]))
            {
                apoints.RemoveAt(i);
                i--;
            }
        }
        return true;
    }

    /// <summary>
    /// Removes a row point when its angle, measured between the row's first point and the next
    /// row's first point, is 178 to 182 degrees. In the last row the far arm goes to the row's last
    /// point, and that last point itself gets angle 0 and is kept. Example: row A, B with next
    /// start D and B on A-D loses B.
    /// </summary>
    internal bool RemoveStraightCornerPoints(List<List<T3D.Point>> arows)
    {
        for (int i = 0; i < arows.Count; i++)
        {
            List<T3D.Point> atoremove = new List<T3D.Point>();
            for (int j = 1; j < arows[i].Count; j++)
            {
                double aangle = 0;
                if (arows.Count - 1 != i)
                {
                    aangle = Geo.GetAngle3D(arows[i][j], arows[i][0], arows[i + 1][0]).ToDegree();
                }
                else if (j != arows[i].Count - 1)
                {
                    aangle = Geo.GetAngle3D(arows[i][j], arows[i][0], arows[i][arows[i].Count - 1]).ToDegree();
                }
                aangle = Math.Round(aangle, 1);
                if (Compare.GE(aangle, 178) && Compare.LE(aangle, 182))
                {
                    atoremove.Add(arows[i][j]);
                }
            }
            for (int k = 0; k < atoremove.Count; k++)
            {
                arows[i].Remove(atoremove[k]);
            }
        }
        return true;
    }

    /// <summary>
    /// Removes exact repeats, then, for neighbours closer than twice the bend radius plus 0.1,
    /// removes the later point unless it is a keep point, in which case the earlier one goes.
    /// Example: bend radius 20 gives a limit of 40.1, and points at 0, 30, 100 lose 30. The index
    /// steps back after each removal so the new neighbours are compared again.
    /// </summary>
    internal List<T3D.Point> RemoveDuplicatePolygonPoints(Tekla.Structures.Model.Polygon apolygon, List<T3D.Point> akeep)
    {
        for (int i = 0; i < apolygon.Points.Count - 1; i++)
        {
            if (Geo.CompareTwoPoints3D(apolygon.Points[i] as T3D.Point, apolygon.Points[i + 1] as T3D.Point))
            {
                apolygon.Points.RemoveAt(i + 1);
                i--;
            }
            else if (Compare.LE(Geo.GetDistanceBeetveenTwoPoints3D(apolygon.Points[i] as T3D.Point, apolygon.Points[i + 1] as T3D.Point),
              2 * data.RebarBendRadius + 0.1))
            {
                bool akept = false;
                for (int k = 0; k < akeep.Count; k++)
                {
                    if (Geo.CompareTwoPoints3D(apolygon.Points[i + 1] as T3D.Point, akeep[k]))
                    {
                        akept = true;
                        break;
                    }
                }
                if (!akept)
                {
                    apolygon.Points.RemoveAt(i + 1);
                }
                else
                {
                    apolygon.Points.RemoveAt(i);
                }
                i--;
            }
        }
        return apolygon.Points.ToPointList();
    }

    /// <summary>
    /// Removes each point equal to the one before it; the index steps back so runs of repeats
    /// collapse to one point.
    /// </summary>
    internal void RemoveConsecutiveDuplicates(Tekla.Structures.Model.Polygon apolygon)
    {
        for (int i = 0; i < apolygon.Points.Count - 1; i++)
        {
            if (Geo.CompareTwoPoints3D(apolygon.Points[i] as T3D.Point, apolygon.Points[i + 1] as T3D.Point))
            {
                apolygon.Points.RemoveAt(i + 1);
                i--;
            }
        }
    }

    /// <summary>
    /// Plates are tried in order for each point, and the first plate hit sets the point's Z to the
    /// first hit. A point over no plate keeps its height. Returns true in every case.
    /// </summary>
    internal bool SnapPointsToPlateZ(ref List<T3D.Point> apoints)
    {
        int aplate = 0;
        for (int i = 0; i < apoints.Count; i++)
        {
            T3D.Point alow = new T3D.Point(apoints[i].X, apoints[i].Y, -10000);
            T3D.Point ahigh = new T3D.Point(apoints[i].X, apoints[i].Y, 10000);
            Intersect.LineSolidIntersect aintersection = new Intersect.LineSolidIntersect(model);
            bool asearching = true;
            while (asearching)
            {
                List<T3D.Point> ahits = aintersection.LineIntersect(olistbotcontour[aplate], alow, ahigh,
                  Tekla.Structures.Model.Solid.SolidCreationTypeEnum.RAW);
                if (ahits.Count > 0)
                {
                    apoints[i].Z = ahits[0].Z;
                    asearching = false;
                }
                else
                {
                    aplate++;
                }
                if (aplate == olistbotcontour.Count)
                {
                    asearching = false;
                }
            }
            aplate = 0;
        }
        return true;
    }

    /// <summary>
    /// Every plate is tested for every point, so a point over several plates goes into each plate's
    /// polygon and ends with the last hit plate's height. When it equals the previous plate's last
    /// point, it is taken out of that polygon, so a shared point stays only with the later plate.
    /// </summary>
    internal List<Tekla.Structures.Model.Polygon> SplitPointsByPlates(List<T3D.Point> apoints)
    {
        List<Tekla.Structures.Model.Polygon> aresult = new List<Tekla.Structures.Model.Polygon>();
        for (int i = 0; i < olistbotcontour.Count; i++)
        {
            aresult.Add(new Tekla.Structures.Model.Polygon());
        }
        for (int i = 0; i < apoints.Count; i++)
        {
            T3D.Point alow = new T3D.Point(apoints[i].X, apoints[i].Y, -10000);
            T3D.Point ahigh = new T3D.Point(apoints[i].X, apoints[i].Y, 10000);
            Intersect.LineSolidIntersect aintersection = new Intersect.LineSolidIntersect(model);
            bool asearching = true;
            int aplate = 0;
            while (asearching)
            {
                List<T3D.Point> ahits = aintersection.LineIntersect(olistbotcontour[aplate], alow, ahigh,
                  Tekla.Structures.Model.Solid.SolidCreationTypeEnum.RAW);
                if (ahits.Count > 0)
                {
                    apoints[i].Z = ahits[0].Z;
                    if (aplate != 0 && aresult[aplate - 1].Points.Count > 0 &&
                      Geo.CompareTwoPoints3D(apoints[i], aresult[aplate - 1].Points[aresult[aplate - 1].Points.Count - 1] as T3D.Point))
                    {
                        aresult[aplate - 1].Points.Remove(apoints[i]);
                    }
                    aresult[aplate].Points.Add(apoints[i]);
                }
                aplate++;
                if (aplate == olistbotcontour.Count)
                {
                    asearching = false;
                }
            }
        }
        return aresult;
    }

    /// <summary>
    /// Shortens the bar by alength measured back from its last point. Passed points are removed and
    /// the new last point is the cut point. Example: end segments of 30 then 50 with alength 60
    /// remove the last point and cut 30 into the next segment. The walk stops before index 0.
    /// </summary>
    internal void TrimRebarEnd(Tekla.Structures.Model.SingleRebar arebar, double alength)
    {
        Tekla.Structures.Model.Polygon apolygon = arebar.Polygon;
        double acovered = 0;
        List<T3D.Point> aremoved = new List<T3D.Point>();
        T3D.Point acutpoint = new T3D.Point();
        bool asearching = true;
        int i = apolygon.Points.Count - 1;
        while (asearching)
        {
            double aprevious = acovered;
            acovered += Geo.GetDistanceBeetveenTwoPoints3D(apolygon.Points[i] as T3D.Point, apolygon.Points[i - 1] as T3D.Point);
            if (Compare.GT(acovered, alength))
            {
                acutpoint = Geo.MovePointOnLine(apolygon.Points[i] as T3D.Point, apolygon.Points[i - 1] as T3D.Point, alength - aprevious);
                asearching = false;
            }
            else
            {
                aremoved.Add(apolygon.Points[i] as T3D.Point);
            }
            i--;
            if (i == 0)
            {
                asearching = false;
            }
        }
        for (int k = 0; k < aremoved.Count; k++)
        {
            apolygon.Points.Remove(aremoved[k]);
        }
        if (apolygon.Points.Count > 1)
        {
            apolygon.Points[apolygon.Points.Count - 1] = acutpoint;
            arebar.Modify();
        }
    }

    /// <summary>
    /// Adds aoffset plus half the bar size to every point's Z and writes the change to the model; a
    /// negative aoffset lowers the bar.
    /// </summary>
    internal void OffsetRebarZ(Tekla.Structures.Model.SingleRebar arebar, double aoffset)
    {
        for (int i = 0; i < arebar.Polygon.Points.Count; i++)
        {
            T3D.Point apoint = arebar.Polygon.Points[i] as T3D.Point;
            apoint.Z = apoint.Z + (aoffset + Convert.ToDouble(arebar.Size) / 2);
        }
        arebar.Modify();
    }

    /// <summary>
    /// Shortens the bar by alength measured from its first point. Example: segments of 30 then 50
    /// with alength 60 remove the first point and put the new start 30 into the second segment. The
    /// bar is modified in the model only when at least two points remain.
    /// </summary>
    internal void TrimRebarStart(Tekla.Structures.Model.SingleRebar arebar, double alength)
    {
        Tekla.Structures.Model.Polygon apolygon = arebar.Polygon;
        double acovered = 0;
        List<T3D.Point> aremoved = new List<T3D.Point>();
        T3D.Point acutpoint = new T3D.Point();
        for (int i = 0; i < apolygon.Points.Count - 1; i++)
        {
            double aprevious = acovered;
            acovered += Geo.GetDistanceBeetveenTwoPoints3D(apolygon.Points[i] as T3D.Point, apolygon.Points[i + 1] as T3D.Point);
            if (Compare.GT(acovered, alength))
            {
                acutpoint = Geo.MovePointOnLine(apolygon.Points[i] as T3D.Point, apolygon.Points[i + 1] as T3D.Point, alength - aprevious);
                break;
            }
            aremoved.Add(apolygon.Points[i] as T3D.Point);
        }
        for (int k = 0; k < aremoved.Count; k++)
        {
            apolygon.Points.Remove(aremoved[k]);
        }
        if (apolygon.Points.Count > 1)
        {
            apolygon.Points[0] = acutpoint;
            arebar.Modify();
        }
    }

    /// <summary>
    /// Returns the first face whose loops contain every given point, compared in 3D, or null when
    /// no face does.
    /// </summary>
    private static ConnectedFace LowestFace(IEnumerable<ConnectedFace> afaces, T3D.Point[] apoints)
    {
        foreach (ConnectedFace aface in afaces)
        {
            List<T3D.Point> aloopoints = new List<T3D.Point>();
            aface.Loops.ForEach(l => aloopoints.AddRange(l));
            if (!apoints.ToList()
                .Select(p => aloopoints.Any(lp => Geo.CompareTwoPoints3D(p, lp)))
                .Any(b => !b))
            {
                return aface;
            }
        }
        return null;
    }

    /// <summary>
    /// Writes the X and Z ranges of the points into the ref values; an empty list leaves them as
    /// passed.
    /// </summary>
    private static void GetExtents(List<T3D.Point> apoints, ref double axmin, ref double axmax, ref double azmin, ref double azmax)
    {
        for (int i = 0; i < apoints.Count; i++)
        {
            if (i == 0)
            {
                azmax = apoints[i].Z;
                azmin = apoints[i].Z;
                axmin = apoints[i].X;
                axmax = apoints[i].X;
            }
            else
            {
                if (axmax < apoints[i].X)
                {
                    axmax = apoints[i].X;
                }
                if (azmax < apoints[i].Z)
                {
                    azmax = apoints[i].Z;
                }
                if (axmin > apoints[i].X)
                {
                    axmin = apoints[i].X;
                }
                if (azmin > apoints[i].Z)
                {
                    azmin = apoints[i].Z;
                }
            }
        }
    }

    /// <summary>
    /// For each face, removes the segments it shares with neighbours in the same group and keeps
    /// the rest, so only the group's boundary edges remain.
    /// </summary>
    private static IEnumerable<T3D.LineSegment> GetOutlineLines(IEnumerable<ConnectedFace> afaces)
    {
        var faceIds = new SortedSet<Guid>(afaces.Select(f => f.Guid));
        List<T3D.LineSegment> aresult = new List<T3D.LineSegment>();
        foreach (ConnectedFace aface in afaces)
        {
            List<T3D.LineSegment> asegments = aface.GetAllSegments(true).ToList();
            foreach (ConnectedFace aneighbor in aface.Neighbors.Where(n => faceIds.Contains(n.Guid)))
            {
                aface.GetSharedSegments(aneighbor).ToList().ForEach(s =>
                {
                    T3D.LineSegment amatch = asegments.FirstOrDefault(x => Geo.CompareTwoLinesSegment3D(s, x));
                    if (amatch != null)
                    {
                        asegments.Remove(amatch);
                    }
                });
            }
            aresult.AddRange(asegments);
        }
        return aresult;
    }

    /// <summary>
    /// Walks the contour cyclically, matching in plan, from astart to aend with both ends included,
    /// and may pass index 0 once. Example: contour P0, P1, P2, P3 with start P2 and end P0 gives
    /// P2, P3, P0. If astart is not found within two passes the result is empty.
    /// </summary>
    private static List<T3D.Point> GetPointsBetween(T3D.Point astart, T3D.Point aend, List<T3D.Point> apoints)
    {
        List<T3D.Point> aresult = new List<T3D.Point>();
        bool acollecting = false;
        bool asearching = true;
        int apass = 0;
        int i = 0;
        while (asearching)
        {
            if (!acollecting && Geo.CompareTwoPoints2D(apoints[i], astart))
            {
                acollecting = true;
            }
            else if (acollecting && Geo.CompareTwoPoints2D(apoints[i], aend))
            {
                acollecting = false;
                asearching = false;
                aresult.Add(apoints[i]);
            }
            if (acollecting)
            {
                aresult.Add(apoints[i]);
            }
            i++;
            if (i == apoints.Count)
            {
                i = 0;
                if (apass == 1)
                {
                    asearching = false;
                }
                apass++;
            }
        }
        return aresult;
    }

    /// <summary>
    /// Sets father, polygon, name, size, grade and class from the settings and appends the bend
    /// radius to RadiusValues.
    /// </summary>
    private void SetupRebar(ref Tekla.Structures.Model.SingleRebar arebar, Tekla.Structures.Model.Polygon apolygon,
    Tekla.Structures.Model.ModelObject afather)
    {
        arebar.Father = afather;
        arebar.Polygon = apolygon;
        arebar.RadiusValues.Add(data.RebarBendRadius);
        arebar.Name = data.RebarName;
        arebar.Size = data.RebarSize;
        arebar.Grade = data.RebarGrade;
        arebar.Class = data.RebarClass;
    }

    /// <summary>
    /// Parses the settings list and fills the distances with the method selected by
    /// RebarDistribution 0 to 3; any other value leaves the list empty.
    /// </summary>
    private void GetRebarDistances(ref List<double> adistances, double awidthdist)
    {
        adistances = new List<double>();
        List<double> avalues = new List<double>();
        Input.ParseFloatList(data.RebarDistanceList, ref avalues);
        switch (data.RebarDistribution)
        {
            case 0:
                GetEvenDistances(avalues, ref adistances, awidthdist);
                break;
            case 1:
                GetFixedSpacingDistances(avalues, ref adistances, awidthdist);
                break;
            case 2:
                GetListDistances(avalues, ref adistances, awidthdist);
                break;
            case 3:
                GetCumulativeListDistances(avalues, ref adistances, awidthdist);
                break;
        }
    }

    /// <summary>
    /// Starts at the left offset and adds one spacing (the first value, or 100) while the position
    /// is at most the width minus that spacing. Example: offset 50, spacing 200, width 1000 give
    /// 50, 250, 450, 650, 850.
    /// </summary>
    private void GetFixedSpacingDistances(List<double> avalues, ref List<double> adistances, double awidthdist)
    {
        adistances.Add(data.RebarLeftOffset);
        double aposition = adistances[adistances.Count - 1];
        if (avalues.Count == 0)
        {
            avalues.Add(100);
        }
        while (Compare.LE(aposition, awidthdist - avalues[0]))
        {
            aposition += avalues[0];
            adistances.Add(aposition);
        }
        nreb = adistances.Count;
    }

    /// <summary>
    /// Starts at the left offset and adds each listed gap (default 200 and 500) that is smaller
    /// than the width. Each gap is compared with the width on its own. Example: offset 50 with 200
    /// and 500 gives 50, 250, 750.
    /// </summary>
    private void GetListDistances(List<double> avalues, ref List<double> adistances, double awidthdist)
    {
        adistances.Add(data.RebarLeftOffset);
        if (avalues.Count == 0)
        {
            avalues.Add(200);
            avalues.Add(500);
        }
        double aposition = data.RebarLeftOffset;
        for (int i = 0; i < avalues.Count; i++)
        {
            if (Compare.LT(avalues[i], awidthdist))
            {
                adistances.Add(avalues[i] + aposition);
                aposition += avalues[i];
            }
        }
        nreb = adistances.Count;
    }

    /// <summary>
    /// Prepends the left offset to the values and keeps a running sum, adding each sum that stays
    /// within the width. After the last value is used, the index steps back so that value repeats
    /// until the sum passes the width. Example: offset 50, values 100 and 300, width 1000 give 50,
    /// 150, 450, 750.
    /// </summary>
    private void GetCumulativeListDistances(List<double> avalues, ref List<double> adistances, double awidthdist)
    {
        avalues.Insert(0, data.RebarLeftOffset);
        double aposition = 0;
        bool aadding = true;
        int i = 0;
        while (aadding)
        {
            aposition += avalues[i];
            if (Compare.LE(aposition, awidthdist))
            {
                adistances.Add(aposition);
                if (i == avalues.Count - 1)
                {
                    i--;
                }
            }
            i++;
            if (i == avalues.Count)
            {
                aadding = false;
            }
        }
        nreb = adistances.Count;
    }

    /// <summary>
    /// The first value, cut to an integer, is the bar count, with a default of 5. Bars are spaced
    /// evenly from the left offset to the width minus the right offset. Example: width 1000,
    /// offsets 50 and 50, count 4 give 50, 350, 650, 950. A count of 1 gives only the left offset.
    /// </summary>
    private void GetEvenDistances(List<double> avalues, ref List<double> adistances, double awidthdist)
    {
        if (avalues.Count != 0)
        {
            nreb = (int)avalues[0];
        }
        else
        {
            nreb = 5;
        }
        for (int i = 0; i < nreb; i++)
        {
            adistances.Add(0);
        }
        if (nreb > 1)
        {
            adistances[0] = data.RebarLeftOffset;
            adistances[adistances.Count - 1] = awidthdist - data.RebarRightOffset;
            double astep = adistances[adistances.Count - 1] - adistances[0];
            astep /= nreb - 1;
            for (int i = 1; i < adistances.Count - 1; i++)
            {
                adistances[i] = adistances[0] + astep * i;
            }
        }
        else
        {
            adistances[0] = data.RebarLeftOffset;
        }
    }
}
