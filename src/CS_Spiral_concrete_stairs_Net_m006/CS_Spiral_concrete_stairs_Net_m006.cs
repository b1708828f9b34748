using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures;
using Tekla.Structures.Catalogs;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Plugins;
using Picker = Tekla.Structures.Model.UI.Picker;
using SetPlane = cs_net_lib.SetPlane;
namespace CS_Spiral_concrete_stairs_Net_m006
{
    /// <summary>
    /// Plugin that creates the steps of spiral concrete stairs
    /// </summary>
    [Tekla.Structures.Plugins.InputObjectDependency(Tekla.Structures.Plugins.PluginBase.InputObjectDependency.GEOMETRY_DEPENDENT)]
    [Tekla.Structures.Plugins.PluginUserInterface("CS_Spiral_concrete_stairs_Net_m006.MainForm")]
    [Tekla.Structures.Plugins.Plugin("CS_Spiral_concrete_stairs_Net_m006")]
    public class CS_Spiral_concrete_stairs_Net_m006 : PluginBase
    {
        #region Static constant fields
        /// <summary>
        /// Versioning control constants
        /// </summary>
        private const double VERSION_NUMBER = 2, PATCH01 = 0.24;
        /// <summary>
        /// Chamfer depth that each right-side plate-edge point gets in CreateSteps before
        /// ApplyEdgeChamfer may replace it; it is negative like every other DZ2 value written here.
        /// </summary>
        private const double DEFAULT = -50d;
        #endregion
        #region Fields
        /// <summary>
        /// Backing field of TSModel; set once in the constructor.
        /// </summary>
        private Model _Model;
        /// <summary>
        /// Backing field of TSData; holds the form values, where the library's DEF and DEF_STR
        /// markers stand for fields the form left unset.
        /// </summary>
        private PluginData _Data;
        /// <summary>
        /// Plate's start point
        /// </summary>
        private Point PlatStrtPnt;
        /// <summary>
        /// Plate's end point
        /// </summary>
        private Point PlatEndPnt;
        /// <summary>
        /// Width of the anti-slip profile
        /// </summary>
        private double antiSlipWidth;
        /// <summary>
        /// Current step level
        /// </summary>
        private double locZ;
        /// <summary>
        /// Amount of steps
        /// </summary>
        private double stepQty;
        /// <summary>
        /// General step height
        /// </summary>
        private double stepHeight;
        /// <summary>
        /// Bottom level of the stairs
        /// </summary>
        private double sPlatZ;
        /// <summary>
        /// Top level of the stairs
        /// </summary>
        private double ePlatZ;
        /// <summary>
        /// Top floor value from the form
        /// </summary>
        private double topLevel;
        /// <summary>
        /// Bottom floor value from the form
        /// </summary>
        private double bottomLevel;
        /// <summary>
        /// Rise of the top floor above the bottom level
        /// </summary>
        private double topRise;
        /// <summary>
        /// Fixed step level
        /// </summary>
        private double stepLevel;
        /// <summary>
        /// General first step height
        /// </summary>
        private double firstStepHeight;
        /// <summary>
        /// General last step height
        /// </summary>
        private double lastStepHeight;
        /// <summary>
        /// Depth of the step plates
        /// </summary>
        private double plateDepth;
        /// <summary>
        /// General first step offset
        /// </summary>
        private double firstStepOff;
        /// <summary>
        /// General last step offset
        /// </summary>
        private double lastStepOff;
        /// <summary>
        /// Bottom floor style
        /// </summary>
        private int bfStyleIndex;
        /// <summary>
        /// Top floor style
        /// </summary>
        private int tfStyleIndex;
        /// <summary>
        /// Whether the side of the underside offset has been chosen
        /// </summary>
        private bool offsetSideSet;
        /// <summary>
        /// Side of the underside offset
        /// </summary>
        private OffsetSide offsetSide;
        /// <summary>
        /// Landing plate picked by the user
        /// </summary>
        private ContourPlate MPlate;
        /// <summary>
        /// ContourPlate's Material Item
        /// </summary>
        private MaterialItem pMatItem;
        /// <summary>
        /// Antislip Material Item
        /// </summary>
        private MaterialItem partMatItem;
        /// <summary>
        /// The SetPlane command
        /// </summary>
        private SetPlane OperationCommand;
        /// <summary>
        /// Plan ends of the plate edge that holds the first step line, set in BuildStairs when that
        /// edge is found; both stay at the origin otherwise. CreateSteps uses them to pick the far
        /// end of each side edge, and TraceEdge leaves that edge out when it looks for a side's
        /// first corner.
        /// </summary>
        private Point firstEdgeStart = new Point();
        private Point firstEdgeEnd = new Point();
        /// <summary>
        /// Step lines picked by the user
        /// </summary>
        private ArrayList OtherPts = new ArrayList();
        /// <summary>
        /// Closed outline of the plate in plan, one segment from each kept corner to the next;
        /// filled once in BuildStairs and never changed after, so indexes into it stay valid for
        /// every look-up.
        /// </summary>
        private ArrayList plateEdges = new ArrayList();
        /// <summary>
        /// Working copy of the outline whose segments are removed as the first edge, the boundary
        /// walk and the step sides use them; BuildStairs rebuilds it in full before OrderStepLines,
        /// so CreateSteps starts again from every edge.
        /// </summary>
        private ArrayList remainingEdges = new ArrayList();
        /// <summary>
        /// Kept outline corners of the plate, in outline order.
        /// </summary>
        private ArrayList plateCorners = new ArrayList();
        /// <summary>
        /// Corners not yet given to an edge. The first edge takes its two ends, then
        /// BuildEdgeSegments takes corners through TraceEdge for the left side and then the right
        /// side, so a corner used by one side is no longer offered to the other.
        /// </summary>
        private ArrayList remainingCorners = new ArrayList();
        /// <summary>
        /// Underside segments of the left side from BuildEdgeSegments: a list of lists, each inner
        /// list being one straight run of offset segments; SplitAtCorners then inserts bridge
        /// pieces between the segments of a run.
        /// </summary>
        private ArrayList HuteLT = new ArrayList();
        /// <summary>
        /// Same structure as HuteLT for the right side, built from index 1 of each step line.
        /// </summary>
        private ArrayList HuteRT = new ArrayList();
        /// <summary>
        /// Corners that SplitAtCorners found between the segments of each HuteLT run, one list per
        /// run; CreateSteps adds those lying on a step side to the step contour.
        /// </summary>
        private ArrayList horHuteLT = new ArrayList();
        /// <summary>
        /// Right-side counterpart of horHuteLT.
        /// </summary>
        private ArrayList horHuteRT = new ArrayList();
        /// <summary>
        /// True while TraceEdge is still looking for the first corner of a side. BuildEdgeSegments
        /// sets it at the start of each side, and TraceEdge clears it once a corner is placed,
        /// which switches the corner search from the first-edge neighbour rule to the nearest-point
        /// rule.
        /// </summary>
        private bool gotHute = true;
        /// <summary>
        /// Assembly that gathers the step plates, or one plate and its anti-slip assembly; it is
        /// replaced and modified as CreateSteps goes through the steps.
        /// </summary>
        private Assembly AssemblyPt1 = new Assembly();
        /// <summary>
        /// Last shop weld made between two following non-concrete step plates.
        /// </summary>
        private Weld weld1 = new Weld();
        /// <summary>
        /// Levelled step lines kept from BuildStairs so CreateSteps can hand them to
        /// SpiralStairBuilder and take the last line from them for StairPlateBuilder; it holds the
        /// same lists as the crossing points, not copies.
        /// </summary>
        private ArrayList ptCollTmp = new ArrayList();
        /// <summary>
        /// Smallest plan distance from a trace start point to any plate edge seen by TraceEdge's
        /// corner search; it starts at the largest double, so the first distance always replaces
        /// it.
        /// </summary>
        private double dyTemp = double.MaxValue;
        #endregion
        #region Properties
        /// <summary>
        /// Gets Tekla Structures model
        /// </summary>
        private Model TSModel
        {
            get { return _Model; }
            set { _Model = value; }
        }
        /// <summary>
        /// PluginData - data required by the plugin, provided from UI and internal plugin default values
        /// </summary>
        private PluginData TSData
        {
            get { return _Data; }
            set { _Data = value; }
        }
        #endregion
        /// <summary>
        /// Each instance opens its own model connection; the plugin data is kept as given, and
        /// BuildStairs later writes default indexes back into it.
        /// </summary>
        public CS_Spiral_concrete_stairs_Net_m006(PluginData data)
        {
            TSModel = new Model();
            TSData = data;
        }
        /// <summary>
        /// Picks the landing plate, its start and end points and the step lines
        /// </summary>
        /// <returns></returns>
        public override List<InputDefinition> DefineInput()
        {
            List<InputDefinition> inputList = new List<InputDefinition>();
            Picker pick = new Picker();
            ArrayList ptsAL = new ArrayList();
            // The localization object only supplies the prompt text for the plate pick.
            cs_net_lib.CSLocalization localization = new cs_net_lib.CSLocalization(StringResolver.LookupString(8557));
            // The picked object is cast to ContourPlate; its identifier becomes the first input,
            // from which BuildStairs reads the landing plate.
            ContourPlate selContourP = pick.PickObject(Picker.PickObjectEnum.PICK_ONE_OBJECT, localization.GetText(StringResolver.LookupString(137))) as ContourPlate;
            // The two picked points are always stored first, at indexes 0 and 1, which BuildStairs
            // reads as the plate's start and end point; step lines follow from index 2 in pairs.
            ArrayList indicatePts = pick.PickPoints(Picker.PickPointEnum.PICK_TWO_POINTS);
            ptsAL.Add(indicatePts[0] as Point);
            ptsAL.Add(indicatePts[1] as Point);
            try
            {
                // Step lines are picked one after another with no count limit. The loop is only
                // left through the ApplicationException caught below, which is raised when picking
                // is interrupted, and every line picked before that is kept.
                while (true)
                {
                    ArrayList pickedLine = pick.PickLine();
                    // A two-element pick result whose members are both points gives the two ends
                    // of a step line.
                    if (pickedLine.Count == 2 && pickedLine[0] is Point && pickedLine[1] is Point)
                    {
                        ptsAL.Add(pickedLine[0]);
                        ptsAL.Add(pickedLine[1]);
                    }
                    // A three-element result only contributes its second and third members, and
                    // only when both are points; anything else is ignored without ending the loop.
                    if (pickedLine.Count == 3)
                    {
                        if (pickedLine[1] is Point)
                        {
                            if (pickedLine[2] is Point)
                            {
                                ptsAL.Add(pickedLine[1]);
                                ptsAL.Add(pickedLine[2]);
                            }
                        }
                    }
                }
            }
            catch (ApplicationException)
            {
            }
            // BuildStairs relies on this order of the two inputs: the plate identifier at index 0
            // and the flat point list at index 1.
            inputList.Add(new InputDefinition(selContourP.Identifier));
            inputList.Add(new InputDefinition(ptsAL));
            return inputList;
        }
        /// <summary>
        /// Main method where the landing plate is analysed and the new stairs are created
        /// </summary>
        /// <param name="Input"></param>
        /// <returns></returns>
        public override bool Run(List<InputDefinition> Input)
        {
            // The shared security object is given a program name and a version from the string
            // table before permission is asked.
            cs_net_lib.Security security = cs_net_lib.Security.GetInstance();
            security.SecretProgramNameString = StringResolver.LookupString(115);
            security.SecretVersionNumberString = StringResolver.LookupString(8601);
            // Steps are built only when permission is granted; either way the method returns true.
            bool permitted = security.ObtainPermission(true);
            if (permitted)
                BuildStairs(Input);
            return true;
        }
        /// <summary>
        /// Analyses the landing plate and creates the stairs; Run calls it once the licence gives permission
        /// </summary>
        internal void BuildStairs(List<InputDefinition> Input)
        {
            // This SetPlane stays begun from its Begin call below until the last line of the
            // method, so every part CreateSteps inserts is made in the plate-based working system.
            OperationCommand = new SetPlane(TSModel);
            //combo boxes will return valid values, reflecting the selected options
            //otherwise they will be set to default index
            if (TSData.bottomComboBoxIndex != cs_net_lib.Constants.DEF)
                bfStyleIndex = TSData.bottomComboBoxIndex;
            else
                TSData.bottomComboBoxIndex = 0;
            // Same rule as the bottom style: an unset top style index is written back as 0 while
            // tfStyleIndex keeps its default 0, so both give the end-point style.
            if (TSData.topComboBoxIndex != cs_net_lib.Constants.DEF)
                tfStyleIndex = TSData.topComboBoxIndex;
            else
                TSData.topComboBoxIndex = 0;
            //getting input values
            bottomLevel = TSData.bottomBoxValue;
            // Both levels are read without a DEF check. topRise, set just below, takes the same
            // top value; style 1 treats it as a level and style 2 as a rise above the bottom.
            topLevel = TSData.topBoxValue;
            // Each optional value is only copied when the form set it. Otherwise its field keeps
            // its earlier value, 0 on a fresh instance, so a missing offset or height counts as
            // zero in the step height sums.
            if (TSData.bottomOffsetBoxValue != cs_net_lib.Constants.DEF)
                firstStepOff = TSData.bottomOffsetBoxValue;
            if (TSData.topOffsetBoxValue != cs_net_lib.Constants.DEF)
                lastStepOff = TSData.topOffsetBoxValue;
            if (TSData.topBoxValue != cs_net_lib.Constants.DEF)
                topRise = TSData.topBoxValue;
            if (TSData.stepLevelBoxValue != cs_net_lib.Constants.DEF)
                stepLevel = TSData.stepLevelBoxValue;
            if (TSData.firstStepBoxValue != cs_net_lib.Constants.DEF)
                firstStepHeight = TSData.firstStepBoxValue;
            if (TSData.lastStepBoxValue != cs_net_lib.Constants.DEF)
                lastStepHeight = TSData.lastStepBoxValue;
            if (TSData.depthBoxValue != cs_net_lib.Constants.DEF)
                plateDepth = TSData.depthBoxValue;
            // pMatItem is selected from the step material and partMatItem from the anti-slip
            // material; their types later choose the part prefix, the start number and whether
            // steps are joined in one assembly or welded.
            pMatItem = new MaterialItem();
            partMatItem = new MaterialItem();
            if (TSData.materialBoxString != cs_net_lib.Constants.DEF_STR)
                pMatItem.Select(TSData.materialBoxString);
            else pMatItem.Select(StringResolver.LookupString(8863));
            if (TSData.antiSMatBoxValue != cs_net_lib.Constants.DEF_STR)
                partMatItem.Select(TSData.antiSMatBoxValue);
            else partMatItem.Select(StringResolver.LookupString(78));
            // The inputs are read by the fixed indexes DefineInput used: 0 holds the plate
            // identifier, and 1 holds the point list whose first two entries are the start and end
            // points.
            MPlate = TSModel.SelectModelObject(Input[0].GetInput() as Identifier) as ContourPlate;
            PlatStrtPnt = (Input[1].GetInput() as ArrayList)[0] as Point;
            PlatEndPnt = (Input[1].GetInput() as ArrayList)[1] as Point;
            // Both picked points are also taken to global coordinates, so the form's absolute
            // levels can be turned into levels of the current work plane.
            TransformationPlane localTransp = TSModel.GetWorkPlaneHandler().GetCurrentTransformationPlane();
            var globalStrtPnt = localTransp.TransformationMatrixToGlobal.Transform(PlatStrtPnt);
            var globalEndPnt = localTransp.TransformationMatrixToGlobal.Transform(PlatEndPnt);
            // Each difference is local Z minus global Z. For example, with a work plane 3000 above
            // global zero, a point at local Z 0 has global Z 3000, the difference is -3000, and a
            // bottom level of 3000 becomes 0 in local terms.
            double strtPntOffDiff = PlatStrtPnt.Z - globalStrtPnt.Z;
            double endPntOffDiff = PlatEndPnt.Z - globalEndPnt.Z;
            // stepper floor style flag
            switch (bfStyleIndex)
            {
                // Style 0 takes the bottom level from the picked start point, and style 1 from the
                // form's bottom level shifted into the current plane; any other index leaves
                // sPlatZ unchanged.
                case 0:
                    sPlatZ = PlatStrtPnt.Z;
                    break;
                case 1:
                    sPlatZ = bottomLevel + strtPntOffDiff;
                    break;
            }
            ArrayList otherPts = Input[1].GetInput() as ArrayList;
            for (int i = 2; i < otherPts.Count - 1; i += 2)
            {
                ArrayList stepLine = new ArrayList();
                stepLine.Add(otherPts[i] as Point);
                stepLine.Add(otherPts[i + 1] as Point);
                OtherPts.Add(stepLine);
            }
            // Top level by style: 0 takes the picked end point; 1 the form's top level, shifted
            // like the bottom one; 2 the bottom level plus the form's rise; 3 the bottom level
            // plus one fixed step level per gap between picked lines, so 11 lines and 175 give
            // 1750 above sPlatZ. Other indexes leave ePlatZ unchanged.
            switch (tfStyleIndex)
            {
                case 0:
                    ePlatZ = PlatEndPnt.Z;
                    break;
                case 1:
                    ePlatZ = topLevel + endPntOffDiff;
                    break;
                case 2:
                    ePlatZ = sPlatZ + topRise;
                    break;
                case 3:
                    ePlatZ = sPlatZ + stepLevel * (OtherPts.Count - 1d);
                    break;
            }
            // The working system starts at the plate's first contour point and uses the plate's
            // own X and Y axes.
            CoordinateSystem cs = new CoordinateSystem();
            cs.Origin = MPlate.Contour.ContourPoints[0] as Point;
            cs.AxisX = MPlate.GetCoordinateSystem().AxisX;
            cs.AxisY = MPlate.GetCoordinateSystem().AxisY;
            // A second SetPlane brings the two picked points into the plate's system only to
            // compare their heights there; End puts them back.
            SetPlane sp = new SetPlane(TSModel);
            sp.Add(new Point[] { PlatStrtPnt, PlatEndPnt });
            sp.Begin(MPlate.GetCoordinateSystem());
            // When the end point is lower than the start point in the plate's system, the X axis
            // of the working system is reversed.
            if (PlatEndPnt.Z < PlatStrtPnt.Z)
            {
                cs.AxisX = new Vector(-cs.AxisX.X, -cs.AxisX.Y, -cs.AxisX.Z);
            }
            sp.End();
            // The two points and every step line are handed to the working plane so their
            // coordinates follow it while it is begun; the start Z is saved first so its change
            // can be measured afterwards.
            OperationCommand.Add(new Point[] { PlatStrtPnt, PlatEndPnt });
            OperationCommand.Add(OtherPts);
            double strtPntZ = PlatStrtPnt.Z;
            OperationCommand.Begin(cs);
            // The levels were read in the plane current before; the start point's change of Z
            // carries them into the working system, where the steps are made.
            sPlatZ += PlatStrtPnt.Z - strtPntZ;
            ePlatZ += PlatStrtPnt.Z - strtPntZ;
            // Getting the crossing points of the step lines with the plate
            ArrayList allPointsAL = GetCrossingPoints(OtherPts);
            ArrayList hutePointAL = new ArrayList();
            // The plate solid is cut by the working XY plane, given by the origin and two points
            // 100 along X and Y; only the first list of the result is used as the plate's outline.
            cs_net_lib.Intersect.PlaneSolidIntersect planeIntersect = new cs_net_lib.Intersect.PlaneSolidIntersect(TSModel);
            Point planeOrigin = new Point(0d, 0d, 0d);
            Point planeX = new Point(100d, 0d, 0d);
            Point planeY = new Point(0d, 100d, 0d);
            ArrayList huteSol = planeIntersect.PlaneIntersect(MPlate, planeOrigin, planeX, planeY, Tekla.Structures.Model.Solid.SolidCreationTypeEnum.FITTED);
            if ((huteSol[0] as ArrayList).Count > 0)
                hutePointAL.AddRange(huteSol[0] as ArrayList);
            // Every outline point is put at one height, the negative of the absolute lowest Z of
            // the plate solid, so the outline is flat.
            double bottomZ = -Math.Abs(MPlate.GetSolid().MinimumPoint.Z);
            for (int i = 0; i < hutePointAL.Count; i++)
            {
                (hutePointAL[i] as Point).Z = bottomZ;
            }
            // Points that lie almost on the line between their neighbours are dropped, so only
            // real corners remain; for example, (500, 1) between (0, 0) and (1000, 0) is 1 away
            // from that segment and is dropped. The first point is checked against the second and
            // the last, and the last against the first kept point (or the first point) and the
            // second to last.
            ArrayList hutePointsRet = new ArrayList();
            for (int i = 0; i < hutePointAL.Count; i++)
            {
                LineSegment tempHuteLine = new LineSegment();
                if (i == 0)
                    tempHuteLine = new LineSegment(hutePointAL[i + 1] as Point, hutePointAL[hutePointAL.Count - 1] as Point);
                else if (i == hutePointAL.Count - 1)
                {
                    if (hutePointsRet.Count > 0)
                        tempHuteLine = new LineSegment(hutePointsRet[0] as Point, hutePointAL[hutePointAL.Count - 2] as Point);
                    else
                        tempHuteLine = new LineSegment(hutePointAL[0] as Point, hutePointAL[hutePointAL.Count - 2] as Point);
                }
                else
                    tempHuteLine = new LineSegment(hutePointAL[i + 1] as Point, hutePointAL[i - 1] as Point);
                if (cs_net_lib.Compare.LT(Distance.PointToLineSegment(hutePointAL[i] as Point, tempHuteLine), 2))
                {
                    continue;
                }
                hutePointsRet.Add(hutePointAL[i] as Point);
            }
            // The same kept corners start both lists; remainingCorners is used up later as corners are
            // assigned to edges.
            plateCorners.AddRange(hutePointsRet);
            remainingCorners.AddRange(hutePointsRet);
            // Closed outline in plan: segment i runs from corner i to corner i+1, and the last
            // one closes back to corner 0. plateEdges stays whole for look-ups, while remainingEdges
            // loses edges as they are used.
            for (int i = 0; i < hutePointsRet.Count; i++)
            {
                if (i < hutePointsRet.Count - 1)
                    plateEdges.Add(new LineSegment(new Point((hutePointsRet[i] as Point).X, (hutePointsRet[i] as Point).Y), new Point((hutePointsRet[i + 1] as Point).X, (hutePointsRet[i + 1] as Point).Y)));
                else
                    plateEdges.Add(new LineSegment(new Point((hutePointsRet[i] as Point).X, (hutePointsRet[i] as Point).Y), new Point((hutePointsRet[0] as Point).X, (hutePointsRet[0] as Point).Y)));
            }
            // A second, separate set of segments is built for remainingEdges, so removing from it
            // never touches plateEdges; right after this step both lists still share the same
            // order and indexes.
            for (int i = 0; i < hutePointsRet.Count; i++)
            {
                if (i < hutePointsRet.Count - 1)
                    remainingEdges.Add(new LineSegment(new Point((hutePointsRet[i] as Point).X, (hutePointsRet[i] as Point).Y), new Point((hutePointsRet[i + 1] as Point).X, (hutePointsRet[i + 1] as Point).Y)));
                else
                    remainingEdges.Add(new LineSegment(new Point((hutePointsRet[i] as Point).X, (hutePointsRet[i] as Point).Y), new Point((hutePointsRet[0] as Point).X, (hutePointsRet[0] as Point).Y)));
            }
            // the first step line lies on the plate edge that is left out of the contour
            if (FindRemainingSegmentIndex((allPointsAL[0] as ArrayList)[0] as Point) >= 0 && FindRemainingSegmentIndex((allPointsAL[0] as ArrayList)[1] as Point) >= 0)
            {
                // Both ends of the first crossing line lie on remaining edges. The edges they lie
                // on are looked up in plateEdges by the same indexes, which is valid because no
                // edge has been removed yet.
                LineSegment firstEdge = new LineSegment();
                Point otherRefPntP1 = (allPointsAL[0] as ArrayList)[0] as Point;
                Point otherRefPntP2 = (allPointsAL[0] as ArrayList)[1] as Point;
                // FindRemainingSegmentIndex returns the last matching edge, so an end lying on a
                // corner picks the later of its two edges.
                LineSegment leftRefLine = plateEdges[FindRemainingSegmentIndex(otherRefPntP1)] as LineSegment;
                LineSegment rightRefLine = plateEdges[FindRemainingSegmentIndex(otherRefPntP2)] as LineSegment;
                // bool is set to true since we need to search for either left or right line segments
                bool searchRefLine = true;
                // If both ends of the first line lie on the same edge, that edge is the first
                // edge; when both tests match, the right edge, tested second, wins.
                if (cs_net_lib.Compare.LT(Distance.PointToLineSegment(new Point(otherRefPntP1.X, otherRefPntP1.Y), leftRefLine), 2) && cs_net_lib.Compare.LT(Distance.PointToLineSegment(new Point(otherRefPntP2.X, otherRefPntP2.Y), leftRefLine), 2))
                {
                    firstEdge = leftRefLine;
                    searchRefLine = false;
                }
                if (cs_net_lib.Compare.LT(Distance.PointToLineSegment(new Point(otherRefPntP1.X, otherRefPntP1.Y), rightRefLine), 2) && cs_net_lib.Compare.LT(Distance.PointToLineSegment(new Point(otherRefPntP2.X, otherRefPntP2.Y), rightRefLine), 2))
                {
                    firstEdge = rightRefLine;
                    searchRefLine = false;
                }
                if (searchRefLine == true)
                {
                    // Otherwise the ends sit on two different edges, and the first edge is sought
                    // among the plate edges that touch both of them.
                    if (GetConnectingSegments(leftRefLine, rightRefLine).Count == 1)
                    {
                        firstEdge = plateEdges[(int)GetConnectingSegments(leftRefLine, rightRefLine)[0]] as LineSegment;
                        searchRefLine = false;
                    }
                    // With two candidates, the edge with the smaller sum of distances from the two
                    // crossing points wins. For two adjacent edges, both of them qualify as
                    // candidates, so this picks the one lying closer to the line.
                    if (GetConnectingSegments(leftRefLine, rightRefLine).Count == 2)
                    {
                        ArrayList indexAL = GetConnectingSegments(leftRefLine, rightRefLine);
                        if (Distance.PointToLineSegment(otherRefPntP1, plateEdges[(int)indexAL[0]] as LineSegment) + Distance.PointToLineSegment(otherRefPntP2, plateEdges[(int)indexAL[0]] as LineSegment) < Distance.PointToLineSegment(otherRefPntP1, plateEdges[(int)indexAL[1]] as LineSegment) + Distance.PointToLineSegment(otherRefPntP2, plateEdges[(int)indexAL[1]] as LineSegment))
                            firstEdge = plateEdges[(int)indexAL[0]] as LineSegment;
                        else
                            firstEdge = plateEdges[(int)indexAL[1]] as LineSegment;
                        searchRefLine = false;
                    }
                }
                // The first step's edge is taken out of the remaining edges and its ends are
                // kept in firstEdgeStart and firstEdgeEnd. Those ends later decide which end of a side
                // edge counts as the far corner.
                if (!searchRefLine && FindSegment(firstEdge, remainingEdges) >= 0)
                {
                    // The first edge is no longer free, and its two ends are taken out of the
                    // corner pool so no side trace uses them as turning corners.
                    remainingEdges.RemoveAt(FindSegment(firstEdge, remainingEdges));
                    if (FindPointIndex(remainingCorners, firstEdge.Point1) >= 0)
                    {
                        remainingCorners.RemoveAt(FindPointIndex(remainingCorners, firstEdge.Point1));
                        firstEdgeStart = new Point(firstEdge.Point1.X, firstEdge.Point1.Y);
                    }
                    if (FindPointIndex(remainingCorners, firstEdge.Point2) >= 0)
                    {
                        remainingCorners.RemoveAt(FindPointIndex(remainingCorners, firstEdge.Point2));
                        firstEdgeEnd = new Point(firstEdge.Point2.X, firstEdge.Point2.Y);
                    }
                }
            }
            // If any line produced an empty crossing list, no steps are made at all; the working
            // plane is still ended below.
            bool allLinesCrossed = true;
            foreach (ArrayList item in allPointsAL)
            {
                if (item.Count == 0)
                    allLinesCrossed = false;
            }
            if (allLinesCrossed)
            {
                // Get the stepping amount minus the top and last step
                stepQty = allPointsAL.Count - 2;
                // stepQty counts the crossing lines minus two, so 12 lines give 10. With the
                // fixed-step-level top style, the step height is that level and no division takes
                // place.
                if (TSData.topComboBoxIndex == 3)
                    stepHeight = stepLevel;
                else if (TSData.firstStepBoxValue == cs_net_lib.Constants.DEF && TSData.lastStepBoxValue == cs_net_lib.Constants.DEF)
                    stepHeight = Math.Abs(ePlatZ - sPlatZ - firstStepOff - lastStepOff) / stepQty;
                else
                {
                    // When first or last step heights are given, they and the offsets come off the
                    // total before dividing, and the divisor loses one step for each given height;
                    // a 2000 rise, no offsets, a first height of 150 and no last height give (2000
                    // - 150) / 9, about 205.6. With no heights given, the rise minus the offsets
                    // is split evenly, so 2000 over 10 steps gives 200.
                    int givenHeights = 0;
                    if (TSData.firstStepBoxValue != cs_net_lib.Constants.DEF)
                        givenHeights++;
                    if (TSData.lastStepBoxValue != cs_net_lib.Constants.DEF)
                        givenHeights++;
                    stepHeight = Math.Abs(ePlatZ - sPlatZ - firstStepOff - lastStepOff - firstStepHeight - lastStepHeight) / (stepQty - givenHeights);
                }
                // The levels are written into the crossing point lists in place, so
                // allPointsAL and levelledLines hold the same lists.
                ArrayList levelledLines = SetStepLevels(allPointsAL);
                // ptCollTmp keeps the levelled lines for the builders that run after CreateSteps.
                ptCollTmp = levelledLines;
                // This walk removes edges from remainingEdges, which is why remainingEdges is rebuilt in
                // full just below.
                ArrayList boundary = GetBoundarySegments(levelledLines);
                if (FindSegment(new LineSegment(new Point(((levelledLines[0] as ArrayList)[0] as Point).X, ((levelledLines[0] as ArrayList)[0] as Point).Y), new Point(((levelledLines[0] as ArrayList)[1] as Point).X, ((levelledLines[0] as ArrayList)[1] as Point).Y)), remainingEdges) >= 0)
                    remainingEdges.RemoveAt(FindSegment(new LineSegment(new Point(((levelledLines[0] as ArrayList)[0] as Point).X, ((levelledLines[0] as ArrayList)[0] as Point).Y), new Point(((levelledLines[0] as ArrayList)[1] as Point).X, ((levelledLines[0] as ArrayList)[1] as Point).Y)), remainingEdges));
                // The outline is rebuilt from the kept corners, undoing every removal so far;
                // plateEdges and remainingEdges again share indexes.
                remainingEdges = new ArrayList();
                for (int i = 0; i < hutePointsRet.Count; i++)
                {
                    if (i < hutePointsRet.Count - 1)
                        remainingEdges.Add(new LineSegment(new Point((hutePointsRet[i] as Point).X, (hutePointsRet[i] as Point).Y), new Point((hutePointsRet[i + 1] as Point).X, (hutePointsRet[i + 1] as Point).Y)));
                    else
                        remainingEdges.Add(new LineSegment(new Point((hutePointsRet[i] as Point).X, (hutePointsRet[i] as Point).Y), new Point((hutePointsRet[0] as Point).X, (hutePointsRet[0] as Point).Y)));
                }
                // After ordering, index 0 of each line is its original start when that start lies
                // on the boundary chain; otherwise the two ends are swapped.
                ArrayList stepLines = OrderStepLines(levelledLines, boundary);
                bool swapEnds = false;
                // The step line points themselves are moved into a system whose X runs from the
                // first line's index-0 end to the second line's index-0 end, with Y set to (dy,
                // -dx, 0); End puts them back.
                Point ptLT = (stepLines[0] as ArrayList)[0] as Point;
                Point ptRT = (stepLines[1] as ArrayList)[0] as Point;
                Point refPoint = (stepLines[0] as ArrayList)[1] as Point;
                SetPlane comLeftHuteHLine = new SetPlane(TSModel);
                Vector dirVector = new Vector(ptRT - ptLT);
                CoordinateSystem csHuteline = new CoordinateSystem(ptLT, dirVector, new Vector(dirVector.Y, -dirVector.X, 0));
                comLeftHuteHLine.Add(new Point[] { ptLT, ptRT, refPoint });
                comLeftHuteHLine.Begin(csHuteline);
                // If the first line's other end falls on the negative Y side, the ends of every
                // line are swapped, so index 0 lies on the same side for all lines;
                // BuildEdgeSegments and CreateSteps treat index 0 as left and index 1 as right.
                if (refPoint.Y < ptLT.Y)
                {
                    swapEnds = true;
                }
                comLeftHuteHLine.End();
                if (swapEnds)
                {
                    for (int i = 0; i < stepLines.Count; i++)
                    {
                        Point tempPoint1 = (stepLines[i] as ArrayList)[0] as Point;
                        Point tempPoint2 = (stepLines[i] as ArrayList)[1] as Point;
                        (stepLines[i] as ArrayList)[0] = tempPoint2;
                        (stepLines[i] as ArrayList)[1] = tempPoint1;
                    }
                }
                // Edges of the left side
                HuteLT = BuildEdgeSegments(stepLines, 0, ref remainingCorners);
                // SplitAtCorners bridges the gaps between the offset segments of each run and
                // returns the bridge corners; ExtendSingleSegments then lengthens the runs made of
                // one segment.
                horHuteLT = SplitAtCorners(ref HuteLT, hutePointsRet);
                ExtendSingleSegments(ref HuteLT);
                // Edges of the right side
                HuteRT = BuildEdgeSegments(stepLines, 1, ref remainingCorners);
                horHuteRT = SplitAtCorners(ref HuteRT, hutePointsRet);
                ExtendSingleSegments(ref HuteRT);
                // CreateSteps reads HuteLT, HuteRT, horHuteLT and horHuteRT, so all four must be
                // built first.
                CreateSteps(stepLines, MPlate);
            }
            // Ending the working plane returns the picked points and step lines to the plane that
            // was current before.
            OperationCommand.End();
        }
        #region Private methods
        /// <summary>
        /// Lengthens the edge lists that hold a single segment a little on both ends
        /// </summary>
        private void ExtendSingleSegments(ref ArrayList edges)
        {
            // Only runs holding exactly one segment are changed; runs with more segments were
            // already joined by SplitAtCorners.
            for (int i = 0; i < edges.Count; i++)
            {
                if ((edges[i] as ArrayList).Count != 1)
                    continue;
                // This inner loop runs once, because the run holds a single segment.
                for (int j = 0; j < (edges[i] as ArrayList).Count; j++)
                {
                    LineSegment segment = (edges[i] as ArrayList)[j] as LineSegment;
                    // segStart and segEnd are the segment's own end points; they are handed to the
                    // SetPlane and edited while it is begun.
                    Point segStart = segment.Point1;
                    Point segEnd = segment.Point2;
                    SetPlane segPlane = new SetPlane(TSModel);
                    segPlane.Add(new Point[] { segStart, segEnd });
                    Vector segDir = new Vector(segEnd - segStart);
                    // In this system X runs along the segment, so lowering X at the start and
                    // raising it at the end lengthens the segment by 0.24 at each end, 0.48 in
                    // all, without changing its direction.
                    segPlane.Begin(segStart, segDir, new Vector(segDir.Y, -segDir.X, segDir.Z));
                    segStart.X -= 0.24;
                    segEnd.X += 0.24;
                    segPlane.End();
                }
            }
        }
        /// <summary>
        /// Creates the anti-slip profile of a step
        /// </summary>
        private Beam CreateAntiSlip(Point stepStart, Point stepEnd, ArrayList leftPoints, ArrayList rightPoints, int stepIndex, Point nextRight, Point nextLeft)
        {
            Beam antiSlip = new Beam();
            // Defaults used when the form leaves the values unset: a plane offset of 10 and nose
            // offsets of 50 at each end.
            double planeOffset = 10d;
            if (TSData.planeOffBox != cs_net_lib.Constants.DEF)
                planeOffset = TSData.planeOffBox;
            double noseStartOff = 50d;
            if (TSData.noseStartOffBoxValue != cs_net_lib.Constants.DEF)
                noseStartOff = TSData.noseStartOffBoxValue;
            double noseEndOff = 50d;
            if (TSData.noseEndOffBoxValue != cs_net_lib.Constants.DEF)
                noseEndOff = TSData.noseEndOffBoxValue;
            // startPoint and endPoint are added to the step plane below, so the values set here
            // are in the step's system and come back in the previous system at End.
            Point startPoint = new Point();
            Point endPoint = new Point();
            SetPlane stepPlane = new SetPlane(TSModel);
            Vector stepDir = new Vector(stepEnd - stepStart);
            // X runs along the step's front line from stepStart, and Y is the plan perpendicular
            // (dy, -dx, 0); Y values below are offsets across the step.
            CoordinateSystem stepCs = new CoordinateSystem(stepStart, stepDir, new Vector(stepDir.Y, -stepDir.X, 0d));
            stepPlane.Add(leftPoints);
            stepPlane.Add(rightPoints);
            stepPlane.Add(new Point[] { stepStart, stepEnd, startPoint, endPoint, nextRight, nextLeft });
            stepPlane.Begin(stepCs);
            // The profile line is the step line pulled in by the nose offsets along X and moved by
            // -planeOffset across it; a 1000 long line with 50 at each end gives a 900 long
            // profile from X 50 to X 950.
            startPoint.X = stepStart.X + noseStartOff;
            startPoint.Y = stepStart.Y - planeOffset;
            startPoint.Z = stepStart.Z;
            endPoint.X = stepEnd.X - noseEndOff;
            endPoint.Y = stepEnd.Y - planeOffset;
            endPoint.Z = stepEnd.Z;
            if (TSData.antiSMatBoxValue != cs_net_lib.Constants.DEF_STR)
                antiSlip.Material.MaterialString = TSData.antiSMatBoxValue;
            else
                antiSlip.Material.MaterialString = StringResolver.LookupString(78);
            if (TSData.profileBoxValue != cs_net_lib.Constants.DEF_STR)
                antiSlip.Profile.ProfileString = TSData.profileBoxValue;
            else
                antiSlip.Profile.ProfileString = StringResolver.LookupString(66);
            if (TSData.antiSClassBoxValue != cs_net_lib.Constants.DEF_STR)
                antiSlip.Class = TSData.antiSClassBoxValue;
            else
                antiSlip.Class = StringResolver.LookupString(56);
            // A set depth offset is negated before it becomes the profile's depth offset; an unset
            // one gives 0.
            if (cs_net_lib.Compare.NE(TSData.depthOffBoxValue, cs_net_lib.Constants.DEF))
                antiSlip.Position.DepthOffset = -TSData.depthOffBoxValue;
            else
                antiSlip.Position.DepthOffset = 0d;
            antiSlip.StartPointOffset.Dx = 0d;
            antiSlip.EndPointOffset.Dx = 0d;
            antiSlip.Position.PlaneOffset = 0d;
            antiSlip.Position.Plane = Position.PlaneEnum.LEFT;
            // Form indexes 0 to 3 map to front, top, back and below. An index outside that range
            // leaves the rotation as the beam had it, and an unset index gives front.
            if (TSData.rotationCBoxValue != cs_net_lib.Constants.DEF)
            {
                switch (TSData.rotationCBoxValue)
                {
                    case 0:
                        antiSlip.Position.Rotation = Position.RotationEnum.FRONT;
                        break;
                    case 1:
                        antiSlip.Position.Rotation = Position.RotationEnum.TOP;
                        break;
                    case 2:
                        antiSlip.Position.Rotation = Position.RotationEnum.BACK;
                        break;
                    case 3:
                        antiSlip.Position.Rotation = Position.RotationEnum.BELOW;
                        break;
                }
            }
            else
                antiSlip.Position.Rotation = Position.RotationEnum.FRONT;
            antiSlip.Position.Depth = Position.DepthEnum.FRONT;
            antiSlip.Position.RotationOffset = 0d;
            if (TSData.antiSNameBoxValue != cs_net_lib.Constants.DEF_STR)
                antiSlip.Name = TSData.antiSNameBoxValue;
            else
                antiSlip.Name = StringResolver.LookupString(58);
            // Without form values, the prefix and start number come from the advanced options for
            // the type of the anti-slip material.
            if (TSData.antiSPrefixBoxValue != cs_net_lib.Constants.DEF_STR)
                antiSlip.PartNumber.Prefix = TSData.antiSPrefixBoxValue;
            else
                antiSlip.PartNumber.Prefix = GetPartPrefix(partMatItem);
            if (TSData.antiSStartNBoxValue != cs_net_lib.Constants.DEF)
                antiSlip.PartNumber.StartNumber = TSData.antiSStartNBoxValue;
            else
                antiSlip.PartNumber.StartNumber = GetPartStartNumber(partMatItem);
            // a temporary copy gives the width of the profile
            if (stepIndex == 0 || stepIndex == 1 && TSData.footAntiBoxValue == 0)
            {
                // The && binds tighter than the ||, so the width is measured on step 0, or on step
                // 1 when the foot anti-slip option is 0. This matches the first profile
                // CreateSteps asks for when that option is 0 or 1; later steps reuse
                // antiSlipWidth.
                Beam probe = new Beam();
                try
                {
                    probe = cs_net_lib.Model.CopyBeam(antiSlip);
                    probe.StartPoint = startPoint;
                    probe.EndPoint = endPoint;
                    // The probe carries its own class from the string table and is inserted only
                    // so its solid can be read.
                    probe.Class = StringResolver.LookupString(8640);
                    probe.Insert();
                    // The width is the extent of the probe solid along Y of the step system, the
                    // direction across the step.
                    antiSlipWidth = Math.Abs(probe.GetSolid().MaximumPoint.Y - probe.GetSolid().MinimumPoint.Y);
                }
                catch (Exception)
                {
                }
                finally
                {
                    // The probe is deleted in every case, even when inserting it or reading its
                    // solid failed.
                    probe.Delete();
                }
            }
            // The back edge of the profile lies antiSlipWidth further along -Y than the front
            // line.
            Point backStart = new Point(startPoint.X, startPoint.Y - antiSlipWidth, startPoint.Z);
            Point backEnd = new Point(endPoint.X, endPoint.Y - antiSlipWidth, endPoint.Z);
            // Two vertical planes: backPlane at the back edge, parallel to X, and frontPlane
            // through the profile line; the side polylines are crossed with them below.
            GeometricPlane backPlane = new GeometricPlane(backStart, new Vector(1d, 0d, 0d), new Vector(0d, 0d, 1d));
            GeometricPlane frontPlane = new GeometricPlane(new CoordinateSystem(startPoint, new Vector(endPoint - startPoint), new Vector(0d, 0d, 1d)));
            // Crossings of each side polyline with the two planes; when fewer than two are found,
            // the next step's line crossed with the back plane serves as a fallback.
            ArrayList leftCuts = GetCutPoints(leftPoints, frontPlane, backPlane, nextRight, nextLeft);
            ArrayList rightCuts = GetCutPoints(rightPoints, frontPlane, backPlane, nextRight, nextLeft);
            try
            {
                // A single crossing on a two-point side moves that end of the profile to the
                // crossing, plus the nose offset.
                if (leftCuts.Count == 1 && leftPoints.Count == 2)
                    startPoint.X = (leftCuts[0] as Point).X + noseStartOff;
                if (rightCuts.Count == 1 && rightPoints.Count == 2)
                    endPoint.X = (rightCuts[0] as Point).X - noseEndOff;
                // With two crossings, a middle corner of a three-point side that lies between them
                // in Y and beyond both in X sets the limit. Otherwise cut 0 is used when its X gap
                // behind the start is smaller than cut 1's gap behind the back start, else cut 1;
                // the start then moves to that X plus noseStartOff.
                if (leftCuts.Count == 2 && leftPoints.Count > 1)
                {
                    double cutX = 0d;
                    Point corner = leftPoints[1] as Point;
                    if (leftPoints.Count == 3
                        && (corner.Y > (leftCuts[0] as Point).Y && corner.Y < (leftCuts[1] as Point).Y || corner.Y < (leftCuts[0] as Point).Y && corner.Y > (leftCuts[1] as Point).Y)
                        && corner.X > (leftCuts[0] as Point).X && corner.X > (leftCuts[1] as Point).X)
                        cutX = corner.X;
                    else if (startPoint.X - (leftCuts[0] as Point).X < backStart.X - (leftCuts[1] as Point).X)
                        cutX = (leftCuts[0] as Point).X;
                    else
                        cutX = (leftCuts[1] as Point).X;
                    startPoint.X = cutX + noseStartOff;
                }
                // Mirror of the left case for the end: the corner must lie between the front and
                // back lines in Y and before both crossings in X, and the end is pulled back by
                // noseEndOff.
                if (rightCuts.Count == 2 && rightPoints.Count > 1)
                {
                    double cutX = 0d;
                    Point corner = rightPoints[1] as Point;
                    if (rightPoints.Count == 3
                        && (corner.Y > endPoint.Y && corner.Y < backEnd.Y || corner.Y < endPoint.Y && corner.Y > backEnd.Y)
                        && corner.X < (rightCuts[0] as Point).X && corner.X < (rightCuts[1] as Point).X)
                        cutX = corner.X;
                    else if ((rightCuts[0] as Point).X - endPoint.X < (rightCuts[1] as Point).X - backEnd.X)
                        cutX = (rightCuts[0] as Point).X;
                    else
                        cutX = (rightCuts[1] as Point).X;
                    endPoint.X = cutX - noseEndOff;
                }
            }
            catch (Exception)
            {
            }
            antiSlip.StartPoint = startPoint;
            antiSlip.EndPoint = endPoint;
            // Ending the step plane brings the added points, startPoint and endPoint among them,
            // back to the previous system; the beam is returned without being inserted, and
            // CreateSteps inserts it.
            stepPlane.End();
            return antiSlip;
        }
        /// <summary>
        /// Indexes of the plate edges that touch both given segments
        /// </summary>
        private ArrayList GetConnectingSegments(LineSegment first, LineSegment second)
        {
            ArrayList indexes = new ArrayList();
            // Only plan coordinates count; a plate edge is kept when one end of each segment lies
            // within 2 of it. For two edges meeting at a corner B, A-B and B-C both qualify, as
            // does any other edge touching both.
            Point firstStart = new Point(first.Point1.X, first.Point1.Y);
            Point firstEnd = new Point(first.Point2.X, first.Point2.Y);
            Point secondStart = new Point(second.Point1.X, second.Point1.Y);
            Point secondEnd = new Point(second.Point2.X, second.Point2.Y);
            for (int i = 0; i < plateEdges.Count; i++)
            {
                LineSegment edge = plateEdges[i] as LineSegment;
                bool touchesFirst = cs_net_lib.Compare.LT(Distance.PointToLineSegment(firstStart, edge), 2d) || cs_net_lib.Compare.LT(Distance.PointToLineSegment(firstEnd, edge), 2d);
                if (!touchesFirst)
                    continue;
                if (cs_net_lib.Compare.LT(Distance.PointToLineSegment(secondStart, edge), 2d) || cs_net_lib.Compare.LT(Distance.PointToLineSegment(secondEnd, edge), 2d))
                    indexes.Add(i);
            }
            return indexes;
        }
        /// <summary>
        /// Index of the last remaining plate edge that the point lies on
        /// </summary>
        private int FindRemainingSegmentIndex(Point point)
        {
            // The loop does not stop at the first hit, so the last matching edge wins; -1 means
            // the point lies on no remaining edge.
            int index = -1;
            for (int i = 0; i < remainingEdges.Count; i++)
            {
                if (cs_net_lib.Compare.LT(Distance.PointToLineSegment(new Point(point.X, point.Y), remainingEdges[i] as LineSegment), 2d))
                    index = i;
            }
            return index;
        }
        /// <summary>
        /// Index of the last segment in the list that holds both ends of the given segment
        /// </summary>
        private int FindSegment(LineSegment segment, ArrayList segments)
        {
            // A list segment matches when both plan ends of the given segment lie within 2 of it,
            // so a longer collinear segment also matches; the last match wins, and -1 means none.
            int index = -1;
            Point segStart = new Point(segment.Point1.X, segment.Point1.Y);
            Point segEnd = new Point(segment.Point2.X, segment.Point2.Y);
            for (int i = 0; i < segments.Count; i++)
            {
                if (cs_net_lib.Compare.LT(Distance.PointToLineSegment(segStart, segments[i] as LineSegment), 2d) && cs_net_lib.Compare.LT(Distance.PointToLineSegment(segEnd, segments[i] as LineSegment), 2d))
                    index = i;
            }
            return index;
        }
        /// <summary>
        /// Orders the ends of each step line so that the first one does not lie on the boundary
        /// </summary>
        private ArrayList OrderStepLines(ArrayList stepLines, ArrayList boundary)
        {
            // A line's start counts as on the boundary when it lies within 2 of any boundary
            // segment. Such lines keep their order; all others, including lines that touch the
            // boundary only at their end, are reversed into new two-point lists.
            ArrayList ordered = new ArrayList();
            foreach (ArrayList line in stepLines)
            {
                Point lineStart = line[0] as Point;
                Point lineEnd = line[1] as Point;
                bool swap = true;
                foreach (LineSegment segment in boundary)
                {
                    if (!cs_net_lib.Compare.LT(Distance.PointToLineSegment(new Point(lineStart.X, lineStart.Y), segment), 2d))
                        continue;
                    swap = false;
                }
                ArrayList orderedLine = new ArrayList();
                if (swap)
                {
                    orderedLine.Add(lineEnd);
                    orderedLine.Add(lineStart);
                }
                else
                {
                    orderedLine.Add(lineStart);
                    orderedLine.Add(lineEnd);
                }
                ordered.Add(orderedLine);
            }
            return ordered;
        }
        /// <summary>
        /// Walks the plate edges from the first step line to the last one
        /// </summary>
        private ArrayList GetBoundarySegments(ArrayList stepLines)
        {
            ArrayList result = new ArrayList();
            ArrayList chain = new ArrayList();
            ArrayList firstLine = stepLines[0] as ArrayList;
            Point lineStart = firstLine[0] as Point;
            Point lineEnd = firstLine[1] as Point;
            LineSegment current = new LineSegment();
            // The chain starts at a plate edge through the first line's start that is not parallel
            // to that line, so the edge the line itself lies on is passed over; the last such edge
            // wins.
            for (int i = 0; i < plateEdges.Count; i++)
            {
                if (cs_net_lib.Compare.LT(Distance.PointToLineSegment(new Point(lineStart.X, lineStart.Y), plateEdges[i] as LineSegment), 2d)
                    && !Parallel.LineSegmentToLineSegment(plateEdges[i] as LineSegment, new LineSegment(new Point(lineStart.X, lineStart.Y), new Point(lineEnd.X, lineEnd.Y))))
                    current = plateEdges[i] as LineSegment;
            }
            chain.Add(current);
            // The start edge is removed from remainingEdges so the walk cannot step back onto it.
            remainingEdges.RemoveAt(FindSegment(current, remainingEdges));
            ArrayList lastLine = stepLines[stepLines.Count - 1] as ArrayList;
            // The walk goes on while neither end of the last line lies on the newest chain edge.
            // Each pass adds the remaining edge that touches the current edge's first end, or else
            // its second end, and removes it, so the walk only moves forward.
            while (!cs_net_lib.Compare.LT(Distance.PointToLineSegment(new Point((lastLine[0] as Point).X, (lastLine[0] as Point).Y), chain[chain.Count - 1] as LineSegment), 2d)
                && !cs_net_lib.Compare.LT(Distance.PointToLineSegment(new Point((lastLine[1] as Point).X, (lastLine[1] as Point).Y), chain[chain.Count - 1] as LineSegment), 2d))
            {
                Point currentStart = current.Point1;
                Point currentEnd = current.Point2;
                if (FindRemainingSegmentIndex(currentStart) >= 0)
                {
                    chain.Add(remainingEdges[FindRemainingSegmentIndex(currentStart)] as LineSegment);
                    current = remainingEdges[FindRemainingSegmentIndex(currentStart)] as LineSegment;
                    remainingEdges.RemoveAt(FindRemainingSegmentIndex(currentStart));
                }
                else if (FindRemainingSegmentIndex(currentEnd) >= 0)
                {
                    chain.Add(remainingEdges[FindRemainingSegmentIndex(currentEnd)] as LineSegment);
                    current = remainingEdges[FindRemainingSegmentIndex(currentEnd)] as LineSegment;
                    remainingEdges.RemoveAt(FindRemainingSegmentIndex(currentEnd));
                }
            }
            for (int i = 0; i < chain.Count; i++)
                result.Add(chain[i] as LineSegment);
            return result;
        }
        /// <summary>
        /// End point of the edge segment that starts at the given point, or null
        /// </summary>
        private Point FindSegmentEnd(ArrayList edges, Point point)
        {
            Point end = new Point();
            Point target = new Point(point.X, point.Y);
            bool found = false;
            // Lists are searched in order, and the first segment whose start matches the point in
            // plan within 2 gives its end point; null means nothing matched.
            foreach (ArrayList segments in edges)
            {
                for (int i = 0; i < segments.Count; i++)
                {
                    if (cs_net_lib.Compare.LT(Distance.PointToPoint(new Point((segments[i] as LineSegment).Point1.X, (segments[i] as LineSegment).Point1.Y), target), 2d))
                    {
                        end = (segments[i] as LineSegment).Point2;
                        found = true;
                        break;
                    }
                }
                if (found)
                    break;
            }
            if (found)
                return end;
            return null;
        }
        /// <summary>
        /// Crossing of the edge segments with the plane right below the given point, or null
        /// </summary>
        private Point FindPlaneCrossing(ArrayList edges, Point point, GeometricPlane plane)
        {
            Point result = new Point();
            Point crossing = new Point();
            bool found = false;
            // Returns a copy of the first crossing of any segment with the plane that lies within
            // 2 of the point in both X and Y; the crossing's height is not restricted, so it gives
            // the edge level at that point.
            foreach (ArrayList segments in edges)
            {
                for (int i = 0; i < segments.Count; i++)
                {
                    if (Intersection.LineSegmentToPlane(segments[i] as LineSegment, plane) != null)
                    {
                        crossing = Intersection.LineSegmentToPlane(segments[i] as LineSegment, plane);
                        if (cs_net_lib.Compare.LT(Math.Abs(point.X - crossing.X), 2d) && cs_net_lib.Compare.LT(Math.Abs(point.Y - crossing.Y), 2d))
                        {
                            result = new Point(crossing);
                            found = true;
                            break;
                        }
                    }
                }
                if (found)
                    break;
            }
            if (found)
                return result;
            return null;
        }
        /// <summary>
        /// Projects the point vertically onto the plane, or returns null
        /// </summary>
        private Point ProjectVertically(GeometricPlane plane, Point point)
        {
            // The line through the point and a point 10 lower is infinite, so the plane may be met
            // above or below the point; the result is null when the plane is vertical and the line
            // runs parallel to it.
            Line vertical = new Line(new Point(point), new Point(point.X, point.Y, point.Z - 10d));
            if (Intersection.LineToPlane(vertical, plane) != null)
                return Intersection.LineToPlane(vertical, plane);
            return null;
        }
        /// <summary>
        /// Sets the chamfer depth from the crossing of the line with the plane if it is not set yet
        /// </summary>
        private void ApplyLineChamfer(ref ContourPoint point, GeometricPlane plane, Point lineStart, Point lineEnd)
        {
            // A DZ2 already set by ApplyEdgeChamfer is kept, and only a zero one is filled. The
            // new value is minus the distance from the point to where the infinite line meets the
            // plane, so a point at Z 1000 with a crossing straight below at 700 gets -300.
            if (cs_net_lib.Compare.EQ(point.Chamfer.DZ2, 0d) && IntersectLineWithPlane(plane, new Line(new Point(lineStart), new Point(lineEnd))) != null)
            {
                Point crossing = new Point(IntersectLineWithPlane(plane, new Line(new Point(lineStart), new Point(lineEnd))));
                point.Chamfer.DZ2 = -Distance.PointToPoint(point, crossing);
            }
        }
        /// <summary>
        /// Creates the step plates, the anti-slip profiles, the assemblies and the further parts
        /// </summary>
        private void CreateSteps(ArrayList stepLines, ContourPlate plate)
        {
            // The processor cuts the finished plates against each other once all of them have been
            // made.
            StairPlateProcessor processor = new StairPlateProcessor(TSData, TSModel);
            List<ContourPlate> stepPlates = new List<ContourPlate>();
            GeometricPlane leftCutPlane = new GeometricPlane();
            GeometricPlane rightCutPlane = new GeometricPlane();
            LineSegment leftEdge = new LineSegment();
            LineSegment rightEdge = new LineSegment();
            ContourPlate previousPlate = new ContourPlate();
            // leftPrev and rightPrev hold the previous step's front corners. Only their plan
            // position is used, to remove the plate edge under them as the next step starts.
            Point leftPrev = new Point(((stepLines[0] as ArrayList)[0] as Point).X, ((stepLines[0] as ArrayList)[0] as Point).Y, locZ);
            Point rightPrev = new Point(((stepLines[0] as ArrayList)[1] as Point).X, ((stepLines[0] as ArrayList)[1] as Point).Y, locZ);
            Point leftCorner = new Point();
            Point rightCorner = new Point();
            Point leftBase = new Point();
            Point rightBase = new Point();
            Point leftOffsetStart = new Point();
            Point leftOffsetEnd = new Point();
            Point rightOffsetStart = new Point();
            Point rightOffsetEnd = new Point();
            Line leftLine = new Line();
            Line rightLine = new Line();
            // Set on the first step to the underside level of its left front corner; LimitChamfer
            // keeps every later underside point at or above it.
            double bottomLimit = 0d;
            // The first step's top starts at the same level SetStepLevels gave the first line.
            locZ = sPlatZ + firstStepOff;
            double previousLevel = 0d;
            // One plate per pair of following lines, so n lines give n - 1 plates.
            for (int i = 0; i < stepLines.Count - 1; i++)
            {
                ArrayList leftPoints = new ArrayList();
                ArrayList rightPoints = new ArrayList();
                ContourPlate step = new ContourPlate();
                ArrayList currentLine = stepLines[i] as ArrayList;
                ArrayList nextLine = stepLines[i + 1] as ArrayList;
                // All four corners are at the current step level, so each plate has a flat top. p1
                // and p2 are the current line's left and right ends, p4 and p3 the next line's,
                // which gives the contour order p1, p2, p3, p4.
                Point p1 = new Point((currentLine[0] as Point).X, (currentLine[0] as Point).Y, locZ);
                Point p2 = new Point((currentLine[1] as Point).X, (currentLine[1] as Point).Y, locZ);
                Point p4 = new Point((nextLine[0] as Point).X, (nextLine[0] as Point).Y, locZ);
                Point p3 = new Point((nextLine[1] as Point).X, (nextLine[1] as Point).Y, locZ);
                LineSegment leftSide = new LineSegment();
                LineSegment rightSide = new LineSegment();
                if (i == 0)
                {
                    // On the first step, the edge under the first line is taken out of
                    // remainingEdges; the side edges are then found as the plate edges through p1
                    // and p2 that are not parallel to the step line, the last such edge winning.
                    if (FindSegment(new LineSegment(p1, p2), remainingEdges) >= 0)
                        remainingEdges.RemoveAt(FindSegment(new LineSegment(p1, p2), remainingEdges));
                    for (int k = 0; k < plateEdges.Count; k++)
                    {
                        if (cs_net_lib.Compare.LT(Distance.PointToLineSegment(new Point(p1.X, p1.Y), plateEdges[k] as LineSegment), 2d) && !Parallel.LineSegmentToLineSegment(plateEdges[k] as LineSegment, new LineSegment(new Point(p1.X, p1.Y), new Point(p2.X, p2.Y))))
                            leftSide = plateEdges[k] as LineSegment;
                    }
                    for (int k = 0; k < plateEdges.Count; k++)
                    {
                        if (cs_net_lib.Compare.LT(Distance.PointToLineSegment(new Point(p2.X, p2.Y), plateEdges[k] as LineSegment), 2d) && !Parallel.LineSegmentToLineSegment(plateEdges[k] as LineSegment, new LineSegment(new Point(p1.X, p1.Y), new Point(p2.X, p2.Y))))
                            rightSide = plateEdges[k] as LineSegment;
                    }
                    // leftLine and rightLine are infinite lines, used later to tell whether the
                    // next corner still lies on the same side edge.
                    leftLine = new Line(leftSide.Point1, leftSide.Point2);
                    rightLine = new Line(rightSide.Point1, rightSide.Point2);
                    // Each side's corner is the end of its side edge farther from the first edge;
                    // for a side edge from (0, 0) on the first edge to (0, 800), the corner is (0,
                    // 800).
                    leftCorner = leftSide.Point2;
                    rightCorner = rightSide.Point2;
                    if (Distance.PointToLineSegment(new Point(leftSide.Point2.X, leftSide.Point2.Y), new LineSegment(firstEdgeStart, firstEdgeEnd)) < Distance.PointToLineSegment(new Point(leftSide.Point1.X, leftSide.Point1.Y), new LineSegment(firstEdgeStart, firstEdgeEnd)))
                        leftCorner = leftSide.Point1;
                    if (Distance.PointToLineSegment(new Point(rightSide.Point2.X, rightSide.Point2.Y), new LineSegment(firstEdgeStart, firstEdgeEnd)) < Distance.PointToLineSegment(new Point(rightSide.Point1.X, rightSide.Point1.Y), new LineSegment(firstEdgeStart, firstEdgeEnd)))
                        rightCorner = rightSide.Point1;
                }
                ContourPoint cp1 = new ContourPoint(p1, new Chamfer(0d, 0d, Chamfer.ChamferTypeEnum.CHAMFER_NONE));
                ContourPoint cp2 = new ContourPoint(p2, new Chamfer(0d, 0d, Chamfer.ChamferTypeEnum.CHAMFER_NONE));
                ContourPoint cp3 = new ContourPoint(p3, new Chamfer(0d, 0d, Chamfer.ChamferTypeEnum.CHAMFER_NONE));
                ContourPoint cp4 = new ContourPoint(p4, new Chamfer(0d, 0d, Chamfer.ChamferTypeEnum.CHAMFER_NONE));
                if (i == 0)
                {
                    // The underside of the first step starts plateDepth below its front corners;
                    // later steps continue from the previous back corners.
                    leftBase = new Point(p1.X, p1.Y, p1.Z - plateDepth);
                    rightBase = new Point(p2.X, p2.Y, p2.Z - plateDepth);
                }
                // Both planes are vertical: frontPlane runs through the next line and backPlane
                // through the current line.
                GeometricPlane frontPlane = new GeometricPlane(p3, new Vector(p4 - p3), new Vector(0d, 0d, 1d));
                GeometricPlane backPlane = new GeometricPlane(p2, new Vector(p1 - p2), new Vector(0d, 0d, 1d));
                // The underside lines run from the previous underside base to the next corners,
                // moved by plateDepth in OffsetSegment. The side was already chosen by the first
                // TraceEdge call, because offsetSideSet is shared with it.
                ArrayList rightOffset = OffsetSegment(rightBase, p3, p2, ref offsetSideSet, ref offsetSide);
                rightOffsetStart = rightOffset[0] as Point;
                rightOffsetEnd = rightOffset[1] as Point;
                ArrayList leftOffset = OffsetSegment(leftBase, p4, p1, ref offsetSideSet, ref offsetSide);
                leftOffsetStart = leftOffset[0] as Point;
                leftOffsetEnd = leftOffset[1] as Point;
                Point rightCross = new Point();
                Point leftCross = new Point();
                // On the first step, the underside comes from where the offset lines meet the
                // current line's vertical plane.
                if (i == 0)
                {
                    rightCross = Intersection.LineToPlane(new Line(rightOffsetStart, rightOffsetEnd), backPlane);
                    leftCross = Intersection.LineToPlane(new Line(leftOffsetStart, leftOffsetEnd), backPlane);
                }
                if (i == 0)
                {
                    // The first step's front corners get DZ2 as minus their distance to those
                    // crossings, and the left one fixes bottomLimit; a corner at 1000 with DZ2
                    // -300 gives a limit of 700.
                    cp1.Chamfer.DZ1 = 0d;
                    cp1.Chamfer.DZ2 = -Distance.PointToPoint(p1, leftCross);
                    cp2.Chamfer.DZ1 = 0d;
                    cp2.Chamfer.DZ2 = -Distance.PointToPoint(p2, rightCross);
                    bottomLimit = cp1.Z + cp1.Chamfer.DZ2;
                }
                else
                {
                    // Later steps take the underside from ApplyEdgeChamfer, using the cut plane or
                    // the side's edge segments. They fall back to the offset line only when DZ2 is
                    // still zero.
                    cp1.Chamfer.DZ1 = 0d;
                    ApplyEdgeChamfer(ref cp1, HuteLT, backPlane, leftEdge, leftCutPlane, false);
                    ApplyLineChamfer(ref cp1, backPlane, leftOffsetStart, leftOffsetEnd);
                    cp2.Chamfer.DZ1 = 0d;
                    ApplyEdgeChamfer(ref cp2, HuteRT, backPlane, rightEdge, rightCutPlane, false);
                    ApplyLineChamfer(ref cp2, backPlane, rightOffsetStart, rightOffsetEnd);
                }
                // The limit keeps a steep underside from going below the first step's underside.
                LimitChamfer(ref cp1, bottomLimit);
                LimitChamfer(ref cp2, bottomLimit);
                // cp1 and cp2 always start the contour; the other points are added in order round
                // the step.
                step.AddContourPoint(cp1);
                step.AddContourPoint(cp2);
                // A side counts as closed when the next corner still lies on the current side
                // line, so the step side runs along one straight plate edge. Open means the plate
                // outline turns between the two lines, and the contour must follow the plate
                // edges.
                bool rightOpen = true;
                bool leftOpen = true;
                if (cs_net_lib.Compare.LT(Distance.PointToLine(new Point(p3.X, p3.Y), rightLine), 2d))
                    rightOpen = false;
                if (cs_net_lib.Compare.LT(Distance.PointToLine(new Point(p4.X, p4.Y), leftLine), 2d))
                    leftOpen = false;
                // On a closed right side, the bridge corners between p2 and p3 are added in order
                // of distance from p2. Their DZ2 comes from the edge segments, or else from the
                // height of the corner point itself, and points within 2 of a step corner are
                // skipped.
                if (!rightOpen && GetPointsOnSegment(ref horHuteRT, new LineSegment(new Point(p2.X, p2.Y), new Point(p3.X, p3.Y))).Count > 0)
                {
                    foreach (Point corner in SortByDistance(GetPointsOnSegment(ref horHuteRT, new LineSegment(new Point(p2.X, p2.Y), new Point(p3.X, p3.Y))), p2))
                    {
                        ContourPoint cornerPoint = new ContourPoint(new Point(corner.X, corner.Y, locZ), new Chamfer(0d, 0d, Chamfer.ChamferTypeEnum.CHAMFER_NONE));
                        cornerPoint.Chamfer.DZ1 = 0d;
                        ApplyEdgeChamfer(ref cornerPoint, HuteRT, frontPlane, rightEdge, rightCutPlane, false);
                        if (cs_net_lib.Compare.EQ(cornerPoint.Chamfer.DZ2, 0d))
                            cornerPoint.Chamfer.DZ2 = -Distance.PointToPoint(cornerPoint, corner);
                        if (cs_net_lib.Compare.GT(Distance.PointToPoint(cp2, cornerPoint), 2d) && cs_net_lib.Compare.GT(Distance.PointToPoint(cp3, cornerPoint), 2d) && cs_net_lib.Compare.GT(Distance.PointToPoint(cp1, cornerPoint), 2d) && cs_net_lib.Compare.GT(Distance.PointToPoint(cp4, cornerPoint), 2d))
                            step.AddContourPoint(cornerPoint);
                    }
                }
                // right side running along the plate edges
                try
                {
                    // rightTop is the underside of the right front corner. Any exception in the
                    // right-side walk ends it quietly, and the step is made with the points added
                    // so far.
                    Point rightTop = new Point(cp2.X, cp2.Y, cp2.Z + cp2.Chamfer.DZ2);
                    Point rightFar = new Point();
                    if (rightOpen)
                    {
                        // The far point of the right cut plane is the end of the HuteRT segment
                        // starting at p3, or failing that the crossing of the segments with the
                        // front plane near p3; only the first case updates rightEdge.
                        if (FindSegmentEnd(HuteRT, cp3) != null)
                        {
                            rightFar = new Point(FindSegmentEnd(HuteRT, cp3));
                            rightEdge = new LineSegment(new Point(cp3), new Point(FindSegmentEnd(HuteRT, cp3)));
                        }
                        else if (FindPlaneCrossing(HuteRT, cp3, frontPlane) != null)
                            rightFar = new Point(FindPlaneCrossing(HuteRT, cp3, frontPlane));
                        // The cut plane passes through rightTop and is spanned by the direction to
                        // rightFar and the step direction p4 - p3; ApplyEdgeChamfer projects
                        // points vertically onto it.
                        rightCutPlane = new GeometricPlane(rightTop, new Vector(rightFar - rightTop), new Vector(p4 - p3));
                        ArrayList rightCorners = new ArrayList();
                        LineSegment plateSegment = new LineSegment();
                        // The plate edge under the previous right front corner is used up, so the
                        // walk below starts past it; on the first step this is the edge under this
                        // step's own p2.
                        if (FindRemainingSegmentIndex(rightPrev) >= 0 && FindRemainingSegmentIndex(rightPrev) >= 0)
                            remainingEdges.RemoveAt(FindRemainingSegmentIndex(rightPrev));
                        rightPrev = p2;
                        ContourPoint edgePoint = new ContourPoint();
                        bool cornerReached = false;
                        // When p2 is not yet at the side corner, the bridge corners between p2 and
                        // the corner are added first; when p2 is on the corner, cornerReached
                        // defers that to the first pass of the walk.
                        if (cs_net_lib.Compare.GT(Distance.PointToPoint(new Point(p2.X, p2.Y), new Point(rightCorner.X, rightCorner.Y)), 2d))
                        {
                            if (GetPointsOnSegment(ref horHuteRT, new LineSegment(new Point(p2.X, p2.Y), new Point(rightCorner.X, rightCorner.Y))).Count > 0)
                            {
                                foreach (Point corner in SortByDistance(GetPointsOnSegment(ref horHuteRT, new LineSegment(new Point(p2.X, p2.Y), new Point(rightCorner.X, rightCorner.Y))), p2))
                                {
                                    ContourPoint cornerPoint = new ContourPoint(new Point(corner.X, corner.Y, locZ), new Chamfer(0d, 0d, Chamfer.ChamferTypeEnum.CHAMFER_NONE));
                                    cornerPoint.Chamfer.DZ1 = 0d;
                                    ApplyEdgeChamfer(ref cornerPoint, HuteRT, frontPlane, rightEdge, rightCutPlane, rightOpen);
                                    if (cs_net_lib.Compare.GT(Distance.PointToPoint(cp2, cornerPoint), 2d) && cs_net_lib.Compare.GT(Distance.PointToPoint(cp3, cornerPoint), 2d) && cs_net_lib.Compare.GT(Distance.PointToPoint(cp1, cornerPoint), 2d) && cs_net_lib.Compare.GT(Distance.PointToPoint(cp4, cornerPoint), 2d))
                                        step.AddContourPoint(cornerPoint);
                                }
                            }
                        }
                        else
                            cornerReached = true;
                        // cornerStart keeps where the walk began, for AddEdgePoints.
                        Point cornerStart = new Point(rightCorner.X, rightCorner.Y, rightCorner.Z);
                        int pass = 0;
                        // Each pass takes the remaining edge through rightCorner and adds that
                        // corner as an edge point unless it is within 2 of a step corner. It then
                        // moves rightCorner to the edge's other end, and stops when the edge holds
                        // p3 or no remaining edge touches the corner.
                        do
                        {
                            if (FindRemainingSegmentIndex(rightCorner) < 0)
                                break;
                            plateSegment = remainingEdges[FindRemainingSegmentIndex(rightCorner)] as LineSegment;
                            remainingEdges.RemoveAt(FindSegment(plateSegment, remainingEdges));
                            edgePoint = new ContourPoint(new Point(rightCorner.X, rightCorner.Y, locZ), new Chamfer(0d, 0d, Chamfer.ChamferTypeEnum.CHAMFER_NONE));
                            edgePoint.Chamfer.DZ1 = 0d;
                            // Each edge point starts with DZ2 at DEFAULT, which stays when no
                            // chamfer source is found.
                            edgePoint.Chamfer.DZ2 = DEFAULT;
                            if (!cornerReached && cs_net_lib.Compare.GT(Distance.PointToPoint(cp2, edgePoint), 2d) && cs_net_lib.Compare.GT(Distance.PointToPoint(cp3, edgePoint), 2d) && cs_net_lib.Compare.GT(Distance.PointToPoint(cp1, edgePoint), 2d) && cs_net_lib.Compare.GT(Distance.PointToPoint(cp4, edgePoint), 2d))
                            {
                                // The chamfer plane is vertical through the edge point, along the
                                // plan direction from p1 to it.
                                Vector edgeDir = new Vector(edgePoint - p1);
                                GeometricPlane edgePlane = new GeometricPlane(edgePoint, edgeDir, new Vector(0d, 0d, 1d));
                                ApplyEdgeChamfer(ref edgePoint, HuteRT, edgePlane, rightEdge, rightCutPlane, rightOpen);
                                rightCorners.Add(edgePoint);
                            }
                            rightLine = new Line(plateSegment.Point1, plateSegment.Point2);
                            // The corner moves to whichever end of the edge is farther from the
                            // current corner.
                            if (Distance.PointToPoint(plateSegment.Point2, rightCorner) < Distance.PointToPoint(plateSegment.Point1, rightCorner))
                                rightCorner = plateSegment.Point1;
                            else
                                rightCorner = plateSegment.Point2;
                            // When the walk started on the corner, its first edge is checked for
                            // bridge corners between p2 and the new corner, unless that edge
                            // already holds p3.
                            if (cornerReached && pass == 0 && !cs_net_lib.Compare.LT(Distance.PointToLineSegment(new Point(p3.X, p3.Y), plateSegment), 2d) && GetPointsOnSegment(ref horHuteRT, new LineSegment(new Point(p2.X, p2.Y), new Point(rightCorner.X, rightCorner.Y))).Count > 0)
                            {
                                foreach (Point corner in SortByDistance(GetPointsOnSegment(ref horHuteRT, new LineSegment(new Point(p2.X, p2.Y), new Point(rightCorner.X, rightCorner.Y))), p2))
                                {
                                    ContourPoint cornerPoint = new ContourPoint(new Point(corner.X, corner.Y, locZ), new Chamfer(0d, 0d, Chamfer.ChamferTypeEnum.CHAMFER_NONE));
                                    cornerPoint.Chamfer.DZ1 = 0d;
                                    ApplyEdgeChamfer(ref cornerPoint, HuteRT, frontPlane, rightEdge, rightCutPlane, rightOpen);
                                    if (cs_net_lib.Compare.GT(Distance.PointToPoint(cp2, cornerPoint), 2d) && cs_net_lib.Compare.GT(Distance.PointToPoint(cp3, cornerPoint), 2d) && cs_net_lib.Compare.GT(Distance.PointToPoint(cp1, cornerPoint), 2d) && cs_net_lib.Compare.GT(Distance.PointToPoint(cp4, cornerPoint), 2d))
                                        step.AddContourPoint(cornerPoint);
                                }
                            }
                            cornerReached = false;
                            pass++;
                        } while (!cs_net_lib.Compare.LT(Distance.PointToLineSegment(new Point(p3.X, p3.Y), plateSegment), 2d));
                        // The collected right-side edge points go into the contour after the right
                        // bridge corners, keeping the outline order from p2 toward p3.
                        if (rightCorners.Count > 0)
                            AddEdgePoints(ref step, rightCorners, cp2, cornerStart, p3);
                    }
                }
                catch (Exception)
                {
                }
                // cp3 is skipped when it coincides with cp2, which gives a three-cornered step.
                if (cs_net_lib.Compare.GT(Distance.PointToPoint(cp2, cp3), 2d))
                {
                    ApplyEdgeChamfer(ref cp3, HuteRT, frontPlane, rightEdge, rightCutPlane, false);
                    ApplyLineChamfer(ref cp3, frontPlane, rightOffsetStart, rightOffsetEnd);
                    LimitChamfer(ref cp3, bottomLimit);
                    step.AddContourPoint(cp3);
                }
                // For a closed left side cp4 is added here; for an open one it is added inside the
                // left walk, before the left edge points.
                if (cs_net_lib.Compare.GT(Distance.PointToPoint(cp1, cp4), 2d) && !leftOpen)
                {
                    ApplyEdgeChamfer(ref cp4, HuteLT, frontPlane, leftEdge, leftCutPlane, false);
                    ApplyLineChamfer(ref cp4, frontPlane, leftOffsetStart, leftOffsetEnd);
                    LimitChamfer(ref cp4, bottomLimit);
                    step.AddContourPoint(cp4);
                }
                // left side running along the plate edges
                try
                {
                    // Left counterpart of the right walk, with the same exception rule. Its far
                    // point and cut plane come from p4 and HuteLT, with the plane spanned by the
                    // direction from leftTop to leftFar and by p3 - p4.
                    Point leftTop = new Point(cp1.X, cp1.Y, cp1.Z + cp1.Chamfer.DZ2);
                    Point leftFar = new Point();
                    if (leftOpen)
                    {
                        if (FindSegmentEnd(HuteLT, cp4) != null)
                        {
                            leftFar = new Point(FindSegmentEnd(HuteLT, cp4));
                            leftEdge = new LineSegment(new Point(cp4), new Point(FindSegmentEnd(HuteLT, cp4)));
                        }
                        else if (FindPlaneCrossing(HuteLT, cp4, frontPlane) != null)
                            leftFar = new Point(FindPlaneCrossing(HuteLT, cp4, frontPlane));
                        leftCutPlane = new GeometricPlane(leftTop, new Vector(leftFar - leftTop), new Vector(p3 - p4));
                        // Here cp4 goes in before the walk, so the left edge points follow it in
                        // the contour.
                        ApplyEdgeChamfer(ref cp4, HuteLT, frontPlane, leftEdge, leftCutPlane, false);
                        ApplyLineChamfer(ref cp4, frontPlane, leftOffsetStart, leftOffsetEnd);
                        LimitChamfer(ref cp4, bottomLimit);
                        step.AddContourPoint(cp4);
                        ArrayList leftCorners = new ArrayList();
                        LineSegment plateSegment = new LineSegment();
                        if (FindRemainingSegmentIndex(leftPrev) >= 0)
                            remainingEdges.RemoveAt(FindRemainingSegmentIndex(leftPrev));
                        leftPrev = p1;
                        ContourPoint edgePoint = new ContourPoint();
                        Point cornerStart = new Point(leftCorner.X, leftCorner.Y, leftCorner.Z);
                        do
                        {
                            if (FindRemainingSegmentIndex(leftCorner) < 0)
                                break;
                            plateSegment = remainingEdges[FindRemainingSegmentIndex(leftCorner)] as LineSegment;
                            remainingEdges.RemoveAt(FindSegment(plateSegment, remainingEdges));
                            // Unlike in the right walk, left edge points keep DZ2 at zero until
                            // ApplyEdgeChamfer sets it, and their edge plane runs along the
                            // direction from p2.
                            edgePoint = new ContourPoint(new Point(leftCorner.X, leftCorner.Y, locZ), new Chamfer(0d, 0d, Chamfer.ChamferTypeEnum.CHAMFER_NONE));
                            edgePoint.Chamfer.DZ1 = 0d;
                            Vector edgeDir = new Vector(edgePoint - p2);
                            GeometricPlane edgePlane = new GeometricPlane(edgePoint, edgeDir, new Vector(0d, 0d, 1d));
                            ApplyEdgeChamfer(ref edgePoint, HuteLT, edgePlane, leftEdge, leftCutPlane, leftOpen);
                            if (cs_net_lib.Compare.GT(Distance.PointToPoint(cp1, edgePoint), 2d) && cs_net_lib.Compare.GT(Distance.PointToPoint(cp4, edgePoint), 2d) && cs_net_lib.Compare.GT(Distance.PointToPoint(cp2, edgePoint), 2d) && cs_net_lib.Compare.GT(Distance.PointToPoint(cp3, edgePoint), 2d))
                                leftCorners.Add(edgePoint);
                            leftLine = new Line(plateSegment.Point1, plateSegment.Point2);
                            if (Distance.PointToPoint(plateSegment.Point2, leftCorner) < Distance.PointToPoint(plateSegment.Point1, leftCorner))
                                leftCorner = plateSegment.Point1;
                            else
                                leftCorner = plateSegment.Point2;
                        } while (!cs_net_lib.Compare.LT(Distance.PointToLineSegment(new Point(p4.X, p4.Y), plateSegment), 2d));
                        if (leftCorners.Count > 0)
                        {
                            // The walk collects points going from p1 toward p4, but the contour
                            // runs from p4 back to p1, so the points are reversed before they are
                            // added.
                            leftCorners.Reverse();
                            AddEdgePoints(ref step, leftCorners, cp1, cornerStart, p4);
                        }
                    }
                }
                catch (Exception)
                {
                }
                // The left bridge corners between p1 and the last contour point are added last,
                // sorted by distance from p4, with the same chamfer fallback as on the right.
                Point lastContourPoint = step.Contour.ContourPoints[step.Contour.ContourPoints.Count - 1] as Point;
                if (GetPointsOnSegment(ref horHuteLT, new LineSegment(new Point(p1.X, p1.Y), new Point(lastContourPoint.X, lastContourPoint.Y))).Count > 0)
                {
                    foreach (Point corner in SortByDistance(GetPointsOnSegment(ref horHuteLT, new LineSegment(new Point(p1.X, p1.Y), new Point(lastContourPoint.X, lastContourPoint.Y))), p4))
                    {
                        ContourPoint cornerPoint = new ContourPoint(new Point(corner.X, corner.Y, locZ), new Chamfer(0d, 0d, Chamfer.ChamferTypeEnum.CHAMFER_NONE));
                        cornerPoint.Chamfer.DZ1 = 0d;
                        ApplyEdgeChamfer(ref cornerPoint, HuteLT, frontPlane, leftEdge, leftCutPlane, leftOpen);
                        if (cs_net_lib.Compare.EQ(cornerPoint.Chamfer.DZ2, 0d))
                            cornerPoint.Chamfer.DZ2 = -Distance.PointToPoint(cornerPoint, corner);
                        if (cs_net_lib.Compare.GT(Distance.PointToPoint(cp2, cornerPoint), 2d) && cs_net_lib.Compare.GT(Distance.PointToPoint(cp3, cornerPoint), 2d) && cs_net_lib.Compare.GT(Distance.PointToPoint(cp1, cornerPoint), 2d) && cs_net_lib.Compare.GT(Distance.PointToPoint(cp4, cornerPoint), 2d))
                            step.AddContourPoint(cornerPoint);
                    }
                }
                // Form values for class, material, name, assembly start number and prefix are used
                // when set; otherwise string-table defaults and start number 1 are used.
                if (TSData.classBoxString != cs_net_lib.Constants.DEF_STR)
                    step.Class = TSData.classBoxString;
                else
                    step.Class = StringResolver.LookupString(8861);
                if (TSData.materialBoxString != cs_net_lib.Constants.DEF_STR)
                    step.Material.MaterialString = TSData.materialBoxString;
                else
                    step.Material.MaterialString = StringResolver.LookupString(8863);
                step.Profile.ProfileString = StringResolver.LookupString(8601);
                if (TSData.nameBoxString != cs_net_lib.Constants.DEF_STR)
                    step.Name = TSData.nameBoxString;
                else
                    step.Name = StringResolver.LookupString(8854);
                if (TSData.startNumberBoxValue != cs_net_lib.Constants.DEF)
                    step.AssemblyNumber.StartNumber = TSData.startNumberBoxValue;
                else
                    step.AssemblyNumber.StartNumber = 1;
                if (TSData.prefixBoxValue != cs_net_lib.Constants.DEF_STR)
                    step.AssemblyNumber.Prefix = TSData.prefixBoxValue;
                else
                    step.AssemblyNumber.Prefix = StringResolver.LookupString(8587);
                // Part numbering comes from the settings for the type of the step material.
                step.PartNumber.StartNumber = GetPartStartNumber(pMatItem);
                step.PartNumber.Prefix = GetPartPrefix(pMatItem);
                step.Position.Depth = Position.DepthEnum.BEHIND;
                // Only plates that were inserted go on to cutting and to the later builders.
                if (step.Insert())
                    stepPlates.Add(step);
                Beam antiSlip = new Beam();
                Assembly antiSlipAssembly = new Assembly();
                // The rise is the level change from the previous plate's first contour point; on
                // the first step it stays zero.
                double rise = 0d;
                if (i > 0)
                    rise = Math.Abs(((Point)step.Contour.ContourPoints[0]).Z - previousLevel);
                // Anti-slip profiles are made only when that option is 1; on the first step only
                // when the foot option is also 1, and on later steps only when the level actually
                // changed.
                if (TSData.antiScrtCboxValue == 1)
                {
                    if (i > 0 || TSData.footAntiBoxValue == 1)
                    {
                        if (cs_net_lib.Compare.NZ(rise) || i == 0)
                        {
                            antiSlip = CreateAntiSlip(p1, p2, leftPoints, rightPoints, i, new Point(p3.X, p3.Y, p3.Z), new Point(p4.X, p4.Y, p4.Z));
                            // With the include option, the profile takes the step's assembly
                            // prefix and start number.
                            if (TSData.incInCastUBoxValue == 1)
                            {
                                antiSlip.AssemblyNumber.Prefix = step.AssemblyNumber.Prefix;
                                antiSlip.AssemblyNumber.StartNumber = step.AssemblyNumber.StartNumber;
                            }
                            antiSlip.Insert();
                            if (i == 0)
                            {
                                SetPlane beamPlane = new SetPlane(TSModel);
                                Vector beamDir = new Vector(antiSlip.EndPoint - antiSlip.StartPoint);
                                beamPlane.Begin(new CoordinateSystem(antiSlip.StartPoint, beamDir, new Vector(beamDir.Y, -beamDir.X, beamDir.Z)));
                                beamPlane.End();
                            }
                            antiSlipAssembly = antiSlip.GetAssembly();
                            // With the cut-out option, the profile is cut out of the step plate.
                            if (TSData.cutOutBoxValue == 1)
                                cs_net_lib.Model.PartCutByExistingPart(step, antiSlip);
                        }
                    }
                }
                // The level moves on exactly as in SetStepLevels: the first height after step 0,
                // the last height after step Count - 3, and the general height otherwise, each
                // override used only when it is not negative.
                if (i == 0 && TSData.firstStepBoxValue >= 0d)
                    locZ += TSData.firstStepBoxValue;
                else if (i == stepLines.Count - 3 && TSData.lastStepBoxValue >= 0d)
                    locZ += TSData.lastStepBoxValue;
                else
                    locZ += stepHeight;
                // The next step's underside starts from this step's back corners.
                leftBase = p4;
                rightBase = p3;
                if (TSData.crtAsmblyBoxValue == 1)
                {
                    // Concrete steps are gathered into the first step's assembly, which is
                    // modified once, after the last plate at index Count - 2. For other materials,
                    // from the second step on, a shop weld joins the previous plate to this one.
                    if (pMatItem.Type == MaterialItem.MaterialItemTypeEnum.MATERIAL_CONCRETE)
                    {
                        if (i == 0)
                            AssemblyPt1 = step.GetAssembly();
                        else
                            AssemblyPt1.Add(step);
                        if (i == stepLines.Count - 2)
                            AssemblyPt1.Modify();
                    }
                    else if (i > 0)
                    {
                        weld1 = new Weld();
                        weld1.MainObject = previousPlate;
                        weld1.SecondaryObject = step;
                        weld1.ShopWeld = true;
                        weld1.Insert();
                    }
                    // With the include option, the anti-slip assembly is added to the gathering
                    // assembly; for non-concrete steps that is this step's own assembly.
                    if (TSData.incInCastUBoxValue == 1 && (i > 0 || TSData.footAntiBoxValue == 1))
                    {
                        if (pMatItem.Type != MaterialItem.MaterialItemTypeEnum.MATERIAL_CONCRETE)
                            AssemblyPt1 = step.GetAssembly();
                        AssemblyPt1.Add(antiSlipAssembly);
                        AssemblyPt1.Modify();
                    }
                }
                else
                {
                    // Without the assembly option, the assemblies returned for the step and for
                    // the anti-slip profile are deleted when present.
                    AssemblyPt1 = step.GetAssembly();
                    if (AssemblyPt1 != null)
                        AssemblyPt1.Delete();
                    AssemblyPt1 = antiSlip.GetAssembly();
                    if (AssemblyPt1 != null)
                        AssemblyPt1.Delete();
                }
                // The previous plate and level feed the next step's weld and rise.
                previousPlate = step;
                previousLevel = ((Point)step.Contour.ContourPoints[0]).Z;
            }
            // After all plates exist, they are cut against each other and the step objects are
            // built from them; the builder's CenterPoints and StepEndPoints then go to
            // SpiralStairBuilder.
            processor.CutStairPlates(stepPlates);
            List<StairStep> steps = new List<StairStep>();
            StairBuilder builder = new StairBuilder(TSData, TSModel, OtherPts, steps);
            builder.BuildSteps(stepPlates);
            // startPoint, endPoint and reversed are passed by reference to BuildStairGeometry and
            // then handed to CreateStairParts.
            Point startPoint = null;
            Point endPoint = null;
            bool reversed = false;
            // Rebar defaults must be in TSData before SpiralStairBuilder reads them, and part
            // defaults must be in place before the CastPLCreate test below.
            CheckRebarDefaults();
            SpiralStairBuilder spiralBuilder = new SpiralStairBuilder(TSModel, TSData, OtherPts, steps);
            spiralBuilder.TrySetOffset(TSData.depthOffBoxValue);
            spiralBuilder.BuildStairGeometry(stepPlates, ptCollTmp, builder.CenterPoints, builder.StepEndPoints, ref startPoint, ref endPoint, ref reversed);
            CheckPartDefaults();
            // The stair parts are made unless CastPLCreate is 1, so the default 0 from
            // CheckPartDefaults builds them; the last levelled line is passed along with them.
            if (TSData.CastPLCreate != 1)
            {
                ArrayList lastLine = ptCollTmp[ptCollTmp.Count - 1] as ArrayList;
                StairPlateBuilder plateBuilder = new StairPlateBuilder(TSModel, TSData, stepPlates, lastLine, false, steps);
                plateBuilder.CreateStairParts(startPoint, endPoint, reversed);
            }
        }
        /// <summary>
        /// Checks default values of relevant TSData properties
        /// </summary>
        private void CheckRebarDefaults()
        {
            //defaults for property rebar
            if (IsDefaultValue(TSData.RebarSize))
                TSData.RebarSize = StringResolver.LookupString(14961);
            // Each rebar property the form left at its default gets a fixed value or a
            // string-table value; values the user set are left alone.
            if (IsDefaultValue(TSData.RebarClass))
                TSData.RebarClass = 1;
            if (IsDefaultValue(TSData.RebarCreate))
                TSData.RebarCreate = 0;
            if (IsDefaultValue(TSData.RebarGrade))
                TSData.RebarGrade = StringResolver.LookupString(14908);
            if (IsDefaultValue(TSData.RebarBendRadius))
                TSData.RebarBendRadius = 30.0;
            if (IsDefaultValue(TSData.RebarComment))
                TSData.RebarComment = StringResolver.LookupString(51);
            if (IsDefaultValue(TSData.RebarName))
                TSData.RebarName = StringResolver.LookupString(35);
            if (IsDefaultValue(TSData.RebarPrefix))
                TSData.RebarPrefix = String.Empty;
            if (IsDefaultValue(TSData.RebarStartNumber))
                TSData.RebarStartNumber = 10;
            if (IsDefaultValue(TSData.RebarBotCoverTh))
                TSData.RebarBotCoverTh = 10.0;
            if (IsDefaultValue(TSData.RebarTopCoverTh))
                TSData.RebarTopCoverTh = 10.0;
            if (IsDefaultValue(TSData.RebarDistribution))
                TSData.RebarDistribution = 0;
            // The distribution is filled before the distance list because the list's default
            // depends on it: 0 gives one string-table entry and any other value another.
            if (IsDefaultValue(TSData.RebarDistanceList))
                if (TSData.RebarDistribution == 0)
                    TSData.RebarDistanceList = StringResolver.LookupString(14640);
                else
                    TSData.RebarDistanceList = StringResolver.LookupString(16);
            if (IsDefaultValue(TSData.RebarLeftOffset))
                TSData.RebarLeftOffset = 100.0;
            if (IsDefaultValue(TSData.RebarRightOffset))
                TSData.RebarRightOffset = 100.0;
            if (IsDefaultValue(TSData.RebarStartOffset))
                TSData.RebarStartOffset = 0.0;
            if (IsDefaultValue(TSData.RebarEndOffset))
                TSData.RebarEndOffset = 0.0;
        }
        /// <summary>
        /// Checks default values of relevant TSData properties
        /// </summary>
        private void CheckPartDefaults()
        {
            //defaults for part
            if (IsDefaultValue(TSData.CastPLT))
                TSData.CastPLT = 10;
            // Unset prefixes, name and comment default to empty strings, and unset numbers and the
            // connect and create flags to 0.
            if (IsDefaultValue(TSData.CastPLPartPref))
                TSData.CastPLPartPref = "";
            if (IsDefaultValue(TSData.CastPLAssPref))
                TSData.CastPLAssPref = "";
            if (IsDefaultValue(TSData.CastPLPartNr))
                TSData.CastPLPartNr = 0;
            if (IsDefaultValue(TSData.CastPLStNr))
                TSData.CastPLStNr = 0;
            if (IsDefaultValue(TSData.CastPLMaterial))
                TSData.CastPLMaterial = StringResolver.LookupString(8568);
            if (IsDefaultValue(TSData.CastPLName))
                TSData.CastPLName = "";
            if (IsDefaultValue(TSData.CastPLClass))
                TSData.CastPLClass = StringResolver.LookupString(8502);
            if (IsDefaultValue(TSData.CastPLComment))
                TSData.CastPLComment = "";
            if (IsDefaultValue(TSData.CastPLConnect))
                TSData.CastPLConnect = 0;
            // CastPLCreate at 0 lets CreateSteps go on to build the stair parts.
            if (IsDefaultValue(TSData.CastPLCreate))
                TSData.CastPLCreate = 0;
        }
        /// <summary>
        /// Keeps the underside of the point from going below the given level
        /// </summary>
        private void LimitChamfer(ref ContourPoint point, double limit)
        {
            // The underside is taken to lie |DZ2| below Z; if that goes under the limit, DZ2
            // becomes minus the height above the limit. For Z 1000, DZ2 -500 and limit 700, the
            // underside 500 is below 700, so DZ2 becomes -300; an underside already above the
            // limit is left.
            if (point.Z - Math.Abs(point.Chamfer.DZ2) < limit)
                point.Chamfer.DZ2 = -Math.Abs(point.Z - limit);
        }
        /// <summary>
        /// Points of the nested lists that lie on the segment
        /// </summary>
        private ArrayList GetPointsOnSegment(ref ArrayList pointLists, LineSegment segment)
        {
            // The points from every inner list that lie within 2 of the segment in plan are
            // returned as the same objects, not copies; the lists themselves are left unchanged.
            ArrayList found = new ArrayList();
            for (int i = 0; i < pointLists.Count; i++)
            {
                for (int j = 0; j < (pointLists[i] as ArrayList).Count; j++)
                {
                    Point point = (pointLists[i] as ArrayList)[j] as Point;
                    if (cs_net_lib.Compare.LT(Distance.PointToLineSegment(new Point(point.X, point.Y), segment), 2d))
                        found.Add(point);
                }
            }
            return found;
        }
        /// <summary>
        /// Inserts the corner points between following edge segments and returns the corners of each edge list
        /// </summary>
        private ArrayList SplitAtCorners(ref ArrayList edges, ArrayList platePoints)
        {
            ArrayList allCorners = new ArrayList();
            for (int i = 0; i < edges.Count; i++)
            {
                ArrayList segments = new ArrayList();
                ArrayList corners = new ArrayList();
                // Following segments of a run are joined through the point where their infinite
                // lines meet; LineToLine gives null for parallel lines, and then no bridge is
                // made.
                for (int j = 0; j < (edges[i] as ArrayList).Count - 1; j++)
                {
                    LineSegment first = (edges[i] as ArrayList)[j] as LineSegment;
                    LineSegment second = (edges[i] as ArrayList)[j + 1] as LineSegment;
                    segments.Add((edges[i] as ArrayList)[j] as LineSegment);
                    if (Intersection.LineToLine(new Line(first.Point1, first.Point2), new Line(second.Point1, second.Point2)) != null)
                    {
                        Point corner = Intersection.LineToLine(new Line(first.Point1, first.Point2), new Line(second.Point1, second.Point2)).Point1;
                        // The gap runs from the first segment's end to the second one's start,
                        // both at the corner's height.
                        Point gapStart = new Point(first.Point2.X, first.Point2.Y, corner.Z);
                        Point gapEnd = new Point(second.Point1.X, second.Point1.Y, corner.Z);
                        LineSegment gap = new LineSegment(gapStart, gapEnd);
                        // If the corner is more than 2 away from the gap, its Z is set to the gap
                        // start's Z in the gap's vertical system, where X runs along the gap and Y
                        // points up.
                        if (cs_net_lib.Compare.GT(Distance.PointToLineSegment(corner, gap), 2d))
                        {
                            SetPlane gapPlane = new SetPlane(TSModel);
                            Vector gapDir = new Vector(gapEnd - gapStart);
                            Vector upDir = new Vector(0d, 0d, 1d);
                            gapPlane.Add(new Point[] { gapStart, gapEnd, corner });
                            gapPlane.Begin(gapStart, gapDir, upDir);
                            corner.Z = gapStart.Z;
                            gapPlane.End();
                        }
                        // The corner is recorded, and two bridging segments, from the first
                        // segment's end to the corner and from the corner to the second segment's
                        // start, are added.
                        corners.Add(corner);
                        segments.Add(new LineSegment(first.Point2, corner));
                        segments.Add(new LineSegment(corner, second.Point1));
                    }
                    segments.Add((edges[i] as ArrayList)[j + 1] as LineSegment);
                }
                allCorners.Add(corners);
                // Runs with a single segment are left as they are, but they still give an empty
                // corner list, so the returned lists line up with the runs.
                if ((edges[i] as ArrayList).Count > 1)
                {
                    (edges[i] as ArrayList).Clear();
                    (edges[i] as ArrayList).AddRange(segments);
                }
            }
            return allCorners;
        }
        /// <summary>
        /// Crossing point of the line with the plane, or null
        /// </summary>
        private Point IntersectLineWithPlane(GeometricPlane plane, Line line)
        {
            // The result is null when the line runs parallel to the plane.
            if (Intersection.LineToPlane(line, plane) != null)
                return Intersection.LineToPlane(line, plane);
            return null;
        }
        /// <summary>
        /// Moves the segment up or down by the plate depth, away from the reference point on the first call
        /// </summary>
        private ArrayList OffsetSegment(Point segStart, Point segEnd, Point reference, ref bool sideSet, ref OffsetSide side)
        {
            ArrayList result = new ArrayList();
            // Copies of the two ends are moved, so the caller's points are left as given.
            Point movedStart = new Point(segStart.X, segStart.Y, segStart.Z);
            Point movedEnd = new Point(segEnd.X, segEnd.Y, segEnd.Z);
            SetPlane segPlane = new SetPlane(TSModel);
            Vector segDir = new Vector(segEnd - segStart);
            // The segment's system has X along the segment and Y as the plan perpendicular (dy,
            // -dx, 0); the Z of the moved points is changed in that system.
            CoordinateSystem segCs = new CoordinateSystem(segStart, segDir, new Vector(segDir.Y, -segDir.X, 0d));
            segPlane.Add(new Point[] { segStart, segEnd, movedStart, movedEnd, reference });
            segPlane.Begin(segCs);
            // The side is chosen once: the one whose offset line is farther from the reference
            // point. Every later call moves the same way by plateDepth.
            if (!sideSet)
            {
                sideSet = true;
                // The side is chosen by comparing the reference point's distance to the segment
                // moved by -plateDepth and by +plateDepth, and the farther one wins. A reference
                // at local Z 100 with a depth of 200 is 300 from the first and 100 from the
                // second, so Down is chosen.
                if (Distance.PointToLineSegment(reference, new LineSegment(new Point(movedStart.X, movedStart.Y, movedStart.Z - plateDepth), new Point(movedEnd.X, movedEnd.Y, movedEnd.Z - plateDepth))) > Distance.PointToLineSegment(reference, new LineSegment(new Point(movedStart.X, movedStart.Y, movedStart.Z + plateDepth), new Point(movedEnd.X, movedEnd.Y, movedEnd.Z + plateDepth))))
                    side = OffsetSide.Down;
                else
                    side = OffsetSide.Up;
            }
            if (side == OffsetSide.Down)
            {
                movedStart.Z -= plateDepth;
                movedEnd.Z -= plateDepth;
            }
            else
            {
                movedStart.Z += plateDepth;
                movedEnd.Z += plateDepth;
            }
            // End brings the moved copies back to the previous system before they are returned as
            // start and end.
            segPlane.End();
            result.Add(movedStart);
            result.Add(movedEnd);
            return result;
        }
        /// <summary>
        /// Longest of the unit directions from the segment ends to the point
        /// </summary>
        private Vector GetLongestDirection(Point point, LineSegment segment)
        {
            // One unit vector from each segment end toward the point; the list stays empty when
            // the point or the segment is null.
            List<Vector> directions = new List<Vector>();
            if (point != null)
            {
                if (segment != null)
                {
                    List<Point> ends = new List<Point>();
                    ends.Add(segment.Point1);
                    ends.Add(segment.Point2);
                    foreach (Point end in ends)
                    {
                        double scale = 1d;
                        directions.Add(new Vector(point - end).GetNormal() * scale);
                    }
                }
            }
            // Both vectors have unit length, so the descending sort by length, which is stable,
            // keeps the first end's direction unless rounding separates the two.
            directions = directions.OrderByDescending(direction => direction.GetLength()).ToList();
            return directions.First();
        }
        /// <summary>
        /// Intersects the plate with the line just above its bottom
        /// </summary>
        private ArrayList IntersectPlateAlongLine(Point lineStart, Point lineEnd, ContourPlate plate)
        {
            ArrayList result = new ArrayList();
            if (plate != null)
            {
                // The line is set 0.26 above the lowest point of the plate solid, so it passes
                // just inside the bottom of the plate.
                double lift = 0.26;
                Solid solid = plate.GetSolid();
                Point start = new Point(lineStart.X, lineStart.Y, solid.MinimumPoint.Z + lift);
                Point end = new Point(lineEnd.X, lineEnd.Y, solid.MinimumPoint.Z + lift);
                SetPlane linePlane = new SetPlane(TSModel);
                Line line = new Line(start, end);
                // The line system has X along the line and Y up; the solid is read again after
                // Begin, so it is in the same system as the line ends.
                CoordinateSystem lineCs = new CoordinateSystem(start, line.Direction, new Vector(0d, 0d, 1d));
                linePlane.Add(new Point[] { start, end });
                linePlane.Begin(lineCs);
                Solid currentSolid = plate.GetSolid();
                result = currentSolid.Intersect(start, end);
                // An empty or null result is tried again with the line shifted sideways.
                if (!(result != null && result.Count != 0))
                    result = IntersectWithOffset(start, end, currentSolid);
                // The crossing points are added before End, so they come back in the previous
                // system along with the line ends.
                linePlane.Add(result);
                linePlane.End();
            }
            return result;
        }
        /// <summary>
        /// Intersects the solid with the line moved sideways, then moves the points back
        /// </summary>
        private ArrayList IntersectWithOffset(Point lineStart, Point lineEnd, Solid solid)
        {
            ArrayList result = new ArrayList();
            // The shift is the unit direction from a line end to the centre of the solid's
            // bounding box, with its X part cleared, so it moves the line only across its own
            // direction and by less than one unit.
            Point center = new Point((solid.MinimumPoint.X + solid.MaximumPoint.X) * 0.5, (solid.MinimumPoint.Y + solid.MaximumPoint.Y) * 0.5, (solid.MinimumPoint.Z + solid.MaximumPoint.Z) * 0.5);
            Vector offset = GetLongestDirection(center, new LineSegment(lineStart, lineEnd));
            offset.X = 0d;
            result = solid.Intersect(lineStart + offset, lineEnd + offset);
            // Each hit is moved back by the same shift, so the points lie on the unshifted line.
            for (int i = 0; i < result.Count; i++)
            {
                Point point = result[i] as Point;
                if (point != null)
                {
                    point = point - offset;
                    result[i] = point;
                }
            }
            return result;
        }
        /// <summary>
        /// Crossing points of each step line with the landing plate
        /// </summary>
        private ArrayList GetCrossingPoints(ArrayList lines)
        {
            ArrayList crossing = new ArrayList();
            ArrayList result = new ArrayList();
            // Each line either gives two crossings near the plate bottom or goes through a wider
            // search at mid-height; an exception drops the line without adding anything for it.
            foreach (ArrayList line in lines)
            {
                try
                {
                    ArrayList intersection = IntersectPlateAlongLine(line[0] as Point, line[1] as Point, MPlate);
                    // Exactly two crossing points are taken as they are.
                    if (intersection.Count == 2)
                        result.Add(intersection);
                    else
                    {
                        // Fallback: the line is moved to the middle height of the plate solid and,
                        // in the line's own system, stretched to 10 beyond the solid's X range as
                        // read there, so it spans the whole plate.
                        double minZ = MPlate.GetSolid().MinimumPoint.Z;
                        double maxZ = MPlate.GetSolid().MaximumPoint.Z;
                        double midZ = (minZ + maxZ) * 0.5;
                        Point start = new Point((line[0] as Point).X, (line[0] as Point).Y, midZ);
                        Point end = new Point((line[1] as Point).X, (line[1] as Point).Y, midZ);
                        Point baseStart = new Point((line[0] as Point).X, (line[0] as Point).Y, minZ);
                        Point baseEnd = new Point((line[1] as Point).X, (line[1] as Point).Y, minZ);
                        SetPlane linePlane = new SetPlane(TSModel);
                        Line baseLine = new Line(baseStart, baseEnd);
                        CoordinateSystem lineCs = new CoordinateSystem(baseStart, baseLine.Direction, new Vector(0d, 0d, 1d));
                        linePlane.Add(new Point[] { start, end, baseStart, baseEnd });
                        linePlane.Begin(lineCs);
                        start.X = MPlate.GetSolid().MinimumPoint.X - 10d;
                        end.X = MPlate.GetSolid().MaximumPoint.X + 10d;
                        linePlane.End();
                        crossing = new ArrayList();
                        intersection = MPlate.GetSolid().Intersect(start, end);
                        // Hits closer than 2 to an earlier hit are removed, and j is stepped back
                        // so the entry that moves into its place is checked too; hits at X 0, 1
                        // and 500 leave 0 and 500.
                        for (int i = 0; i < intersection.Count; i++)
                        {
                            Point point = intersection[i] as Point;
                            for (int j = i + 1; j < intersection.Count; j++)
                            {
                                if (cs_net_lib.Compare.LT(Distance.PointToPoint(point, intersection[j] as Point), 2d))
                                    intersection.RemoveAt(j--);
                            }
                        }
                        linePlane.Add(intersection);
                        linePlane.Begin(lineCs);
                        // At most one hit on each side of the X threshold forms the crossing pair,
                        // each being the one nearest the reference point; the first comes from the
                        // lower side.
                        Point middle = new Point((baseEnd.X - baseStart.X) / 2d, (baseEnd.Y - baseStart.Y) / 2d);
                        double nearest = Distance.PointToPoint(MPlate.GetSolid().MaximumPoint, MPlate.GetSolid().MinimumPoint) * 2d;
                        int index = -1;
                        for (int i = 0; i < intersection.Count; i++)
                        {
                            if (Distance.PointToPoint(intersection[i] as Point, middle) < nearest && cs_net_lib.Compare.LE((intersection[i] as Point).X, (baseEnd.X - baseStart.X) / 2d))
                            {
                                nearest = Distance.PointToPoint(intersection[i] as Point, middle);
                                index = i;
                            }
                        }
                        if (intersection.Count > 0 && index >= 0)
                        {
                            crossing.Add(intersection[index]);
                            intersection.RemoveAt(index);
                        }
                        nearest = Distance.PointToPoint(MPlate.GetSolid().MaximumPoint, MPlate.GetSolid().MinimumPoint) * 2d;
                        index = -1;
                        for (int i = 0; i < intersection.Count; i++)
                        {
                            if (Distance.PointToPoint(intersection[i] as Point, middle) < nearest && cs_net_lib.Compare.GT((intersection[i] as Point).X, (baseEnd.X - baseStart.X) / 2d))
                            {
                                nearest = Distance.PointToPoint(intersection[i] as Point, middle);
                                index = i;
                            }
                        }
                        if (intersection.Count > 0 && index >= 0)
                            crossing.Add(intersection[index]);
                        linePlane.End();
                        linePlane.Add(result);
                        linePlane.Begin(lineCs);
                        // A pair already held by an earlier result is not added again. A crossing
                        // with fewer than two points is always added, and an empty one later stops
                        // BuildStairs from making steps.
                        bool isNew = true;
                        if (crossing != null && crossing.Count > 1)
                        {
                            for (int i = 0; i < result.Count; i++)
                            {
                                ArrayList existing = result[i] as ArrayList;
                                if (existing.Contains(crossing[0] as Point) && existing.Contains(crossing[1] as Point))
                                    isNew = false;
                            }
                        }
                        if (isNew)
                            result.Add(crossing);
                        linePlane.End();
                        crossing = new ArrayList();
                    }
                }
                catch (Exception)
                {
                }
            }
            return result;
        }
        /// <summary>
        /// Sets the level of every step line, starting at the bottom level
        /// </summary>
        private ArrayList SetStepLevels(ArrayList lines)
        {
            ArrayList result = new ArrayList();
            // Every point of every line is replaced in place by a new point at the line's level,
            // so the caller's lists change too. With sPlatZ 0, firstStepOff 20, a first height of
            // 150 and a step height of 180, the first three lines get 20, 170 and 350; the line
            // after index Count - 3 gets the last height instead when that is not negative.
            double level = sPlatZ + firstStepOff;
            for (int i = 0; i < lines.Count; i++)
            {
                ArrayList points = lines[i] as ArrayList;
                for (int j = 0; j < points.Count; j++)
                    points[j] = new Point((points[j] as Point).X, (points[j] as Point).Y, level);
                result.Add(points);
                if (i == 0 && TSData.firstStepBoxValue >= 0d)
                    level += TSData.firstStepBoxValue;
                else if (i == lines.Count - 3 && TSData.lastStepBoxValue >= 0d)
                    level += TSData.lastStepBoxValue;
                else
                    level += stepHeight;
            }
            return result;
        }
        /// <summary>
        /// Builds the underside edge segments of one side of the stairs
        /// </summary>
        private ArrayList BuildEdgeSegments(ArrayList stepLines, int side, ref ArrayList points)
        {
            // gotHute is reset for each side, so the first corner of each side is found by the
            // first-edge neighbour rule.
            gotHute = true;
            ArrayList current = new ArrayList();
            ArrayList result = new ArrayList();
            LineSegment lastSegment = new LineSegment();
            Line refLine = new Line();
            Point start = new Point();
            Point end = new Point();
            int lineCount = stepLines.Count;
            for (int i = 0; i < stepLines.Count - 1; i++)
            {
                int depth = -1;
                // Each pass traces from the side's point on line i toward its point on line i + 1,
                // at line i's level; the first start is plateDepth below the first line's point,
                // and refLine is the first run's plan direction.
                end = new Point(((stepLines[i + 1] as ArrayList)[side] as Point).X, ((stepLines[i + 1] as ArrayList)[side] as Point).Y, ((stepLines[i] as ArrayList)[side] as Point).Z);
                if (i == 0)
                {
                    start = new Point(((stepLines[i] as ArrayList)[side] as Point).X, ((stepLines[i] as ArrayList)[side] as Point).Y, ((stepLines[i] as ArrayList)[side] as Point).Z - plateDepth);
                    refLine = new Line(new Point(start.X, start.Y), new Point(end.X, end.Y));
                }
                // TraceEdge moves start and end on by reference, closes runs into result and takes
                // corners from the shared pool.
                TraceEdge(stepLines, ref points, side, ref start, ref end, i, ref result, ref depth, lineCount, ref current, ref refLine, ref lastSegment);
            }
            return result;
        }
        /// <summary>
        /// Index of the first point near the given one, or -1
        /// </summary>
        private int FindNearPointIndex(Point point, ArrayList points)
        {
            // A match is a Euclidean plan distance below 2, and the first match wins.
            int index = -1;
            for (int i = 0; i < points.Count; i++)
            {
                Point candidate = new Point((points[i] as Point).X, (points[i] as Point).Y);
                if (cs_net_lib.Compare.LT(Distance.PointToPoint(new Point(point.X, point.Y), candidate), 2d))
                {
                    index = i;
                    break;
                }
            }
            return index;
        }
        /// <summary>
        /// Removes the points near the given ones from the list
        /// </summary>
        private void RemovePoints(ref ArrayList points, params Point[] removed)
        {
            // Each given point removes at most one near entry, the first one found; points with no
            // match are ignored.
            if (removed.Length == 0)
                return;
            Point[] toRemove = removed;
            for (int i = 0; i < toRemove.Length; i++)
            {
                Point point = toRemove[i];
                int index = FindNearPointIndex(point, points);
                if (index >= 0)
                    points.RemoveAt(index);
            }
        }
        /// <summary>
        /// Follows the plate edges from one step line to the next and collects the edge segments
        /// </summary>
        private void TraceEdge(ArrayList stepLines, ref ArrayList points, int side, ref Point start, ref Point end, int index, ref ArrayList result, ref int depth, int lineCount, ref ArrayList current, ref Line refLine, ref LineSegment lastSegment)
        {
            // The start and end are taken out of the corner pool so they cannot be chosen as
            // turning corners later.
            RemovePoints(ref points, new Point[] { start, end });
            int segmentIndex = -1;
            // Straight case: a plate edge holding both start and end means no corner lies between
            // them.
            for (int i = 0; i < plateEdges.Count; i++)
            {
                if (cs_net_lib.Compare.LT(Distance.PointToLineSegment(new Point(start.X, start.Y), plateEdges[i] as LineSegment), 2d)
                    && cs_net_lib.Compare.LT(Distance.PointToLineSegment(new Point(end.X, end.Y), plateEdges[i] as LineSegment), 2d))
                {
                    segmentIndex = i;
                    break;
                }
            }
            if (segmentIndex >= 0)
            {
                // When the end leaves the current run's direction, the run is closed into result
                // and a new direction starts at this start.
                if (!cs_net_lib.Compare.LT(Distance.PointToLine(new Point(end.X, end.Y), refLine), 2d))
                {
                    refLine = new Line(new Point(start.X, start.Y), new Point(end.X, end.Y));
                    result.Add(current.Clone());
                    current.Clear();
                }
                Point next = new Point();
                // A segment longer than 2 is offset by plateDepth, with line i's side point raised
                // to line i + 1's level as reference, and added to the run; the run is closed
                // after the last pair. The next start is the unshifted end.
                if (cs_net_lib.Compare.GT(Distance.PointToPoint(start, end), 2d))
                {
                    ArrayList offsetPoints = OffsetSegment(start, end, new Point(((stepLines[index] as ArrayList)[side] as Point).X, ((stepLines[index] as ArrayList)[side] as Point).Y, ((stepLines[index + 1] as ArrayList)[side] as Point).Z), ref offsetSideSet, ref offsetSide);
                    next = end;
                    start = offsetPoints[0] as Point;
                    end = offsetPoints[1] as Point;
                    LineSegment segment = new LineSegment(start, end);
                    lastSegment = segment;
                    current.Add(segment);
                    if (index == lineCount - 2)
                    {
                        result.Add(current.Clone());
                        current.Clear();
                    }
                }
                else
                    next = end;
                start = next;
                return;
            }
            // Corner case: the base for the search is the last segment of the current run or, when
            // the run is empty, the last segment widened to the plate edge that holds both its
            // ends.
            double nearest = double.MaxValue;
            int pointIndex = -1;
            Point segStart = new Point();
            Point segEnd = new Point();
            if (current.Count > 0)
            {
                segStart = new Point((current[current.Count - 1] as LineSegment).Point1.X, (current[current.Count - 1] as LineSegment).Point1.Y);
                segEnd = new Point((current[current.Count - 1] as LineSegment).Point2.X, (current[current.Count - 1] as LineSegment).Point2.Y);
            }
            else
            {
                segStart = new Point(lastSegment.Point1.X, lastSegment.Point1.Y);
                segEnd = new Point(lastSegment.Point2.X, lastSegment.Point2.Y);
                for (int i = 0; i < plateEdges.Count; i++)
                {
                    LineSegment plateSegment = plateEdges[i] as LineSegment;
                    if (cs_net_lib.Compare.LT(Distance.PointToLineSegment(segEnd, plateSegment), 2d) && cs_net_lib.Compare.LT(Distance.PointToLineSegment(segStart, plateSegment), 2d))
                    {
                        segStart = plateSegment.Point1;
                        segEnd = plateSegment.Point2;
                        break;
                    }
                }
            }
            // After the first corner, or on any later pair, the pool point nearest the base end
            // that lies within 2 of the base line is taken.
            if (index > 0 || !gotHute)
            {
                for (int i = 0; i < points.Count; i++)
                {
                    Point candidate = points[i] as Point;
                    if (Distance.PointToPoint(candidate, new Point(segEnd.X, segEnd.Y)) < nearest
                        && cs_net_lib.Compare.LT(Distance.PointToLine(candidate, new Line(new Point(segStart.X, segStart.Y, candidate.Z), new Point(segEnd.X, segEnd.Y, candidate.Z))), 2d))
                    {
                        nearest = Distance.PointToPoint(candidate, new Point(segEnd.X, segEnd.Y));
                        pointIndex = i;
                    }
                }
                // With no such point, a plate edge through start with one end on the base line and
                // the other off it gives that other end as the corner; the edge lying closest to
                // the trace end wins, and the corner is then looked up in the pool.
                if (pointIndex == -1)
                {
                    Point plateCorner = new Point();
                    double best = double.MaxValue;
                    for (int i = 0; i < plateEdges.Count; i++)
                    {
                        LineSegment plateSegment = plateEdges[i] as LineSegment;
                        Line guide = new Line(new Point(segStart.X, segStart.Y), new Point(segEnd.X, segEnd.Y));
                        LineSegment flatSegment = new LineSegment(new Point(plateSegment.Point1.X, plateSegment.Point1.Y), new Point(plateSegment.Point2.X, plateSegment.Point2.Y));
                        double startDist = Distance.PointToLineSegment(new Point(start.X, start.Y), flatSegment);
                        double endDist = Distance.PointToLineSegment(new Point(end.X, end.Y), flatSegment);
                        if (startDist < dyTemp)
                            dyTemp = startDist;
                        double point1Dist = Distance.PointToLine(new Point(plateSegment.Point1.X, plateSegment.Point1.Y), guide);
                        double point2Dist = Distance.PointToLine(new Point(plateSegment.Point2.X, plateSegment.Point2.Y), guide);
                        if (cs_net_lib.Compare.LT(startDist, 2d) && cs_net_lib.Compare.LT(point1Dist, 2d) && cs_net_lib.Compare.GE(point2Dist, 2d))
                        {
                            if (cs_net_lib.Compare.LT(endDist, best))
                            {
                                best = endDist;
                                plateCorner = plateSegment.Point2;
                            }
                        }
                        else if (cs_net_lib.Compare.LT(startDist, 2d) && cs_net_lib.Compare.GE(point1Dist, 2d) && cs_net_lib.Compare.LT(point2Dist, 2d) && cs_net_lib.Compare.LT(endDist, best))
                        {
                            best = endDist;
                            plateCorner = plateSegment.Point1;
                        }
                    }
                    pointIndex = FindPointIndex(points, plateCorner);
                }
            }
            // For the first corner of a side on the first pair, the pool point lying on the plate
            // edge through start, other than the first edge, is taken; the last such point wins.
            if (index == 0 && gotHute)
            {
                ArrayList remaining = new ArrayList();
                LineSegment adjacent = new LineSegment();
                remaining.AddRange(plateEdges);
                int found = FindSegment(new LineSegment(firstEdgeStart, firstEdgeEnd), remaining);
                if (found >= 0)
                    remaining.RemoveAt(found);
                found = FindSegment(new LineSegment(start, start), remaining);
                if (found >= 0)
                    adjacent = remaining[found] as LineSegment;
                for (int i = 0; i < points.Count; i++)
                {
                    if (cs_net_lib.Compare.LT(Distance.PointToLineSegment(new Point((points[i] as Point).X, (points[i] as Point).Y, adjacent.Point1.Z), adjacent), 2d)
                        || cs_net_lib.Compare.LT(Distance.PointToLineSegment(new Point((points[i] as Point).X, (points[i] as Point).Y, adjacent.Point2.Z), adjacent), 2d))
                        pointIndex = i;
                }
            }
            // The chosen pool point becomes the corner, at line i's level, and leaves the pool.
            Point corner = new Point();
            try
            {
                corner = new Point((points[pointIndex] as Point).X, (points[pointIndex] as Point).Y, ((stepLines[index] as ArrayList)[side] as Point).Z);
                points.RemoveAt(pointIndex);
            }
            catch (Exception)
            {
            }
            // The segment from start to the corner is offset and closes the current run; the trace
            // then restarts from the corner toward line i + 1's point.
            end = corner;
            lastSegment = new LineSegment(new Point(start), new Point(end));
            ArrayList offsetEnds = OffsetSegment(start, end, (stepLines[index] as ArrayList)[side] as Point, ref offsetSideSet, ref offsetSide);
            start = offsetEnds[0] as Point;
            end = offsetEnds[1] as Point;
            current.Add(new LineSegment(start, end));
            gotHute = false;
            end = new Point(((stepLines[index + 1] as ArrayList)[side] as Point).X, ((stepLines[index + 1] as ArrayList)[side] as Point).Y, ((stepLines[index] as ArrayList)[side] as Point).Z);
            start = new Point(corner.X, corner.Y, corner.Z);
            result.Add(current.Clone());
            current.Clear();
            refLine = new Line(new Point(start.X, start.Y), new Point(end.X, end.Y));
            // depth counts the corners turned on this pair; the recursion stops once it reaches
            // the number of plate edges, so one pair turns at most that many corners.
            depth = depth + 1;
            if (depth < plateEdges.Count)
                TraceEdge(stepLines, ref points, side, ref start, ref end, index, ref result, ref depth, lineCount, ref current, ref refLine, ref lastSegment);
        }
        /// <summary>
        /// Index of the first point that matches the given one in plan, or -1
        /// </summary>
        private int FindPointIndex(ArrayList points, Point point)
        {
            // Unlike FindNearPointIndex, this tests X and Y separately, a square of side 4 rather
            // than a circle: a point off by 1.5 in both X and Y matches here, although its plan
            // distance is about 2.12.
            int index = -1;
            for (int i = 0; i < points.Count; i++)
            {
                if (cs_net_lib.Compare.LT(Math.Abs((points[i] as Point).X - point.X), 2d) && cs_net_lib.Compare.LT(Math.Abs((points[i] as Point).Y - point.Y), 2d))
                {
                    index = i;
                    break;
                }
            }
            return index;
        }
        /// <summary>
        /// Part position prefix from the advanced options of the material type
        /// </summary>
        private string GetPartPrefix(MaterialItem material)
        {
            // For concrete or steel, a set advanced option gets a suffix from the string table,
            // and an empty one is replaced by a fixed string-table value; any other material gets
            // the suffix string alone.
            string prefix = string.Empty;
            if (material.Type == MaterialItem.MaterialItemTypeEnum.MATERIAL_CONCRETE)
            {
                TeklaStructuresSettings.GetAdvancedOption(StringResolver.LookupString(23), ref prefix);
                if (prefix == string.Empty)
                    prefix = StringResolver.LookupString(1001);
                else
                    prefix += StringResolver.LookupString(995);
            }
            else if (material.Type == MaterialItem.MaterialItemTypeEnum.MATERIAL_STEEL)
            {
                TeklaStructuresSettings.GetAdvancedOption(StringResolver.LookupString(997), ref prefix);
                if (prefix == string.Empty)
                    prefix = StringResolver.LookupString(964);
                else
                    prefix += StringResolver.LookupString(995);
            }
            else
                prefix = StringResolver.LookupString(995);
            return prefix;
        }
        /// <summary>
        /// Part position start number from the advanced options of the material type
        /// </summary>
        private int GetPartStartNumber(MaterialItem material)
        {
            // Starts at 1. Only concrete and steel read an advanced option, and a value that does
            // not convert to an int falls back to 1.
            int startNumber = 1;
            string value = string.Empty;
            if (material.Type == MaterialItem.MaterialItemTypeEnum.MATERIAL_CONCRETE)
                TeklaStructuresSettings.GetAdvancedOption(StringResolver.LookupString(955), ref value);
            if (material.Type == MaterialItem.MaterialItemTypeEnum.MATERIAL_STEEL)
                TeklaStructuresSettings.GetAdvancedOption(StringResolver.LookupString(915), ref value);
            if (value != string.Empty)
            {
                try
                {
                    startNumber = Convert.ToInt32(value);
                }
                catch (Exception)
                {
                    startNumber = 1;
                }
            }
            return startNumber;
        }
        /// <summary>
        /// Sorts the points by their plan distance from the given point; the list is emptied
        /// </summary>
        private ArrayList SortByDistance(ArrayList points, Point from)
        {
            // A selection sort on plan distance: each pass moves the nearest remaining point to
            // the output, with ties keeping the earlier point, so the input list ends empty.
            Point origin = new Point(from.X, from.Y);
            ArrayList sorted = new ArrayList();
            int nearestIndex = 0;
            while (points.Count > 0)
            {
                double nearest = double.MaxValue;
                for (int i = 0; i < points.Count; i++)
                {
                    double distance = Distance.PointToPoint(origin, new Point((points[i] as Point).X, (points[i] as Point).Y));
                    if (distance < nearest)
                    {
                        nearest = distance;
                        nearestIndex = i;
                    }
                }
                sorted.Add(points[nearestIndex] as Point);
                points.RemoveAt(nearestIndex);
            }
            return sorted;
        }
        /// <summary>
        /// Sets the chamfer depth of the point from the cut plane or from the edge segments
        /// </summary>
        private void ApplyEdgeChamfer(ref ContourPoint point, ArrayList edges, GeometricPlane plane, LineSegment edge, GeometricPlane cutPlane, bool forceCutPlane)
        {
            Point crossing = new Point();
            // The cut plane is used when the point lies within 2 of the edge in plan and that edge
            // is longer than 2, or when the caller forces it; an unset edge has zero length and
            // never qualifies by itself.
            LineSegment flatEdge = new LineSegment(new Point(edge.Point1.X, edge.Point1.Y), new Point(edge.Point2.X, edge.Point2.Y));
            bool onEdge = cs_net_lib.Compare.LT(Distance.PointToLineSegment(new Point(point.X, point.Y), flatEdge), 2d);
            bool useCutPlane = onEdge ? edge.Length() > 2d : false;
            useCutPlane = useCutPlane | forceCutPlane;
            if (useCutPlane)
            {
                // With the cut plane, DZ2 becomes minus the vertical distance to it; when there is
                // no vertical projection, the crossing of the edge segments with the plane is used
                // instead.
                if (ProjectVertically(cutPlane, point) != null)
                {
                    crossing = ProjectVertically(cutPlane, point);
                    point.Chamfer.DZ2 = -Distance.PointToPoint(point, crossing);
                    return;
                }
                if (FindPlaneCrossing(edges, point, plane) != null)
                {
                    crossing = FindPlaneCrossing(edges, point, plane);
                    point.Chamfer.DZ2 = -Distance.PointToPoint(point, crossing);
                }
                return;
            }
            // Otherwise only the edge segments are tried. When nothing is found, DZ2 is left
            // unchanged, which lets ApplyLineChamfer or the corner fallback fill it.
            if (FindPlaneCrossing(edges, point, plane) != null)
            {
                crossing = FindPlaneCrossing(edges, point, plane);
                point.Chamfer.DZ2 = -Distance.PointToPoint(point, crossing);
            }
        }
        /// <summary>
        /// Adds the collected edge points that lie on the plate outline to the step
        /// </summary>
        private void AddEdgePoints(ref ContourPlate step, ArrayList edgePoints, ContourPoint stepCorner, Point cornerStart, Point stepEnd)
        {
            // A point is skipped when it equals the step corner or lies within 2 of the step's far
            // corner; the rest are added in the order given, but only when they lie on some plate
            // edge.
            foreach (ContourPoint edgePoint in edgePoints)
            {
                if (object.Equals(edgePoint, stepCorner))
                    continue;
                if (!cs_net_lib.Compare.GT(Distance.PointToPoint(edgePoint, stepEnd), 2d))
                    continue;
                int index = -1;
                for (int i = 0; i < plateEdges.Count; i++)
                {
                    if (cs_net_lib.Compare.LT(Distance.PointToLineSegment(new Point(edgePoint.X, edgePoint.Y), plateEdges[i] as LineSegment), 2d))
                        index = i;
                }
                if (index >= 0)
                    step.AddContourPoint(edgePoint);
            }
        }
        /// <summary>
        /// Crossings of the polyline with the two planes, or of the fallback segment with the second plane
        /// </summary>
        private ArrayList GetCutPoints(ArrayList polyline, GeometricPlane firstPlane, GeometricPlane secondPlane, Point fallbackStart, Point fallbackEnd)
        {
            // Each polyline segment adds its crossing with the first plane, then its crossing with
            // the second. If fewer than two crossings result, the fallback segment's crossing with
            // the second plane is added; any exception returns the crossings found so far.
            ArrayList cuts = new ArrayList();
            ArrayList segments = new ArrayList();
            try
            {
                for (int i = 0; i < polyline.Count - 1; i++)
                    segments.Add(new LineSegment(polyline[i] as Point, polyline[i + 1] as Point));
                foreach (LineSegment segment in segments)
                {
                    if (Intersection.LineSegmentToPlane(segment, firstPlane) != null)
                        cuts.Add(Intersection.LineSegmentToPlane(segment, firstPlane));
                    if (Intersection.LineSegmentToPlane(segment, secondPlane) != null)
                        cuts.Add(Intersection.LineSegmentToPlane(segment, secondPlane));
                }
                if (cuts.Count < 2 && Intersection.LineSegmentToPlane(new LineSegment(fallbackStart, fallbackEnd), secondPlane) != null)
                    cuts.Add(Intersection.LineSegmentToPlane(new LineSegment(fallbackStart, fallbackEnd), secondPlane));
            }
            catch (Exception)
            {
            }
            return cuts;
        }
        #endregion
        /// <summary>
        /// One step of the stairs
        /// </summary>
        public class StairStep
        {
            /// <summary>
            /// Every collection starts empty, Offset at 0, and the start and end points at the
            /// origin; only code inside the class can set the properties, but the lists themselves
            /// can still be filled.
            /// </summary>
            internal StairStep(ContourPlate plate, double elevation, StepPosition position, LineSegment primaryEdge, List<Point> outline, LineSegment secondaryEdge)
            {
                Plate = plate;
                Elevation = elevation;
                Position = position;
                PrimaryEdge = primaryEdge;
                Outline = outline;
                SecondaryEdge = secondaryEdge;
                OuterPoints = new List<Point>();
                InnerPoints = new List<Point>();
                LeftPoints = new List<Point>();
                RightPoints = new List<Point>();
                TopPoints = new List<Point>();
                BottomPoints = new List<Point>();
                ChamferPoints = new List<Point>();
                Contours = new List<List<Point>>();
                Offset = 0d;
                StartPoint = new Point();
                EndPoint = new Point();
            }
            internal ContourPlate Plate { get; private set; }
            internal double Elevation { get; private set; }
            internal double Offset { get; private set; }
            internal Point StartPoint { get; private set; }
            internal Point EndPoint { get; private set; }
            internal StepPosition Position { get; private set; }
            internal LineSegment PrimaryEdge { get; private set; }
            internal LineSegment SecondaryEdge { get; private set; }
            internal List<Point> Outline { get; private set; }
            internal List<Point> OuterPoints { get; private set; }
            internal List<Point> InnerPoints { get; private set; }
            internal List<Point> LeftPoints { get; private set; }
            internal List<Point> RightPoints { get; private set; }
            internal List<Point> TopPoints { get; private set; }
            internal List<Point> BottomPoints { get; private set; }
            internal List<Point> ChamferPoints { get; private set; }
            internal List<List<Point>> Contours { get; private set; }
            /// <summary>
            /// Place of a step in the run, given to the constructor.
            /// </summary>
            internal enum StepPosition
            {
                first,
                second,
                middle,
                top,
            }
        }
        /// <summary>
        /// Side to which the underside segments are moved
        /// </summary>
        private enum OffsetSide
        {
            /// <summary>
            /// In OffsetSegment, Down lowers and Up raises the moved points by plateDepth along Z
            /// of the segment's system.
            /// </summary>
            Down = 0,
            Up = 1,
        }
    }
}
