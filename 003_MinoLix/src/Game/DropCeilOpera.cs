/*
 * Drives interactive editing of one room's drop-ceiling layer in 2D: drawing new line loops,
 * rectangles and circles, and dragging existing vertices, segments and curve control points. Each
 * Begin* call resets the session, binds the room's OperationLayer and mode, and snapshots the
 * layer's vertex positions. The caller then feeds pointer positions in metres to Update, and
 * clicks or typed lengths to FinishDragging and SetLength, which step the ClickMode from first
 * point to second point and, for rectangles, to a confirmed width. UpdatePoint snaps positions to
 * nearby points on each axis before they are stored. Finished shapes are clipped to the room floor
 * minus floor-hole areas, added to the layer, and committed with PostChange inside an
 * AMT_DropCeiling2D action whose End refreshes the undo/redo buttons.
 */
using UnityEngine;
using MinoLix.Core;
using MinoLix.UIMgr;
using MinoLix.OM;
using System.Collections.Generic;
using System.Linq;
using MinoLix.HSAction;
using MinoLix.Draw2D;
using MinoLix.GPCWrapper;

namespace MinoLix.Game
{
    /// <summary>
    /// Shared through TSingleton, so every field below holds the state of the one session currently
    /// editing a room, and all public entry points read and write it.
    /// </summary>
    public class DropCeilOpera : TSingleton<DropCeilOpera>
    {
        /// <summary>
        /// Update returns false at once while this is false. Only the Begin* methods set it; Reset
        /// and SetOpModel(OM_None) clear it.
        /// </summary>
        private bool m_bInOperation = false;
        /// <summary>
        /// Set after every accepted edit. Only MarkDirty clears it, so it stays true across
        /// sessions until a caller resets it.
        /// </summary>
        private bool m_bDirty = false;

        private OperationLayer m_OpeLayer = null;
        private OperationVertex m_OpeVert = null;
        private Segment m_OpeLine = null;
        private Curver m_OpeCurver = null;
        private HouseManager.Room m_OpeRoom = null;
        /// <summary>
        /// Number of closed rings in the layer, captured when the first point of a new line loop is
        /// confirmed.
        /// </summary>
        private int m_OldCloseRingCount = 0;

        // 操作结束时的回调1
        private OperationLayer.OnEndOperation m_cbOnEndOperation = null;
        // 操作模式
        private OpMode m_eOpMode = OpMode.OM_None;

        public bool m_IsSelectedCircleCenter = false;

        // 本次拖动操作涉及的点
        private List<Vector2> m_lstDragingPoint = new List<Vector2>();

        /// <summary>
        /// 相邻两次绘画
        /// </summary>
        private List<OperationLayer> m_SaveOpLayer = new List<OperationLayer>();

        /// <summary>
        /// Exposed only through AnchorPointTolerance; nothing else in this class reads it.
        /// </summary>
        private float m_fAnchorPointTolerance = 0.121f;

        /// <summary>
        /// Minimum radius in metres. A drawn circle or a dragged control point is applied only when
        /// its radius is strictly greater than 0.35.
        /// </summary>
        private float m_ValideRadius = 0.35f;

        public float AnchorPointTolerance
        {
            get { return m_fAnchorPointTolerance; }
        }

        //水平吸附点
        private List<OperationVertex> lstHorizontalAdsorbPoints = new List<OperationVertex>();
        /// <summary>
        /// Points whose y coordinate the pointer snapped to. UpdateAdsorbPoints rebuilds the list
        /// on each call, and Reset empties it.
        /// </summary>
        public List<OperationVertex> HorizontalAdsorbPoints
        {
            get { return lstHorizontalAdsorbPoints; }
        }

        //垂直吸附点
        private List<OperationVertex> lstVerticalAdsorbPoints = new List<OperationVertex>();
        /// <summary>
        /// Points whose x coordinate the pointer snapped to. Rebuilt the same way as
        /// HorizontalAdsorbPoints.
        /// </summary>
        public List<OperationVertex> VerticalAdsorbPoints
        {
            get { return lstVerticalAdsorbPoints; }
        }

        #region One Point Operation

        // 吸附操作
        public enum ClickMode
        {
            /// <summary>
            /// No point is pending.
            /// </summary>
            CM_None = 0,
            /// <summary>
            /// Waiting for the first point. UpdatePoint writes the pointer into both m_vFirst and
            /// m_vSecond.
            /// </summary>
            CM_First,
            /// <summary>
            /// The first point is fixed, and m_vSecond follows the pointer.
            /// </summary>
            CM_Second,

            /// <summary>
            /// 当用户第二次单击鼠标左键时,声明一个点已经被确认,进入这个模式，只有在绘制矩形和画线时用到
            /// </summary>
            CM_ConfirmedOnePoint = 3,
        }

        /// <summary>
        /// Starts at CM_First. Reset and ResetPointInfo put it back there after every shape.
        /// </summary>
        private ClickMode m_eClickMode = ClickMode.CM_First;

        // 最后一次操作的点
        private Vector2 m_vFirst = Vector2.zero;
        /// <summary>
        /// The moving point: the end of the current segment, the opposite corner of a rectangle, or
        /// a point on the rim of a circle.
        /// </summary>
        private Vector2 m_vSecond = Vector2.zero;
        /// <summary>
        /// Holds the vertex positions snapshotted by IniVertexList, plus the rectangle corners and
        /// loop vertices added while drawing.
        /// </summary>
        private List<Vector2> m_lstVertex = new List<Vector2>();
        /// <summary>
        /// Filled only by InsertPoint. Neither Reset nor ResetPointInfo clears it.
        /// </summary>
        private List<OperationVertex> m_lstOpeVertex = new List<OperationVertex>();

        /// <summary>
        /// Resolved once, when the singleton is constructed. ScreenToMeter and MeterToScreen both
        /// go through it.
        /// </summary>
        private DropCeilings.DropCeilingEditView m_editView = TSingleton<UIController>.Instance().GetView<DropCeilings.DropCeilingEditView>();

        public ClickMode GetCurClickMode()
        {
            return m_eClickMode;
        }

        public bool IsDirty()
        {
            return m_bDirty;
        }

        public void MarkDirty(bool dirty)
        {
            m_bDirty = dirty;
        }

        public Vector2 SecondPoint
        {
            get { return m_vSecond; }
        }

        public Vector2 FirstPoint
        {
            get { return m_vFirst; }
        }

        /// <summary>
        /// Adds the vertex only if List.Contains does not already find it, so repeated inserts of
        /// the same vertex keep a single entry.
        /// </summary>
        public void InsertPoint(OperationVertex opePos)
        {
            if (!m_lstOpeVertex.Contains(opePos))
            {
                m_lstOpeVertex.Add(opePos);
            }
        }

        public int OldCloseRingCount
        {
            get { return m_OldCloseRingCount; }
        }

        public List<OperationVertex> GetVertexList()
        {
            return m_lstOpeVertex;
        }

        #endregion

        /// <summary>
        /// Stored for callers through PointTolerance; nothing in this class reads it.
        /// </summary>
        float m_fPointTolerance;
        public float PointTolerance
        {
            get { return m_fPointTolerance; }
            set { m_fPointTolerance = value; }
        }

        /// <param name="floor">户型</param>
        /// <param name="room">房间</param>
        /// <param name="eMode">OM_DrawNewRect和OM_DrawNewLine</param>
        /// <param name="endOperation">回调方法</param>
        public void BeginOperation(HouseManager.Floor floor, HouseManager.Room room, OpMode eMode, OperationLayer.OnEndOperation endOperation)
        {
            // Reset must come first because it clears the mode and flags that the following lines
            // set. The mode is one of OM_DrawNewRect, OM_DrawNewLine or OM_DrawCircle, and drawing
            // then proceeds through UpdatePoint and FinishDragging.
            Reset();

            // Uses only outer contour 0 of the room's floor polygon.
            UpdateRoomLayer(room.FloorPolygon.GetContourNotHole(0).ToList());
            m_OpeLayer = room.GetDropCeilsLayer();
            m_eOpMode = eMode;
            m_bInOperation = true;
            m_OpeRoom = room;
            m_cbOnEndOperation = endOperation;
            // Must run after m_OpeLayer is assigned, because it reads that layer's vertices.
            IniVertexList();
        }

        /// <summary>
        /// Sets m_BeginActoin2D so the undo action is opened only on the first move DragLine
        /// accepts; a press with no accepted move opens no action.
        /// </summary>
        public void BeginDragLine(HouseManager.Floor floor, HouseManager.Room room, Segment seg, OperationLayer.OnEndOperation cbOnEndOperation = null)
        {
            Reset();

            UpdateRoomLayer(room.FloorPolygon.GetContourNotHole(0).ToList());
            m_OpeLayer = room.GetDropCeilsLayer();
            m_eOpMode = OpMode.OM_DragLine;
            m_OpeLine = seg;
            m_bInOperation = true;
            m_OpeRoom = room;
            m_cbOnEndOperation = cbOnEndOperation;
            m_BeginActoin2D = true;

            IniVertexList();
        }

        /// <summary>
        /// Same setup as BeginDragLine, but for a single vertex moved by DragPoint.
        /// </summary>
        public void BeginDragPoint(HouseManager.Floor floor, HouseManager.Room room, OperationVertex vertex,
            OperationLayer.OnEndOperation cbOnEndOperation = null, OperationLayer.OnEndOperation cbOnDragOperation = null)
        {
            Reset();

            UpdateRoomLayer(room.FloorPolygon.GetContourNotHole(0).ToList());
            m_OpeLayer = room.GetDropCeilsLayer();
            m_eOpMode = OpMode.OM_DragPoint;
            m_OpeVert = vertex;
            m_bInOperation = true;
            m_OpeRoom = room;
            m_cbOnEndOperation = cbOnEndOperation;
            m_BeginActoin2D = true;
            IniVertexList();
        }

        /// <summary>
        /// Binds the curve whose control point DragCurverCtrlPoint moves. This path does not set
        /// m_BeginActoin2D.
        /// </summary>
        public void BeginDragCurver(HouseManager.Floor floor, HouseManager.Room room, Curver cur, OperationLayer.OnEndOperation cbOnEndOperation = null)
        {
            Reset();

            UpdateRoomLayer(room.FloorPolygon.GetContourNotHole(0).ToList());
            m_OpeLayer = room.GetDropCeilsLayer();
            m_eOpMode = OpMode.OM_DragCurver;
            m_OpeCurver = cur;
            m_bInOperation = true;
            m_OpeRoom = room;
            m_cbOnEndOperation = cbOnEndOperation;
            IniVertexList();
        }

        /// <summary>
        /// Clears only the mode. m_bInOperation stays true, so Update still runs UpdatePoint but
        /// takes none of the drag branches.
        /// </summary>
        public void EndDragCurver()
        {
            m_eOpMode = OpMode.OM_None;
        }

        //避免在只有一个遮罩时 无法绘制遮罩问题
        private void UpdateRoomLayer(List<Vector2> roomPoints)
        {
            // Builds a closed OperationLayer from the room outline. It starts from the last point,
            // so the first edge added runs from the last point to the first. For 4 points that
            // gives the edges 3→0, 0→1, 1→2 and 2→3. Fewer than 3 points, or null, adds nothing.
            if (roomPoints == null || roomPoints.Count < 3)
                return;

            OperationLayer roomLayer = new OperationLayer();
            Vector2 prev = roomPoints[roomPoints.Count - 1];
            foreach (Vector2 pt in roomPoints)
            {
                roomLayer.AddLine(prev, pt, true);
                prev = pt;
            }
        }

        /// <summary>
        /// Selects which branch UpdatePoint, Update, FinishDragging and SetLength take.
        /// </summary>
        public enum OpMode
        {
            OM_None = 0,
            OM_DragPoint,
            OM_DragLine,
            OM_DrawNewLine,
            OM_DrawNewRect,
            OM_DrawCircle,
            OM_DragCurver
        }

        /// <summary>
        /// Snapshots the current layer vertex positions into m_lstVertex and empties the drag point
        /// list, so each session starts with no drawn points.
        /// </summary>
        private void IniVertexList()
        {
            m_lstVertex.Clear();
            m_lstDragingPoint.Clear();
            foreach (var par in m_OpeLayer.GetLayerVertexList())
            {
                m_lstVertex.Add(par.GetVector());
            }
        }

        // 拖动顶点
        private void DragPoint(Vector2 vMeterPos)
        {
            // AdjustPoint may move vMeterPos onto a snap target, because it is passed by ref. It
            // returns what the point snapped to.
            OperationVertex toDeleteVert = null;
            AdsorbInfo adsorbInfo = new AdsorbInfo();

            adsorbInfo = m_OpeLayer.AdjustPoint(m_OpeVert.GetVector(), ref vMeterPos, true, true);

            // Recorded before the move test, so m_vSecond tracks the snapped pointer even when the
            // move is rejected.
            m_vSecond = vMeterPos;

            // A rejected move returns before any undo action is opened or the layer is changed.
            if (!m_OpeLayer.TestCanMove(m_OpeVert, vMeterPos))
                return;

            // Opens the AMT_DropCeiling2D action only on the first accepted move of the drag, then
            // clears the flag so later moves join the same action.
            if (m_BeginActoin2D)
            {
                ActionManager.Get(ActionType.AMT_DropCeiling2D).Begin<DropCeiling2DAction>(m_OpeRoom);
                m_BeginActoin2D = false;
            }


            // When the same vertex matched both the horizontal and the vertical snap, the dragged
            // point lands on that vertex, and the two are merged after the move.
            if (adsorbInfo.HorOpPoint != null && (adsorbInfo.HorOpPoint == adsorbInfo.VerOpPoint))
            {
                toDeleteVert = adsorbInfo.HorOpPoint;
            }
            else
            {
                toDeleteVert = null;
            }

            // Snapping onto a segment leaves the vertex where it is for this update.
            if (adsorbInfo.AdsorbSeg != null)
                return;

            m_OpeLayer.UpdatePointPosition(m_OpeVert, vMeterPos);
            if (toDeleteVert != null)
            {
                // Merge runs only after UpdatePointPosition has put m_OpeVert at the target.
                m_OpeLayer.CombinePoints(m_OpeVert, toDeleteVert);
            }

            m_bDirty = true;
        }

        // 拖动线段
        bool m_BeginActoin2D;
        /// <summary>
        /// Moves a whole segment by the translation that projects the pointer onto a line through
        /// the segment's midpoint, along the direction CGMath.VectorNormal derives from the
        /// segment.
        /// </summary>
        private void DragLine(Vector2 vMeterPos)
        {
            OperationVertex vIniPointFirst = m_OpeLine.GetStart();
            OperationVertex vIniPointSecond = m_OpeLine.GetEnd();
            Vector2 vLineVector = CGMath.VectorNormal(vIniPointSecond - vIniPointFirst);

            Vector2 vIniFirst = vIniPointFirst.GetVector();
            Vector2 vIniSecond = vIniPointSecond.GetVector();
            Vector2 vIniMidPt = (vIniFirst + vIniSecond) * 0.5f;
            // The translation is the projected pointer minus the midpoint, so both endpoints shift
            // by the same vector.
            Vector2 translation = CGMath.ProjectPointToLine(vIniMidPt, vLineVector, vMeterPos) - vIniMidPt;

            // Both shifted endpoints must lie inside the room, with a 0.001 tolerance; otherwise
            // the update is dropped before any action opens.
            if (!m_OpeRoom.IsPointInRoom(vIniFirst + translation, 0.001f, false) ||
                !m_OpeRoom.IsPointInRoom(vIniSecond + translation, 0.001f, false))
                return;

            if (m_BeginActoin2D)
            {
                ActionManager.Get(ActionType.AMT_DropCeiling2D).Begin<DropCeiling2DAction>(m_OpeRoom);
                m_BeginActoin2D = false;
            }

            //测试调整点需要调整的线段个数
            bool bCheckLineOnlyVert = true;
            // AdjustLine may change the translation by ref to snap the moved segment.
            m_OpeLayer.AdjustLine(m_OpeLine, ref translation, ref bCheckLineOnlyVert, true);

            // A translation shorter than 0.001 after snapping means nothing moves in this update.
            if (CGMath.IsZeroVector2(translation, 0.001f))
            {
                vMeterPos = m_vSecond;
                return;
            }

            //调整点到点吸附后，阈值可能变大,且不好再计算回去
            if (m_OpeLayer.TestMove(m_OpeLine, translation, false))
            {
                // The layer is marked dirty only when TestMove reports that it applied the move.
                m_bDirty = true;
            }

            // m_vSecond is updated only when the translation was non-zero.
            m_vSecond = vMeterPos;
        }

        private bool m_BeginDragCurverCtrlPoint = false;
        /// <summary>
        /// Treats the pointer's distance from the curve's CenterPoint as the new radius and tests a
        /// 64-point circle of that radius before moving the control point.
        /// </summary>
        private void DragCurverCtrlPoint(Vector2 vMeterPos)
        {
            if (m_OpeCurver != null)
            {
                float radius = (m_OpeCurver.CenterPoint - vMeterPos).magnitude;

                Vector3[] vertices = CGMath.CirclePoints(m_OpeCurver.CenterPoint, Vector2.right, Vector2.up, radius, 64u);
                // The pointer must be inside the room, and the whole test circle must pass
                // DrawCircleValid.
                if (!m_OpeRoom.IsPointInRoom(vMeterPos, 0.001f, false) || !DrawCircleValid(vertices))
                    return;

                // The length readout shows the radius even when the radius is too small to apply.
                TSingleton<UIController>.Instance().GetView<Draw2D.LengthInputView>()
                    .SetVector(m_OpeCurver.CenterPoint, vMeterPos, 30);

                // For example, a pointer 0.30 m from the centre updates the readout but leaves the
                // control point unchanged, since 0.30 is not greater than 0.35.
                if (radius > m_ValideRadius)
                {
                    m_OpeCurver.SetControlPoint(vMeterPos);
                }
            }
        }

        /// <summary>
        /// Ends the current shape but keeps the mode, layer and room, so a new shape can start at
        /// CM_First. It also hides both length views.
        /// </summary>
        public void ResetPointInfo()
        {
            m_lstVertex.Clear();
            m_lstDragingPoint.Clear();
            m_SaveOpLayer.Clear();
            m_eClickMode = ClickMode.CM_First;
            TSingleton<Tool.UIHelper>.Instance().ShowLengthInputView(false, null, null);
            TSingleton<Tool.UIHelper>.Instance().ShowLengthLabelView(false, null, "");
        }

        /// <summary>
        /// 右键停止绘图
        /// </summary>
        public void FinishDragging()
        {
            // Handles a confirming click, or a length typed in SetLength, for the three drawing
            // modes. In each mode the first confirmation opens the undo action and the second
            // completes the shape and ends it.
            TSingleton<UIController>.Instance().GetView<Draw2D.LengthInputView>().EndEdit();

            switch (m_eOpMode)
            {
                case OpMode.OM_DrawNewLine:
                    // First click of a line loop: opens the action, shows the length input wired
                    // to SetLength, and records m_vFirst as the loop's first point.
                    if (ClickMode.CM_First == m_eClickMode)
                    {
                        ActionManager.Get(ActionType.AMT_DropCeiling2D).Begin<DropCeiling2DAction>(m_OpeRoom);
                        m_OldCloseRingCount = GetEditingRings().Count;
                        TSingleton<Tool.UIHelper>.Instance().ShowLengthInputView(true,
                            TSingleton<UIController>.Instance().GetView<DropCeilings.DropCeilingEditView>().MeterToScreen,
                            SetLength);
                        m_eClickMode = ClickMode.CM_Second;
                        m_lstDragingPoint.Add(m_vFirst);
                        // The input view gets a vector of 0.0001 m along x from the first point,
                        // instead of a zero-length one.
                        TSingleton<UIController>.Instance().GetView<Draw2D.LengthInputView>().SetVector(m_vFirst,
                            m_vFirst + new Vector2(0.0001f, 0), 30);
                    }
                    else if (ClickMode.CM_Second == m_eClickMode)
                    {
                        // Later clicks append the current end point. A point already in the list,
                        // other than the one just added, closes the loop.
                        m_lstDragingPoint.Add(m_vSecond);
                        if (!IsExistPoint(m_vSecond))
                        {
                            m_vFirst = m_vSecond;
                            Vector2 vMeterPos = ScreenToMeter(Input.mousePosition);
                            TSingleton<UIController>.Instance().GetView<Draw2D.LengthInputView>().SetVector(m_vSecond, vMeterPos, 30);

                            // Once there are two or more points, a length label is added for the
                            // segment between the last two.
                            if (m_lstDragingPoint.Count >= 2)
                            {
                                TSingleton<Tool.UIHelper>.Instance().ShowLengthLabelView(true, MeterToScreen, "");
                                TSingleton<UIController>.Instance().GetView<Draw2D.LengthLabelView>().AddVector
                                    (m_lstDragingPoint[m_lstDragingPoint.Count - 2], m_lstDragingPoint[m_lstDragingPoint.Count - 1], 30);
                            }
                        }
                        else
                        {
                            // Closing the loop builds and commits the rings, then ends the action.
                            AddNewLineComplete();
                            PostChange();
                            ResetPointInfo();
                            ActionManager.Get(ActionType.AMT_DropCeiling2D).End(
                                TSingleton<UIController>.Instance().GetView<DropCeilings.DropCeilingEditView>().UpdateUndoRedoBtn);
                        }
                    }
                    break;
                case OpMode.OM_DrawNewRect:
                    // First rectangle click: m_vFirst becomes one corner, and both the input view
                    // and the label view appear.
                    if (ClickMode.CM_First == m_eClickMode)
                    {
                        ActionManager.Get(ActionType.AMT_DropCeiling2D).Begin<DropCeiling2DAction>(m_OpeRoom);
                        TSingleton<Tool.UIHelper>.Instance().ShowLengthInputView(true,
                            MeterToScreen,
                            SetLength);
                        TSingleton<Tool.UIHelper>.Instance().ShowLengthLabelView(true,
                            MeterToScreen, "");
                        m_eClickMode = ClickMode.CM_Second;
                        m_lstVertex.Add(m_vFirst);
                        TSingleton<UIController>.Instance().GetView<Draw2D.LengthInputView>().SetVector(m_vSecond,
                            m_vSecond + new Vector2(0.0001f, 0), 30);
                        TSingleton<UIController>.Instance().GetView<Draw2D.LengthLabelView>().SetVector(m_vSecond, m_vSecond + new Vector2(0, 0.1f), 30);
                    }
                    else if (ClickMode.CM_Second == m_eClickMode || m_eClickMode == ClickMode.CM_ConfirmedOnePoint)
                    {
                        // The rectangle is committed only when ClipPolygon reports that the layer
                        // accepted it. Otherwise the mode stays, so the user can adjust the corner
                        // and try again.
                        if (ClipPolygon(m_vFirst, m_vSecond))
                        {
                            m_lstVertex.Add(m_vSecond);
                            m_vFirst = m_vSecond;
                            PostChange();
                            ResetPointInfo();
                            ActionManager.Get(ActionType.AMT_DropCeiling2D).End(
                                TSingleton<UIController>.Instance().GetView<DropCeilings.DropCeilingEditView>().UpdateUndoRedoBtn);
                        }
                    }
                    break;
                case OpMode.OM_DrawCircle:
                    // First circle click fixes the centre in m_vFirst; the radius comes from
                    // m_vSecond on the next confirmation.
                    if (ClickMode.CM_First == m_eClickMode)
                    {
                        ActionManager.Get(ActionType.AMT_DropCeiling2D).Begin<DropCeiling2DAction>(m_OpeRoom);
                        TSingleton<Tool.UIHelper>.Instance().ShowLengthInputView(true,
                            MeterToScreen,
                            SetLength);
                        m_eClickMode = ClickMode.CM_Second;
                        TSingleton<UIController>.Instance().GetView<Draw2D.LengthInputView>().SetVector(m_vFirst, m_vFirst + new Vector2(0.0001f, 0), 30);
                    }
                    else if (ClickMode.CM_Second == m_eClickMode || m_eClickMode == ClickMode.CM_ConfirmedOnePoint)
                    {
                        // The circle is approximated by 64 points around m_vFirst.
                        float radius = (m_vFirst - m_vSecond).magnitude;
                        Vector3[] vertices = CGMath.CirclePoints(m_vFirst, Vector2.right, Vector2.up, radius, 64u);
                        if (vertices.Length < 1)
                            return;

                        if (DrawCircleValid(vertices))
                        {
                            // The circle must pass DrawCircleValid and have a radius above
                            // m_ValideRadius before a Curver is built from its points.
                            if (radius > m_ValideRadius)
                            {
                                List<Vector2> points = new List<Vector2>();
                                for (int i = 0; i < vertices.Length; i++)
                                {
                                    points.Add(vertices[i]);
                                }
                                Curver curver = new Curver(points);

                                if (m_OpeLayer.AddCurver(curver, m_OpeLayer.GetDefaultSegmentExtent(), true))
                                {
                                    PostChange();
                                    ResetPointInfo();
                                    // CenterPoint is set after AddCurver has accepted the curve
                                    // and the change has been posted.
                                    curver.CenterPoint = m_vFirst;

                                    ActionManager.Get(ActionType.AMT_DropCeiling2D).End(
                                        TSingleton<UIController>.Instance().GetView<DropCeilings.DropCeilingEditView>().UpdateUndoRedoBtn);
                                }
                            }
                        }
                    }
                    break;
            }
        }

        //完成一次线的绘制
        // 吸附，连成环-->加入环-->环裁剪子环-->与墙/环求交
        public void AddNewLineComplete()
        {
            // Needs at least two points. With one point or none, only m_vFirst and the
            // dangling-vertex cleanup below are applied.
            if (m_lstDragingPoint.Count > 1)
            {
                //	为了kpc正确吸附,判断是否逆时针，若为顺时针要进行首尾反转
                if (CGMath.IsPolygonInClockOrder(m_lstDragingPoint) == false)
                {
                    m_lstDragingPoint.Reverse();
                }

                bool bSame = false;
                // Notes whether the loop ends where it started, within 0.001, before collinear
                // points are merged.
                if (CGMath.IsZeroVector2(m_lstDragingPoint[0] - m_lstDragingPoint[m_lstDragingPoint.Count - 1], 0.001f))
                {
                    bSame = true;
                }

                List<Vector2> merge_list = CGMath.MergeCollinearPoints(m_lstDragingPoint, 0.001f);

                // Re-appends the first merged point so that a loop which was closed still ends on
                // its start point.
                if (bSame)
                {
                    merge_list.Add(merge_list[0]);
                }

                Polygon poly = new Polygon();
                poly.AddContour(new VertexList(merge_list.ToArray()), false);
                // Clips the loop to the room floor and removes floor holes. If a hole check fails,
                // the loop is dropped and nothing is added.
                if (!ClipPolygon(ref poly))
                    return;

                // The clip can split the loop, so each non-hole contour becomes its own ring.
                int ct = poly.NofNoHoleContour;
                for (int i = 0; i < ct; ++i)
                {
                    List<Vector2> vList = poly.GetContourNotHole(i).ToList();

                    //l -> r, b -> t
                    if (!CGMath.IsPolygonInClockOrder(vList))
                        vList.Reverse();

                    // Each contour's points are added after they are reversed into the order
                    // IsPolygonInClockOrder accepts.
                    m_lstVertex.AddRange(vList);
                    int n = vList.Count;
                    // Links every point to the next, and the last back to the first. With n = 4, j
                    // = 3 links vList[3] to vList[0].
                    for (int j = 0; j < vList.Count; j++)
                    {
                        m_OpeLayer.AddLine(vList[j], vList[(j + 1) % n], true);
                    }
                }
            }

            m_vFirst = m_vSecond;

            // Removes vertices left with fewer than two links after the new lines are added.
            DeleteFailurePoint();
        }

        /// <summary>
        /// Checks whether the point equals an earlier point in the drag list.
        /// </summary>
        private bool IsExistPoint(Vector2 point)
        {
            // Stops before the last entry because FinishDragging has just appended the point being
            // tested, and that entry would always match.
            for (int i = 0; i < m_lstDragingPoint.Count - 1; i++)
            {
                if (point == m_lstDragingPoint[i])
                    return true;
            }
            return false;
        }

        #region MinoLix UI Layer Operation

        /// <summary>
        /// Refreshes whichever of the two length views is visible.
        /// </summary>
        public void RefreshLengthView()
        {
            RefreshLengthLabelView();
            RefreshLengthInputView();
        }

        public void RefreshLengthLabelView()
        {
            Draw2D.LengthLabelView lengthLabelView = TSingleton<UIController>.Instance().GetView<Draw2D.LengthLabelView>();
            if (lengthLabelView.IsVisible())
                lengthLabelView.RefreshAllLengthLabel();
        }

        public void RefreshLengthInputView()
        {
            Draw2D.LengthInputView lengthInputView = TSingleton<UIController>.Instance().GetView<Draw2D.LengthInputView>();
            if (lengthInputView.IsVisible())
                lengthInputView.Refresh();
        }

        /// <summary>
        /// Applies a length typed into the input view. For lines and circles it keeps the direction
        /// from m_vFirst to m_vSecond and sets that distance, then confirms through FinishDragging.
        /// </summary>
        private void SetLength(float fLength)
        {
            if (m_eOpMode == OpMode.OM_DrawNewLine)
            {
                if (m_eClickMode == ClickMode.CM_Second)
                {
                    // Normalised direction from the first point. If the two points coincide, the
                    // result is zero and the point does not move.
                    Vector2 normal = (m_vSecond - m_vFirst).normalized;
                    m_vSecond = m_vFirst + normal * fLength;
                    FinishDragging();
                }
            }

            if (m_eOpMode == OpMode.OM_DrawNewRect)
            {
                if (m_eClickMode == ClickMode.CM_Second)
                {
                    // The first typed length fixes the width, and CM_ConfirmedOnePoint then lets
                    // only y follow the pointer.
                    m_eClickMode = ClickMode.CM_ConfirmedOnePoint;
                    // The sign follows the side the pointer is on. With first.x = 1, second.x =
                    // 0.5 and a length of 2, second.x becomes 1 − 2 = −1.
                    fLength = m_vSecond.x > m_vFirst.x ? fLength : -fLength;
                    m_vSecond.x = m_vFirst.x + fLength;
                    SetLengthViewVectorSecond();
                }
                else if (m_eClickMode == ClickMode.CM_ConfirmedOnePoint)
                {
                    // The second typed length fixes the height the same way, then FinishDragging
                    // clips and commits the rectangle.
                    fLength = m_vSecond.y > m_vFirst.y ? fLength : -fLength;
                    m_vSecond.y = m_vFirst.y + fLength;
                    FinishDragging();
                }
            }

            if (m_eOpMode == OpMode.OM_DrawCircle)
            {
                if (m_eClickMode == ClickMode.CM_Second)
                {
                    // For circles the typed length is the radius.
                    Vector2 normal = (m_vSecond - m_vFirst).normalized;
                    m_vSecond = m_vFirst + normal * fLength;
                    FinishDragging();
                }
            }
        }

        /// <summary>
        /// Converts through the edit view captured in m_editView.
        /// </summary>
        private Vector2 ScreenToMeter(Vector2 ptInScreen)
        {
            return m_editView.ScreenToMeter(ptInScreen);

        }

        private Vector2 MeterToScreen(Vector2 vPos)
        {
            return m_editView.MeterToScreen(vPos);
        }

        #endregion

        /// <summary>
        /// 编辑后，标脏，使得自动存储有效，否则点键返回时，无法正确得到存储
        /// </summary>
        public void PostChange()
        {
            // Posts the change on m_OpeLayer with the session's end callback, so Begin* must have
            // bound a layer first.
            m_OpeLayer.PostChanged(m_cbOnEndOperation);

            m_bDirty = true;
        }

        public void PostChange(OperationLayer layer)
        {
            layer.PostChanged(m_cbOnEndOperation);

            m_bDirty = true;
        }

        /// <summary>
        /// Deletes every vertex linked to fewer than two segments. A null layer, meaning no session
        /// has started, does nothing.
        /// </summary>
        public void DeleteFailurePoint()
        {
            if (m_OpeLayer == null)
                return;

            //this circle is to delet the point
            List<OperationVertex> opeVertexList = m_OpeLayer.GetLayerVertexList();
            for (int i = 0; i < opeVertexList.Count; i++)
            {
                if (opeVertexList[i].GetLinkedCount() < 2)
                {
                    m_OpeLayer.DeletePoint(opeVertexList[i]);
                }
            }
        }

        #region MinoLix UI Layer Operation

        /// <summary>
        /// Marks the ring of every drop ceiling in every room of the floor as dirty. Ceilings
        /// without a ring are skipped.
        /// </summary>
        public void DropCeilsRingMarkDirty(HouseManager.Floor floor)
        {
            List<HouseManager.Room> rooms = floor.GetRooms();
            foreach (HouseManager.Room room in rooms)
            {
                List<DropCeilings.DropCeiling> ceilList = room.GetDropCeils();
                foreach (DropCeilings.DropCeiling ceil in ceilList)
                {
                    Ring ring = ceil.GetRing();
                    if (ring != null)
                        ring.MarkDirty();
                }
            }
        }

        /// <summary>
        /// Posts the change before Reset, then closes the AMT_DropCeiling2D action. Reset leaves
        /// m_OpeLayer set, so the order of PostChange and Reset is not what matters here.
        /// </summary>
        public void EndOperation()
        {
            PostChange();
            Reset();
            ActionManager.Get(ActionType.AMT_DropCeiling2D).End(
                TSingleton<UIController>.Instance().GetView<DropCeilings.DropCeilingEditView>().UpdateUndoRedoBtn);
        }
        #endregion

        //判断点击的当前位置是否可以执行，如：绘制墙时，连续两次点击一个地方，取消第二次
        public bool UpdatePoint(Vector2 vMeterPos)
        {
            // Snaps the position on each axis, except in circle mode, where only the centre snaps,
            // to existing curve centres. vMeterPos is a value parameter, so the snapping stays
            // inside this method; Update's drag handlers get the unsnapped position.
            if (m_eOpMode != OpMode.OM_DrawCircle)
                UpdateAdsorbPoints(ref vMeterPos);

            if (m_eOpMode == OpMode.OM_DrawNewLine)
            {
                // Until the first point is confirmed, both points follow the pointer.
                if (m_eClickMode == ClickMode.CM_First)
                {
                    m_vFirst = vMeterPos;
                    m_vSecond = m_vFirst;
                }
                else if (m_vFirst != vMeterPos)
                {
                    if (m_eClickMode == ClickMode.CM_Second)
                    {
                        // Returns false when the new segment fails the curve test. Update then
                        // skips its drag handling for this position.
                        if (!IsValidDrawCurverData(m_vFirst, vMeterPos))//判断是否为重复绘制
                            return false;

                        m_vSecond = vMeterPos;
                        TSingleton<UIController>.Instance().GetView<Draw2D.LengthInputView>().SetVector(m_vFirst, m_vSecond, 30);
                    }
                }
            }
            else if (m_eOpMode == OpMode.OM_DrawNewRect)
            {
                if (m_eClickMode == ClickMode.CM_First)
                {
                    m_vFirst = vMeterPos;
                    m_vSecond = m_vFirst;
                }
                else if (ClickMode.CM_ConfirmedOnePoint == m_eClickMode)
                {
                    // After the width is typed, only the y coordinate follows the pointer.
                    m_vSecond.y = vMeterPos.y;
                    SetLengthViewVectorSecond();
                }
                else if (m_vFirst != vMeterPos && m_eClickMode == ClickMode.CM_Second)
                {
                    // Before the width is confirmed, the opposite corner follows the pointer
                    // freely.
                    m_vSecond = vMeterPos;
                    SetLengthViewVectorFirst();
                }
            }
            else if (m_eOpMode == OpMode.OM_DrawCircle)
            {
                if (m_eClickMode == ClickMode.CM_First)
                {
                    // A centre within 0.08 m of an existing curve centre snaps onto it.
                    NearlyCenterPoit(ref vMeterPos);
                    m_vFirst = vMeterPos;
                    m_vSecond = m_vFirst;
                }
                else if (m_vFirst != vMeterPos && m_eClickMode == ClickMode.CM_Second)
                {
                    float radius = (m_vFirst - vMeterPos).magnitude;
                    Vector3[] vertices;
                    vertices = CGMath.CirclePoints(m_vFirst, Vector2.right, Vector2.up, radius, 64u);
                    if (m_OpeRoom.IsPointInRoom(vMeterPos, 0.001f, false))
                        DrawCircleValid(vertices);

                    m_vSecond = vMeterPos;
                    TSingleton<UIController>.Instance().GetView<Draw2D.LengthInputView>().SetVector(m_vFirst, m_vSecond, 30);
                }
            }

            // Every path other than the rejected line segment reports true, including an unchanged
            // position.
            return true;
        }

        //判断是否可以绘制圆
        public bool IsDrawCircle(Vector2 vMeterPos)
        {
            // Uses m_vFirst as the centre and the distance to vMeterPos as the radius, with the
            // same 64-point test as drawing.
            float radius = (m_vFirst - vMeterPos).magnitude;
            Vector3[] vertices = CGMath.CirclePoints(m_vFirst, Vector2.right, Vector2.up, radius, 64u);
            if (!DrawCircleValid(vertices))
            {
                return false;
            }
            return true;
        }

        //判断圆不能相交太阳眼
        private bool DrawCircleValid(Vector3[] vertices)
        {
            // Fails on an empty array, or if any circle point lies outside the room with a 0.001
            // tolerance.
            int length = vertices.Length;
            if (length < 1)
                return false;

            for (int i = 0; i < length; i++)
            {
                if (!m_OpeRoom.IsPointInRoom(vertices[i], 0.001f, false))
                    return false;
            }

            // Checks every segment of the room's drop-ceiling layer against every chord of the
            // circle.
            List<Segment> segmentList = m_OpeRoom.GetDropCeilsLayer().GetLayerSegmentList();
            Vector2 pIntersect = Vector2.zero;
            for (int a = 0; a < segmentList.Count; a++)
            {
                int index = vertices.Length;
                for (int b = 0; b < length; b++)
                {
                    // Wraps the last point to the first, so 64 points give 64 chords.
                    int indexTwo = (b + 1) % index;
                    int iNumIntersection = CGMath.SegmentsIntersection(segmentList[a].GetStart().GetVector(),
                        segmentList[a].GetEnd().GetVector(),
                        vertices[b],
                        vertices[indexTwo], ref pIntersect, 0.1f, 0.0001f);
                    // Returns false as soon as SegmentsIntersection reports 0 for any pair, with
                    // tolerances 0.1 and 0.0001.
                    if (0 == iNumIntersection) return false;
                }
            }

            return true;
        }

        //绘制曲线吸附 以及 调整绘制圆角的控制点
        //吸附到已经存在的曲线控制点
        private void NearlyCenterPoit(ref Vector2 vPoint)
        {
            // Compares the point with every curve's centre in list order. If several centres are
            // within 0.08, the last one in range of the point as it then stands wins.
            List<Curver> curvers = m_OpeLayer.GetCurvers();
            for (int i = 0; i < curvers.Count; i++)
            {
                if (CGMath.VectorSize(curvers[i].CenterPoint - vPoint) < 0.08f)
                {
                    vPoint = curvers[i].CenterPoint;
                }
            }
        }

        private bool IsValidDrawCurverData(Vector2 pointOne, Vector2 PointTwo)
        {
            // Tests the segment against every chord of every curve, including the closing chord
            // from the last point to the first. It returns false as soon as SegmentsIntersection
            // reports 0. With no curves it returns true.
            List<Curver> curvers = m_OpeLayer.GetCurvers();
            Vector2 pIntersect = Vector2.zero;
            for (int i = 0; i < curvers.Count; i++)
            {
                Curver curver = curvers[i];
                int count = curver.CurverPoints.Count;
                int index = 0;
                for (int j = 0; j < count; j++)
                {
                    index = (j + 1) % count;
                    if (CGMath.SegmentsIntersection(curver.CurverPoints[j], curver.CurverPoints[index], pointOne, PointTwo, ref pIntersect, 0.001f, 0.0001f) == 0)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private bool DrawRectIsValid(Vector2 vFirst, Vector2 vSecond)
        {
            // Builds the four corners in order, from first, along x, to the opposite corner, then
            // along y. It stops at the first corner outside the room or the first edge that fails
            // IsValidDrawCurverData.
            float x = vSecond.x - vFirst.x;
            float y = vSecond.y - vFirst.y;
            Vector2 point_02 = new Vector2(m_vFirst.x + x, m_vFirst.y);
            Vector2 point_04 = new Vector2(m_vFirst.x, m_vFirst.y + y);
            List<Vector2> allPoint = new List<Vector2> { m_vFirst, point_02, vSecond, point_04 };

            bool isValid = true;
            for (int i = 0; i < allPoint.Count; i++)
            {
                if (!m_OpeRoom.IsPointInRoom(allPoint[i], 0.001f, false))
                {
                    isValid = false;
                    break;
                }
                int next = (i + 1) % allPoint.Count;
                if (!IsValidDrawCurverData(allPoint[i], allPoint[next]))
                {
                    isValid = false;
                    break;
                }
            }
            return isValid;
        }

        //绘绘制矩形显示长度
        private void SetLengthViewVectorFirst()
        {
            // While the opposite corner moves, the input view shows the width edge, from m_vFirst
            // to (m_vSecond.x, m_vFirst.y), and the label view shows the height edge.
            Vector2 first = new Vector2(m_vSecond.x, m_vFirst.y);
            Vector2 sceond = new Vector2(m_vFirst.x, m_vSecond.y);

            // In quadrants 1 and 3 of m_vSecond relative to m_vFirst, the width vector starts at
            // m_vFirst. In quadrants 2 and 4 both vectors are passed in reverse order.
            switch (CGMath.GetPointQuadrantRelativeAnotherPoint(m_vSecond, m_vFirst))
            {
                case Quadrant.Quadrant_first:
                case Quadrant.Quadrant_third:
                    TSingleton<UIController>.Instance().GetView<Draw2D.LengthInputView>().SetVector(m_vFirst, first, 30);
                    TSingleton<UIController>.Instance().GetView<Draw2D.LengthLabelView>().SetVector(sceond, m_vFirst, 30);
                    break;
                case Quadrant.Quadrant_second:
                case Quadrant.Quadrant_fourth:
                    TSingleton<UIController>.Instance().GetView<Draw2D.LengthInputView>().SetVector(first, m_vFirst, 30);
                    TSingleton<UIController>.Instance().GetView<Draw2D.LengthLabelView>().SetVector(m_vFirst, sceond, 30);
                    break;
            }
        }

        //绘绘制矩形显示长度
        private void SetLengthViewVectorSecond()
        {
            // After the width is confirmed, the roles swap: the input view shows the height edge,
            // from m_vFirst to (m_vFirst.x, m_vSecond.y), and the label shows the width.
            Vector2 first = new Vector2(m_vFirst.x, m_vSecond.y);
            Vector2 second = new Vector2(m_vSecond.x, m_vFirst.y);

            switch (CGMath.GetPointQuadrantRelativeAnotherPoint(m_vSecond, m_vFirst))
            {
                case Quadrant.Quadrant_first:
                case Quadrant.Quadrant_third:
                    TSingleton<UIController>.Instance().GetView<Draw2D.LengthInputView>().SetVector(first, m_vFirst, 30);
                    TSingleton<UIController>.Instance().GetView<Draw2D.LengthLabelView>().SetVector(m_vFirst, second, 30);
                    break;
                case Quadrant.Quadrant_second:
                case Quadrant.Quadrant_fourth:
                    TSingleton<UIController>.Instance().GetView<Draw2D.LengthInputView>().SetVector(m_vFirst, first, 30);
                    TSingleton<UIController>.Instance().GetView<Draw2D.LengthLabelView>().SetVector(second, m_vFirst, 30);
                    break;
            }
        }

        public bool IsOperating()
        {
            return m_bInOperation;
        }

        /// <summary>
        /// True while the next click or typed length would add a segment to the loop.
        /// </summary>
        public bool IsDrawNewLine()
        {
            return m_eClickMode == ClickMode.CM_Second && m_eOpMode == OpMode.OM_DrawNewLine;
        }

        public bool IsDrawNewRect()
        {
            return ((m_eClickMode == ClickMode.CM_Second) || (m_eClickMode == ClickMode.CM_ConfirmedOnePoint)) && m_eOpMode == OpMode.OM_DrawNewRect;
        }

        public bool IsDrawNewCircle()
        {
            return m_eClickMode == ClickMode.CM_Second && m_eOpMode == OpMode.OM_DrawCircle;
        }

        public bool IsDragCircle()
        {
            return m_eOpMode == OpMode.OM_DragCurver;
        }

        public OpMode GetOpMode()
        {
            return m_eOpMode;
        }

        public void SetOpModel(OpMode mode)
        {
            // Setting OM_None also ends the session for Update; other modes leave m_bInOperation
            // as it was.
            m_eOpMode = mode;
            if (m_eOpMode == OpMode.OM_None)
            {
                m_bInOperation = false;
            }
        }

        public void Reset()
        {
            // Points become CGMath.INVALID_VECTOR2. The layer, room, end callback, m_lstOpeVertex
            // and the dirty flag are kept.
            m_vFirst = CGMath.INVALID_VECTOR2;
            m_vSecond = CGMath.INVALID_VECTOR2;
            m_lstVertex.Clear();
            m_lstDragingPoint.Clear();
            m_SaveOpLayer.Clear();
            m_eClickMode = ClickMode.CM_First;
            m_eOpMode = OpMode.OM_None;
            m_bInOperation = false;
            lstHorizontalAdsorbPoints.Clear();
            lstVerticalAdsorbPoints.Clear();
        }

        public bool Update(Vector2 vMeterPos)
        {
            // Outside a session, or when UpdatePoint rejects the position, no drag handler runs
            // and false is returned.
            if (!m_bInOperation)
            {
                return false;
            }

            else if (UpdatePoint(vMeterPos) == false)
            {
                return false;
            }
            else
            {
                switch (m_eOpMode)
                {
                    case OpMode.OM_DragLine:

                        DragLine(vMeterPos);
                        break;
                    case OpMode.OM_DragPoint:
                        // A pointer exactly on the vertex is skipped, so no undo action opens
                        // without movement.
                        if ((vMeterPos - m_OpeVert.GetVector()) != Vector2.zero)
                        {
                            DragPoint(vMeterPos);
                        }
                        break;
                    case OpMode.OM_DragCurver:
                        DragCurverCtrlPoint(vMeterPos);
                        break;
                }
                return true;
            }
        }

        private void UpdateAdsorbPoints(ref Vector2 vMeterPos)
        {
            // Snaps x and y separately, each to the first point found within 0.06 m. The search
            // order is: points of the loop being drawn, then layer vertices with curves reduced to
            // their centres, then the room outline. A coordinate set by an earlier list is not
            // overridden by a later one.
            lstHorizontalAdsorbPoints.Clear();
            lstVerticalAdsorbPoints.Clear();

            // float.MaxValue marks an axis that has not snapped yet.
            Vector2 adsorbPoint = new Vector2(float.MaxValue, float.MaxValue);
            if (m_lstDragingPoint != null && m_lstDragingPoint.Count > 0)
            {
                AdsorbPointByPointList(vMeterPos, ref adsorbPoint, m_lstDragingPoint);
            }

            //排序
            List<Vector2> points = new List<Vector2>();
            List<Vector2> layerVertex = GetLayerVertexWithoutCurver();
            // Sorted farthest first, because AdsorbPointByPointList scans from the end and so
            // meets the nearest point first.
            SortPointsByDistance(vMeterPos, layerVertex, ref points);

            if (points != null && points.Count > 0)
            {
                AdsorbPointByPointList(vMeterPos, ref adsorbPoint, points);
            }
            //排序
            List<Vector2> roomPoint = m_OpeRoom.FloorPolygon.GetContourNotHole(0).ToList();
            List<Vector2> roomPoints = new List<Vector2>();
            SortPointsByDistance(vMeterPos, roomPoint, ref roomPoints);

            if (roomPoints != null && roomPoints.Count > 0)
            {
                AdsorbPointByPointList(vMeterPos, ref adsorbPoint, roomPoints);
            }
            // For example, with the pointer at (1.03, 2.5) and a layer vertex at (1.0, 4.0), x
            // becomes 1.0, and y stays 2.5 unless some point's y lies within 0.06.
            if (adsorbPoint.x != float.MaxValue)
            {
                vMeterPos.x = adsorbPoint.x;
            }
            if (adsorbPoint.y != float.MaxValue)
            {
                vMeterPos.y = adsorbPoint.y;
            }
        }

        //点排序
        private void SortPointsByDistance(Vector2 vMeterPos, List<Vector2> sortList, ref List<Vector2> points)
        {
            // Selection sort: each pass appends the farthest point not yet in points, so the
            // result runs from farthest to nearest.
            for (int i = 0; i < sortList.Count; i++)
            {
                float distance = 0;
                Vector2 maxPoint = Vector2.zero;
                for (int j = 0; j < sortList.Count; j++)
                {
                    if (!points.Contains(sortList[j]) && distance < Vector2.Distance(vMeterPos, sortList[j]))
                    {
                        distance = Vector2.Distance(vMeterPos, sortList[j]);
                        maxPoint = sortList[j];
                    }
                }
                points.Add(maxPoint);
            }
        }

        private void AdsorbPointByPointList(Vector2 vMeterPos, ref Vector2 adsorbPoint, List<Vector2> points)
        {
            // Scans from the last element. Each axis takes the first match and ignores later ones,
            // and each match is recorded for display.
            for (int i = points.Count - 1; i >= 0; i--)
            {
                if (adsorbPoint.x == float.MaxValue && IsAdsorbPointX(vMeterPos, points[i], 0.06f))
                {
                    adsorbPoint.x = points[i].x;
                    lstVerticalAdsorbPoints.Add(new OperationVertex(points[i], false));
                }
                if (adsorbPoint.y == float.MaxValue && IsAdsorbPointY(vMeterPos, points[i], 0.06f))
                {
                    adsorbPoint.y = points[i].y;
                    lstHorizontalAdsorbPoints.Add(new OperationVertex(points[i], false));
                }
            }
        }

        private bool IsAdsorbPointX(Vector2 vMeterPos, Vector2 point, float exent)
        {
            // The comparison is strict, so a difference of exactly the extent does not snap.
            if (Mathf.Abs(vMeterPos.x - point.x) < exent)
            {
                return true;
            }
            return false;
        }

        private bool IsAdsorbPointY(Vector2 vMeterPos, Vector2 point, float exent)
        {
            if (Mathf.Abs(vMeterPos.y - point.y) < exent)
            {
                return true;
            }
            return false;
        }

        public List<Ring> GetEditingRings()
        {
            // Closed rings of the layer bound by the current session.
            return m_OpeLayer.GetLayerClosedRingList();
        }

        /// <summary>
        /// 获取图层里面所有的点
        /// </summary>
        /// <returns></returns>
        public List<Vector2> GetLayerVertex()
        {
            // Positions only, copied into a new list.
            List<Vector2> vList = new List<Vector2>();

            foreach (var v in m_OpeLayer.GetLayerVertexList())
            {
                vList.Add(v.GetVector());
            }

            return vList;
        }

        /// <summary>
        /// 计算进行点排序时，由于曲线的控制点不需要，因此去除（曲线的其他点，尤其是曲线上的点会有吸附感）
        /// </summary>
        /// <returns></returns>
        public List<Vector2> GetLayerVertexWithoutCurver()
        {
            // Replaces each curve's points with its centre, so snapping ignores points on the
            // curve but can still find the centre.
            List<Curver> curvers = m_OpeLayer.GetCurvers();
            List<Vector2> points = new List<Vector2>();
            foreach (var v in m_OpeLayer.GetLayerVertexList())
            {
                points.Add(v.GetVector());
            }
            for (int i = 0; i < curvers.Count; i++)
            {
                Curver curver = curvers[i];
                for (int j = 0; j < curver.CurverPoints.Count; j++)
                {
                    // List.Remove drops only the first equal entry for each curve point.
                    points.Remove(curver.CurverPoints[j]);
                }

                points.Add(curver.CenterPoint);
            }
            return points;
        }

        public List<Vector2> GetDraggingPoint()
        {
            // A copy, so callers cannot change the session's drag list.
            return new List<Vector2>(m_lstDragingPoint);
        }

        public void DeleteCurrentPoint()
        {
            // Undoes the last placed loop point. It does nothing when m_vFirst is Vector2.zero or
            // no point has been placed.
            if (m_vFirst != Vector2.zero && m_lstDragingPoint.Count > 0)
            {
                // Removes the first entry equal to m_vFirst, then makes the new last point the
                // current one.
                m_lstDragingPoint.Remove(m_vFirst);
                if (m_lstDragingPoint.Count > 0)
                {
                    m_vFirst = m_lstDragingPoint[m_lstDragingPoint.Count - 1];
                }
                else
                {
                    // Removing the only point ends the shape and hides both length views.
                    ResetPointInfo();
                    m_vFirst = m_vSecond;
                }

                Draw2D.LengthLabelView lengthLabelView = TSingleton<UIController>.Instance().GetView<Draw2D.LengthLabelView>();
                //删除当前顶点标签
                int iNumChildren = lengthLabelView.transform.childCount;
                // The length label view holds one child per labelled segment, so its last child is
                // the label of the removed segment.
                if (iNumChildren > 0)
                {
                    GameObject.DestroyImmediate(lengthLabelView.transform.GetChild(iNumChildren - 1).gameObject);
                }

                // Restarts the length input from the new last point to the pointer.
                if (m_lstDragingPoint.Count > 0)
                {
                    Vector2 vMeterPos = ScreenToMeter(Input.mousePosition);
                    TSingleton<UIController>.Instance().GetView<Draw2D.LengthInputView>().EndEdit();
                    TSingleton<UIController>.Instance().GetView<Draw2D.LengthInputView>().SetVector(m_lstDragingPoint[m_lstDragingPoint.Count - 1],
                        vMeterPos, 30);
                }
            }
        }

        public void DeleteDropCeiling(DropCeilings.DropCeiling ceil)
        {
            // The deletion is bracketed by Begin and End of the AMT_DropCeiling2D action on the
            // ceiling's own room, so it does not need an active editing session.
            ActionManager.Get(ActionType.AMT_DropCeiling2D).Begin<DropCeiling2DAction>(ceil.AttachRoom);
            ceil.AttachRoom.DeleteDropCeil(ceil);
            TSingleton<DropCeilOpera>.Instance().PostChange(ceil.AttachRoom.GetDropCeilsLayer());
            ActionManager.Get(ActionType.AMT_DropCeiling2D).End(
                TSingleton<UIController>.Instance().GetView<DropCeilings.DropCeilingEditView>().UpdateUndoRedoBtn);
        }

        // 区域裁剪
        private bool ClipPolygon(Vector2 first, Vector2 second)
        {
            // Builds the axis-aligned rectangle with corners first and second, intersects it with
            // the room floor, subtracts floor holes, and adds each remaining outer contour to the
            // layer.
            bool bResult = false;
            //计算吊顶在房间内区域
            List<Vector2> roomPoints = new List<Vector2>();
            roomPoints.Add(first);
            roomPoints.Add(new Vector2(first.x, second.y));
            roomPoints.Add(second);
            roomPoints.Add(new Vector2(second.x, first.y));
            Polygon tempPoly = new Polygon();
            tempPoly.AddContour(new VertexList(roomPoints.ToArray()), false);
            // GPC_INT keeps only the part of the rectangle that lies inside the floor polygon.
            tempPoly = GpcWrapper.Clip(GpcOperation.GPC_INT, m_OpeRoom.FloorPolygon, tempPoly);

            //扣除房间内的挖洞区
            if (!ClipFloorHoles(ref tempPoly))
                return false;

            VertexList[] contours = tempPoly.Contour;
            if (contours != null && contours.Length > 0)
            {
                for (int j = 0; j < contours.Length; j++)
                {
                    // Hole contours of the result are skipped; only outer contours become rings.
                    if (!tempPoly.ContourIsHole[j])
                    {
                        List<Vector2> polyVertex = contours[j].ToPoints().ToList();
                        polyVertex = CGMath.MergeCollinearPoints(polyVertex, 0.001f);
                        // Closes each contour by repeating its first point.
                        polyVertex.Add(new Vector2(polyVertex[0].x, polyVertex[0].y));
                        // bResult keeps the value from the last AddPolygon call. With no outer
                        // contour it stays false.
                        bResult = m_OpeLayer.AddPolygon(polyVertex, 0, true);
                    }
                }
            }
            // Cleanup runs whether or not any contour was added.
            DeleteFailurePoint();
            return bResult;
        }

        /// <summary>
        /// Same clipping as the rectangle overload, but it returns the clipped polygon through poly
        /// instead of adding it to the layer.
        /// </summary>
        private bool ClipPolygon(ref Polygon poly)
        {
            //计算吊顶在房间内区域
            poly = poly.Clip(GpcOperation.GPC_INT, m_OpeRoom.FloorPolygon);

            //扣除房间内的挖洞区
            if (!ClipFloorHoles(ref poly))
                return false;
            return true;
        }

        private bool ClipFloorHoles(ref Polygon poly)
        {
            // Works on a copy, so poly is changed only when every hole check passes.
            Polygon clipedPoly = poly.Copy();
            List<HouseManager.FloorHoleArea> floorHoleAreaList = TSingleton<FloorHoleOpe.FloorHoleAreaOperation>.Instance().FloorHoleAreas;
            for (int i = 0; i < floorHoleAreaList.Count; i++)
            {
                Polygon floorHolePoly = floorHoleAreaList[i].GetPolygon();
                // For each floor hole, takes the hole minus the current ceiling. When IsValid
                // rejects that difference, a message is logged and false is returned.
                Polygon invalidPoly = GpcWrapper.Clip(GpcOperation.GPC_DIFF, floorHolePoly, clipedPoly);
                if (!invalidPoly.IsValid())
                {
                    TSingleton<Tool.UIHelper>.Instance().LogMessage("吊顶区域不能包括挖洞区域！", HUD.MessageColor.Black);
                    return false;
                }
                // Otherwise the hole is cut out of the ceiling before the next hole is tested.
                clipedPoly = clipedPoly.Clip(GpcOperation.GPC_DIFF, floorHolePoly);
            }
            // Reached only after every hole passed, with every hole removed.
            poly = clipedPoly;
            return true;
        }
    }
}
