/*
 * Edits the floor sub-areas of one room: it draws new areas from clicked polylines or rectangles,
 * drags the vertices or edges of a selected area, clips areas against the room floor and the floor
 * holes, builds strip parts along a tile's outline and applies tile layouts. Init binds a room and
 * the screen/meter converters, and it must run first, because most methods use CurOperationRoom
 * and the converters without checks. Exit releases them. A host calls Update every frame with the
 * cursor in meters. Update snaps the cursor and sends it, by CurEditMode, to the point setters or
 * the drag logic. Click handlers commit through FinishCreatingStep, OnFinishCreate and
 * FinishDragging. Each committed change calls TempSave, which appends an XML snapshot of the
 * room's tiles. TempLoad and RecoverToOrigin restore from that list, and mCurrentIdx tracks the
 * active entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MinoLix.OM;
using MinoLix.Draw2D;
using MinoLix.Game.HouseManager;
using MinoLix.Game.FloorHoleOpe;
using MinoLix.GPCWrapper;
using MinoLix.TileSpace;
using MinoLix.FloorTile;
using MinoLix.DatabaseTableObj;
using MinoLix.Impl;
using MinoLix.Network;
using System.Linq;
using System.Xml;
using MinoLix;
using MinoLix.Core;
using MinoLix.HSAction;
using MinoLix.HUD;
using MinoLix.Core.IO;
using MinoLix.UIMgr;
using MinoLix.Tool;

namespace MinoLix.Game.AreaOpe
{
    /// <summary>
    /// Step of the click sequence while an area is being created. OnFinishCreate compares it with
    /// &gt;, so the numeric order First &lt; Second &lt; Third matters.
    /// </summary>
    public enum ClickMode
    {
        None = -1,
        First = 0,
        Second,
        Third,
    };

    class AreaOperation : TSingleton<AreaOperation>
    {
        /// <summary>
        /// Init sets this to false, and nothing else in this class writes it.
        /// </summary>
        public bool IsDirty
        {
            get;
            set;
        }
        /// <summary>
        /// Bound by Init and cleared by Exit. Almost every editing method reads it without a null
        /// check, so calls need a preceding Init.
        /// </summary>
        public Room CurOperationRoom
        {
            get;
            private set;
        } = null;
        /// <summary>
        /// Area selected for vertex or edge editing, where null means no selection, which is what
        /// IsEdit reports. SelectedArea sets it. EndEdit, Reset and a failed drag clear it.
        /// </summary>
        public Area CurOperationArea
        {
            get;
            set;
        } = null;

        /// <summary>
        /// Editable segment graph of the selected area's outline, rebuilt by
        /// UpdateSelectedAreaLayer. Drags move its vertices, and OnFinishAreaDrag reads closed
        /// rings back from it.
        /// </summary>
        public OperationLayer CurrentLayer
        {
            get;
            set;
        } = null;
        /// <summary>
        /// Undo history: each TempSave appends a full XML snapshot of the room's tiles, and entry 0
        /// is the state captured during Init.
        /// </summary>
        private List<XmlDocument> m_lstXmlDocument = new List<XmlDocument>();
        /// <summary>
        /// Index of the snapshot that matches the current state, or -1 while the list is empty.
        /// TempSave increments it and TempLoad sets it to the loaded index.
        /// </summary>
        private int mCurrentIdx = -1;
        /// <summary>
        /// Snap distance in meters: a coordinate within 0.06 of a reference coordinate is pulled
        /// onto it, both in AbsorbPointCheck and in SetPointByLine.
        /// </summary>
        const float m_fAbsorbPointTolerance = 0.06f;
        /// <summary>
        /// Lower bound that CreateCustomModel applies to a tile's side height before it copies the
        /// style.
        /// </summary>
        public const float TileMinThickness = 0.004f;
        public EditMode CurEditMode
        {
            get; private set;
        } = EditMode.EM_None;
        /// <summary>
        /// Current step of area creation. Reset and every completed rectangle or polyline return it
        /// to First.
        /// </summary>
        ClickMode m_eClickMode = ClickMode.First;
        /// <summary>
        /// Creation points in meters. For polylines, First is the start, Second the last fixed
        /// vertex and Third the end that follows the cursor. For rectangles, First and Second are
        /// opposite corners. Third also records the cursor during point drags.
        /// </summary>
        Vector2 m_vFirstPoint = Vector2.zero;
        Vector2 m_vSecondPoint = Vector2.zero;
        Vector2 m_vThirdPoint = Vector2.zero;
        public Vector2 FirstPoint
        {
            get { return m_vFirstPoint; }
        }
        public Vector2 SecondPoint
        {
            get { return m_vSecondPoint; }
        }
        public Vector2 ThirdPoint
        {
            get { return m_vThirdPoint; }
        }
        /// <summary>
        /// Vertices fixed so far for the area being created. CreateAreasByNewPoints turns them into
        /// areas, and the callers clear the list afterwards.
        /// </summary>
        public List<Vector2> NewPoints
        {
            get;
            private set;
        } = new List<Vector2>();
        /// <summary>
        /// Display lines, one for each segment of CurrentLayer. UpdateLines rebuilds them after
        /// every drag step.
        /// </summary>
        public List<Line> DragLines
        {
            get;
            private set;
        } = new List<Line>();
        /// <summary>
        /// Distinct endpoints of the layer segments, collected by CreateLines through InsertPoint,
        /// so a corner shared by two segments appears once.
        /// </summary>
        List<OperationVertex> m_lstOpeVertex = new List<OperationVertex>();

        /// <summary>
        /// Segment moved in EM_DragLine mode, and null in the other modes.
        /// </summary>
        Segment m_DraggingLine;
        /// <summary>
        /// Vertex moved in EM_DragPoint mode. AbsorbPointCheck skips reference points at its
        /// position, so the vertex cannot snap to where it already is.
        /// </summary>
        OperationVertex m_DraggingPoint;
        /// <summary>
        /// Grab point on the dragged segment. BeginDragLine projects it onto the segment, and
        /// Update moves it with the cursor so that oblique segments can measure their offset from
        /// it.
        /// </summary>
        OperationVertex m_OpeVert;

        /// <summary>
        /// Converters supplied by Init. Screen-to-meter turns Input.mousePosition into floor
        /// coordinates, and meter-to-screen is handed to the length views.
        /// </summary>
        DelScreenToMeter mScreenToMeter;
        DelMeterToScreen mMeterToScreen;
        public bool IsInNewAreaState()
        {
            return CurEditMode == EditMode.EM_NewLine || CurEditMode == EditMode.EM_NewRect;
        }
        public bool IsInDragAreaState()
        {
            return CurEditMode == EditMode.EM_DragLine || CurEditMode == EditMode.EM_DragPoint;
        }

        public bool IsSelected()
        {
            return CurEditMode == EditMode.Em_Selected;
        }

        public void Init(Room room, DelScreenToMeter ScreenToMeter, DelMeterToScreen MeterToScreen)
        {
            // The room must be bound before TempSave, because TempSave serializes
            // CurOperationRoom. The first snapshot therefore records the room as it was on entry,
            // and RecoverToOrigin restores that snapshot.
            CurOperationRoom = room;
            mScreenToMeter = ScreenToMeter;
            mMeterToScreen = MeterToScreen;
            IsDirty = false;
            ClearTempSave();
            TempSave();
            // Removes the inner hole contours from every tile of the room and refreshes each tile
            // zone. This runs after the first snapshot has been taken.
            ClearAreaHoleContours();
        }
        public void Exit()
        {
            // Runs first because it still reads CurOperationRoom, which is set to null two lines
            // later.
            RebuildAreasObj();
            NewPoints.Clear();
            CurOperationRoom = null;
            EndEdit();
            ClearTempSave();
        }

        public void SelectedArea(Area area)
        {
            // Selecting the area that is already selected does nothing, so its layer and vertex
            // list are not rebuilt. Otherwise EndEdit drops the previous edit state before the new
            // area is bound.
            if (area == null || CurOperationArea == area) return;
            EndEdit();
            CurOperationArea = area;
            UpdateSelectedAreaLayer();
        }

        void UpdateSelectedAreaLayer()
        {
            if (CurOperationArea == null) return;
            List<Vector2> polygon = GetTile(CurOperationArea).GetPoints();
            // The first point is appended again so the list ends where it starts, e.g. A,B,C,D
            // becomes A,B,C,D,A.
            polygon.Add(polygon[0]);

            if (CurrentLayer == null)
            {
                CurrentLayer = new OperationLayer();
            }
            // The layer object is reused across selections, so it is reset and its tolerance set
            // to zero before the new outline is added.
            CurrentLayer.Reset(null);
            CurrentLayer.PointTolerance = 0.0f;
            CurrentLayer.AddPolygon(polygon, 0.0f, false);

            // The vertex list and the display lines are regenerated from the fresh layer.
            ClearOpePoint();
            UpdateLines();
        }


        public void EndEdit()
        {
            // Clears the selection and all drag state and returns to EM_None. First, Second and
            // NewPoints are left untouched, and only Third is zeroed.
            CurOperationArea = null;
            CurrentLayer = null;
            m_DraggingLine = null;
            m_DraggingPoint = null;
            m_vThirdPoint = Vector2.zero;
            CurEditMode = EditMode.EM_None;
            ClearLines();
            ClearOpePoint();
        }

        public bool IsEdit()
        {
            return CurOperationArea != null;
        }

        public Segment DraggingLine
        {
            get
            {
                return m_DraggingLine;
            }
        }

        /// <summary>
        /// A full rebuild rather than an incremental one: every call discards all lines and the
        /// distance display, then recreates them from CurrentLayer.
        /// </summary>
        void UpdateLines()
        {
            ClearLines();
            CreateLines();
        }

        void ClearLines()
        {
            DragLines.Clear();
            TSingleton<FloorTile.TileDistanceManager>.Instance().Clear();
        }

        void CreateLines()
        {
            TileArea curTile = GetTile(CurOperationArea);
            // Nothing is created without a layer or a tile, so after EndEdit the lines stay empty.
            if (CurrentLayer != null && curTile != null)
            {
                List<Segment> arrSegments = CurrentLayer.GetLayerSegmentList();
                for (int i = 0; i < arrSegments.Count; i++)
                {
                    arrSegments[i].MarkAsNew();
                    Line line = new Line();
                    line.Init(arrSegments[i], 0.015f);
                    // Each segment gets a Line, and both of its endpoints go through InsertPoint,
                    // which skips duplicates, so a vertex shared by two segments is listed once.
                    this.DragLines.Add(line);
                    InsertPoint(arrSegments[i].GetStart());
                    InsertPoint(arrSegments[i].GetEnd());
                }

                // Distance descriptions are shown for the tile only after all the lines exist.
                TSingleton<FloorTile.TileDistanceManager>.Instance().ShowDescribe(curTile);
            }
        }

        public void InsertPoint(OperationVertex opePos)
        {
            // The Contains check relies on OperationVertex's equality, so a vertex equal by that
            // measure is not added twice.
            if (m_lstOpeVertex.Contains(opePos) == false)
            {
                m_lstOpeVertex.Add(opePos);
            }
        }

        public List<OperationVertex> GetVertexList()
        {
            return m_lstOpeVertex;
        }

        public void ClearOpePoint()
        {
            m_lstOpeVertex.Clear();
        }

        public void BeginAddAreaByLine()
        {
            // EndEdit drops any selection, and Reset anchors First at the cursor and clears
            // NewPoints. The mode is set last because Reset puts it back to EM_None.
            EndEdit();
            Reset();
            CurEditMode = EditMode.EM_NewLine;
        }

        public void BeginAddAreaByRect()
        {
            // Same sequence as BeginAddAreaByLine. The mode must be set after Reset, which assigns
            // EM_None.
            EndEdit();
            Reset();
            CurEditMode = EditMode.EM_NewRect;
        }

        public void BeginDragPoint(OperationVertex vertex)
        {
            // Only switches the mode and the target, and the vertex moves later in Update. With a
            // null vertex, the next Update ends the edit.
            CurEditMode = EditMode.EM_DragPoint;
            m_DraggingPoint = vertex;
            m_DraggingLine = null;
        }

        public void BeginDragLine(OperationVertex vertex, Segment line)
        {
            CurEditMode = EditMode.EM_DragLine;
            m_OpeVert = vertex;

            // The grab vertex is projected onto the segment's infinite line. For a segment from
            // (0,0) with direction (1,0), a grab at (2,0.03) becomes (2,0), so later offsets start
            // from a point on the line.
            Vector2 vertPos = CGMath.ProjectPointToLine(line.GetStart().GetVector(), line.GetDir(), m_OpeVert.GetVector());
            m_OpeVert.SetVector(vertPos);

            m_DraggingLine = line;
            m_DraggingPoint = null;

            // The distance manager is told which segment is being edited.
            TSingleton<FloorTile.TileDistanceManager>.Instance().BeginEdit(line);
        }

        void DragPoint(OperationVertex dragVertex, Vector2 vMeterPos)
        {
            // Every vertex move goes through CurrentLayer, which must be non-null here.
            CurrentLayer.UpdatePointPosition(dragVertex, vMeterPos);
        }

        public void FinishCreatingStep()
        {
            // Any pending typed length is closed before the click is processed.
            TSingleton<UIController>.Instance().GetView<Draw2D.LengthInputView>().EndEdit();

            // Polyline mode moves First→Second→Third and then stays in Third, and each click fixes
            // one more vertex. Rectangle mode fixes one corner on the first click and builds the
            // rectangle on a later click.
            if (CurEditMode == EditMode.EM_NewLine)
            {
                if (ClickMode.First == m_eClickMode)
                {
                    // First click: the start point becomes vertex 0 and the length input opens
                    // with SetLength as its callback. The 0.0001 offset in x gives the view two
                    // distinct endpoints until the cursor moves.
                    TSingleton<UIHelper>.Instance().ShowLengthInputView(true, mMeterToScreen, this.SetLength);
                    m_eClickMode = ClickMode.Second;
                    NewPoints.Add(m_vFirstPoint);
                    m_vSecondPoint = mScreenToMeter(Input.mousePosition);
                    m_vThirdPoint = m_vSecondPoint;
                    TSingleton<UIController>.Instance().GetView<Draw2D.LengthInputView>().SetVector(m_vSecondPoint,
                        m_vSecondPoint + new Vector2(0.0001f, 0.0f), 30.0f);
                }
                else if (ClickMode.Second == m_eClickMode)
                {
                    // Second click: the point that followed the cursor becomes vertex 1, and Third
                    // starts following the cursor for the next edge.
                    NewPoints.Add(m_vSecondPoint);
                    m_eClickMode = ClickMode.Third;
                    m_vThirdPoint = mScreenToMeter(Input.mousePosition);
                    TSingleton<UIController>.Instance().GetView<Draw2D.LengthInputView>().SetVector(m_vSecondPoint, m_vThirdPoint, 30.0f);
                }
                else if (ClickMode.Third == m_eClickMode)
                {
                    // Later clicks: the followed end is fixed, becomes the new anchor in Second,
                    // and a new edge starts from it.
                    NewPoints.Add(m_vThirdPoint);
                    m_vSecondPoint = m_vThirdPoint;
                    m_vThirdPoint = mScreenToMeter(Input.mousePosition);
                    TSingleton<UIController>.Instance().GetView<Draw2D.LengthInputView>().SetVector(m_vSecondPoint, m_vThirdPoint, 30.0f);
                }
                // Once two or more vertices exist, the last fixed edge gets a lasting length
                // label. For example, after the second click NewPoints holds [P0,P1] and the edge
                // P0→P1 is labelled.
                if (NewPoints.Count >= 2)
                {
                    TSingleton<UIHelper>.Instance().ShowLengthLabelView(true, mMeterToScreen);
                    TSingleton<UIController>.Instance().GetView<Draw2D.LengthLabelView>().AddVector(NewPoints[NewPoints.Count - 2], NewPoints[NewPoints.Count - 1], 30.0f);
                }
            }
            else if (CurEditMode == EditMode.EM_NewRect)
            {
                if (ClickMode.First == m_eClickMode)
                {
                    // The first click fixes one corner. Both views start with tiny vectors at that
                    // corner, 0.0001 along x and 0.1 along y, until the cursor moves.
                    TSingleton<UIHelper>.Instance().ShowLengthInputView(true, mMeterToScreen, this.SetLength);
                    TSingleton<UIHelper>.Instance().ShowLengthLabelView(true, mMeterToScreen);
                    m_eClickMode = ClickMode.Second;
                    m_vSecondPoint = mScreenToMeter(Input.mousePosition);
                    TSingleton<UIController>.Instance().GetView<Draw2D.LengthInputView>().SetVector(m_vSecondPoint,
                        m_vSecondPoint + new Vector2(0.0001f, 0.0f), 30.0f);
                    TSingleton<UIController>.Instance().GetView<Draw2D.LengthLabelView>().SetVector(m_vSecondPoint,
                        m_vSecondPoint + new Vector2(0.0f, 0.1f), 30.0f);
                }
                else
                {
                    // The rectangle is built only when the corners are more than 0.35 m apart, and
                    // otherwise the click changes nothing. Corners (0,0) and (0.3,0.2) are about
                    // 0.36 apart and pass. Corners (0,0) and (0.2,0.2), about 0.28 apart, do not.
                    if (Vector2.Distance(m_vSecondPoint, m_vFirstPoint) > 0.35f)
                    {
                        // Corners are added in the order First, (First.x, Second.y), Second,
                        // (Second.x, First.y), walking around the rectangle. For example, (0,0)
                        // and (2,1) give (0,0),(0,1),(2,1),(2,0).
                        NewPoints.Add(m_vFirstPoint);
                        NewPoints.Add(new Vector2(m_vFirstPoint.x, m_vSecondPoint.y));
                        NewPoints.Add(m_vSecondPoint);
                        NewPoints.Add(new Vector2(m_vSecondPoint.x, m_vFirstPoint.y));
                        CreateAreasByNewPoints();
                        NewPoints.Clear();
                        // After the commit, a new rectangle is started at the cursor, so another
                        // can be drawn without entering the mode again.
                        m_vFirstPoint = mScreenToMeter(Input.mousePosition);
                        m_vSecondPoint = Vector2.zero;
                        m_eClickMode = ClickMode.First;
                        TSingleton<UIHelper>.Instance().ShowLengthInputView(false, null, null);
                        TSingleton<UIHelper>.Instance().ShowLengthLabelView(false, null);
                    }
                }
            }
        }

        public void FinishDragging()
        {
            if (this.CurEditMode == EditMode.EM_DragPoint)
            {
                this.OnFinishAreaDrag();
                m_DraggingPoint = null;
            }
            else if (this.CurEditMode == EditMode.EM_DragLine)
            {
                this.OnFinishAreaDrag();
                m_DraggingLine = null;
            }
            // The layer is rebuilt from the possibly recreated tile, and the sub-tiles are sorted
            // again by acreage because the drag can change sizes. After a failed drag
            // CurOperationArea is null, so the rebuild returns at once.
            UpdateSelectedAreaLayer();
            CurOperationRoom.SortSubTilesByAcreage();
        }

        void OnFinishAreaDrag()
        {
            try
            {
                TileArea tile = GetTile(CurOperationArea);
                //获取rings多边形，闭合的
                List<Ring> rings = CurrentLayer.GetLayerClosedRingList();
                // Only the first valid ring is written back to the tile, and any further rings are
                // ignored.
                for (int i = 0; i < rings.Count; i++)
                {
                    if (rings[i].IsValid())
                    {
                        tile.UpdatePolygon(rings[i]);
                        break;
                    }
                }

                // RecreateTile can return another tile or null. A returned tile gets its polygon
                // updated and its inner area selected, while null drops the selection.
                tile = CurOperationRoom.RecreateTile(tile);
                if (tile != null)
                {
                    tile.UpdatePolygon();
                    SelectedArea(tile.InnerArea);
                }
                else
                {
                    CurOperationArea = null;
                }
                // A snapshot is pushed only when the drag completes without an exception.
                TempSave();
            }
            catch (Exception ex)
            {
                // On failure the selected area's tile is deleted and the selection cleared, and no
                // snapshot is taken.
                Debug.LogError("OnFinishAreaDraw Error : " + ex.Message);
                if (CurOperationArea != null)
                {
                    TileArea tile = GetTile(CurOperationArea);
                    if (tile != null)
                    {
                        tile.DeleteMe();
                    }
                }
                CurOperationArea = null;
            }
        }

        bool IsHorizontalOrVertical(Vector2 vDir)
        {
            // Compares the direction with the four unit axis vectors at a tolerance of 0.001, so
            // only unit-length axis directions match: (0,1) passes and (0,2) does not.
            if (CGMath.IsZeroVector2(vDir - Vector2.up, 0.001f)) { return true; }
            if (CGMath.IsZeroVector2(vDir - Vector2.down, 0.001f)) { return true; }
            if (CGMath.IsZeroVector2(vDir - Vector2.left, 0.001f)) { return true; }
            if (CGMath.IsZeroVector2(vDir - Vector2.right, 0.001f)) { return true; }
            return false;
        }



        public void SetPointByLine(Vector2 pos)
        {
            // Snaps the cursor to coordinates of vertices already placed, within 0.06 m, and only
            // one axis can snap for each vertex, with x tried first. With NewPoints [(0,0),(3,2)]
            // and pos (2.97,1.96), vertex 0 matches nothing, while vertex 1 snaps x to 3 and
            // leaves y at 1.96.
            for (int i = 0; i < NewPoints.Count; i++)
            {
                if (CGMath.IsZeroFloat(pos.x - NewPoints[i].x, m_fAbsorbPointTolerance))
                {
                    pos.x = NewPoints[i].x;
                }
                else if (CGMath.IsZeroFloat(pos.y - NewPoints[i].y, m_fAbsorbPointTolerance))
                {
                    pos.y = NewPoints[i].y;
                }
            }
            // Third always follows the snapped cursor. First and Second follow it only during
            // their own step, and this setter never moves Second onto First within 0.001.
            m_vThirdPoint = pos;
            if (m_eClickMode == ClickMode.First)
            {
                m_vFirstPoint = pos;
            }
            else if (!CGMath.IsZeroVector2(m_vFirstPoint - pos, 0.001f) && m_eClickMode == ClickMode.Second)
            {
                m_vSecondPoint = pos;
                TSingleton<UIController>.Instance().GetView<Draw2D.LengthInputView>().SetVector(m_vFirstPoint, m_vSecondPoint, 30.0f);
            }
            else if (!CGMath.IsZeroVector2(pos - m_vSecondPoint, 0.001f) && m_eClickMode == ClickMode.Third)
            {
                TSingleton<UIController>.Instance().GetView<Draw2D.LengthInputView>().SetVector(m_vSecondPoint, m_vThirdPoint, 30.0f);
            }
        }

        public void SetPointByRect(Vector2 pos)
        {
            // In the Second step the whole opposite corner follows the cursor. In Third, which is
            // reached after a typed width, only its y follows, so the typed x is kept.
            if (m_eClickMode == ClickMode.First)
            {
                m_vFirstPoint = pos;
            }
            else if (m_eClickMode == ClickMode.Second)
            {
                m_vSecondPoint = pos;
                SetLengthViewVectorFirst();
            }
            else if (m_eClickMode == ClickMode.Third)
            {
                m_vSecondPoint.y = pos.y;
                SetLengthViewVectorSecond();
            }
        }

        private void SetLengthViewVectorFirst()
        {
            // The input view goes on the horizontal edge through First and the label view on the
            // vertical edge, with endpoint order set by the quadrant. In the E_First/E_Third
            // branch, First (0,0) and Second (2,1) give input (0,0)→(2,0) and label (0,1)→(0,0).
            // Quadrant values outside these four cases leave the views unchanged.
            switch (CGMath.GetPointQuadrantRelativeAnotherPoint(m_vSecondPoint, m_vFirstPoint))
            {
                case Quadrant.E_First:
                case Quadrant.E_Third:
                    Vector2 v1 = new Vector2(m_vSecondPoint.x, m_vFirstPoint.y);
                    Vector2 v2 = new Vector2(m_vFirstPoint.x, m_vSecondPoint.y);
                    TSingleton<UIController>.Instance().GetView<Draw2D.LengthInputView>().SetVector(m_vFirstPoint, v1, 30.0f);
                    TSingleton<UIController>.Instance().GetView<Draw2D.LengthLabelView>().SetVector(v2, m_vFirstPoint, 30.0f);
                    break;
                case Quadrant.E_Second:
                case Quadrant.E_Fourth:
                    Vector2 v3 = new Vector2(m_vSecondPoint.x, m_vFirstPoint.y);
                    Vector2 v4 = new Vector2(m_vFirstPoint.x, m_vSecondPoint.y);
                    TSingleton<UIController>.Instance().GetView<Draw2D.LengthInputView>().SetVector(v3, m_vFirstPoint, 30.0f);
                    TSingleton<UIController>.Instance().GetView<Draw2D.LengthLabelView>().SetVector(m_vFirstPoint, v4, 30.0f);
                    break;
            }
        }

        private void SetLengthViewVectorSecond()
        {
            // Counterpart of SetLengthViewVectorFirst for the Third step: the input view now
            // measures the vertical edge through First, where the height is typed, and the label
            // shows the horizontal edge.
            switch (CGMath.GetPointQuadrantRelativeAnotherPoint(m_vSecondPoint, m_vFirstPoint))
            {
                case Quadrant.E_First:
                case Quadrant.E_Third:
                    Vector2 v1 = new Vector2(m_vFirstPoint.x, m_vSecondPoint.y);
                    Vector2 v2 = new Vector2(m_vSecondPoint.x, m_vFirstPoint.y);
                    TSingleton<UIController>.Instance().GetView<Draw2D.LengthInputView>().SetVector(v1, m_vFirstPoint, 30.0f);
                    TSingleton<UIController>.Instance().GetView<Draw2D.LengthLabelView>().SetVector(m_vFirstPoint, v2, 30.0f);
                    break;
                case Quadrant.E_Second:
                case Quadrant.E_Fourth:
                    Vector2 v3 = new Vector2(m_vFirstPoint.x, m_vSecondPoint.y);
                    Vector2 v4 = new Vector2(m_vSecondPoint.x, m_vFirstPoint.y);
                    TSingleton<UIController>.Instance().GetView<Draw2D.LengthInputView>().SetVector(m_vFirstPoint, v3, 30.0f);
                    TSingleton<UIController>.Instance().GetView<Draw2D.LengthLabelView>().SetVector(v4, m_vFirstPoint, 30.0f);
                    break;
            }
        }

        private void SetLength(float fLength)
        {
            // Callback from the length input, carrying a typed value in meters.
            if (CurEditMode == EditMode.EM_NewLine)
            {
                if (m_eClickMode == ClickMode.Second)
                {
                    // Keeps the drawn direction and rescales it. With First (1,1), Second (4,5)
                    // and length 10, the direction is (0.6,0.8) and Second becomes (7,9). The
                    // click is then completed through FinishCreatingStep. If Second equals First,
                    // normalized gives zero and Second collapses onto First.
                    Vector2 vDir = (m_vSecondPoint - m_vFirstPoint).normalized;
                    m_vSecondPoint = m_vFirstPoint + vDir * fLength;
                    FinishCreatingStep();
                }
                else if (m_eClickMode == ClickMode.Third)
                {
                    // Same rescaling for the current edge from Second to Third.
                    Vector2 vDir = (m_vThirdPoint - m_vSecondPoint).normalized;
                    m_vThirdPoint = m_vSecondPoint + vDir * fLength;
                    FinishCreatingStep();
                }
            }
            else if (CurEditMode == EditMode.EM_NewRect)
            {
                if (m_eClickMode == ClickMode.Second)
                {
                    // Typed width: the corner stays on the cursor's side of First. First.x 2,
                    // Second.x 1 and length 3 give Second.x -1. The step moves to Third, so
                    // afterwards only y follows the cursor.
                    m_eClickMode = ClickMode.Third;
                    fLength = m_vSecondPoint.x > m_vFirstPoint.x ? fLength : -fLength;
                    m_vSecondPoint.x = m_vFirstPoint.x + fLength;
                    SetLengthViewVectorSecond();
                }
                else if (m_eClickMode == ClickMode.Third)
                {
                    // Typed height: the same sign rule on y. FinishCreatingStep then builds the
                    // rectangle when the corners are more than 0.35 m apart.
                    fLength = m_vSecondPoint.y > m_vFirstPoint.y ? fLength : -fLength;
                    m_vSecondPoint.y = m_vFirstPoint.y + fLength;
                    FinishCreatingStep();
                }
            }
        }

        public void OnFinishCreate()
        {
            TSingleton<UIHelper>.Instance().ShowLengthInputView(false, null, null);
            TSingleton<UIHelper>.Instance().ShowLengthLabelView(false, null);
            // In rectangle mode FinishCreatingStep clears NewPoints right after building, so here
            // CreateAreasByNewPoints gets whatever points remain and creates nothing with fewer
            // than two.
            if (CurEditMode == EditMode.EM_NewRect && m_eClickMode > ClickMode.Second)
            {
                this.CreateAreasByNewPoints();
                Reset();
            }
            else if (m_eClickMode == ClickMode.Third)
            {
                this.CreateAreasByNewPoints();
                NewPoints.Clear();
                m_vFirstPoint = m_vThirdPoint;
                m_vSecondPoint = Vector2.zero;
                m_vThirdPoint = Vector2.zero;
                m_eClickMode = ClickMode.First;
            }
            else
            {
                // In any other state the partial shape is discarded.
                Reset();
            }
        }

        void CreateAreasByNewPoints()
        {
            // Needs at least two points. Each resulting area becomes a new TileArea in the room,
            // and a snapshot is taken only when at least one area came out.
            if (NewPoints.Count > 1)
            {
                List<Area> areas = CreateAreas(NewPoints);
                for (int i = 0; i < areas.Count; i++)
                {
                    TileArea.Create(this.CurOperationRoom, areas[i]);
                }
                CurOperationRoom.SortSubTilesByAcreage();
                if(areas.Count > 0)
                {
                    TempSave();
                }
            }
        }

        void Reset()
        {
            CurOperationArea = null;
            // Starts creation over: First is anchored at the current cursor and the mode returns
            // to EM_None.
            m_vFirstPoint = mScreenToMeter(Input.mousePosition);
            m_vSecondPoint = Vector2.zero;
            m_vThirdPoint = Vector2.zero;
            m_eClickMode = ClickMode.First;
            CurEditMode = EditMode.EM_None;
            NewPoints.Clear();
        }

        public bool IsFirstDrag()
        {
            return ClickMode.First == m_eClickMode;
        }

        public void Update(ref Vector2 vMeterPos, ref bool bAdsorbX, ref bool bAdsorbY)
        {
            // Per-frame entry: vMeterPos is snapped in place, and the snap flags are only ever set
            // to true here, so the caller clears them to learn whether this frame snapped. EM_None
            // and Em_Selected do nothing.
            switch (CurEditMode)
            {
                case EditMode.EM_NewLine:
                    AbsorbPointCheck(ref vMeterPos, ref bAdsorbX, ref bAdsorbY);
                    SetPointByLine(vMeterPos);
                    break;
                case EditMode.EM_NewRect:
                    AbsorbPointCheck(ref vMeterPos, ref bAdsorbX, ref bAdsorbY);
                    SetPointByRect(vMeterPos);
                    break;
                case EditMode.EM_DragPoint:
                    // A drag mode without a target ends the edit instead of moving anything.
                    if (m_DraggingPoint == null)
                    {
                        EndEdit();
                    }
                    else
                    {
                        AbsorbPointCheck(ref vMeterPos, ref bAdsorbX, ref bAdsorbY);
                        m_vThirdPoint = vMeterPos;
                        DragPoint(m_DraggingPoint, vMeterPos);
                        UpdateLines();
                    }
                    break;
                case EditMode.EM_DragLine:
                    if (m_DraggingLine == null)
                    {
                        EndEdit();
                    }
                    else
                    {
                        // Line drags pass true, so the selected area's own vertices are not snap
                        // targets.
                        AbsorbPointCheck(ref vMeterPos, ref bAdsorbX, ref bAdsorbY, true);
                        Vector2 vStart = m_DraggingLine.GetStart().GetVector();
                        Vector2 vEnd = m_DraggingLine.GetEnd().GetVector();
                        Vector2 vLineDir = m_DraggingLine.GetDir();
                        // Axis-aligned segments move only across themselves: the offset is the
                        // cursor minus its projection onto the segment's line. A horizontal
                        // segment from (0,0) to (2,0) with the cursor at (1.2,0.5) moves by
                        // (0,0.5).
                        if (IsHorizontalOrVertical(vLineDir))
                        {
                            Vector2 vProjectPoint = CGMath.ProjectPointToLine(vStart, vLineDir, vMeterPos);
                            Vector2 vOffset = vMeterPos - vProjectPoint;
                            vStart = vStart + vOffset;
                            vEnd = vEnd + vOffset;
                        }
                        else
                        {
                            // Oblique segments follow the cursor's displacement, measured from the
                            // grab vertex, and the grab vertex is then moved to the cursor.
                            Vector2 vOffset = vMeterPos - m_OpeVert.GetVector();
                            vStart = vStart + vOffset;
                            vEnd = vEnd + vOffset;
                        }
                        m_OpeVert.SetVector(vMeterPos);
                        // Both endpoints shift by the same offset, which keeps the segment's
                        // direction and length.
                        DragPoint(m_DraggingLine.GetStart(), vStart);
                        DragPoint(m_DraggingLine.GetEnd(), vEnd);
                        UpdateLines();
                    }
                    break;
            }
        }

        void AbsorbPointCheck(ref Vector2 vPos, ref bool bAdsorbX, ref bool bAdsorbY, bool bDragLine = false)
        {
            // For each axis separately, moves the coordinate onto a reference within 0.06 m. A
            // candidate must beat the best distance so far by more than 0.001, and distances are
            // measured from the already snapped value. For cursor x 1.05 and references 1.0 then
            // 1.03, it snaps to 1.0 (0.05) and then to 1.03 (0.03).
            List<Vector2> absorbPoints = GetAbsorbPoints(bDragLine);
            float fDifferX = m_fAbsorbPointTolerance, fDifferY = m_fAbsorbPointTolerance;
            for (int i = 0; i < absorbPoints.Count; i++)
            {
                if (m_DraggingPoint == null || !CGMath.IsZeroVector2(m_DraggingPoint.GetVector() - absorbPoints[i], 0.0001f))
                {
                    float fDistX = Mathf.Abs(vPos.x - absorbPoints[i].x);
                    if (fDistX < fDifferX - 0.001f)
                    {
                        fDifferX = fDistX;
                        vPos.x = absorbPoints[i].x;
                        bAdsorbX = true;
                    }

                    float fDistY = Mathf.Abs(vPos.y - absorbPoints[i].y);
                    if (fDistY < fDifferY - 0.001f)
                    {
                        fDifferY = fDistY;
                        vPos.y = absorbPoints[i].y;
                        bAdsorbY = true;
                    }
                    // The scan stops as soon as both flags are set, so later reference points are
                    // not tried.
                    if (bAdsorbX && bAdsorbY) { break; }
                }
            }
        }

        List<Vector2> GetAbsorbPoints(bool bDragLine = false)
        {
            // Reference points are the room's outer contour, the main tile's inner points when it
            // has WaveLines, and the inner points of each sub-area, minus the selected area during
            // a line drag. Duplicates are kept.
            List<Vector2> re = new List<Vector2>();
            List<Vector2> roomOuterLine = CurOperationRoom.FloorPolygon.GetContourNotHole(0).ToList();
            re.AddRange(roomOuterLine);
            TileArea oMainTile = CurOperationRoom.MainTile;
            if (oMainTile != null && oMainTile.WaveLines.Exist)
            {
                List<Vector2> mainTileOuterPoints = oMainTile.InnerArea.GetInnerPoints();
                re.AddRange(mainTileOuterPoints);
            }

            List<Area> subAreas = CurOperationRoom.GetSubAreas();
            for (int i = 0; i < subAreas.Count; i++)
            {
                Area subArea = subAreas[i];
                if (!bDragLine || subArea != this.CurOperationArea)
                {
                    List<Vector2> subAreaPoints = subArea.GetInnerPoints();
                    re.AddRange(subAreaPoints);
                }
            }
            return re;
        }

        public Polygon CutPolygon(Polygon polygon1, Polygon polygon2, GpcOperation ope)
        {
            // Dispatches the four listed operations to GpcWrapper.Clip. Any other operation value
            // returns the empty polygon created here.
            Polygon result = new Polygon();
            switch (ope)
            {
                case GpcOperation.Intersection:
                    result = GpcWrapper.Clip(GpcOperation.Intersection, polygon1, polygon2);
                    break;
                case GpcOperation.Difference:
                    result = GpcWrapper.Clip(GpcOperation.Difference, polygon1, polygon2);
                    break;
                case GpcOperation.XOR:
                    result = GpcWrapper.Clip(GpcOperation.XOR, polygon1, polygon2);
                    break;
                case GpcOperation.Union:
                    result = GpcWrapper.Clip(GpcOperation.Union, polygon1, polygon2);
                    break;
            }
            return result;
        }

        public List<Area> CreateAreaByCutRoomPoly(Room room, List<Vector2> arrVertex)
        {
            // Intersects the outline with the room floor and splits the result through
            // CreateAreas(Polygon), which also removes floor holes. Existing tiles are left
            // unchanged.
            Polygon polygon = new Polygon();
            polygon.AddContour(new VertexList(arrVertex.ToArray()));
            polygon = GpcWrapper.Clip(GpcOperation.Intersection, room.FloorPolygon, polygon);
            return CreateAreas(polygon);
        }

        List<Area> CreateAreas(List<Vector2> arrVertex)
        {
            // Builds areas for a new outline and makes room for them among the existing sub-tiles.
            // The outline is first limited to the room floor, and an invalid result gives no
            // areas.
            List<Area> arrAreas = new List<Area>();
            Polygon basePolygon = new Polygon();
            basePolygon.AddContour(new VertexList(arrVertex.ToArray()));
            basePolygon = CutPolygon(CurOperationRoom.FloorPolygon, basePolygon, GpcOperation.Intersection);
            if (!basePolygon.IsValid()) { return arrAreas; }

            List<TileArea> existTileAreas = CurOperationRoom.GetSubTiles();
            for (int i = 0; i < existTileAreas.Count; i++)
            {
                var existTileArea = existTileAreas[i];
                if (existTileArea.WaveLines.Exist)
                {
                    // A tile with WaveLines keeps its shape and the new outline is reduced around
                    // it. If that difference is not valid, the outline stays as it was.
                    Polygon phase1_INTERSECT = CutPolygon(basePolygon, existTileArea.OuterPoly, GpcOperation.Difference);
                    if (phase1_INTERSECT.IsValid()) { basePolygon = phase1_INTERSECT; }
                }
                else
                {
                    // Any other tile's remainder (old minus new) is split into fresh areas that
                    // take over its properties, material and tile zone, and the old tile is always
                    // deleted. Without overlap the remainder is the whole old outline, so the tile
                    // returns as a copy.
                    Polygon phase1_XOR = CutPolygon(existTileArea.OuterPoly, basePolygon, GpcOperation.Difference);
                    List<Area> DiffPolys = CreateAreas(phase1_XOR);
                    for (int j = 0; j < DiffPolys.Count; j++)
                    {
                        Area area = DiffPolys[j];
                        if (area != null)
                        {
                            CopyAreaProperty(area, existTileArea.InnerArea);
                            // The material is copied only when the old area has a non-empty asset
                            // id.
                            string strMaterialID = existTileArea.InnerArea.AreaMaterial.AssetID;
                            if (!string.IsNullOrEmpty(strMaterialID))
                            {
                                area.ChangeMaterial(new EmMaterial(strMaterialID));
                            }
                            if (existTileArea.InnerArea.TileZone != null)
                            {
                                // The tile zone is recreated on the new outline without a
                                // structure rebuild inside CopyTileZone, and the manager rebuilds
                                // right after.
                                CopyTileZone(area, existTileArea.InnerArea, false);
                                TSingleton<TileMgr>.Instance().SetTileZone(area.TileZone);
                                TSingleton<TileMgr>.Instance().RebuildTileZoneStructure();
                            }
                            arrAreas.Add(DiffPolys[j]);
                        }
                    }
                    CurOperationRoom.DeleteTile(existTileArea);
                }
            }
            // The possibly reduced new outline is split into areas last and appended after the
            // remainders.
            List<Area> polyAreas = CreateAreas(basePolygon);
            arrAreas.AddRange(polyAreas);
            return arrAreas;
        }

        public void ClipFloorAreas(Floor floor)
        {
            // For each room the hole list is loaded before clipping. It is cleared at the end, so
            // later CreateAreas calls do not subtract this floor's holes.
            int floor_index = TSingleton<Game.HouseManager.House>.Instance().GetFloorIndex(floor);
            List<Room> rooms = floor.GetRooms();
            for (int i = 0; i < rooms.Count; i++)
            {
                TSingleton<FloorHoleAreaOperation>.Instance().InitAreas(floor_index, rooms[i].FloorPolygon);
                ClipRoomAreas(rooms[i]);
            }
            TSingleton<FloorHoleAreaOperation>.Instance().FloorHoleAreas.Clear();
        }

        void ClearAreaHoleContours()
        {
            List <TileArea> tiles = CurOperationRoom.GetAllTile();
            for (int i = 0; i < tiles.Count; i++)
            {
                TileArea tile = tiles[i];
                tile.ClearInnerHoleContours();
                tile.InnerArea.RefreshTileZone();
            }
        }

        void RebuildAreasObj()
        {
            // Skipped when the house reports that it will be recreated.
            if (!TSingleton<Game.HouseManager.House>.Instance().IsWillRecreate())
            {
                List<TileArea> tiles = CurOperationRoom.GetAllTile();
                for (int i = 0; i < tiles.Count; i++)
                {
                    tiles[i].InnerArea.RebuildTileZoneObj();
                }
            }
        }

        public void ClipRoomAreas(Room room)
        {
            // Tiles are sorted by acreage first. Each tile is then cut to the floor and to the
            // union of the hole polygons, and an invalid result deletes it. A surviving tile has
            // each later tile that lies wholly inside it cut from it.
            room.SortSubTilesByAcreage();
            // Starts empty and accumulates the union of all hole polygons currently loaded.
            Polygon floorPolgyon = new Polygon();
            List<FloorHoleArea> floorHoleAreas = TSingleton<FloorHoleAreaOperation>.Instance().FloorHoleAreas;
            for (int i = 0; i < floorHoleAreas.Count; i++)
            {
                var polyArea = floorHoleAreas[i].GetPolygon();
                if (polyArea != null)
                {
                    floorPolgyon = CutPolygon(floorPolgyon, polyArea, GpcOperation.Union);
                }
            }
            
            List<TileArea> tiles = room.GetAllTile();
            for (int i = 0; i < tiles.Count; i++)
            {
                TileArea tile = tiles[i];
                Area area = tile.InnerArea;
                area.Cut(room.FloorPolygon, GpcOperation.Intersection);
                area.Cut(floorPolgyon);
                
                if (!area.IsValid())
                {
                    area.DeleteMe();
                    room.DeleteTile(tile);
                }
                else
                {
                    for (int j = i + 1; j < tiles.Count; j++)
                    {
                        TileArea nextTile = tiles[j];
                        // An invalid difference of nextTile minus this area means nextTile lies
                        // inside this area.
                        if (GpcWrapper.Clip(GpcOperation.Difference, nextTile.OuterPoly, area.GetPolygon()).IsValid() == false)
                        {
                            area.Cut(nextTile.OuterPoly);
                        }
                    }
                    // When the cuts leave more than one outer contour, a copy is taken and the
                    // tile's inner hole contours are cleared. Every contour of the current polygon
                    // minus that copy is then added back with true as the second argument.
                    if (area.GetPolygon().NofNoHoleContour > 1)
                    {
                        Polygon polyCopy = area.GetPolygonCopy();
                        tile.ClearInnerHoleContours();
                        Polygon boundary = GpcWrapper.Clip(GpcOperation.Difference, area.GetPolygon(), polyCopy);
                        for (int k = 0; k < boundary.NofContours; k++)
                        {
                            area.GetPolygon().AddContour(boundary.Contour[k], true);
                        }
                    }
                    // The tile zone and its objects are rebuilt for each surviving tile.
                    area.RefreshTileZone();
                    area.RebuildTileZoneObj();
                }
            }
        }

        public TileArea GetTile(Area area)
        {
            // Handles both ownership shapes. A part owned by an Area, as CreateOneWaveLine makes,
            // is resolved through that area's TileArea owner. An inner area owned directly by a
            // TileArea is resolved to that owner. Null input, or neither owner, gives null.
            if (area == null)
            {
                return null;
            }
            TileArea tile = null;
            if (area.GetOwner<Area>() != null)
            {
                tile = area.GetOwner<Area>().GetOwner<TileArea>();
            }
            else if (area.GetOwner<TileArea>() != null)
            {
                tile = area.GetOwner<TileArea>(); 
            }
            return tile;
        }

        public void CopyAreaProperty(Area newArea, Area oldArea)
        {
            // Copies the layout properties only, without material or tile zone. StyleInfo is
            // copied as a new object carrying just the Guid, and only when a non-empty Guid
            // exists.
            newArea.Angle = oldArea.Angle;
            newArea.UvBase = oldArea.UvBase;
            newArea.V = oldArea.V;
            newArea.UOffset = oldArea.UOffset;
            newArea.VOffset = oldArea.VOffset;
            newArea.UScale = oldArea.UScale;
            newArea.VScale = oldArea.VScale;
            newArea.Thinkness = oldArea.Thinkness;
            newArea.IsCorner = oldArea.IsCorner;
            if (oldArea.StyleInfo != null && !string.IsNullOrEmpty(oldArea.StyleInfo.Guid))
            {
                newArea.StyleInfo = new TileStyleInfo() { Guid = oldArea.StyleInfo.Guid };
            }
        }

        public void CreateWaveLines(TileArea tile, PaveStyle paveStyle, float width, List<string> lstMatId, float fInitWidth = -1, float fInitLength = -1)
        {
            try
            {
                // Only youjiaozhuan and wujiaozhuan are handled. The method also returns early for
                // an empty material list or any empty id, and in that case the existing WaveLines
                // stay as they are.
                if (paveStyle != PaveStyle.youjiaozhuan && paveStyle != PaveStyle.wujiaozhuan) { return; }
                if (lstMatId.Count <= 0) { return; }
                for (int i = 0; i < lstMatId.Count; i++)
                {
                    if (string.IsNullOrEmpty(lstMatId[i])) { return; }
                }
                tile.DeleteWaveLine();

                // Replaces the tile's WaveLines with a band of the given width along its outline,
                // and shrinks the inner area to the band's other edge.
                List<Vector2> dstPoints = tile.GetPoints();
                List<Vector2> dstPointsBaseLine = new List<Vector2>();
                List<Vector2> oriBaseLine = new List<Vector2>();
                List<Vector2> tempPoints = new List<Vector2>();
                List<Vector2> dstPoints2 = new List<Vector2>();
                // Each edge is shifted by width along the negated VectorNormal. tempPoints holds
                // the shifted edge and oriBaseLine the original edge, both at indices 2i and 2i+1.
                for (int i = 0; i < dstPoints.Count; i++)
                {
                    Vector2 cur = dstPoints[i];
                    Vector2 next = dstPoints[(i + 1) % dstPoints.Count];
                    oriBaseLine.Add(cur);
                    oriBaseLine.Add(next);
                    Vector2 dir = -CGMath.VectorNormal(cur - next) * width;
                    cur += dir;
                    next += dir;
                    tempPoints.Add(cur);
                    tempPoints.Add(next);
                }
                // New corner i is where shifted edge i-1 meets shifted edge i, and for i=0 the
                // previous edge is the last one. A 4-vertex outline gives 8 temp points, and
                // corner 0 uses pairs 6,7 and 0,1.
                for (int i = 0; i < tempPoints.Count; i += 2)
                {
                    Vector2 intersection = Vector2.zero;
                    int idx = i == 0 ? tempPoints.Count : i;
                    if (CGMath.SegmentsIntersection(tempPoints[idx - 2], tempPoints[idx - 1], tempPoints[i], tempPoints[i + 1], ref intersection, 5.0f, 0.0001f) < 0)
                    {
                        // This return happens after DeleteWaveLine, so the tile is left without
                        // WaveLines and with its inner polygon unchanged.
                        TSingleton<UIHelper>.Instance().LogMessage("波打线数据计算出错！", MessageColor.Black);
                        return;
                    }
                    dstPoints2.Add(intersection);
                }
                // dstPointsBaseLine keeps the original outline, and dstPoints becomes the shifted
                // outline that is set as the inner polygon.
                for (int i = 0; i < dstPoints.Count; i++)
                {
                    dstPointsBaseLine.Add(dstPoints[i]);
                    dstPoints[i] = dstPoints2[i];
                }
                tile.InnerArea.SetPolygon(dstPoints);
                tile.InnerArea.RefreshTileZone();

                if (paveStyle == PaveStyle.youjiaozhuan)
                {
                    // For each original vertex, arrCorner receives 4 points when a corner piece is
                    // built and 2 points (shifted corner, base vertex) when it is not.
                    List<List<Vector2>> arrCorner = new List<List<Vector2>>();
                    for (int i = 0; i < dstPointsBaseLine.Count; i++)
                    {
                        int pre = i == 0 ? dstPointsBaseLine.Count - 1 : i - 1;
                        int next = i == dstPointsBaseLine.Count - 1 ? 0 : i + 1;
                        Vector2 dirPre = dstPointsBaseLine[pre] - dstPointsBaseLine[i];
                        Vector2 dirNext = dstPointsBaseLine[next] - dstPointsBaseLine[i];
                        float fPreNextMin = Mathf.Min(dirPre.magnitude, dirNext.magnitude);

                        
                        float fDot = Vector2.Dot(dirPre, CGMath.VectorNormal(dirNext));
                        bool bVertical = CGMath.IsVertical(dirPre, dirNext);
                        // A corner piece needs perpendicular edges and either fDot > 0 with the
                        // shorter edge over 2×width, or the shorter edge exceeding 2×width by more
                        // than 2. With width 0.2 and edges 3 and 5, 3 − 0.4 = 2.6 > 2 qualifies
                        // even without fDot > 0.
                        if (bVertical && ((fDot > 0 && fPreNextMin >  2 * width) || fPreNextMin - (2 * width) > 2))
                        {
                            Vector2 intersectionPoint1 = Vector2.zero;
                            Vector2 intersectionPoint2 = Vector2.zero;
                            int idx = i == 0 ? tempPoints.Count : i * 2;
                            int ret = 0;
                            // intersectionPoint1 is where the previous shifted edge crosses this
                            // vertex's outgoing base edge.
                            if ((ret = CGMath.SegmentsIntersection(tempPoints[idx - 2], tempPoints[idx - 1], oriBaseLine[i * 2], oriBaseLine[i * 2 + 1], ref intersectionPoint1)) < 0)
                            {
                                TSingleton<UIHelper>.Instance().LogMessage("波打线数据计算出错！", MessageColor.Black);
                                return;
                            }
                            
                            // intersectionPoint2 is where this vertex's outgoing shifted edge
                            // crosses the previous base edge.
                            if ((ret = CGMath.SegmentsIntersection(tempPoints[i * 2], tempPoints[i * 2 + 1], oriBaseLine[idx - 2], oriBaseLine[idx - 1], ref intersectionPoint2)) < 0)
                            {
                                TSingleton<UIHelper>.Instance().LogMessage("波打线数据计算出错！", MessageColor.Black);
                                return;
                            }

                            List<Vector2> others = new List<Vector2>();
                            List<Vector2> corners = new List<Vector2>();
                            // The closed piece runs from the vertex through crossing 1, the
                            // shifted corner and crossing 2 back to the vertex.
                            corners.Add(dstPointsBaseLine[i]);
                            corners.Add(intersectionPoint1);
                            corners.Add(dstPoints2[i]);
                            corners.Add(intersectionPoint2);
                            corners.Add(dstPointsBaseLine[i]);

                            Vector2 originPoint = Vector2.zero;
                            // bIs repeats fDot > 0. It picks which points become indices 0–3 of
                            // others, which the strip loop reads as this corner's ends, and which
                            // point is the piece's origin.
                            bool bIs = Vector2.Dot(dirPre, CGMath.VectorNormal(dirNext)) > 0;
                            if (bIs)
                            {
                                others.Add(intersectionPoint2);
                                others.Add(dstPoints2[i]);
                                others.Add(intersectionPoint1);
                                others.Add(dstPoints2[i]);
                                originPoint = dstPointsBaseLine[i];
                            }
                            else
                            {
                                others.Add(dstPointsBaseLine[i]);
                                others.Add(intersectionPoint1);
                                others.Add(dstPointsBaseLine[i]);
                                others.Add(intersectionPoint2);
                                originPoint = dstPoints2[i];
                            }
                            arrCorner.Add(others);

                            // The piece is oriented from intersectionPoint2 toward originPoint and
                            // uses the first material id.
                            Vector3 dir = originPoint - intersectionPoint2;
                            Vector3 vV = dir.normalized;
                            CreateOneWaveLine(corners, originPoint, CGMath.Vector2ToVector3(vV), tile, lstMatId[0], true);
                        }
                        else
                        {
                            List<Vector2> others = new List<Vector2>();
                            others.Add(dstPoints2[i]);
                            others.Add(dstPointsBaseLine[i]);
                            arrCorner.Add(others);
                        }
                    }

                    // Strip i runs from vertex i's end points to vertex i+1's start points and
                    // closes back on its first point. The order within each pair depends on
                    // whether that vertex got a corner piece. Strips use the last material id.
                    for (int i = 0; i < arrCorner.Count; i++)
                    {
                        Vector2 uvBase = Vector2.zero;
                        Vector3 vV = Vector3.zero;
                        int next = i == arrCorner.Count - 1 ? 0 : i + 1;
                        List<Vector2> containers = new List<Vector2>();
                        if (arrCorner[i].Count == 2)
                        {
                            containers.Add(arrCorner[i][0]);
                            containers.Add(arrCorner[i][1]);
                            if (arrCorner[next].Count == 2)
                            {
                                containers.Add(arrCorner[next][1]);
                                containers.Add(arrCorner[next][0]);
                            }
                            else
                            {
                                containers.Add(arrCorner[next][0]);
                                containers.Add(arrCorner[next][1]);
                            }
                            containers.Add(arrCorner[i][0]);
                            // uvBase is the fourth point, and the direction runs from it to the
                            // fifth point, which repeats the first.
                            uvBase = containers[3];
                            Vector3 dir = containers[4] - containers[3];
                            vV = dir.normalized;
                        }
                        else
                        {
                            containers.Add(arrCorner[i][2]);
                            containers.Add(arrCorner[i][3]);
                            if (arrCorner[next].Count == 2)
                            {
                                containers.Add(arrCorner[next][0]);
                                containers.Add(arrCorner[next][1]);
                            }
                            else
                            {
                                containers.Add(arrCorner[next][1]);
                                containers.Add(arrCorner[next][0]);
                            }
                            containers.Add(arrCorner[i][2]);
                            uvBase = containers[3];
                            // For a corner vertex the direction is reversed, running from the
                            // fifth point to the fourth.
                            Vector3 dir = containers[3] - containers[4];
                            vV = dir.normalized;
                        }
                        CreateOneWaveLine(containers, uvBase, CGMath.Vector2ToVector3(vV), tile, lstMatId[lstMatId.Count - 1], false);
                    }
                }
                else if(paveStyle == PaveStyle.wujiaozhuan)
                {
                    for (int i = 0; i < dstPoints2.Count; i++)
                    {
                        // Strip i covers the edge that ends at vertex i, between shifted corners
                        // i-1 and i and base points i-1 and i. Strip 0 uses vertex Count-1 and
                        // vertex 0, and every strip uses the first material id.
                        int pre  = i == 0 ? dstPoints2.Count :  i;
                        List<Vector2> corners = new List<Vector2>();
                        corners.Add(dstPoints2[i]);
                        corners.Add(dstPoints2[pre - 1]);
                        corners.Add(dstPointsBaseLine[pre - 1]);
                        corners.Add(dstPointsBaseLine[i]);
                        corners.Add(dstPoints2[i]);
                        Vector2 uvBase = dstPointsBaseLine[i];
                        Vector3 dir = dstPointsBaseLine[i] - dstPointsBaseLine[pre - 1];
                        Vector3 vV = dir.normalized;
                        CreateOneWaveLine(corners, uvBase, CGMath.Vector2ToVector3(vV), tile, lstMatId[0], false);
                    }
                }

                // The initial size is stored only when both values are positive, and the defaults
                // of -1 skip it.
                if (fInitWidth > 0 && fInitLength > 0)
                {
                    tile.WaveLines.TileData.InitLength = fInitLength;
                    tile.WaveLines.TileData.InitWidth = fInitWidth;
                    tile.WaveLines.XScale = fInitLength;
                }

                // YScale records the band width, and PaveStyle the chosen style.
                tile.WaveLines.YScale = width;
                tile.WaveLines.PaveStyle = paveStyle;
                tile.UpdatePolygon();
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, and by then WaveLines may be only partly
                // built.
                TSingleton<UIHelper>.Instance().LogMessage("波打线创建出现异常！", MessageColor.Black);
                StaticLogger.Info(ex.Message + "  :  " + ex.StackTrace);
            }
        }

        void CreateOneWaveLine(List<Vector2> arrVertex, Vector2 uvBase, Vector3 vV, TileArea tile, string matId, bool isCorner)
        {
            // Each part is a new Area owned by the tile's inner area, which is how GetTile and
            // DeleteArea recognise parts. It takes the given uvBase, vV and material, plus the
            // inner area's thickness.
            Area partArea = new Area();
            partArea.Init(arrVertex);
            partArea.UvBase = uvBase;
            partArea.V = vV;
            partArea.IsCorner = isCorner;
            partArea.SetOwner(tile.InnerArea);
            partArea.Thinkness = tile.InnerArea.Thinkness;
            partArea.ChangeMaterial(new EmMaterial(matId));
            tile.WaveLines.AddWaveLine(partArea);
        }

        public List<Area> CreateAreas(Polygon polygon)
        {
            List<Area> tempAreas = new List<Area>();
            // Checked again after the hole cuts, since those cuts replace the polygon.
            if (polygon.Contour == null) { return tempAreas; }
            // Subtracts every loaded floor-hole polygon, then makes one Area for each non-hole
            // contour. Hole contours are not carried into the areas.
            List<FloorHoleArea> floorHoleAreas = TSingleton<FloorHoleAreaOperation>.Instance().FloorHoleAreas;
            for (int i = 0; i < floorHoleAreas.Count; i++)
            {
                var polyArea = floorHoleAreas[i].GetPolygon();
                if (polyArea != null)
                {
                    polygon = CutPolygon(polygon, polyArea, GpcOperation.Difference);
                }
            }
            
            VertexList[] contour = polygon.Contour;
            if (contour == null) { return tempAreas; }
            for (int i = 0; i < contour.Length; i++)
            {
                if (polygon.ContourIsHole[i] == false)
                {
                    List<Vector2> points = contour[i].ToPoints().ToList();
                    // Collinear points are merged within 0.001, and contours left with fewer than
                    // 3 points are dropped.
                    points = CGMath.MergeCollinearPoints(points, 0.001f);
                    if (points.Count >= 3)
                    {
                        Area partArea = new Area();
                        partArea.Init(points);
                        tempAreas.Add(partArea);
                    }
                }
            }
            return tempAreas;
        }

        public bool CreateCustomModel(Area selectedArea, TileStyleInfo info)
        {
            PaveStyle type;
            try
            {
                // TileType must parse as a PaveStyle name, or else a message is logged and false
                // is returned. Enum.Parse also accepts a numeric string.
                type = (PaveStyle)Enum.Parse(typeof(PaveStyle), info.TileType);
            }
            catch
            {
                TSingleton<UIHelper>.Instance().LogMessage("类型出错！", MessageColor.Black);
                return false;
            }
            TileArea owner = GetTile(selectedArea);
            // The two strip styles store the info and a copy of its TileData on the owner's
            // WaveLines, then build the strips with the non-empty material ids, the style's YScale
            // as width and its initial size.
            if (type == PaveStyle.wujiaozhuan || type == PaveStyle.youjiaozhuan)
            {
                List<string> lstMatId = new List<string>();
                TileData tileData = info.TileData;
                List<MatData.MatInfo> waveMatInfos = tileData.MatData.MatInfos;
                for (int i = 0; i < waveMatInfos.Count; i++)
                {
                    if(!string.IsNullOrEmpty(waveMatInfos[i].Guid))
                    {
                        lstMatId.Add(waveMatInfos[i].Guid);
                    }
                }
                owner.WaveLines.StyleInfo = info; owner.WaveLines.TileData = info.TileData.Copy();
                CreateWaveLines(owner, type, tileData.YScale, lstMatId, tileData.InitWidth, tileData.InitLength);
                return true;
            }
            // The side height is raised to at least 0.004 on the info passed in, before it is
            // copied into the area.
            if (info.TileData.SideData.Height < TileMinThickness)
            {
                info.TileData.SideData.Height = TileMinThickness;
            }
            owner.PaveStyle = type;
            var area = owner.InnerArea;
            area.ClearTileZone();
            area.StyleInfo = info.Copy();
            
            
            // The area's existing layout data is reused, and only its way style is overwritten.
            // gongzipu and sanliujiupu get their own styles, and every other type gets e_Flat.
            LayoutData layoutData = new LayoutData();
            if (area.TileLayoutData != null)
            {
                layoutData = area.TileLayoutData;
            }
            switch (type)
            {
                case PaveStyle.gongzipu:
                    layoutData.LayoutWayStyle = LayoutWayStyle.e_IShaper;
                    break;
                case PaveStyle.sanliujiupu:
                    layoutData.LayoutWayStyle = LayoutWayStyle.e_369;
                    break;
                default:
                    layoutData.LayoutWayStyle = LayoutWayStyle.e_Flat;
                    break;
            }
            // Only contour 0 of the area's polygon seeds the tile zone.
            List<Vector2> arrVertex = area.GetPolygonCopy().GetContour(0).ToList();
            area.TileZone = TSingleton<TileMgr>.Instance().CreateTileZone(arrVertex, area.StyleInfo.TileData.Copy(), layoutData);
            List<MatData.MatInfo> matInfos = area.TileData.MatData.MatInfos;
            for (int i = 0; i < matInfos.Count; i++)
            {
                // Materials are applied by slot index, and only for guids of length 5 or more.
                // Shorter ones leave the slot as created.
                if (matInfos[i].Guid.Length >= 5)
                {
                    area.ChangeTileMaterial(new EmMaterial(matInfos[i].Guid), i);
                }
            }
            // Unlike the TileDataPack overload, this one does not call RebuildTileZoneStructure.
            return true;
        }
        
        public void CopyTileZone(Area newArea, Area oldArea, bool bRebuild = true)
        {
            // Creates a tile zone on newArea's contour 0 from copies of oldArea's tile and layout
            // data. CreateAreas(List) passes false and calls the rebuild itself right after
            // SetTileZone.
            List<Vector2> arrVertex = newArea.GetPolygonCopy().GetContour(0).ToList();
            newArea.TileZone = TSingleton<TileMgr>.Instance().CreateTileZone(arrVertex, oldArea.TileData.Copy(), oldArea.TileLayoutData.Copy());
            if (bRebuild)
            {
                TSingleton<TileMgr>.Instance().RebuildTileZoneStructure();
            }
        }

        public IEnumerator InitializeModel(Area area)
        {
            // Coroutine: waits for the style detail request and applies the style through the
            // singleton only on Success. Any other state leaves the area unchanged.
            TileStyleDetailRequest req = TileStyleDetailRequest.PostRequest(area.StyleInfo);
            yield return new AsyncNetOp(req);
            UploadState state = req.GetState();
            if (state == UploadState.Success)
            {
                TSingleton<AreaOperation>.Instance().CreateCustomModel(area, area.StyleInfo);
            }
        }

        public IEnumerator InitializeWaveLineTileData(WaveLines waveLine, TileStyleInfo info)
        {
            // Waits in the same way and, on Success, assigns info.TileData directly, where
            // CreateCustomModel stores a Copy().
            TileStyleDetailRequest req = TileStyleDetailRequest.PostRequest(info);
            yield return new AsyncNetOp(req);
            UploadState state = req.GetState();
            if (state == UploadState.Success)
            {
                waveLine.TileData = info.TileData;
            }
        }

        public void CreateCustomModel(Area area, TileDataPack tileDataPack)
        {
            // Returns without change when either part of the pack is missing or the type string
            // does not parse.
            if (tileDataPack.TileData == null || tileDataPack.LayoutData == null)
            {
                return;
            }
            PaveStyle type;
            try
            {
                type = (PaveStyle)Enum.Parse(typeof(PaveStyle), tileDataPack.TileData.TileParamsData.Type);
            }
            catch
            {
                TSingleton<UIHelper>.Instance().LogMessage("类型出错！", MessageColor.Black);
                return;
            }
            // The strip styles call CreateWaveLines without an initial size, so InitWidth and
            // InitLength stay as they were.
            if (type == PaveStyle.wujiaozhuan || type == PaveStyle.youjiaozhuan)
            {
                List<string> lstMatId = new List<string>();
                var tileData = tileDataPack.TileData;
                List<MatData.MatInfo> waveMatInfos = tileData.MatData.MatInfos;
                for (int i = 0; i < waveMatInfos.Count; i++)
                {
                    if (!string.IsNullOrEmpty(waveMatInfos[i].Guid))
                    {
                        lstMatId.Add(waveMatInfos[i].Guid);
                    }
                }
                var owner = GetTile(area);
                owner.WaveLines.TileData = tileDataPack.TileData.Copy();
                CreateWaveLines(owner, type, tileData.YScale, lstMatId);
                return;
            }
            area.ClearTileZone();
            // Sets the way style on the pack's own LayoutData for lianxuzhipu, gongzipu and
            // fengchepu, and leaves it unchanged for other types. That same object is passed to
            // the tile zone.
            switch (type)
            {
                case PaveStyle.lianxuzhipu:
                    tileDataPack.LayoutData.LayoutWayStyle = LayoutWayStyle.e_Flat;
                    break;
                case PaveStyle.gongzipu:
                    tileDataPack.LayoutData.LayoutWayStyle = LayoutWayStyle.e_IShaper;
                    break;
                case PaveStyle.fengchepu:
                    tileDataPack.LayoutData.LayoutWayStyle = LayoutWayStyle.e_Flat;
                    break;
                default:
                    break;
            }
            List<Vector2> arrVertex = area.GetPolygonCopy().GetContour(0).ToList();
            area.TileZone = TSingleton<TileMgr>.Instance().CreateTileZone(arrVertex, tileDataPack.TileData.Copy(), tileDataPack.LayoutData);
            TSingleton<TileMgr>.Instance().RebuildTileZoneStructure();
            List<MatData.MatInfo> matInfos = area.TileData.MatData.MatInfos;
            for (int i = 0; i < matInfos.Count; i++)
            {
                if (matInfos[i].Guid.Length >= 5)
                {
                    area.ChangeTileMaterial(new EmMaterial(matInfos[i].Guid), i);
                }
            }
            // PaveStyle is recorded on the tile only after the zone is built and its materials are
            // applied.
            GetTile(area).PaveStyle = type;
            return;
        }

        public bool HasXmlDirty()
        {
            // More than one snapshot means at least one TempSave followed the baseline taken in
            // Init.
            return m_lstXmlDocument.Count > 1;
        }

        public void ClearTempSave()
        {
            m_lstXmlDocument.Clear();
            this.mCurrentIdx = -1;

            // Also clears the tile action history, passing the edit view's undo/redo refresh as a
            // callback.
            ActionManager.Get(ActionType.AMT_Tiles).Clear(TSingleton<UIController>.Instance().GetView<FloorTileEditView>().UpdateUndoRedo);
        }

        /// <summary>
        /// Appends a snapshot and, from the second one on, records an action from the previous
        /// index to the new one. After Init (index 0), the first edit stores snapshot 1 and records
        /// (0,1).
        /// </summary>
        public void TempSave()
        {
            try
            {
                XmlDocument tmp = new XmlDocument();
                CurOperationRoom.SerializeOutRoomTileToDoc(tmp);
                m_lstXmlDocument.Add(tmp);
                if (m_lstXmlDocument.Count > 1)
                {
                    AreaXmlAction.DoAction(mCurrentIdx, mCurrentIdx + 1);
                }
                // Skipped when anything above throws, so the index only advances after a
                // successful save.
                ++this.mCurrentIdx;
            }
            catch (Exception e)
            {
                Debug.LogError("[AreaOperation.TempSave] failed, ex: " + e.Message);
            }
        }

        public void TempLoad(int xmlIdx)
        {
            // Out-of-range indices are ignored, and the index changes only when deserialization
            // succeeds.
            if(xmlIdx >= 0 && xmlIdx < m_lstXmlDocument.Count)
            {
                try
                {
                    CurOperationRoom.SerializeInRoomTileFromDoc(m_lstXmlDocument[xmlIdx]);
                    this.mCurrentIdx = xmlIdx;
                }
                catch (Exception e)
                {
                    Debug.LogError("[AreaOperation.TempLoad] failed, ex: " + e.Message);
                }
            }
        }

        public void RecoverToOrigin()
        {
            // Restores the baseline snapshot, then sets the index to -1, the same value as for an
            // empty history.
            TempLoad(0);
            this.mCurrentIdx = -1;
        }

        public void RemoveXml(int idx)
        {
            // Removes the entry without adjusting mCurrentIdx, and out-of-range indices are
            // ignored.
            if(idx >= 0 && idx < m_lstXmlDocument.Count)
            {
                m_lstXmlDocument.RemoveAt(idx);
            }
        }

        public void DeleteArea(Area area)
        {
            // A part owned by an Area removes all of its tile's WaveLines, not just that part, and
            // refreshes the inner zone. An area owned by a TileArea deletes the whole tile. A
            // snapshot is taken either way.
            LogicObject parent = area.GetOwner<LogicObject>();
            if (parent is Area)
            {
                TileArea tile = (parent as Area).GetOwner<TileArea>();
                tile.DeleteWaveLine();
                tile.InnerArea.RefreshTileZone();
            }
            else if (parent is TileArea)
            {
                CurOperationRoom.DeleteTile(parent as TileArea);
            }
            this.TempSave();

            TSingleton<DescribeMgr.DescribeManager>.Instance().RemoveInvalidAreaDescribe();
        }

        public Room GetAreaOwnerRoom(Area area)
        {
            // Returns null when the area has no tile.
            TileArea tile = GetTile(area);
            if (tile != null)
            {
                return tile.GetOwner<Room>();
            }
            return null;
        }

        public Vector3 RaiseByArea(Room room, Vector3 vPos)
        {
            // Sets y to the floor start height plus the largest Thinkness among the areas whose
            // first contour contains the point. A start of 3.0 with containing areas of 0.01 and
            // 0.02 gives 3.02. Without a room, vPos is returned unchanged.
            if (room != null)
            {
                Floor floor = room.GetOwner<Floor>();
                float fMaxWaveHeight = floor.GetStartHeight();
                List<Area> areas = room.GetAllArea();
                for (int i = areas.Count - 1; i > -1; --i)
                {
                    Area area = areas[i];
                    List<Vector2> polygon = area.GetPolygonCopy().Contour[0].ToPoints().ToList();
                    if (CGMath.IsPointInPolygonByScanline(vPos, polygon))
                    {
                        float waveLineYScale = area.Thinkness + floor.GetStartHeight();
                        if (fMaxWaveHeight < waveLineYScale)
                        {
                            fMaxWaveHeight = waveLineYScale;
                        }
                    }
                }
                vPos.y = fMaxWaveHeight;
            }
            return vPos;
        }
    }
}
