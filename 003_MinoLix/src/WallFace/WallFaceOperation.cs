/*
 * Drives interactive editing of one wall face's areas and waistline bands: selecting one, dragging
 * its vertices, edges or the whole band, drawing new polylines, rectangles or bands, and keeping
 * an undo history of XML snapshots. A single mode value, m_CurOpMode, is shared by the drag flow
 * and the create flow. The current selection is mirrored into an OperationLayer whose segments
 * produce the drag lines and drag vertices that callers read back. Begin* calls set the mode and
 * rebuild the snap targets, Update* calls move layer points on each cursor move, and EndDrag or
 * FinishCreatingStep hand the result to WallFaceAreaMgr and record a snapshot. InitWallFaceData
 * must come before any editing, and OnExit re-attaches a valid area group to its room before it
 * clears the data.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using MinoLix.Core;
using MinoLix.OM;
using MinoLix.Draw2D;
using MinoLix.UIMgr;
using MinoLix.Tool;

namespace MinoLix.WallFace
{
    public class WallFaceOperation : TSingleton<WallFaceOperation>
    {
        /// <summary>
        /// Holds one value for the current interaction. The drag modes (point, line, whole
        /// waistline) and the create modes (line, rect, waistline) share it, so entering one flow
        /// ends the other, and ExitDragState or ExitCreateState puts it back to OM_None.
        /// </summary>
        public enum OpMode
        {
            OM_None = 0,
            OM_DragPoint = 1,
            OM_DragLine,
            /// <summary>
            /// 管控在拖动线的时候移动
            /// </summary>
            OM_DragWaistline,
            OM_NewLine,
            OM_NewRect,
            OM_NewWaistLine,
        }

        /// <summary>
        /// Step of a create gesture. CM_First waits for the first point and CM_Second for the next
        /// one. CM_ConfirmedOnePoint is used only by rectangle creation, after a typed width has
        /// fixed the x of the second corner so that only y still follows the cursor.
        /// </summary>
        public enum ClickMode
        {
            CM_None = 0,
            CM_First = 1,
            CM_Second = 2,
            CM_ConfirmedOnePoint = 3
        }
        /// <summary>
        /// Minimum distance a second point must keep from the first before a create step is
        /// accepted (see IsSecondNewPointVaild).
        /// </summary>
        private const float m_fAnchorPointTolerance = 0.121f;
        /// <summary>
        /// Snap radius in meters, used by the per-axis point snap, by snapping a new line back onto
        /// its first point, and as the extra band beyond a waistline's half width in the height
        /// snap.
        /// </summary>
        private const float m_fAbsorbPointTolerance = 0.06f;
        /// <summary>
        /// Hit width of every drag line. It is also used as the half thickness of the preview band
        /// while a new waistline follows the cursor, which gives a 0.06 thick preview.
        /// </summary>
        private const float m_fDragLineWidth = 0.03f;
        /// <summary>
        /// Thickness of a waistline created from a typed height. It equals twice the preview half
        /// width, so the typed result matches the preview.
        /// </summary>
        private const float m_fDefaultWaistlineWidth = 0.06f;
        /// <summary>
        /// Applied as a negative y (-1.03) to place the new waistline preview until the cursor
        /// first enters the wall face.
        /// </summary>
        private const float m_fDefaultNewWaistlineHeight = 1.03f;

        /// <summary>
        /// Last preview center height of a new waistline. While the cursor is off the wall face,
        /// after having entered it once, the preview holds this height.
        /// </summary>
        private float m_fTempNewWaistlineHeight = 0;
        private bool m_bHasMouseEnterWallFaceInNewWaistline = false;

        /// <summary>
        /// Points of the shape being created. For a polyline these are the committed clicks, for a
        /// rectangle or waistline the four corners. Its count decides InProgressOfCreate and the
        /// first-point snap.
        /// </summary>
        private List<Vector2> m_lstNewAreaPoints = new List<Vector2>();
        private Vector2 m_vFirst = Vector2.zero;
        private Vector2 m_vSecond = Vector2.zero;
        
        
        // 当前是否管控的选中状态
        private WallFaceWaistLine m_SelectedWaistLine = null;
        public WallFaceWaistLine SelectedWaistLine { get { return m_SelectedWaistLine; } }
        private WallFaceArea m_SelectedArea = null;
        public WallFaceArea SelectedArea { get { return m_SelectedArea; } }
        private OpMode m_CurOpMode = OpMode.OM_None;
        private ClickMode m_ClickMode = ClickMode.CM_None;
        // 当前操作层
        private OperationLayer m_SelectedObjLayer = null;
        // 当前拖拽线条存在
        private List<WallFaceAreaDragLine> m_lstDragLines = new List<WallFaceAreaDragLine>();
        /// <summary>
        /// Vertices that can be dragged on the selected shape, taken from each layer segment's
        /// start and kept free of duplicates. UpdateDraggingWaistline reads them by index, so their
        /// order follows the layer's segment order.
        /// </summary>
        private List<OperationVertex> m_lstDragOpeVertex = new List<OperationVertex>();
        /// <summary>
        /// 拖动使能量口的中心线移动时保存开始拖拽的点位置，在拖动的时候计算偏移
        /// </summary>
        private Vector2 m_vStartDraggingWaistlinePoint = Vector2.zero;

        // 首尾点允许吸附
        private bool m_bAbsordNewLinePoints = false;

        public List<Vector2> NewAreaPoints { get { return m_lstNewAreaPoints; } }
        public Vector2 FirstPoint { get { return m_vFirst; } }
        public Vector2 SecondPoint { get { return m_vSecond; } }
        
        // 当前操作的管控
        private WallFaceData m_WallFaceData = null;
        public WallFaceData WallFaceData { get { return m_WallFaceData; } }
        // 当前拖拽的线条
        private WallFaceAreaDragLine m_DraggingLine = null;
        public WallFaceAreaDragLine DraggingLine { get { return m_DraggingLine; } }
        // 当前拖动的点
        private OperationVertex m_DraggingPoint = null;
        public float AbsorbHeightOnOperateWaistline { get; set; }
        private List<Vector2> m_lstAbsordPoints = new List<Vector2>();
        // 坐标系转化函数
        private DelScreenToMeter m_ScreenToMeter = null;
        private DelMeterToScreen m_MeterToScreen = null;

        // 撤销重做
        private bool m_bIsTempXml = false;
        /// <summary>
        /// 是否是设置撤销、重做的xml设置
        /// </summary>
        public bool IsTempXml { get { return m_bIsTempXml; } }
        // 管控复制基础对象
        private WallFaceData m_WallFaceDataCopyBase;
        public WallFaceData WallFaceDataCopyBase { get { return m_WallFaceDataCopyBase; } set { m_WallFaceDataCopyBase = value; } }
        private List<XmlDocument> m_lstXmlDocument = new List<XmlDocument>();
        /// <summary>
        /// Position of the current snapshot in m_lstXmlDocument. The value -1 means the history is
        /// empty. TempSave drops every snapshot after this index before it appends a new one, so a
        /// save after an undo discards the redo branch.
        /// </summary>
        private int m_xmlIndex = -1;

        /// <summary>
        /// Starts an edit session: it takes the data, removes its area group from the owning room
        /// for the duration of the edit, and hands the data to WallFaceAreaMgr with the hole
        /// contours cleared. Every other method that reads m_WallFaceData relies on this call
        /// having run first.
        /// </summary>
        public void InitWallFaceData(WallFaceData data)
        {
            m_WallFaceData = data;
            m_WallFaceData.AreaGroup.GetOwner<Game.HouseManager.Room>().RemoveWallFaceAreaGroup(m_WallFaceData.AreaGroup);
            TSingleton<WallFaceAreaMgr>.Instance().InitWallFaceData(m_WallFaceData);
            TSingleton<WallFaceAreaMgr>.Instance().ClearAreaHoleContours();
        }
        /// <summary>
        /// OnExitSelectArea still dereferences m_WallFaceData, so it must run before the data is
        /// cleared and set to null. After this call, operations that read m_WallFaceData would
        /// throw until InitWallFaceData runs again.
        /// </summary>
        public void OnExit()
        {
            OnExitSelectArea();
            TSingleton<WallFaceAreaMgr>.Instance().ClipAreas();
            TSingleton<WallFaceAreaMgr>.Instance().ClearWallFaceData();
            m_WallFaceData = null;
        }
        public void OnExitSelectArea()
        {
            TSingleton<WallFaceAreaMgr>.Instance().ClipAreas();
            // The group goes back to its room only when it still holds something valid. Otherwise
            // the room is left without it, since InitWallFaceData had removed it.
            if (m_WallFaceData.AreaGroup.IsVaild)
            {
				m_WallFaceData.AreaGroup.GetOwner<Game.HouseManager.Room>().AddWallFaceAreaGroup(m_WallFaceData.AreaGroup);
            }
			ExitSelectedState();
        }
        /// <summary>
        /// Returns an empty list instead of throwing when no wall face is being edited.
        /// </summary>
        public List<WallFaceArea> GetAllWallFaceArea()
        {
            if (m_WallFaceData == null)
                return new List<WallFaceArea>();
            return m_WallFaceData.AreaGroup.GetAllWallFaceArea(true);
        }
        public void ClearAllWallFaceArea()
        {
			m_WallFaceData.AreaGroup.ClearAllWallFaceArea();
        }
        public void InitCoordinateChangeDel(DelScreenToMeter delScreenToMeter, DelMeterToScreen delMeterToScreen)
        {
            m_ScreenToMeter = delScreenToMeter;
            m_MeterToScreen = delMeterToScreen;
        }
        /// <summary>
        /// Selection is exclusive: the waistline is cleared, a fresh layer is built from the area's
        /// polygon, and the distance manager and the drag lines are rebuilt from that layer.
        /// </summary>
        public void SelectWallFaceArea(WallFaceArea area)
        {
            m_SelectedWaistLine = null;
            m_SelectedArea = area;
            m_SelectedObjLayer = new OperationLayer();
            UpdateSelectedAreaLayer();
            TSingleton<WallFaceDistanceManager>.Instance().SetOperationLayer(m_SelectedArea, m_SelectedObjLayer);
            TSingleton<WallFaceDistanceManager>.Instance().ResetDescribe();
            UpdateDragDatas();
        }
        /// <summary>
        /// Mirror of SelectWallFaceArea for a waistline: the area selection is cleared and the
        /// layer is built from the waistline's outer polygon.
        /// </summary>
        public void SelectWaistLine(WallFaceWaistLine waistLine)
        {
            m_SelectedArea = null;
            m_SelectedWaistLine = waistLine;
            m_SelectedObjLayer = new OperationLayer();
            UpdateSelectedWaistLineLayer();
            TSingleton<WallFaceDistanceManager>.Instance().SetOperationLayer(m_SelectedWaistLine, m_SelectedObjLayer);
            TSingleton<WallFaceDistanceManager>.Instance().ResetDescribe();
            UpdateDragDatas();
        }
        private void UpdateSelectedAreaLayer()
        {
            // The first point is appended so that the polygon handed to the layer is closed. For a
            // square with points A, B, C, D the layer receives A, B, C, D, A.
            List<Vector2> pts = m_SelectedArea.GetInnerPoints();
            pts.Add(pts[0]);
            m_SelectedObjLayer.Reset(null);
            m_SelectedObjLayer.PointTolerance = 0f;
            m_SelectedObjLayer.AddPolygon(pts, 0f);
        }
        /// <summary>
        /// Same closing step as for an area, but built from the waistline's outer points.
        /// </summary>
        private void UpdateSelectedWaistLineLayer()
        {
            List<Vector2> pts = m_SelectedWaistLine.GetOuterPoints();
            pts.Add(pts[0]);
            m_SelectedObjLayer.Reset(null);
            m_SelectedObjLayer.PointTolerance = 0f;
            m_SelectedObjLayer.AddPolygon(pts, 0f);
        }
        /// <summary>
        /// Tears down both the drag state and the selection. The drag lists are emptied, so nothing
        /// stays draggable until the next Select* call.
        /// </summary>
        public void ExitSelectedState()
        {
            TSingleton<WallFaceDistanceManager>.Instance().ClearSegDescribes();
            TSingleton<WallFaceDistanceManager>.Instance().ClearSelected();
            ExitDragState();
            m_SelectedArea = null;
            m_SelectedWaistLine = null;
            m_SelectedObjLayer = null;
            ClearDragLines();
            ClearDragOpeVertexList();
        }
        /// <summary>
        /// Called after every point move so that drag lines and drag vertices match the layer's
        /// current segments. It empties both lists and fills them again from scratch.
        /// </summary>
        public void UpdateDragDatas()
        {
            ClearDragLines();
            ClearDragOpeVertexList();
            CreateDragLines();
        }
        private void ClearDragLines()
        {
            m_lstDragLines.Clear();
        }
        private void CreateDragLines()
        {
            // With no selection layer the lists stay empty. A waistline is checked first, though
            // the Select* methods never leave both selections set.
            if (m_SelectedObjLayer != null )
            {
                if (m_SelectedWaistLine != null)
                    CreateWaistlineDragLines();
                else if (m_SelectedArea != null)
                    CreateWallFaceAreaDragLines();
            }
        }
        /// <summary>
        /// One drag line is created per layer segment, and each segment's start vertex is
        /// registered as draggable. For a closed ring this covers every vertex exactly once.
        /// </summary>
        private void CreateWallFaceAreaDragLines()
        {
            List<Segment> segList = m_SelectedObjLayer.GetLayerSegmentList();
            for (int i = 0; i < segList.Count; ++i)
            {
                var seg = segList[i];
                AddDragVertex(seg.GetStart());
                WallFaceAreaDragLine dragLine = new WallFaceAreaDragLine(m_fDragLineWidth);
                dragLine.Init(seg);
                m_lstDragLines.Add(dragLine);
            }
        }
        /// <summary>
        /// Segments whose length equals the band width within 0.001 get no drag line, but their
        /// start vertex is still registered. For a full-length band 0.06 thick, both 0.06 ends are
        /// skipped and only the two long edges can be dragged.
        /// </summary>
        private void CreateWaistlineDragLines()
        {
            float fWidth = m_SelectedWaistLine.GetWidth();
            List<Segment> segList = m_SelectedObjLayer.GetLayerSegmentList();
            for (int i = 0; i < segList.Count; ++i)
            {
                var seg = segList[i];
                AddDragVertex(seg.GetStart());
                if (CGMath.IsZeroFloat(seg.Length - fWidth, 0.001f))
                    continue;
                WallFaceAreaDragLine dragLine = new WallFaceAreaDragLine(m_fDragLineWidth);
                dragLine.Init(seg);
                m_lstDragLines.Add(dragLine);
            }
        }
        /// <summary>
        /// Contains prevents a vertex shared by two segments from being added twice.
        /// </summary>
        private void AddDragVertex(OperationVertex opeVertex)
        {
            if (!m_lstDragOpeVertex.Contains(opeVertex))
                m_lstDragOpeVertex.Add(opeVertex);
        }
        public List<WallFaceAreaDragLine> GetDragLines()
        {
            return m_lstDragLines;
        }
        public List<OperationVertex> GetDragOpeVertexList()
        {
            return m_lstDragOpeVertex;
        }
        public void ClearDragOpeVertexList()
        {
            m_lstDragOpeVertex.Clear();
        }
        /// <summary>
        /// The dragged point must be set before UpdateAbsorbPoints runs, because InitAbsorbPoints
        /// removes that point's own position from the snap targets in point-drag mode.
        /// </summary>
        public void BeginDragAreaPoint(OperationVertex dragPoint)
        {
            m_CurOpMode = OpMode.OM_DragPoint;
            m_DraggingPoint = dragPoint;
            UpdateAbsorbPoints();
        }
        /// <summary>
        /// Setting the mode first matters: in line-drag mode AddAbsorbPointsByWallFaceAreas leaves
        /// out the selected area's own points. For an area, the distance manager is then put into
        /// edit mode for the dragged segment.
        /// </summary>
        public void BeginDragAreaLine(WallFaceAreaDragLine dragLine)
        {
            m_CurOpMode = OpMode.OM_DragLine;
            m_DraggingLine = dragLine;
            UpdateAbsorbPoints();
            if(m_SelectedArea != null)
            {   // 拖动管控线条
                Segment seg = m_DraggingLine.GetSegment();
                TSingleton<WallFaceDistanceManager>.Instance().BeginEdit(seg);
            }
        }
        /// <summary>
        /// Stores the cursor position at drag start. UpdateDraggingWaistline measures each y offset
        /// from it.
        /// </summary>
        public void BeginDragWaistline(Vector2 vStartDragPos)
        {
            m_CurOpMode = OpMode.OM_DragWaistline;
            UpdateAbsorbPoints();
            m_vStartDraggingWaistlinePoint = vStartDragPos;
        }
        public bool IsDragMode()
        {
            return m_CurOpMode == OpMode.OM_DragPoint || m_CurOpMode == OpMode.OM_DragLine 
                || m_CurOpMode == OpMode.OM_DragWaistline;
        }
        public bool IsDragPoint()
        {
            return m_CurOpMode == OpMode.OM_DragPoint;
        }
        public bool IsDragLine()
        {
            return m_CurOpMode == OpMode.OM_DragLine;
        }
        public bool IsDragWaistline()
        {
            return m_CurOpMode == OpMode.OM_DragWaistline;
        }
        /// <summary>
        /// Ends any drag: snap targets are cleared, the result is committed to the waistline or the
        /// area, and a snapshot is always recorded. The snapshot is taken even when the commit
        /// failed and deleted the shape.
        /// </summary>
        public void EndDrag()
        {
            ClearAbsorbPoints();
            if(m_SelectedWaistLine != null)
                EndDragWaistLine();
            else if(m_SelectedArea != null)
                EndDragArea();
            TSingleton<WallFaceDistanceManager>.Instance().ResetDescribe();
            TempSave();
        }
        /// <summary>
        /// Copies the edited ring into the area and asks the manager to accept it. On success the
        /// layer and drag data are rebuilt from the area as updated, since the manager may have
        /// changed it. On rejection or on any exception the area is deleted and the selection is
        /// left.
        /// </summary>
        private void EndDragArea()
        {
            try
            {
                UpdateSelectedAreaRing();
                if (TSingleton<WallFaceAreaMgr>.Instance().UpdateWallFaceArea(m_SelectedArea))
                {
                    UpdateSelectedAreaLayer();
                    UpdateDragDatas();
                    ExitDragState();
                }
                else
                {
                    m_SelectedArea.DeleteMe();
                    ExitSelectedState();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message + " : " + e.StackTrace);
                m_SelectedArea.DeleteMe();
                ExitSelectedState();
            }
        }
        /// <summary>
        /// Same commit as for areas, with two extra steps on success: the waistline's vertical
        /// scale is adjusted and the style settings UI is refreshed. Rejection or an exception
        /// deletes the waistline.
        /// </summary>
        private void EndDragWaistLine()
        {
            try
            {
                UpdateSelectedWaistLinePolygon();
                if (TSingleton<WallFaceAreaMgr>.Instance().UpdateWallFaceWaistLine(m_SelectedWaistLine))
                {
                    m_SelectedWaistLine.AutoAdjustVScale();
                    UpdateStyleSettingUI();
                    UpdateSelectedWaistLineLayer();
                    UpdateDragDatas();
                    ExitDragState();
                }
                else
                {
                    m_SelectedWaistLine.DeleteMe();
                    ExitSelectedState();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message + " :  " + e.StackTrace);
                m_SelectedWaistLine.DeleteMe();
                ExitSelectedState();
            }
        }
        /// <summary>
        /// Only the first valid closed ring of the layer is used, and it is marked dirty
        /// afterwards. If no ring is valid, the area keeps its old polygon.
        /// </summary>
        private void UpdateSelectedAreaRing()
        {
            var lstRing = m_SelectedObjLayer.GetLayerClosedRingList();
            for (int i = 0; i < lstRing.Count; ++i)
            {
                var ring = lstRing[i];
                if (ring.IsValid())
                {
                    m_SelectedArea.Init(ring.GetPolyon());
                    ring.MarkDirty();
                    return;
                }
            }
        }
        /// <summary>
        /// Same first-valid-ring rule as for areas, with the ring passed whole to the waistline.
        /// </summary>
        private void UpdateSelectedWaistLinePolygon()
        {
            var lstRing = m_SelectedObjLayer.GetLayerClosedRingList();
            for (int i = 0; i < lstRing.Count; ++i)
            {
                var ring = lstRing[i];
                if (ring.IsValid())
                {
                    m_SelectedWaistLine.UpdatePolygon(ring);
                    ring.MarkDirty();
                    return;
                }
            }
        }
        /// <summary>
        /// Also clears create modes, because m_CurOpMode is shared. The selection is left as it is.
        /// </summary>
        public void ExitDragState()
        {
            m_CurOpMode = OpMode.OM_None;
            m_DraggingPoint = null;
            m_DraggingLine = null;            
        }
        /// <summary>
        /// Moves the dragged vertex inside the layer. Drag lines are then rebuilt so they follow
        /// the moved segments.
        /// </summary>
        public void UpdateDraggingPoint(Vector2 pos)
        {
            m_SelectedObjLayer.UpdatePointPosition(m_DraggingPoint, pos);
            UpdateDragDatas();
        }
        public void UpdateDraggingLine(Vector2 pos)
        {
            if (m_SelectedWaistLine != null)
                UpdateWaistlineDraggingLine(pos);
            else if (m_SelectedArea != null)
                UpdateAreaDraggingLine(pos);
        }
        /// <summary>
        /// Moves the edge parallel to itself. The cursor is projected onto the edge's line, and
        /// both ends shift by the perpendicular offset. For an edge from (0,-1) to (2,-1) and a
        /// cursor at (0.7,-1.2), the projection is (0.7,-1), the offset is (0,-0.2), and the ends
        /// move to (0,-1.2) and (2,-1.2).
        /// </summary>
        private void UpdateAreaDraggingLine(Vector2 pos)
        {
            Segment dragSeg = m_DraggingLine.GetSegment();
            Vector2 vStart = dragSeg.GetStart().GetVector();
            Vector2 vEnd = dragSeg.GetEnd().GetVector();
            Vector2 vDir = dragSeg.GetDir();
            Vector2 vPro = CGMath.ProjectPointToLine(vStart, vDir, pos);
            Vector2 vOff = pos - vPro;
            vStart += vOff;
            vEnd += vOff;
            m_SelectedObjLayer.UpdatePointPosition(dragSeg.GetStart(), vStart);
            m_SelectedObjLayer.UpdatePointPosition(dragSeg.GetEnd(), vEnd);
            m_DraggingLine.Init(dragSeg);
            UpdateDragDatas();
        }
        /// <summary>
        /// Shifts the whole band vertically. The cursor's y offset from the drag start is added to
        /// the band's current center, and the result may be snapped to a nearby point.
        /// </summary>
        public void UpdateDraggingWaistline(Vector2 pos)
        {
            float fDisY = (pos - m_vStartDraggingWaistlinePoint).y;
            float fCurY = m_SelectedWaistLine.GetCenterPointY();
            float fHalfWidth = m_SelectedWaistLine.GetWidth() * 0.5f;
            fCurY += fDisY;
            bool bAbsorb = AbsorbWaistlineCenterHeight(ref fCurY, fHalfWidth);
            
            SetIsAbsorbPoint(bAbsorb);
            // Heights run negative, so the center is clamped through its negation to [-(Height -
            // half), -half]. With Height 2.8 and half width 0.03, the center stays within -2.77 to
            // -0.03, keeping the band inside the wall.
            float fMaxY = m_WallFaceData.Height - fHalfWidth;
            float fMinY = fHalfWidth;
            fCurY = - Mathf.Clamp(-fCurY, fMinY, fMaxY);
            // Only a four-vertex band is rewritten. The vertices are written in the order left
            // top, left bottom, right bottom, right top, matching the corner order used when a
            // waistline is created, and the band spans x from 0 to the wall length.
            if(m_lstDragOpeVertex.Count == 4)
            {
                float fWidth = m_WallFaceData.Length;
                m_SelectedObjLayer.UpdatePointPosition(m_lstDragOpeVertex[0], new Vector2(0, fCurY + fHalfWidth));
                m_SelectedObjLayer.UpdatePointPosition(m_lstDragOpeVertex[1], new Vector2(0, fCurY - fHalfWidth));
                m_SelectedObjLayer.UpdatePointPosition(m_lstDragOpeVertex[2], new Vector2(fWidth, fCurY - fHalfWidth));
                m_SelectedObjLayer.UpdatePointPosition(m_lstDragOpeVertex[3], new Vector2(fWidth, fCurY + fHalfWidth));
                UpdateDragDatas();
            }
        }
        /// <summary>
        /// A band edge stays horizontal: both ends take the cursor's y and keep their x. This
        /// changes the band's thickness, not its position.
        /// </summary>
        private void UpdateWaistlineDraggingLine(Vector2 pos)
        {
            Segment dragSeg = m_DraggingLine.GetSegment();
            Vector2 vStart = dragSeg.GetStart().GetVector();
            Vector2 vEnd = dragSeg.GetEnd().GetVector();
            vStart.y = pos.y;
            vEnd.y = pos.y;
            m_SelectedObjLayer.UpdatePointPosition(dragSeg.GetStart(), vStart);
            m_SelectedObjLayer.UpdatePointPosition(dragSeg.GetEnd(), vEnd);
            m_DraggingLine.Init(dragSeg);
            UpdateDragDatas();
        }
        /// <summary>
        /// Disables the edit view's capture while the shape is drawn. ResetCreteStep starts from an
        /// empty point list. A waistline preview appears at once, at the current mouse position
        /// converted to meters.
        /// </summary>
        public void BeginCreateArea(OpMode createMode)
        {
            EnableWallFaceEditViewCapture(false);
            m_CurOpMode = createMode;
            ResetCreteStep();
            if (m_CurOpMode == OpMode.OM_NewWaistLine)
            {
                ShowLengthLabelView();
                ShowLengthInputView();
                UpdateNewPoint(m_ScreenToMeter((Vector2)Input.mousePosition));
            }
        }
        public bool IsNewAreaMode()
        {
            return IsNewLineMode() || IsNewRectMode() || IsNewWaistlineMode();
        }
        public bool IsNewWaistlineMode()
        {
            return m_CurOpMode == OpMode.OM_NewWaistLine;
        }
        public bool IsNewLineMode()
        {
            return m_CurOpMode == OpMode.OM_NewLine;
        }
        public bool IsNewRectMode()
        {
            return m_CurOpMode == OpMode.OM_NewRect;
        }
        /// <summary>
        /// True once at least one point has been committed. Rectangles and waistlines fill the list
        /// all at once, while polylines grow it with each click.
        /// </summary>
        public bool InProgressOfCreate()
        {
            return m_lstNewAreaPoints.Count > 0;
        }
        /// <summary>
        /// The typed-length editor is closed first. For a polyline, the step is committed, and then
        /// either the shape is created when the cursor had snapped to the first point, or the newly
        /// committed point becomes a snap target for the next segment.
        /// </summary>
        public void FinishCreatingStep()
        { 
            EndInputEdit();
            if (IsNewLineMode())
            {
                FinishNewLineStep();
                if (m_bAbsordNewLinePoints)
                    TryToCreateWallFaceArea();
                else
                    AddAbsorbPointsByNewLine();
            }
            else if (IsNewRectMode())
                FinishNewRectStep();
            else if (IsNewWaistlineMode())
                FinishNewWaistLineStep();
            RefreshLengthView();
        }
        /// <summary>
        /// The first click commits m_vFirst and starts the length input on a tiny placeholder
        /// vector. Later clicks append the second point, which then becomes the new first point so
        /// the segments chain. Each finished segment gets a length label. A second point too close
        /// to the first is ignored.
        /// </summary>
        private void FinishNewLineStep()
        {
            if (ClickMode.CM_First == m_ClickMode)
            {   // 完成第一步
                m_lstNewAreaPoints.Add(m_vFirst);
                m_vSecond = m_ScreenToMeter((Vector2)Input.mousePosition);
                m_ClickMode = ClickMode.CM_Second;
                ShowLengthInputView();
                SetLengthInputViewVector(m_vFirst, m_vFirst + new Vector2(0.0001f, 0));

            }
            else if (ClickMode.CM_Second == m_ClickMode && IsSecondNewPointVaild())
            {
                // When the cursor snapped to the first point, the point appended here equals the
                // list's first point, which closes the outline just before TryToCreateWallFaceArea
                // runs.
                m_lstNewAreaPoints.Add(m_vSecond);
                m_vFirst = m_vSecond;
                m_vSecond = m_ScreenToMeter((Vector2)Input.mousePosition);
                if (m_lstNewAreaPoints.Count >= 2)
                {
                    ShowLengthLabelView();
                    AddLengthLabelViewVector(m_lstNewAreaPoints[m_lstNewAreaPoints.Count - 2], m_lstNewAreaPoints[m_lstNewAreaPoints.Count - 1]);
                }
                SetLengthInputViewVector(m_vFirst, m_vSecond);
            }
        }
        /// <summary>
        /// The first click fixes one corner. The second click, valid only if far enough from the
        /// first, rebuilds the list as four corners in ring order. With a first corner (0,0) and a
        /// second (2,-1), the list becomes (0,0), (0,-1), (2,-1), (2,0).
        /// </summary>
        private void FinishNewRectStep()
        {
            if (ClickMode.CM_First == m_ClickMode)
            {   // 完成第一步
                m_lstNewAreaPoints.Add(m_vFirst);
                m_vSecond = m_ScreenToMeter((Vector2)Input.mousePosition);
                m_ClickMode = ClickMode.CM_Second;
                ShowLengthInputView();
                ShowLengthLabelView();
                SetLengthInputViewVector(m_vSecond, m_vSecond + new Vector2(0.0001f, 0));
                SetLengthLabelViewVector(m_vSecond, m_vSecond + new Vector2(0,0.1f));
            }
            else if (ClickMode.CM_Second == m_ClickMode || ClickMode.CM_ConfirmedOnePoint == m_ClickMode)
            {
                if (IsSecondNewPointVaild())
                {
                    Vector2 vFirstOther = new Vector2(m_vFirst.x, m_vSecond.y);
                    Vector2 vSecondOther = new Vector2(m_vSecond.x, m_vFirst.y);
                    m_lstNewAreaPoints.Clear();
                    m_lstNewAreaPoints.Add(m_vFirst);
                    m_lstNewAreaPoints.Add(vFirstOther);
                    m_lstNewAreaPoints.Add(m_vSecond);
                    m_lstNewAreaPoints.Add(vSecondOther);
                    TryToCreateWallFaceArea();
                }
            }
        }
        /// <summary>
        /// A waistline needs only one step. It is created from the four corners already in
        /// m_lstNewAreaPoints, and the create mode is always exited afterwards, whether or not
        /// creation succeeded.
        /// </summary>
        private void FinishNewWaistLineStep()
        {
            TryToCreateWaistLine();
            ExitCreateState();
        }
        private bool IsSecondNewPointVaild()
        {
            // Returns false when the second point coincides with the first within the anchor
            // tolerance, as judged by CGMath.IsZeroVector2.
            return !CGMath.IsZeroVector2(m_vSecond - m_vFirst, m_fAnchorPointTolerance);
        }
        /// <summary>
        /// A failure in the manager is logged and treated as creating nothing. Custom models, the
        /// group addition and an undo snapshot happen only when at least one area came back. The
        /// step is reset in every case.
        /// </summary>
        private void TryToCreateWallFaceArea()
        {
            List<WallFaceArea> lstArea = new List<WallFaceArea>();
            try
            {   // 初始化区域中带有管控区域，并且会将当前创建的区域添加到管控区域列表
                lstArea = TSingleton<WallFaceAreaMgr>.Instance().CreateWallFaceAreaAndClipPolygon(m_lstNewAreaPoints);
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message + " :  " + e.StackTrace);
                lstArea.Clear();
            }
            finally
            {
                if (lstArea.Count > 0)
                {   // 使用默认贴图创建自定义模型，用于管控面遮挡判定，此处创建的模型不参与管控面绘制
                    for (int i = 0; i < lstArea.Count; ++i)
                    {
                        TSingleton<WallFaceAreaMgr>.Instance().CreateCustomModelByTileStyleInfo(lstArea[i], TSingleton<WallFaceAreaMgr>.Instance().GetDefaultTileStyleInfo());
                    }
                    m_WallFaceData.AreaGroup.AddWallFaceArea(lstArea);
                    TempSave();
                }
                ResetCreteStep();
            }
        }
        /// <summary>
        /// As with areas, a thrown exception leaves the waistline null, so nothing is added or
        /// saved. The step is reset whether or not creation succeeded.
        /// </summary>
        private void TryToCreateWaistLine()
        {
            WallFaceWaistLine waistline = null;
            try
            {
                waistline = TSingleton<WallFaceAreaMgr>.Instance().CreateWallFaceWaistLine(m_lstNewAreaPoints);
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message + " :  " + e.StackTrace);
            }
            finally
            {
                if (waistline != null)
                {
                    TSingleton<WallFaceAreaMgr>.Instance().CreateCustomModel(waistline, TSingleton<WallFaceAreaMgr>.Instance().GetDefaultTileStyleInfo(), true);
                    m_WallFaceData.AreaGroup.AddWaistLine(waistline);
                    TempSave();
                }
                ResetCreteStep();

            }
        }
        /// <summary>
        /// 提供在空白处创建管控线的接口（与布 窗功能）
        /// </summary>
        public WallFaceWaistLine CreateWaistlineOnBlankSpace(Vector2 vPos, string guid)
        {
            // Returns null when the manager throws. Unlike the interactive paths, it records no
            // undo snapshot. The style comes from the given guid, and false is passed to
            // CreateCustomModel here.
            WallFaceWaistLine waistline = null;
            try
            {
                waistline = TSingleton<WallFaceAreaMgr>.Instance().CreateWallFaceWaistLineOnBlankSpace(vPos);
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message + " :  " + e.StackTrace);
            }
            finally
            {
                if (waistline != null)
                {
                    TSingleton<WallFaceAreaMgr>.Instance().CreateCustomModel(waistline, 
                        TSingleton<WallFaceAreaMgr>.Instance().GetDefaultTileStyleInfo(guid), false);
                    m_WallFaceData.AreaGroup.AddWaistLine(waistline);
                }
                
            }
            return waistline;
        }
        /// <summary>
        /// Keeps the last cursor position as the new first point, goes back to the first click,
        /// forgets whether the cursor entered the wall for the waistline preview, and rebuilds the
        /// snap targets. This drops the points added per committed polyline point.
        /// </summary>
        public void ResetCreteStep()
        {
            m_lstNewAreaPoints.Clear();
            m_vFirst = m_vSecond;
            m_ClickMode = ClickMode.CM_First;
            m_bHasMouseEnterWallFaceInNewWaistline = false;
            UpdateAbsorbPoints();
            HideAllLengthView();
        }
        public void ExitCreateState()
        {   
            m_CurOpMode = OpMode.OM_None;
            HideAllLengthView();
            ClearAbsorbPoints();
            EnableWallFaceEditViewCapture(true);
        }

        /// <summary>
        /// Routes each cursor move to the active create mode. For a polyline, the cursor may first
        /// snap onto the first point, and that result decides whether the next commit closes the
        /// shape.
        /// </summary>
        public void UpdateNewPoint(Vector2 vMeterPos)
        {
            // 处理新建的线条吸附
            if (IsNewLineMode())
            {
                m_bAbsordNewLinePoints = AbsorbNewLineFirstPoint(ref vMeterPos);
                SetPointOnNewLine(vMeterPos);
            }
            else if (IsNewRectMode())
                SetPointOnNewRect(vMeterPos);
            else if (IsNewWaistlineMode())
                UpdateNewWaistlinePoint(vMeterPos.y);
        }
        /// <summary>
        /// 更新WallFace编辑状态下的创建管控线的操作
        /// </summary>
        /// <param name="fHeight">管控线高度</param>
        private void UpdateNewWaistlinePoint(float fHeight)
        {
            // The preview spans the whole wall length, and its length views sit at the wall's
            // horizontal middle.
            float fWidth = m_WallFaceData.Length;
            float fOffX = fWidth * 0.5f;
            float fHalfWaistlineWidth = m_fDragLineWidth;
            // On the wall, the center snaps to nearby heights and is clamped inside [-(Height -
            // 0.03), -0.03]. Off the wall, it uses the default -1.03 until the cursor has entered
            // once, and after that it keeps the last height.
            if (IsHoverOnWallFace())
            {
                float fMaxY = m_WallFaceData.Height - fHalfWaistlineWidth;
                float fMinY = fHalfWaistlineWidth;
                bool bAbsorb = AbsorbWaistlineCenterHeight(ref fHeight, fHalfWaistlineWidth);
                SetIsAbsorbPoint(bAbsorb);
                fHeight = -Mathf.Clamp(-fHeight, fMinY, fMaxY);
            }
            else
            {
                if (!m_bHasMouseEnterWallFaceInNewWaistline)
                {
                    fHeight = -m_fDefaultNewWaistlineHeight;
                }
                else
                {
                    fHeight = m_fTempNewWaistlineHeight;
                }
            }
            m_fTempNewWaistlineHeight = fHeight;
            m_lstNewAreaPoints.Clear();
            // Corners are written as left top, left bottom, right bottom, right top. The input
            // view measures from the band's upper edge up to y = 0, and the label from its lower
            // edge down to -Height.
            m_lstNewAreaPoints.Add(new Vector2(0, fHeight + fHalfWaistlineWidth));
            m_lstNewAreaPoints.Add(new Vector2(0, fHeight - fHalfWaistlineWidth));
            m_lstNewAreaPoints.Add(new Vector2(fWidth, fHeight - fHalfWaistlineWidth));
            m_lstNewAreaPoints.Add(new Vector2(fWidth, fHeight + fHalfWaistlineWidth));
            SetLengthInputViewVector(new Vector2(fOffX, fHeight + fHalfWaistlineWidth), new Vector2(fOffX, 0), 0);
            SetLengthLabelViewVector(new Vector2(fOffX, fHeight - fHalfWaistlineWidth), new Vector2(fOffX, -m_WallFaceData.Height), 0, 0);
        }
        /// <summary>
        /// Snapping back onto the first point is allowed only with three or more committed points,
        /// so a closed outline always has at least three vertices.
        /// </summary>
        private bool AbsorbNewLineFirstPoint(ref Vector2 vPos)
        {
            if (m_lstNewAreaPoints.Count >= 3)
            {
                Vector2 vFirst = m_lstNewAreaPoints[0];
                if(CGMath.IsZeroVector2(vPos - vFirst, m_fAbsorbPointTolerance))
                {
                    vPos = vFirst;
                    return true;
                }
            }
            return false;
        }
        private bool IsHoverOnWallFace()
        {
            // Reading the hover state also latches m_bHasMouseEnterWallFaceInNewWaistline once the
            // cursor is over the wall, which changes the off-wall behavior of the waistline
            // preview.
            var view = TSingleton<UIController>.Instance().GetView<WallFaceEditView>();
            bool bOn = view.IsHoverOnWallFaceOnNewWaistline;
            if (bOn)
                m_bHasMouseEnterWallFaceInNewWaistline = true;
            return bOn;
        }
        private void HideAllLengthView()
        {
            UIHelper.Instance().ShowLengthInputView(false);
            UIHelper.Instance().ShowLengthLabelView(false);
        }
        private void ShowLengthInputView()
        {
            UIHelper.Instance().ShowLengthInputView(true, m_MeterToScreen, OnSetLengthInput);
        }
        private void ShowLengthLabelView()
        {
            UIHelper.Instance().ShowLengthLabelView(true, m_MeterToScreen);
        }
        /// <summary>
        /// The default offset of 30 is passed to the view. The waistline preview passes 0.
        /// </summary>
        private void SetLengthInputViewVector(Vector2 vStart, Vector2 vEnd, float fDis = 30)
        {
            TSingleton<UIController>.Instance().GetView<LengthInputView>().SetVector(new Vector2(vStart.x, vStart.y),
                new Vector2(vEnd.x, vEnd.y), fDis);
        }
        private void SetLengthLabelViewVector(Vector2 vStart, Vector2 vEnd, int index = 0, float fDis = 30)
        {
            TSingleton<UIController>.Instance().GetView<LengthLabelView>().SetVectorByIndex(
                index,
                new Vector2(vStart.x, vStart.y),
                new Vector2(vEnd.x, vEnd.y), fDis);
        }
        private void AddLengthLabelViewVector(Vector2 vStart, Vector2 vEnd)
        {
            TSingleton<UIController>.Instance().GetView<LengthLabelView>().AddVector(
                new Vector2(vStart.x, vStart.y),
                new Vector2(vEnd.x, vEnd.y));
        }
        /// <summary>
        /// Handles a typed length. For a polyline, the second point is moved along the current
        /// direction to that length and committed. A zero direction normalizes to zero in Unity,
        /// which leaves the point on the first, and the validity check then rejects the step.
        /// </summary>
        private void OnSetLengthInput(float fLength)
        {
            if (IsNewLineMode())
            {
                if (m_ClickMode == ClickMode.CM_Second)
                {
                    Vector2 vDir = (m_vSecond - m_vFirst).normalized;
                    m_vSecond = m_vFirst + vDir * fLength;
                    FinishCreatingStep();
                }
            }
            else if (IsNewRectMode())
            {
                // The first typed value for a rectangle fixes the width. Its sign follows the side
                // the cursor is on, and the gesture moves to CM_ConfirmedOnePoint. With first.x =
                // 1, cursor x = 0.4 and a typed 2, the second x becomes -1.
                if (m_ClickMode == ClickMode.CM_Second)
                {
                    m_ClickMode = ClickMode.CM_ConfirmedOnePoint;
                    fLength = m_vSecond.x > m_vFirst.x ? fLength : -fLength;
                    m_vSecond.x = m_vFirst.x + fLength;
                    SetLengthViewVectorSecond();
                }
                else if (m_ClickMode == ClickMode.CM_ConfirmedOnePoint)
                {
                    fLength = m_vSecond.y > m_vFirst.y ? fLength : -fLength;
                    m_vSecond.y = m_vFirst.y + fLength;
                    FinishCreatingStep();
                }
            }
            else if (IsNewWaistlineMode())
            {
                // A typed height puts the band's upper edge at -fLength with the default thickness
                // below it. For 0.9 on a 4 m wall, the corners become (0,-0.9), (0,-0.96),
                // (4,-0.96), (4,-0.9).
                float fWidth = m_WallFaceData.Length;
                m_lstNewAreaPoints.Clear();
                m_lstNewAreaPoints.Add(new Vector2(0, -fLength));
                m_lstNewAreaPoints.Add(new Vector2(0, -fLength - m_fDefaultWaistlineWidth));
                m_lstNewAreaPoints.Add(new Vector2(fWidth, -fLength - m_fDefaultWaistlineWidth));
                m_lstNewAreaPoints.Add(new Vector2(fWidth, -fLength));
                FinishCreatingStep();
            }
        }
        /// <summary>
        /// Before the first click, both points follow the cursor. Afterwards only the second point
        /// moves, and a cursor exactly on the first point is ignored.
        /// </summary>
        private void SetPointOnNewLine(Vector2 pos)
        {
            if (m_ClickMode == ClickMode.CM_First)
            {
                m_vFirst = pos;
                m_vSecond = m_vFirst;
            }
            else if (m_vFirst != pos)
            {
                if (m_ClickMode == ClickMode.CM_Second)
                {
                    m_vSecond = pos;
                    SetLengthInputViewVector(m_vFirst, m_vSecond);
                }
            }
        }
        /// <summary>
        /// After a typed width, only the second corner's y follows the cursor, so the confirmed x
        /// is kept.
        /// </summary>
        private void SetPointOnNewRect(Vector2 pos)
        {
            if (m_ClickMode == ClickMode.CM_First)
            {
                m_vFirst = pos;
                m_vSecond = m_vFirst;
            }
            else if (ClickMode.CM_ConfirmedOnePoint == m_ClickMode)
            {
                m_vSecond.y = pos.y;
                SetLengthViewVectorSecond();
            }
            else if(m_vFirst != pos)
            {
                if (m_ClickMode == ClickMode.CM_Second)
                {
                    m_vSecond = pos;
                    SetLengthViewVectorFirst();
                }
            }
        }
        /// <summary>
        /// While neither size is fixed, the input view shows the horizontal edge through the first
        /// corner and the label shows the vertical edge. Start and end are swapped by the quadrant
        /// of the second corner relative to the first.
        /// </summary>
        private void SetLengthViewVectorFirst()
        {
            Vector2 vOtherF = new Vector2(m_vSecond.x, m_vFirst.y);
            Vector2 vOtherS = new Vector2(m_vFirst.x, m_vSecond.y);
            Quadrant quadrant = CGMath.GetPointQuadrantRelativeAnotherPoint(m_vSecond, m_vFirst);
            switch (quadrant)
            {
                case Quadrant.First:
                case Quadrant.Third:
                    SetLengthInputViewVector(m_vFirst, vOtherF);
                    SetLengthLabelViewVector(vOtherS, m_vFirst);
                    break;
                case Quadrant.Second:
                case Quadrant.Fourth:
                    SetLengthInputViewVector(vOtherF, m_vFirst);
                    SetLengthLabelViewVector(m_vFirst, vOtherS);
                    break;
            }
        }
        /// <summary>
        /// After the width is fixed, the roles swap. The input view now measures the vertical edge,
        /// which is the next value to type, and the label shows the horizontal one, again ordered
        /// by quadrant.
        /// </summary>
        private void SetLengthViewVectorSecond()
        {
            Vector2 vOtherF = new Vector2(m_vFirst.x, m_vSecond.y);
            Vector2 vOtherS = new Vector2(m_vSecond.x, m_vFirst.y);
            Quadrant quadrant = CGMath.GetPointQuadrantRelativeAnotherPoint(m_vSecond, m_vFirst);
            switch (quadrant)
            {
                case Quadrant.First:
                case Quadrant.Third:
                    SetLengthInputViewVector(vOtherF, m_vFirst);
                    SetLengthLabelViewVector(m_vFirst, vOtherS);
                    break;
                case Quadrant.Second:
                case Quadrant.Fourth:
                    SetLengthInputViewVector(m_vFirst, vOtherF);
                    SetLengthLabelViewVector(vOtherS, m_vFirst);
                    break;
            }
        }
        /// <summary>
        /// Only views that are currently visible are refreshed.
        /// </summary>
        public void RefreshLengthView()
        {
            RefreshLengthLabelView();
            RefreshLengthInputView();
        }
        private void RefreshLengthLabelView()
        {
            LengthLabelView view = TSingleton<UIController>.Instance().GetView<LengthLabelView>();
            if (view.IsVisible())
            {
                view.RefreshAllLengthLabel();
            }
        }
        private void RefreshLengthInputView()
        {
            LengthInputView view = TSingleton<UIController>.Instance().GetView<LengthInputView>();
            if (view.IsVisible())
            {
                view.Refresh();
            }
        }
        private void EndInputEdit()
        {
            TSingleton<UIController>.Instance().GetView<LengthInputView>().EndEdit();
        }
        private bool AllowAbsorb()
        {
            return TSingleton<UIController>.Instance().GetView<WallFaceEditView>().AllowAbsorb();
        }
        private void SetIsAbsorbPoint(bool bAbsorb)
        {
            TSingleton<UIController>.Instance().GetView<WallFaceEditView>().IsAbsorbPoint = bAbsorb;
        }
        /// <summary>
        /// Snaps each axis on its own to the closest snap point within 0.06. A candidate must beat
        /// the best distance so far by more than 0.001. Distances are measured from the coordinate
        /// as already snapped, and the loop stops once both axes have snapped.
        /// </summary>
        public bool AbsorbPoint(ref Vector2 vMeterPos)
        {
            bool bAbsorbByX = false;
            bool bAbsorbByY = false;
            float fXOff = m_fAbsorbPointTolerance;
            float fYOff = m_fAbsorbPointTolerance;
            for (int i = 0; i < m_lstAbsordPoints.Count; ++i)
            {
                var pt = m_lstAbsordPoints[i];
                var fDisX = Mathf.Abs(vMeterPos.x - pt.x);
                if(fDisX < fXOff - 0.001f)
                {
                    fXOff = fDisX;
                    vMeterPos.x = pt.x;
                    bAbsorbByX = true;
                }
                var fDisY = Mathf.Abs(vMeterPos.y - pt.y);
                if (fDisY < fYOff - 0.001f)
                {
                    fYOff = fDisY;
                    vMeterPos.y = pt.y;
                    bAbsorbByY = true;
                }
                if (bAbsorbByX & bAbsorbByY)
                    break;
            }
            return bAbsorbByX || bAbsorbByY;
        }
        /// <summary>
        /// Snap targets are the wall outline and hole outlines, the other areas' inner points and
        /// the other waistlines' outer points. In a point drag, every target at the dragged
        /// vertex's position is removed, so the vertex cannot snap to itself.
        /// </summary>
        private void InitAbsorbPoints()
        {
            AddAbsorbPointsByWallFace();
            AddAbsorbPointsByWallFaceAreas();
            AddAbsorbPointsByOtherWaistLines();
            if (m_CurOpMode == OpMode.OM_DragPoint)
                RemoveAbsorbPoint(m_DraggingPoint.GetVector());
        }
        /// <summary>
        /// Only the most recent committed point is added, so each finished segment's end becomes a
        /// snap target.
        /// </summary>
        private void AddAbsorbPointsByNewLine()
        {
            if (InProgressOfCreate())
                m_lstAbsordPoints.Add(m_lstNewAreaPoints[m_lstNewAreaPoints.Count - 1]);
        }
        private void AddAbsorbPointsByWallFace()
        {
            List<Vector2> lstPts = m_WallFaceData.GetOuterPoints();
            m_lstAbsordPoints.AddRange(lstPts);
            for (int i = 0; i < m_WallFaceData.HoleDatas.Count; ++i)
            {
                m_lstAbsordPoints.AddRange(m_WallFaceData.HoleDatas[i].GetOuterPoints());
            }
        }
        private void AddAbsorbPointsByWallFaceAreas()
        {
            bool bDragLine = IsDragLine();
            var lstWFA = m_WallFaceData.AreaGroup.GetWallFaceAreas(false);
            for (int i = 0; i < lstWFA.Count; ++i)
            {   // 如果是拖动管控遮挡区域的线条，则不能吸附到当前区域，否则会按照线条进行计算
                WallFaceArea area = lstWFA[i];
                // In a point drag, the selected area's own points stay targets, and only the
                // dragged vertex's position is removed later.
                if(!bDragLine || area != m_SelectedArea)
                    m_lstAbsordPoints.AddRange(area.GetInnerPoints());
            }
        }
        private void AddAbsorbPointsByOtherWaistLines()
        {
            var lstWL = m_WallFaceData.AreaGroup.GetWaistLines(false);
            for (int i = 0; i < lstWL.Count; ++i)
            {
                WallFaceWaistLine waistLine = lstWL[i];
                // The selected waistline is always left out, so a band cannot snap to its own
                // edges.
                if (waistLine != m_SelectedWaistLine)
                    m_lstAbsordPoints.AddRange(waistLine.GetOuterPoints());
            }
        }
        private void RemoveAbsorbPoint(Vector2 vPoint)
        {
            // The index advances only when nothing was removed at it, so consecutive matches
            // within 0.001 are all deleted.
            for (int i = 0; i < m_lstAbsordPoints.Count; )
            {
                if (CGMath.IsZeroVector2(m_lstAbsordPoints[i] - vPoint, 0.001f))
                    m_lstAbsordPoints.RemoveAt(i);
                else
                    ++i;
            }
        }
        /// <summary>
        /// Rebuilds from the current mode and selection, so callers must set m_CurOpMode and the
        /// dragging point before calling it.
        /// </summary>
        private void UpdateAbsorbPoints()
        {
            ClearAbsorbPoints();
            InitAbsorbPoints();
        }
        private void ClearAbsorbPoints()
        {
            m_lstAbsordPoints.Clear();
        }
        /// <summary>
        /// Finds the snap point with the nearest y. If that gap lies strictly between the half
        /// width and the half width plus 0.06, the center moves so that the nearer band edge lands
        /// on that y. With a center of -1.00, a half width of 0.03 and a target of -0.95, the gap
        /// is 0.05, so the center becomes -0.98.
        /// </summary>
        private bool AbsorbWaistlineCenterHeight(ref float fCurCenterY, float fHalfWidth)
        {
            if(AllowAbsorb() && m_lstAbsordPoints.Count > 0)
            {
                int nTarget = 0;
                float fMinDis = Mathf.Abs(m_lstAbsordPoints[0].y - fCurCenterY);
                for (int i = 1; i < m_lstAbsordPoints.Count; ++i)
                {
                    float fDis = Mathf.Abs(m_lstAbsordPoints[i].y - fCurCenterY);
                    if(fDis < fMinDis)
                    {
                        fMinDis = fDis;
                        nTarget = i;
                    }
                }
                float fMaxAbsorb = fHalfWidth + m_fAbsorbPointTolerance;
                if(fMinDis > fHalfWidth && fMinDis < fMaxAbsorb)
                {
                    float fHeightNew = m_lstAbsordPoints[nTarget].y;
                    if(fHeightNew > fCurCenterY)
                    {
                        fCurCenterY = fHeightNew - fHalfWidth;
                    }
                    else
                    {
                        fCurCenterY = fHeightNew + fHalfWidth;
                    }
                    // Publishes the y that was snapped to, so other code can show it. It keeps its
                    // last value when no snap happens.
                    AbsorbHeightOnOperateWaistline = fHeightNew;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True once the history holds more than one snapshot and the current one is not the
        /// baseline at index 0.
        /// </summary>
        public bool HasDirty()
        {
            return m_xmlIndex != 0 && m_lstXmlDocument.Count > 1;
        }
        public void ClearTempSave()
        {
            m_lstXmlDocument.Clear();
            m_xmlIndex = -1;

            SetUnDoBtnInteractable(false);
            SetRecoverBtnInteractable(false);
        }
        /// <summary>
        /// Clears the history and records the current state as the baseline at index 0, which
        /// HasDirty and RecoverToOrigin use as reference.
        /// </summary>
        public void TempSaveReset()
        {
            ClearTempSave();
            TempSave();
        }
        public void TempSave()
        {
            // Drops every snapshot after the current index. With snapshots [d0, d1] and an index
            // of 0 after an undo, the loop runs once and removes d1, and the new snapshot then
            // becomes index 1. With an empty history and an index of -1, nothing is removed and
            // the first save lands at index 0.
            int nRemoveStart = m_xmlIndex;
            int nCount = m_lstXmlDocument.Count - 1;
            for (int i = nRemoveStart; i < nCount; ++i)
            {
                m_lstXmlDocument.RemoveAt(m_xmlIndex + 1);
            }
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                m_WallFaceData.AreaGroup.SerializeOutAreaDatas(xmlDoc);
                m_lstXmlDocument.Add(xmlDoc);
                // The index advances only when serialization succeeded. A failed save leaves the
                // history as it was.
                m_xmlIndex++;
            }
            catch (Exception e)
            {
                Debug.LogError("[WallFaceOperation.TempSave] failed, ex: " + e.Message);
            }
            // Any new save empties the redo branch, so redo is always disabled afterwards.
            SetUnDoBtnInteractable(m_xmlIndex >= 1);
            SetRecoverBtnInteractable(false);
        }
        private void TempLoad()
        {
            // The flag is raised only while the snapshot is read back, so code that runs during
            // deserialization can check IsTempXml. It is reset even when loading throws.
            m_bIsTempXml = true;
            try
            {
                m_WallFaceData.AreaGroup.SerializeInAreaDatas(m_lstXmlDocument[m_xmlIndex]);
            }catch(Exception e)
            {
                Debug.LogError("[WallFaceOperation.TempLoad] failed, ex: " + e.Message);
            }
            m_bIsTempXml = false;

            SetUnDoBtnInteractable(m_xmlIndex >= 1);
            SetRecoverBtnInteractable(m_xmlIndex < m_lstXmlDocument.Count - 1);
        }
        /// <summary>
        /// Clamps at the baseline, so an undo at index 0 just reloads the first snapshot.
        /// </summary>
        public void Undo()
        {
            --m_xmlIndex;
            if (m_xmlIndex < 0)
                m_xmlIndex = 0;
            TempLoad();
        }
        /// <summary>
        /// Clamps at the newest snapshot, so a redo there reloads the same state.
        /// </summary>
        public void Recover()
        {
            ++m_xmlIndex;
            if (m_xmlIndex > m_lstXmlDocument.Count - 1)
                m_xmlIndex = m_lstXmlDocument.Count - 1;
            TempLoad();
        }
        public void RecoverToOrigin()
        {
            m_xmlIndex = 0;
            TempLoad();
        }
        private void SetUnDoBtnInteractable(bool bInteractable)
        {
            TSingleton<UIController>.Instance().GetView<WallFaceEditView>().SetUnDoBtnInteractable(bInteractable);
        }
        private void SetRecoverBtnInteractable(bool bInteractable)
        {
            TSingleton<UIController>.Instance().GetView<WallFaceEditView>().SetRecoverBtnInteractable(bInteractable);
        }
        private void UpdateStyleSettingUI()
        {
            TSingleton<UIController>.Instance().GetView<WallFaceEditView>().UpdateStyleSettingUI();
        }
        /// <summary>
        /// A selected waistline takes priority. Otherwise the selected area is deleted, so one of
        /// the two must be set. The view is told the selection is gone, and the deletion is
        /// recorded as an undo step.
        /// </summary>
        public void DeleteSelectedArea()
        {
            if (m_SelectedWaistLine != null)
                m_SelectedWaistLine.DeleteMe();
            else
                m_SelectedArea.DeleteMe();
            TSingleton<UIController>.Instance().GetView<WallFaceEditView>().OnClearSelectedArea();
            TempSave();
        }
        /// <summary>
        /// Turned off while a shape is being created and back on in ExitCreateState.
        /// </summary>
        private void EnableWallFaceEditViewCapture(bool bEnable)
        {
            TSingleton<UIController>.Instance().GetView<WallFaceEditView>().EnableCapture(bEnable);
        }
    }
}
