/*
 * Edits the floor-hole areas of a single room. Init gathers the holes whose interior lies in the
 * room, both the floor's own holes and those attached to stairs on the floor below, and keeps
 * copies so RecoverToOrgin can restore them. Selecting an area builds draggable vertices, segment
 * hit-lines and length labels from its layer. BeginDragPoint or BeginDragLine, then UpdateOnDrag
 * and EndDrag, move geometry inside a FloorHoleAreaChangeAction Begin/End pair. New areas are
 * drawn through a click state machine (BeginCreateArea, UpdateNewPoint, FinishCreatingStep,
 * OnFinishCreate) that snaps to room and hole points, clips shapes to the room and drops shapes
 * lying wholly inside an existing hole. Every method reads mCurrentRoom or the delegates stored by
 * Init, so Init must run before any editing or creation call.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using MinoLix.CPPOPERATIONLAYER;
using MinoLix.Draw2D;
using MinoLix.HSAction;
using MinoLix.GPCWrapper;
using MinoLix.Game.AreaOpe;
using MinoLix.Game.HouseManager;
using MinoLix.Game.Stair;
using MinoLix.Tool;
using MinoLix.Core;
using MinoLix.DescribeMgr;
using MinoLix.UIMgr;
using AOT;
using CreateMode = MinoLix.OM.OpVertexManager.CreateMode;
using DragMode = MinoLix.OM.OpVertexManager.DragMode;

namespace MinoLix.Game.FloorHoleOpe
{
    /// <summary>
    /// Singleton editor; shared by the static OnNotify callback, which reaches the instance through
    /// TSingleton.
    /// </summary>
    public class FloorHoleAreaOperation : TSingleton<FloorHoleAreaOperation>
    {
        /// <summary>
        /// Area whose layer is being edited; set by SelectArea and cleared by EndEdit, and most
        /// editing methods dereference it without a null check.
        /// </summary>
        public FloorHoleArea SelectedArea { get; private set; }
        /// <summary>
        /// The vertex being dragged; at most one of DraggingPoint and DraggingLine is non-null at a
        /// time.
        /// </summary>
        public CppOperationVertex DraggingPoint { get; private set; }
        public CppSegmentLine DraggingLine { get; private set; }
        /// <summary>
        /// Holes of the current room; order is kept because DeleteArea returns an index that
        /// RecoverArea inserts back at.
        /// </summary>
        public List<FloorHoleArea> FloorHoleAreas { get; private set; } = new List<FloorHoleArea>();
        /// <summary>
        /// Vertices of the selected layer, rebuilt by InitDraggablePoints; left empty when the
        /// layer is not valid.
        /// </summary>
        public List<CppOperationVertex> DraggablePoints { get; private set; } = new List<CppOperationVertex>();
        /// <summary>
        /// One hit-test line per segment of the selected layer, arcs included.
        /// </summary>
        public List<CppSegmentLine> DraggableLines { get; private set; } = new List<CppSegmentLine>();
        /// <summary>
        /// Length descriptors for the straight segments only; each one must be destroyed through
        /// DestroyDescribeSegment2Ds before the list is cleared.
        /// </summary>
        public List<DescribeSegment2D> DescribeSegment2Ds { get; private set; } = new List<DescribeSegment2D>();


        /// <summary>
        /// Click points of the shape being drawn: for polylines they are the consecutive vertices,
        /// for rectangles the two opposite corners, for circles the center and a rim point.
        /// </summary>
        Vector2 mFirstPoint = Vector2.zero;
        Vector2 mSecondPoint = Vector2.zero;
        Vector2 mThirdPoint = Vector2.zero;
        /// <summary>
        /// Polyline vertices already committed by clicks; also filled with the four rectangle
        /// corners just before that area is created.
        /// </summary>
        List<Vector2> mlstNewPoints = new List<Vector2>();
        /// <summary>
        /// Snap targets for AdsorbPoint: rebuilt by UpdateAdsorbPoints and extended with every
        /// committed click point while drawing.
        /// </summary>
        List<Vector2> mAdsorbPoints = new List<Vector2>();
        /// <summary>
        /// Copies of the holes made at Init; owned here until RecoverToOrgin hands them back to the
        /// floor or stair, otherwise deleted in Clear.
        /// </summary>
        List<FloorHoleArea> mFloorHoleAreaCopys = new List<FloorHoleArea>();

        public Vector2 NewFirstPoint => mFirstPoint;
        public Vector2 NewSecondPoint => mSecondPoint;
        public Vector2 NewThirdPoint => mThirdPoint;
        public List<Vector2> NewPoints => mlstNewPoints;

        /// <summary>
        /// Latches true once a test move succeeds during the current drag; EndDrag commits the
        /// change action only when it is set.
        /// </summary>
        public bool HasUpdateOnDrag { get; private set; } = false;

        /// <summary>
        /// Coordinate converters supplied by Init; meter-to-screen feeds the length views,
        /// screen-to-meter turns the mouse position into a new first point.
        /// </summary>
        DelScreenToMeter mScreenToMeter = null;
        DelMeterToScreen mMeterToScreen = null;

        Room mCurrentRoom = null;

        DragMode mDragMode = DragMode.None;
        CreateMode mCreateMode = CreateMode.None;

        /// <summary>
        /// Creation progress: First, Second and Third clicks; Third is reached only by polylines
        /// and by rectangles after a typed width.
        /// </summary>
        ClickMode mClickMode = ClickMode.First;
        /// <summary>
        /// Callback passed to BeginCreateArea; invoked each time a shape is finished or abandoned.
        /// </summary>
        System.Action mOnFinishCreate = null;

        /// <summary>
        /// Snap and minimum-move distance in the meter units of the positions, so 0.06 is 6 cm.
        /// </summary>
        public const float AnchorPointTolerance = 0.06f;

        /// <summary>
        /// Half width passed to every CppSegmentLine built in InitDraggableLines.
        /// </summary>
        const float mHalfDragLineWidth = 0.015f;
        /// <summary>
        /// Tolerance for point-in-room tests; also the extra slack in AdsorbPoint and the match
        /// distance for excluded points in UpdateAdsorbPoints.
        /// </summary>
        const float mPointInPolygonTolerance = 0.001f;

        /// <summary>
        /// Stores the room and converters, loads the room's holes and snapshots them;
        /// BackupFloorHoleAreas must follow InitAreas because it copies FloorHoleAreas.
        /// </summary>
        public void Init(Room room, DelScreenToMeter ScreenToMeter, DelMeterToScreen MeterToScreen)
        {
            mCurrentRoom = room;
            mScreenToMeter = ScreenToMeter;
            mMeterToScreen = MeterToScreen;

            // The floor index is needed because InitAreas also looks at stairs on the floor one
            // index lower.
            Floor floor = mCurrentRoom.GetOwner<Floor>();
            int floorIndex = TSingleton<House>.Instance().GetFloorIndex(floor);
            InitAreas(floorIndex, mCurrentRoom.FloorPolygon);

            BackupFloorHoleAreas();
        }

        /// <summary>
        /// Drops all editing state; copies still held are deleted because RecoverToOrgin was not
        /// called to hand them back.
        /// </summary>
        public void Clear()
        {
            SelectedArea = null;
            mCurrentRoom = null;

            DraggingPoint = null;
            DraggingLine = null;
            DraggablePoints.Clear();
            DraggableLines.Clear();
            FloorHoleAreas.Clear();
            DestroyDescribeSegment2Ds();

            for (int i = 0; i < mFloorHoleAreaCopys.Count; i++)
            {
                mFloorHoleAreaCopys[i].DeleteMe();
            }
            mFloorHoleAreaCopys.Clear();

            mAdsorbPoints.Clear();
        }

        /// <summary>
        /// Collects candidate holes from the floor at floorIndex and from stairs on the floor at
        /// floorIndex - 1, then keeps only those whose representative point lies in poly; missing
        /// floors are skipped by the null checks.
        /// </summary>
        public void InitAreas(int floorIndex, Polygon poly)
        {
            FloorHoleAreas.Clear();

            List<FloorHoleArea> allAeras = new List<FloorHoleArea>();
            Floor floor = TSingleton<House>.Instance().GetFloor(floorIndex);
            if (floor != null)
            {
                allAeras.AddRange(floor.GetFloorHoleAreas());
            }
            Floor downFloor = TSingleton<House>.Instance().GetFloor(floorIndex - 1);
            if (downFloor != null)
            {
                List<StairBase> stairBases = downFloor.GetStairBases();
                for (int i = 0; i < stairBases.Count; i++)
                {
                    FloorHoleArea area = stairBases[i].FloorHoleArea;
                    if (area != null)
                    {
                        allAeras.Add(area);
                    }
                }
            }

            for (int i = 0; i < allAeras.Count; i++)
            {
                FloorHoleArea area = allAeras[i];
                // Contour 0 of the hole polygon is taken as its outline.
                List<Vector2> points = area.GetPolygon().GetContourNotHole(0).ToList();
                // The center of a concave outline can fall outside it, while the center of its
                // largest convex piece stays inside that piece, so that center is used as the
                // hole's test point.
                Vector2[] maxConvexPoly = CGMath.GetPolygonMaxConvexPoly(points);
                Vector2 center = CGMath.GetCenterPoint(maxConvexPoly);
                if (poly.PointTest(center, mPointInPolygonTolerance, false))
                {
                    FloorHoleAreas.Add(area);
                }
            }
        }

        /// <summary>
        /// Builds a new FloorHoleArea from each current hole; these copies are what RecoverToOrgin
        /// restores.
        /// </summary>
        void BackupFloorHoleAreas()
        {
            mFloorHoleAreaCopys.Clear();
            for (int i = 0; i < FloorHoleAreas.Count; i++)
            {
                mFloorHoleAreaCopys.Add(new FloorHoleArea(FloorHoleAreas[i]));
            }
        }

        /// <summary>
        /// Reselecting the same area only resets the drag mode; a new area gets its draggable items
        /// rebuilt and OnNotify registered on its layer so layer events rebuild them again.
        /// </summary>
        public void SelectArea(FloorHoleArea area)
        {
            mDragMode = DragMode.None;
            if (SelectedArea != area)
            {
                SelectedArea = area;
                UpdateSelectedAreaDraggableItems();
                SelectedArea.Layer.AddObserverCallback(OnNotify);
            }
        }

        /// <summary>
        /// Lets outside code refresh the handles after a change, but only if the changed area is
        /// the one being edited.
        /// </summary>
        public void UpdateDraggableItems(FloorHoleArea area)
        {
            if (SelectedArea == area)
            {
                UpdateSelectedAreaDraggableItems();
            }
        }

        /// <summary>
        /// Opens a change action before any move so the drag can be undone as one step, and
        /// refreshes the snap targets from the current geometry.
        /// </summary>
        public void BeginDragPoint(CppOperationVertex point)
        {
            SelectedArea.Layer.ResetEventID();
            FloorHoleAreaChangeAction.Begin(SelectedArea);
            UpdateAdsorbPoints();
            HasUpdateOnDrag = false;
            mDragMode = DragMode.DragPoint;
            DraggingPoint = point;
            DraggingLine = null;
        }

        /// <summary>
        /// Arcs enter SelectCurve mode without opening a change action; UpdateOnDrag has no
        /// SelectCurve case, so pulling an arc moves nothing and EndDrag has nothing to commit.
        /// </summary>
        public void BeginDragLine(CppSegmentLine line)
        {
            if (line.Segment is CppCircleCurve)
            {
                mDragMode = DragMode.SelectCurve;
            }
            else
            {
                mDragMode = DragMode.DragLine;
                UpdateAdsorbPoints();
                SelectedArea.Layer.ResetEventID();
                FloorHoleAreaChangeAction.Begin(SelectedArea);
            }
            HasUpdateOnDrag = false;
            DraggingLine = line;
            DraggingPoint = null;
        }

        /// <summary>
        /// Tries control points on the perpendicular through the segment's midpoint, first on the
        /// positive-normal side at 5/5, 4/5 … 1/5 of tryLen, then on the other side from -5/5 to
        /// -1/5, and keeps the first arc whose sample points all lie in the room and which the
        /// layer accepts.
        /// </summary>
        public void TurnLineToCurve(CppSegmentLine line)
        {
            CppSegment segment = line.Segment;
            if (!(segment is CppCircleCurve))
            {
                Vector2 vStart = SelectedArea.Layer.GetSegmentStartPoint(segment);
                Vector2 vEnd = SelectedArea.Layer.GetSegmentEndPoint(segment);
                Vector2 vMedian = (vStart + vEnd) * 0.5f;
                Vector2 vNormal = CGMath.VectorNormal(vEnd - vStart);

                // Half the segment length; for a 2 m segment tryLen is 1, so the offsets tried are
                // 1.0, 0.8, 0.6, 0.4 and 0.2 of vNormal on each side.
                float tryLen = Vector2.Distance(vMedian, vStart);

                for (int i = 5; i > 0; i--)
                {
                    Vector2 vCtrl = vMedian + vNormal * tryLen * i * 0.2f;
                    int sidesNum = (int)CGMath.CalculateCircleCurveNumSides(vStart, vEnd, vCtrl);
                    // Each candidate gets its own change action so a refused conversion can be
                    // discarded without leaving a half-open action.
                    if (IsNewCurveValid(vStart, vEnd, vCtrl, sidesNum))
                    {
                        FloorHoleAreaChangeAction.Begin(SelectedArea);
                        bool result = SelectedArea.Layer.TurnSegment2CircleCurve(segment, vCtrl, sidesNum);
                        if (result)
                        {
                            EndTurnSegment();
                            return;
                        }
                        else
                        {
                            FloorHoleAreaChangeAction.Discard();
                        }
                    }
                }
                
                // Reached only when no positive-side candidate worked; mirrors the first loop with
                // negative offsets.
                for (int i = -5; i < 0; i++)
                {
                    Vector2 vCtrl = vMedian + vNormal * tryLen * i * 0.2f;
                    int sidesNum = (int)CGMath.CalculateCircleCurveNumSides(vStart, vEnd, vCtrl);
                    if (IsNewCurveValid(vStart, vEnd, vCtrl, sidesNum))
                    {
                        FloorHoleAreaChangeAction.Begin(SelectedArea);
                        bool result = SelectedArea.Layer.TurnSegment2CircleCurve(segment, vCtrl, sidesNum);
                        if (result)
                        {
                            EndTurnSegment();
                            break;
                        }
                        else
                        {
                            FloorHoleAreaChangeAction.Discard();
                        }
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Samples the proposed arc into sidesNum pieces and requires every sample point to be
        /// inside the room.
        /// </summary>
        bool IsNewCurveValid(Vector2 vStart, Vector2 vEnd, Vector2 vCtrl, int sidesNum)
        {
            CGMath.CirclePartPoints(vStart, vEnd, vCtrl, (uint)sidesNum, out List<Vector2> lstCirclePoints, out Vector2 vCenter);
            for (int i = 0; i < lstCirclePoints.Count; i++)
            {
                Vector2 vPoint = lstCirclePoints[i];
                if (!mCurrentRoom.IsPointInRoom(vPoint, mPointInPolygonTolerance, false))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Replaces an arc with the straight chord between its end vertices, unless a segment
        /// already joins those two vertices or the chord fails IsNewLineValid.
        /// </summary>
        public void TurnCurveToLine(CppSegmentLine line)
        {
            CppCircleCurve arc = line.Segment as CppCircleCurve;
            if (arc != null)
            {
                CppOperationVertex v1 = SelectedArea.Layer.GetSegmentStart(arc);
                CppOperationVertex v2 = SelectedArea.Layer.GetSegmentEnd(arc);
                CppSegment existLine = SelectedArea.Layer.GetSegment(v1, v2);
                if (existLine != null)
                {
                    return;
                }

                Vector2 vStart = v1.GetPoint();
                Vector2 vEnd = v2.GetPoint();

                if (!IsNewLineValid(vStart, vEnd))
                {
                    return;
                }

                // The layer is copied before the edit so it can be swapped back if deleting the
                // arc and adding the line leaves the layer invalid.
                CppOperationLayer copyOpLayer = new CppOperationLayer(SelectedArea.Layer);
                FloorHoleAreaChangeAction.Begin(SelectedArea);
                SelectedArea.Layer.DeleteSegment(arc);
                SelectedArea.Layer.AddLine(vStart, vEnd);
                if (SelectedArea.Layer.IsValid())
                {
                    EndTurnSegment();
                    copyOpLayer.Destory();
                    copyOpLayer = null;
                }
                else
                {
                    FloorHoleAreaChangeAction.Discard();
                    // The restored copy replaces the layer object, so the cached handles built
                    // from the old layer are dropped by ending the edit.
                    SelectedArea.Layer = copyOpLayer;
                    EndEdit();
                }

            }
        }

        /// <summary>
        /// A chord is accepted when both ends are in the room and it meets no edge of the room's
        /// inner contours; each contour is walked from its last point back to the first so the
        /// closing edge is tested too.
        /// </summary>
        bool IsNewLineValid(Vector2 vStart, Vector2 vEnd)
        {
            if (!mCurrentRoom.IsPointInRoom(vStart, mPointInPolygonTolerance, false))
            {
                return false;
            }

            if (!mCurrentRoom.IsPointInRoom(vEnd, mPointInPolygonTolerance, false))
            {
                return false;
            }

            List<List<Vector2>> innerContourPoints = mCurrentRoom.GetInnerContourPoints();
            for (int i = 0; i < innerContourPoints.Count; i++)
            {
                List<Vector2> points = innerContourPoints[i];
                Vector2 vLast = points[points.Count - 1];
                for (int j = 0; j < points.Count; j++)
                {
                    Vector2 vNext = points[j];
                    // Any result of 0 or more counts as contact, so touching an inner contour also
                    // rejects the line.
                    if(CGMath.SegmentsIntersection(vStart, vEnd, vLast, vNext, out _, out _, 0.0001f) >= 0)
                    {
                        return false;
                    }
                    vLast = vNext;
                }
            }
            return true;
        }

        /// <summary>
        /// Shared ending for arc, line and split edits: clears the drag mode, rebuilds handles from
        /// the changed layer, then commits the change action.
        /// </summary>
        void EndTurnSegment()
        {
            mDragMode = DragMode.None;
            UpdateSelectedAreaDraggableItems();
            FloorHoleAreaChangeAction.End();
        }

        public bool IsInDragState()
        {
            return mDragMode != DragMode.None;
        }

        /// <summary>
        /// Called for each pointer move during a drag; vMeterPos and the adsorb flags are both read
        /// and written so the caller can show the snapped cursor.
        /// </summary>
        public void UpdateOnDrag(ref Vector2 vMeterPos, ref bool bAdsorbX, ref bool bAdsorbY)
        {
            bool bDraggingSuccess = false;
            switch (mDragMode)
            {
                case DragMode.DragPoint:
                    {
                        // A control vertex shapes an arc: the cursor is projected onto the line
                        // through the chord's midpoint along vNormal and snaps to vCenter ±
                        // vNormal·half-length when the projection is within AnchorPointTolerance
                        // of either.
                        if (DraggingPoint.IsCtrlVertex())
                        {
                            CppCircleCurve curve = SelectedArea.Layer.GetCircleCurveByCtrlVertex(DraggingPoint);
                            Vector2 s = SelectedArea.Layer.GetSegmentStartPoint(curve);
                            Vector2 e = SelectedArea.Layer.GetSegmentEndPoint(curve);
                            Vector2 vCenter = (s + e) * 0.5f;
                            Vector2 vNormal = CGMath.VectorNormal(e - s);

                            float fHalfSegLen = Vector2.Distance(vCenter, s);
                            Vector2 vEndHalf = vNormal * fHalfSegLen;

                            Vector2 vStdPoint1 = vCenter + vEndHalf;
                            Vector2 vStdPoint2 = vCenter - vEndHalf;

                            Vector2 vProjPoint = CGMath.ProjectPointToLine(vCenter, vNormal, vMeterPos);
                            if (CGMath.IsZeroVector2(vProjPoint - vStdPoint1, AnchorPointTolerance))
                            {
                                // The cursor is replaced by the snap point itself, not by its
                                // projection.
                                vMeterPos = vStdPoint1;
                            }
                            else if (CGMath.IsZeroVector2(vProjPoint - vStdPoint2, AnchorPointTolerance))
                            {
                                vMeterPos = vStdPoint2;
                            }

                            // Positions outside the room are not tried, so bDraggingSuccess stays
                            // false and nothing is redrawn for them.
                            if (mCurrentRoom.IsPointInRoom(vMeterPos, mPointInPolygonTolerance, false))
                            {
                                int sidesNum = (int)CGMath.CalculateCircleCurveNumSides(s, e, vMeterPos);
                                bDraggingSuccess = SelectedArea.Layer.TestMoveCtrlPoint(DraggingPoint, vMeterPos, sidesNum);
                            }
                        }
                        else
                        {
                            // Ordinary vertices snap per axis to room and hole points before the
                            // move is tested.
                            AdsorbPoint(ref vMeterPos, ref bAdsorbX, ref bAdsorbY);

                            if (mCurrentRoom.IsPointInRoom(vMeterPos, mPointInPolygonTolerance, false))
                            {
                                bDraggingSuccess = SelectedArea.Layer.TestMovePoint(DraggingPoint, vMeterPos);
                                // If the moved vertex leaves the layer invalid, the drag ends at
                                // once, committing whatever succeeded so far.
                                if (!SelectedArea.Layer.IsVertexValid(DraggingPoint))
                                {
                                    HasUpdateOnDrag = HasUpdateOnDrag || bDraggingSuccess;
                                    EndDrag();
                                    return;
                                }
                            }
                        }
                    }
                    break;
                case DragMode.DragLine:
                    {
                        // A straight segment is moved only along its own normal, using the offset
                        // from GetDraggingSegmentMoveDir.
                        AdsorbPoint(ref vMeterPos, ref bAdsorbX, ref bAdsorbY);

                        if (mCurrentRoom.IsPointInRoom(vMeterPos, mPointInPolygonTolerance, false))
                        {
                            Vector2 vMoveDir = GetDraggingSegmentMoveDir(vMeterPos, out Vector2 vStdPos);
                            // Dead zone: until the first successful move, offsets shorter than
                            // AnchorPointTolerance are ignored; a 4 cm offset gives sqrMagnitude
                            // 0.0016, below 0.0036, so the segment stays and the snap flags are
                            // cleared.
                            if (!HasUpdateOnDrag && vMoveDir.sqrMagnitude < AnchorPointTolerance * AnchorPointTolerance)
                            {
                                bAdsorbX = bAdsorbY = false;
                                break;
                            }

                            // The reported cursor becomes the projected point, which lies on the
                            // normal line through the segment's midpoint.
                            vMeterPos = vStdPos;
                            bDraggingSuccess = SelectedArea.Layer.TestMoveSegment(DraggingLine.Segment, vMoveDir);
                        }
                    }
                    break;
            }

            // Once set during a drag, HasUpdateOnDrag stays true until EndDrag resets it.
            if (!HasUpdateOnDrag)
            {
                HasUpdateOnDrag = bDraggingSuccess;
            }

            // Hit polygons and length labels are refreshed only after something actually moved.
            if (HasUpdateOnDrag)
            {
                UpdateDraggableLinesPoly();
                UpdateSegDes();
            }
        }

        /// <summary>
        /// Projects vDestPos onto the line through the segment's midpoint along its normal and
        /// returns the offset from the midpoint; for segment (0,0)-(2,0) and target (1.7,0.5) the
        /// projection is (1,0.5) and the offset (0,0.5).
        /// </summary>
        Vector2 GetDraggingSegmentMoveDir(Vector2 vDestPos, out Vector2 vProjPos)
        {
            var seg = DraggingLine.Segment;
            var p1 = SelectedArea.Layer.GetSegmentStartPoint(seg);
            var p2 = SelectedArea.Layer.GetSegmentEndPoint(seg);
            var n = CGMath.VectorNormal((p2 - p1).normalized);
            Vector2 vSegCenter = (p1 + p2) * 0.5f;

            vProjPos = CGMath.ProjectPointToLine(vSegCenter, n, vDestPos);
            return vProjPos - vSegCenter;
        }

        /// <summary>
        /// Only a drag that moved something finishes the layer operation, rebuilds handles and
        /// closes the change action; the drag references and mode are cleared in every case.
        /// </summary>
        public void EndDrag()
        {
            if (HasUpdateOnDrag)
            {
                HasUpdateOnDrag = false;
                SelectedArea.Layer.OnFinishOperation();
                SelectedArea.Layer.ResetEventID();
                UpdateSelectedAreaDraggableItems();
                FloorHoleAreaChangeAction.End();
            }
            DraggingPoint = null;
            DraggingLine = null;
            mDragMode = DragMode.None;
        }

        /// <summary>
        /// The dragging references are cleared because the rebuilt lists replace the objects they
        /// pointed into.
        /// </summary>
        public void UpdateSelectedAreaDraggableItems()
        {
            if (SelectedArea != null)
            {
                DraggingPoint = null;
                DraggingLine = null;

                InitDraggableLines(SelectedArea);
                InitDraggablePoints(SelectedArea);
            }
        }

        /// <summary>
        /// Handles come straight from the layer's vertex array; an invalid layer leaves the list
        /// empty.
        /// </summary>
        public void InitDraggablePoints(FloorHoleArea area)
        {
            DraggablePoints.Clear();
            if (area.Layer.IsValid())
            {
                CppOperationVertex[] vertices = area.Layer.GetVertices();
                for (int i = 0; i < vertices.Length; i++)
                {
                    DraggablePoints.Add(vertices[i]);
                }
            }
        }

        /// <summary>
        /// Rebuilds one hit line per segment and one length label per straight segment; old labels
        /// are destroyed first so each segment has one label.
        /// </summary>
        public void InitDraggableLines(FloorHoleArea area)
        {
            DraggableLines.Clear();
            DestroyDescribeSegment2Ds();
            if (area.Layer.IsValid())
            {
                List<CppSegment> segments = area.Layer.GetSegments().ToList();
                for (int i = 0; i < segments.Count; i++)
                {
                    var segment = segments[i];
                    CppSegmentLine lineChecker = new CppSegmentLine(area.Layer, segment, mHalfDragLineWidth);
                    DraggableLines.Add(lineChecker);

                    if (!(segment is CppCircleCurve))
                    {
                        DescribeSegment2D describeSegment = new DescribeSegment2D(lineChecker, mMeterToScreen);
                        DescribeSegment2Ds.Add(describeSegment);
                        // The new label is positioned immediately rather than waiting for the next
                        // UpdateSegDes.
                        describeSegment.Update();
                    }
                }
            }
        }

        void DestroyDescribeSegment2Ds()
        {
            for (int i = 0; i < DescribeSegment2Ds.Count; i++)
            {
                DescribeSegment2Ds[i].Destroy();
            }
            DescribeSegment2Ds.Clear();
        }

        void UpdateDraggableLinesPoly()
        {
            for (int i = 0; i < DraggableLines.Count; i++)
            {
                DraggableLines[i].UpdatePoly();
            }
        }

        public void UpdateSegDes()
        {
            for (int i = 0; i < DescribeSegment2Ds.Count; i++)
            {
                DescribeSegment2Ds[i].Update();
            }
        }

        /// <summary>
        /// Detaches OnNotify from the layer before forgetting the selection, then clears every
        /// handle, label and snap target; creation mode is left untouched.
        /// </summary>
        public void EndEdit()
        {
            if (SelectedArea != null)
            {
                if (SelectedArea.Layer != null)
                {
                    SelectedArea.Layer.ClearObserverCallback();
                }
                SelectedArea = null;
            }
            DraggingPoint = null;
            DraggingLine = null;
            DraggableLines.Clear();
            DraggablePoints.Clear();
            DestroyDescribeSegment2Ds();
            mDragMode = DragMode.None;
            mAdsorbPoints.Clear();
        }

        /// <summary>
        /// Splits the segment nearest vPoint at the closest point on it, as one change action;
        /// nothing happens when no segment is within AnchorPointTolerance.
        /// </summary>
        public void SplitSegmentWithPoint(Vector2 vPoint)
        {
            CppSegment segment = SelectedArea.Layer.GetClosestSegment(vPoint, AnchorPointTolerance, out Vector2 vSplitPoint);
            if(segment != null)
            {
                FloorHoleAreaChangeAction.Begin(SelectedArea);
                SelectedArea.Layer.SplitSegmentWithPoint(segment, vSplitPoint);
                EndTurnSegment();
            }
        }

        /// <summary>
        /// Starts drawing a shape of the given mode: snap targets are rebuilt from the room and
        /// existing holes, and the first click is expected next.
        /// </summary>
        public void BeginCreateArea(CreateMode mode, System.Action onFinishCreate)
        {
            UpdateAdsorbPoints();
            mCreateMode = mode;
            mClickMode = ClickMode.First;
            mlstNewPoints.Clear();
            mOnFinishCreate = onFinishCreate;
        }

        public bool IsInNewState()
        {
            return mCreateMode != CreateMode.None;
        }

        public CreateMode GetCreateMode()
        {
            return mCreateMode;
        }

        public ClickMode GetClickMode()
        {
            return mClickMode;
        }

        /// <summary>
        /// Called on pointer moves while drawing; snaps the cursor and stores it as the preview for
        /// the current click.
        /// </summary>
        public void UpdateNewPoint(ref Vector2 vMeterPos, ref bool bAdsorbX, ref bool bAdsorbY)
        {
            switch (mCreateMode)
            {
                case CreateMode.NewLine:
                    {
                        AdsorbPoint(ref vMeterPos, ref bAdsorbX, ref bAdsorbY);
                        UpdateNewLinePoint(vMeterPos);
                    }
                    break;
                case CreateMode.NewRect:
                    {
                        AdsorbPoint(ref vMeterPos, ref bAdsorbX, ref bAdsorbY);
                        UpdateNewRectPoint(vMeterPos);
                    }
                    break;
                case CreateMode.NewCircle:
                    {
                        if (mClickMode == ClickMode.First)
                        {
                            AdsorbPoint(ref vMeterPos, ref bAdsorbX, ref bAdsorbY);
                        }
                        else if (mClickMode == ClickMode.Second)
                        {
                            // The circle's rim point first snaps to the center's vertical or
                            // horizontal line, then to the room outline; the second snap overrides
                            // the first when both apply.
                            AdsorbNewCircleCenterPoint(ref vMeterPos, ref bAdsorbX, ref bAdsorbY);
                            AdsorbCirclePointToRoomPoly(ref vMeterPos, ref bAdsorbX, ref bAdsorbY);
                        }

                        UpdateNewCirclePoint(vMeterPos);
                    }
                    break;
            }
        }

        /// <summary>
        /// At the first click the second point copies the first so the preview leg has zero length;
        /// later clicks update the live end of the current leg and its length input.
        /// </summary>
        void UpdateNewLinePoint(Vector2 vMeterPos)
        {
            if (mClickMode == ClickMode.First)
            {
                mFirstPoint = vMeterPos;
                mSecondPoint = mFirstPoint;
            }
            else if (mClickMode == ClickMode.Second)
            {
                mSecondPoint = vMeterPos;
                SetLengthInputViewVector(mFirstPoint, mSecondPoint);
            }
            else if (mClickMode == ClickMode.Third)
            {
                mThirdPoint = vMeterPos;
                SetLengthInputViewVector(mSecondPoint, mThirdPoint);
            }
        }

        /// <summary>
        /// In the third stage only y follows the pointer, because the width was already fixed by a
        /// typed length in OnSetLengthInput.
        /// </summary>
        void UpdateNewRectPoint(Vector2 vMeterPos)
        {
            if (mClickMode == ClickMode.First)
            {
                mFirstPoint = vMeterPos;
            }
            else if (mClickMode == ClickMode.Second)
            {
                mSecondPoint = vMeterPos;
                SetLengthViewVectorFirst();
            }
            else if (mClickMode == ClickMode.Third)
            {
                mSecondPoint.y = vMeterPos.y;
                SetLengthViewVectorSecond();
            }
        }

        void UpdateNewCirclePoint(Vector2 vMeterPos)
        {
            if (mClickMode == ClickMode.First)
            {
                mFirstPoint = vMeterPos;
            }
            else if (mClickMode == ClickMode.Second)
            {
                mSecondPoint = vMeterPos;
                SetLengthInputViewVector(mFirstPoint, mSecondPoint);
            }
        }

        /// <summary>
        /// Checks only the center and rim point against the room; CreateCircleArea does the full
        /// containment test with a clip.
        /// </summary>
        public bool IsNewCirclePointValid()
        {
            if (!mCurrentRoom.IsPointInRoom(mFirstPoint, mPointInPolygonTolerance, false))
            {
                return false;
            }

            if (!mCurrentRoom.IsPointInRoom(mSecondPoint, mPointInPolygonTolerance, false))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Advances the current shape by one click, then closes any open length input and refreshes
        /// the visible length views.
        /// </summary>
        public void FinishCreatingStep()
        {
            switch (mCreateMode)
            {
                case CreateMode.NewLine:
                    FinishNewLineStep();
                    break;
                case CreateMode.NewRect:
                    FinishNewRectStep();
                    break;
                case CreateMode.NewCircle:
                    FinishNewCircleStep();
                    break;
            }
            EndInputEdit();
            RefreshLengthView();
        }

        /// <summary>
        /// Polyline clicks: the first commits the start vertex, the second commits a vertex that is
        /// not within AnchorPointTolerance of the first, and each later click commits another
        /// vertex and shifts mSecondPoint so the next leg starts from it; OnFinishCreate closes the
        /// shape.
        /// </summary>
        void FinishNewLineStep()
        {
            if (mClickMode == ClickMode.First)
            {
                mlstNewPoints.Add(mFirstPoint);
                mSecondPoint = mFirstPoint;
                mClickMode = ClickMode.Second;
                mAdsorbPoints.Add(mFirstPoint);

                ShowLengthInputView();
                // A 0.0001 m offset gives the input view a nonzero vector before the pointer
                // moves.
                SetLengthInputViewVector(mSecondPoint, mSecondPoint + new Vector2(0.0001f, 0));
            }
            else if (mClickMode == ClickMode.Second)
            {
                if (!CGMath.IsZeroVector2(mSecondPoint - mFirstPoint, AnchorPointTolerance))
                {
                    mlstNewPoints.Add(mSecondPoint);
                    mThirdPoint = mSecondPoint;
                    mClickMode = ClickMode.Third;
                    mAdsorbPoints.Add(mSecondPoint);

                    SetLengthInputViewVector(mThirdPoint, mThirdPoint + new Vector2(0.0001f, 0));
                }
            }
            else if (mClickMode == ClickMode.Third)
            {
                if (!CGMath.IsZeroVector2(mThirdPoint - mSecondPoint, AnchorPointTolerance))
                {
                    mlstNewPoints.Add(mThirdPoint);
                    mSecondPoint = mThirdPoint;
                    mAdsorbPoints.Add(mThirdPoint);

                    SetLengthInputViewVector(mThirdPoint, mThirdPoint + new Vector2(0.0001f, 0));
                }
            }
        }

        /// <summary>
        /// The first click fixes one corner; any later click builds the rectangle when the diagonal
        /// exceeds 0.35 m and starts the next rectangle from the far corner, so creation mode
        /// continues.
        /// </summary>
        void FinishNewRectStep()
        {
            if (mClickMode == ClickMode.First)
            {
                mClickMode = ClickMode.Second;
                mSecondPoint = mFirstPoint;

                ShowLengthInputView();
                ShowLengthLabelView();
                SetLengthInputViewVector(mSecondPoint, mSecondPoint + new Vector2(0.0001f, 0));
                SetLengthLabelViewVector(mSecondPoint, mSecondPoint + new Vector2(0, 0.1f), 0);
            }
            else
            {
                if (Vector2.Distance(mSecondPoint, mFirstPoint) > 0.35f)
                {
                    // NewPoints is mlstNewPoints; corners go in order first, (first.x, second.y),
                    // second, (second.x, first.y), so corners (0,0) and (2,1) give (0,0), (0,1),
                    // (2,1), (2,0).
                    NewPoints.Add(mFirstPoint);
                    NewPoints.Add(new Vector2(mFirstPoint.x, mSecondPoint.y));
                    NewPoints.Add(mSecondPoint);
                    NewPoints.Add(new Vector2(mSecondPoint.x, mFirstPoint.y));

                    CreateAreaByNewPoints();
                    mAdsorbPoints.Add(mFirstPoint);
                    mAdsorbPoints.Add(mSecondPoint);
                    mlstNewPoints.Clear();
                    mFirstPoint = mSecondPoint;
                    mClickMode = ClickMode.First;
                    HideAllLengthView();
                    mOnFinishCreate?.Invoke();
                }
            }
        }

        /// <summary>
        /// The first click sets the center and the second the rim point; a rim click on the center
        /// is ignored, and once accepted the state resets and the callback runs even if the circle
        /// was not created.
        /// </summary>
        void FinishNewCircleStep()
        {
            if (mClickMode == ClickMode.First)
            {
                mSecondPoint = mFirstPoint;
                mClickMode = ClickMode.Second;
                mAdsorbPoints.Add(mFirstPoint);

                ShowLengthInputView();
                SetLengthInputViewVector(mSecondPoint, mSecondPoint + new Vector2(0.0001f, 0));
            }
            else if (mClickMode == ClickMode.Second)
            {
                if (!CGMath.IsZeroVector2(mSecondPoint - mFirstPoint, AnchorPointTolerance))
                {
                    if (IsNewCirclePointValid())
                    {
                        CreateCircleArea(mFirstPoint, mSecondPoint);
                    }
                    mClickMode = ClickMode.First;
                    mFirstPoint = mSecondPoint;
                    HideAllLengthView();
                    mOnFinishCreate?.Invoke();
                }
            }
        }

        /// <summary>
        /// Snaps at most one axis, x first: with center (1,1) a cursor at (1.04,2) becomes (1,2),
        /// giving a vertical radius, and y is then not checked.
        /// </summary>
        void AdsorbNewCircleCenterPoint(ref Vector2 vCirclePoint, ref bool bAdsorbX, ref bool bAdsorbY)
        {
            if (Mathf.Abs(vCirclePoint.x - mFirstPoint.x) <= AnchorPointTolerance)
            {
                vCirclePoint.x = mFirstPoint.x;
                bAdsorbX = true;
                return;
            }
            if (Mathf.Abs(vCirclePoint.y - mFirstPoint.y) <= AnchorPointTolerance)
            {
                vCirclePoint.y = mFirstPoint.y;
                bAdsorbY = true;
                return;
            }
        }

        /// <summary>
        /// Snaps each axis independently to any snap target within AnchorPointTolerance plus the
        /// small slack; the threshold shrinks to the last snapped distance, later candidates are
        /// compared with the already-snapped coordinate, and the scan stops once both axes are set.
        /// </summary>
        void AdsorbPoint(ref Vector2 vPos, ref bool bAdsorbX, ref bool bAdsorbY)
        {
            float fAdsorbDist = AnchorPointTolerance;
            float fAdsorbDistY = AnchorPointTolerance;
            for (int i = 0; i < mAdsorbPoints.Count; i++)
            {
                // While dragging a vertex, targets at the vertex's own position are skipped so it
                // cannot snap to itself.
                if (DraggingPoint == null || !CGMath.IsZeroVector2(DraggingPoint.GetPoint() - mAdsorbPoints[i], AnchorPointTolerance))
                {
                    float fDist = Mathf.Abs(vPos.x - mAdsorbPoints[i].x);
                    if (fDist < fAdsorbDist + mPointInPolygonTolerance)
                    {
                        fAdsorbDist = fDist;
                        vPos.x = mAdsorbPoints[i].x;
                        bAdsorbX = true;
                    }

                    float fDistY = Mathf.Abs(vPos.y - mAdsorbPoints[i].y);
                    if (fDistY < fAdsorbDistY + mPointInPolygonTolerance)
                    {
                        fAdsorbDistY = fDistY;
                        vPos.y = mAdsorbPoints[i].y;
                        bAdsorbY = true;
                    }

                    if (bAdsorbX && bAdsorbY)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Snaps the rim point onto the first edge of the room's outer contour whose projection
        /// lies within AnchorPointTolerance, marking both axes as snapped.
        /// </summary>
        void AdsorbCirclePointToRoomPoly(ref Vector2 vCirclePoint, ref bool bAdsorbX, ref bool bAdsorbY)
        {
            List<Vector2> roomPoly = mCurrentRoom.FloorPolygon.GetContourNotHole(0).ToList();
            Vector2 vLast = roomPoly[roomPoly.Count - 1];
            for (int i = 0; i < roomPoly.Count; i++)
            {
                Vector2 vNext = roomPoly[i];
                Vector2 vStdPoint = Vector2.zero;
                if (CGMath.ProjectPointSegmentTest(vLast, vNext, vCirclePoint, ref vStdPoint, mPointInPolygonTolerance) >= 0)
                {
                    if ((vStdPoint - vCirclePoint).sqrMagnitude <= AnchorPointTolerance * AnchorPointTolerance)
                    {
                        vCirclePoint = vStdPoint;
                        bAdsorbX = true;
                        bAdsorbY = true;
                        return;
                    }
                }
                vLast = vNext;
            }
        }

        /// <summary>
        /// Ends the current shape: a half-drawn rectangle or circle is dropped and drawing restarts
        /// from its last point, a polyline with a third stage is closed into an area and restarts
        /// at the pointer, and anything else leaves creation mode altogether.
        /// </summary>
        public void OnFinishCreate()
        {
            // Relies on ClickMode ordering so Second and Third both count as past the first click.
            if ((mCreateMode == CreateMode.NewRect || mCreateMode == CreateMode.NewCircle) && mClickMode > ClickMode.First)
            {
                mClickMode = ClickMode.First;
                mFirstPoint = mSecondPoint;
                UpdateAdsorbPoints();
            }
            else if (mClickMode == ClickMode.Third)
            {
                CreateAreaByNewPoints();
                mlstNewPoints.Clear();
                // The next shape starts where the pointer currently is, converted from screen to
                // meters.
                mFirstPoint = mScreenToMeter(Input.mousePosition);
                mClickMode = ClickMode.First;

                UpdateAdsorbPoints();
            }
            else
            {
                mlstNewPoints.Clear();
                mAdsorbPoints.Clear();
                mClickMode = ClickMode.None;
                mCreateMode = CreateMode.None;
            }

            HideAllLengthView();
            mOnFinishCreate?.Invoke();
        }

        /// <summary>
        /// Builds a circle from two three-point contours sharing vTop and vBottom, one through the
        /// rim point and one through its mirror across the center; for center (0,0) and rim (1,0)
        /// the radius is 1 and the mirror is (-1,0).
        /// </summary>
        void CreateCircleArea(Vector2 vCenter, Vector2 vCirclePoint)
        {
            float fDist = Vector2.Distance(vCenter, vCirclePoint);
            Vector2 vNormal = (vCirclePoint - vCenter).normalized;
            Vector2 vYaxis = CGMath.VectorNormal(vNormal);
            List<List<Vector2>> arrContours = new List<List<Vector2>>();

            Vector2 vTop = vCenter + vYaxis * fDist;
            Vector2 vBottom = vCenter - vYaxis * fDist;

            arrContours.Add(new List<Vector2> { vTop, vBottom, vCirclePoint });
            arrContours.Add(new List<Vector2> { vTop, vBottom, vCenter - vNormal * fDist });

            FloorHoleArea area = new FloorHoleArea(mCurrentRoom.GetOwner<Floor>());
            if (area.InitLayer(arrContours))
            {
                Polygon areaPoly = area.GetPolygon();
                Polygon roomPoly = mCurrentRoom.FloorPolygon;
                // Any contour left after subtracting the room means part of the circle lies
                // outside it, so the circle is discarded.
                if (GpcWrapper.Clip(GpcOperation.DIFFERENCE, areaPoly, roomPoly).NofContours > 0)
                {
                    area.DeleteMe();
                    return;
                }
                for (int i = FloorHoleAreas.Count - 1; i >= 0; i--)
                {
                    Polygon floorHoleArea = FloorHoleAreas[i].GetPolygon();
                    // An invalid difference means the circle lies wholly inside an existing hole,
                    // so nothing new would be added.
                    if (!GpcWrapper.Clip(GpcOperation.DIFFERENCE, areaPoly, floorHoleArea).IsValid())
                    {
                        area.DeleteMe();
                        return;
                    }
                }

                AddArea(area);
            }
            else
            {
                area.DeleteMe();
            }
        }

        /// <summary>
        /// At least two committed vertices are needed before an area is attempted.
        /// </summary>
        void CreateAreaByNewPoints()
        {
            if (mlstNewPoints.Count > 1)
            {
                CreateAreas(mlstNewPoints);
            }
        }

        /// <summary>
        /// Clips the drawn outline to the room floor, splits a result with several outer contours
        /// into one polygon each (holes are dropped), removes pieces lying wholly inside an
        /// existing hole, and creates an area for each remaining piece.
        /// </summary>
        void CreateAreas(List<Vector2> arrVertex)
        {
            Polygon newArea = new Polygon();
            newArea.AddContour(new VertexList(arrVertex.ToArray()));

            newArea = GpcWrapper.Clip(GpcOperation.INTERSECTION, mCurrentRoom.FloorPolygon, newArea);
            if (!newArea.IsValid())
            {
                return;
            }

            List<Polygon> polyList = new List<Polygon>();
            if (newArea.NofContours == 1)
            {
                polyList.Add(newArea);
            }
            else if (newArea.NofContours > 1)
            {
                for (int i = 0; i < newArea.NofContours; i++)
                {
                    if (!newArea.ContourIsHole[i])
                    {
                        Vector2[] lstContourPoints = newArea.Contour[i].ToPoints();
                        Polygon poly = new Polygon();
                        poly.AddContour(new VertexList(lstContourPoints));
                        polyList.Add(poly);
                    }
                }
            }

            // Iterates backwards so RemoveAt(i) does not shift candidates not yet visited.
            for (int i = polyList.Count - 1; i >= 0; i--)
            {
                Polygon appendPoly = polyList[i];

                for (int j = FloorHoleAreas.Count - 1; j >= 0; j--)
                {
                    Polygon floorHoleArea = FloorHoleAreas[j].GetPolygon();
                    if (!GpcWrapper.Clip(GpcOperation.DIFFERENCE, appendPoly, floorHoleArea).IsValid())
                    {
                        polyList.RemoveAt(i);
                        break;
                    }
                }
            }

            for (int i = 0; i < polyList.Count; i++)
            {
                Vector2[] points = polyList[i].GetContourNotHole(0);
                CreateNewArea(points);
            }
        }

        /// <summary>
        /// Turns a closed vertex ring into two-point segments, wrapping from the last vertex: a, b,
        /// c, d becomes [d,a], [a,b], [b,c], [c,d].
        /// </summary>
        void CreateNewArea(Vector2[] vertexes)
        {
            List<List<Vector2>> arrContours = new List<List<Vector2>>();

            Vector2 vLast = vertexes[vertexes.Length - 1];
            for (int i = 0; i < vertexes.Length; i++)
            {
                Vector2 vNext = vertexes[i];
                arrContours.Add(new List<Vector2> { vLast, vNext });
                vLast = vNext;
            }

            FloorHoleArea area = new FloorHoleArea(mCurrentRoom.GetOwner<Floor>());
            if (area.InitLayer(arrContours))
            {
                AddArea(area);
            }
            else
            {
                area.DeleteMe();
            }
        }

        /// <summary>
        /// Snap targets are the room's outer vertices plus every hole's operation points, skipping
        /// any point within the small tolerance of an excluded point.
        /// </summary>
        void UpdateAdsorbPoints(params Vector2[] exceptPoints)
        {
            mAdsorbPoints.Clear();
            List<Vector2> roomPoints = mCurrentRoom.FloorPolygon.GetContourNotHole(0).ToList();
            mAdsorbPoints.AddRange(roomPoints);
            for (int i = 0; i < FloorHoleAreas.Count; i++)
            {
                List<Vector2> areaPoints = FloorHoleAreas[i].GetOperationPoints();
                for (int j = 0; j < areaPoints.Count; j++)
                {
                    Vector2 vPoint = areaPoints[j];

                    bool bCanAdsorb = true;
                    for(int e = 0; e < exceptPoints.Length; e++)
                    {
                        if(CGMath.IsZeroVector2(exceptPoints[e] - vPoint, mPointInPolygonTolerance))
                        {
                            bCanAdsorb = false;
                            break;
                        }
                    }

                    if(bCanAdsorb)
                    {
                        mAdsorbPoints.Add(vPoint);
                    }
                }
            }
        }

        /// <summary>
        /// Re-registers the area with the floor and puts it back at the index DeleteArea reported,
        /// restoring the list order.
        /// </summary>
        public void RecoverArea(FloorHoleArea area, int index)
        {
            AddFloorArea(area);
            FloorHoleAreas.Insert(index, area);
        }

        /// <returns>The index</returns>
        public int DeleteArea(FloorHoleArea area)
        {
            if (SelectedArea == area)
            {
                EndEdit();
            }
            DeleteFloorArea(area);
            int index = FloorHoleAreas.IndexOf(area);
            FloorHoleAreas.Remove(area);
            return index;
        }

        /// <summary>
        /// Removes every current hole, stair-owned ones through their stair and the rest from the
        /// floor, then hands each backup copy to its stair or floor; clearing the copy list keeps
        /// Clear from deleting them afterwards.
        /// </summary>
        public void RecoverToOrgin()
        {
            for (int i = 0; i < FloorHoleAreas.Count; i++)
            {
                FloorHoleArea area = FloorHoleAreas[i];
                if (area.GetOwner<StairBase>() != null)
                {
                    area.GetOwner<StairBase>().DeleteHoleArea();
                }
                else
                {
                    DeleteFloorArea(area);
                }
            }
            FloorHoleAreas.Clear();

            for (int i = 0; i < mFloorHoleAreaCopys.Count; i++)
            {
                FloorHoleArea area = mFloorHoleAreaCopys[i];
                if (area.GetOwner<StairBase>() != null)
                {
                    area.GetOwner<StairBase>().SetFloorHoleArea(area);
                }
                else
                {
                    AddFloorArea(area);
                }
            }
            mFloorHoleAreaCopys.Clear();
        }

        /// <summary>
        /// Registers a newly built area with the floor and this list, then records the creation as
        /// an action.
        /// </summary>
        private void AddArea(FloorHoleArea area)
        {
            AddFloorArea(area);
            FloorHoleAreas.Add(area);

            FloorHoleAreaCreateAction.DoAction(area);
        }

        void AddFloorArea(FloorHoleArea area)
        {
            mCurrentRoom.GetOwner<Floor>().AddFloorHoleArea(area);
        }

        void DeleteFloorArea(FloorHoleArea area)
        {
            mCurrentRoom.GetOwner<Floor>().DeleteFloorHoleArea(area);
        }

        /// <summary>
        /// Static with MonoPInvokeCallback because the native layer calls it; the attribute is
        /// needed for native callbacks under ahead-of-time compilation.
        /// </summary>
        [MonoPInvokeCallback(typeof(CppOperationLayer.CbOnFinishOperation))]
        static void OnNotify(int eventID)
        {
            FloorHoleArea droomArea = TSingleton<FloorHoleAreaOperation>.Instance().SelectedArea;
            if (droomArea != null)
            {
                // Bit 1 of the event ID asks for a rebuild: IDs 1 and 3 rebuild the handles, 2
                // does not.
                int resteventID = 1;
                if ((eventID & resteventID) == resteventID)
                {
                    TSingleton<FloorHoleAreaOperation>.Instance().InitDraggablePoints(droomArea);
                    TSingleton<FloorHoleAreaOperation>.Instance().InitDraggableLines(droomArea);
                }
            }
        }

        #region  界面控制
        public void HideAllLengthView()
        {
            HideLengthInputView();
            HideLengthLabelView();
        }

        void HideLengthInputView()
        {
            TSingleton<UIHelper>.Instance().ShowLengthInputView(false, null, null);
        }

        void HideLengthLabelView()
        {
            TSingleton<UIHelper>.Instance().ShowLengthLabelView(false, null, "");
        }

        void ShowLengthLabelView()
        {
            TSingleton<UIHelper>.Instance().ShowLengthLabelView(true, mMeterToScreen, "");
        }

        void ShowLengthInputView()
        {
            TSingleton<UIHelper>.Instance().ShowLengthInputView(true, mMeterToScreen, OnSetLengthInput);
        }

        /// <summary>
        /// Applies a typed length: for polylines and circles it keeps the current direction and
        /// sets the distance, e.g. from (0,0) toward (3,4) a length of 2 gives (1.2,1.6), then
        /// finishes the step as a click would; if the two points coincide the direction is zero and
        /// the step is then rejected as zero length.
        /// </summary>
        void OnSetLengthInput(float fLength)
        {
            switch (mCreateMode)
            {
                case CreateMode.NewLine:
                    {
                        if (mClickMode == ClickMode.Second)
                        {
                            Vector2 dir = (mSecondPoint - mFirstPoint).normalized;
                            mSecondPoint = mFirstPoint + dir * fLength;
                            FinishCreatingStep();
                        }
                        else if(mClickMode == ClickMode.Third)
                        {
                            Vector2 dir = (mThirdPoint - mSecondPoint).normalized;
                            mThirdPoint = mSecondPoint + dir * fLength;
                            FinishCreatingStep();
                        }
                    }
                    break;
                case CreateMode.NewRect:
                    {
                        if (mClickMode == ClickMode.Second)
                        {
                            mClickMode = ClickMode.Third;
                            // The rectangle width keeps the side the pointer is on: with the
                            // second corner left of the first, a typed 2 becomes -2, and the third
                            // stage then takes the height the same way.
                            fLength = mSecondPoint.x > mFirstPoint.x ? fLength : -fLength;
                            mSecondPoint.x = mFirstPoint.x + fLength;
                            SetLengthViewVectorSecond();
                        }
                        else if (mClickMode == ClickMode.Third)
                        {
                            fLength = mSecondPoint.y > mFirstPoint.y ? fLength : -fLength;
                            mSecondPoint.y = mFirstPoint.y + fLength;
                            FinishCreatingStep();
                        }
                    }
                    break;
                case CreateMode.NewCircle:
                    {
                        if (mClickMode == ClickMode.Second)
                        {
                            Vector2 dir = (mSecondPoint - mFirstPoint).normalized;
                            mSecondPoint = mFirstPoint + dir * fLength;
                            FinishCreatingStep();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// In the rectangle's second stage the input view edits the horizontal side and the label
        /// shows the vertical side; endpoint order swaps with the quadrant of the second corner
        /// relative to the first.
        /// </summary>
        void SetLengthViewVectorFirst()
        {
            Vector2 vEnd = new Vector2(mSecondPoint.x, mFirstPoint.y);
            Vector2 vLength = new Vector2(mFirstPoint.x, mSecondPoint.y);

            Quadrant quadrantSecondRelativeFirst = CGMath.GetPointQuadrantRelativeAnotherPoint(mSecondPoint, mFirstPoint);
            switch (quadrantSecondRelativeFirst)
            {
                case Quadrant.Quadrant1:
                case Quadrant.Quadrant3:
                    {
                        SetLengthInputViewVector(mFirstPoint, vEnd);
                        SetLengthLabelViewVector(vLength, mFirstPoint);
                    }
                    break;

                case Quadrant.Quadrant2:
                case Quadrant.Quadrant4:
                    {
                        SetLengthInputViewVector(vEnd, mFirstPoint);
                        SetLengthLabelViewVector(mFirstPoint, vLength);
                    }
                    break;
            }
        }

        /// <summary>
        /// In the third stage the roles swap: the input edits the vertical side and the label shows
        /// the horizontal one.
        /// </summary>
        void SetLengthViewVectorSecond()
        {
            Vector2 vEnd = new Vector2(mFirstPoint.x, mSecondPoint.y);
            Vector2 vLength = new Vector2(mSecondPoint.x, mFirstPoint.y);
            Quadrant quadrantSecondRelativeFirst = CGMath.GetPointQuadrantRelativeAnotherPoint(mSecondPoint, mFirstPoint);
            switch (quadrantSecondRelativeFirst)
            {
                case Quadrant.Quadrant1:
                case Quadrant.Quadrant3:
                    {
                        SetLengthInputViewVector(vEnd, mFirstPoint);
                        SetLengthLabelViewVector(mFirstPoint, vLength);
                    }
                    break;

                case Quadrant.Quadrant2:
                case Quadrant.Quadrant4:
                    {
                        SetLengthInputViewVector(mFirstPoint, vEnd);
                        SetLengthLabelViewVector(vLength, mFirstPoint);
                    }
                    break;
            }
        }

        void SetLengthInputViewVector(Vector2 vStart, Vector2 vEnd, float fDis = 30.0f)
        {
            TSingleton<UIController>.Instance().GetView<LengthInputView>().SetVector(vStart, vEnd, fDis);
        }

        void SetLengthLabelViewVector(Vector2 vStart, Vector2 vEnd, int index = 0, float fDis = 30.0f)
        {
            TSingleton<UIController>.Instance().GetView<LengthLabelView>().SetVectorByIndex(index, vStart, vEnd, fDis);
        }

        /// <summary>
        /// Only views currently visible are refreshed.
        /// </summary>
        void RefreshLengthView()
        {
            RefreshLengthLabelView();
            RefreshLengthInputView();
        }

        void RefreshLengthLabelView()
        {
            var lengthView = TSingleton<UIController>.Instance().GetView<LengthLabelView>();
            if (lengthView.IsVisible())
            {
                lengthView.RefreshAllLengthLabel();
            }
        }

        void RefreshLengthInputView()
        {
            var inputView = TSingleton<UIController>.Instance().GetView<LengthInputView>();
            if (inputView.IsVisible())
            {
                inputView.Refresh();
            }
        }

        void EndInputEdit()
        {
            TSingleton<UIController>.Instance().GetView<LengthInputView>().EndEdit();
        }
        #endregion
    }
}
