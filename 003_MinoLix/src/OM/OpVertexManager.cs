/*
 * Drives interactive editing of a floor's wall outline by calling the floor's native operation
 * layer: drawing lines, inner lines, rectangles and measurements, dragging vertices and segments,
 * and turning walls between straight and curved. Input arrives as a per-frame Update with a cursor
 * position in meters, and as click steps through FinishCreatingStep, FinishDragging or EndDrag.
 * Each tool moves through ClickMode or DragMode stages held on the singleton. Before a position is
 * used it may be snapped to cached points, to their x or y, or onto segments, with guide lines
 * shown through the two AdsorbLine fields. Geometry edits are bracketed by
 * FloorBaseStructureChangeAction.Begin and End, and Init must run first because nearly every path
 * uses the floor and the converters it stores.
 */
using System.Collections.Generic;
using UnityEngine;
using MinoLix.UIMgr;
using MinoLix.Core;
using MinoLix.Draw2D;
using AOT;
using MinoLix.Tool;
using MinoLix.CPPOPERATIONLAYER;
using MinoLix.HSAction;

namespace MinoLix.OM
{
    /// <summary>
    /// A singleton, so the static native callback OnNotify can reach the live state through
    /// Instance(). One instance serves whichever floor was last passed to Init.
    /// </summary>
    public sealed class OpVertexManager : TSingleton<OpVertexManager>
    {
        /// <summary>
        /// Mutable snap distance in meters, starting at the default wall thickness. It is also the
        /// minimum length a new line, inner line or rectangle diagonal must exceed before a click
        /// commits it.
        /// </summary>
        public static float POINT_TOLERANCE = Game.DefaultProperty.WALL_THICKNESS;               // 点的吸附距离默认
        /// <summary>
        /// Computed once when the type is initialised, so later changes to POINT_TOLERANCE do not
        /// change it. This is the radius actually used for point, axis and segment snapping; for
        /// instance a tolerance of 0.2 gives 0.1.
        /// </summary>
        public static float POINT_RADIUS = POINT_TOLERANCE * 0.5f;

        /// <summary>
        /// Start of the shape being drawn. After each committed segment it takes the previous end,
        /// so drawing continues as a chain.
        /// </summary>
        private Vector2 mFirstPoint = Vector2.zero;
        /// <summary>
        /// Current end under the cursor; for rectangles it is the opposite corner of the diagonal.
        /// </summary>
        private Vector2 mSecondPoint = Vector2.zero;

        public const float LAYER_RULE_TOLERANCE = 0.01f;

        /// <summary>
        /// Selects the active create tool. FinishCreatingStep and UpdateNewPoint have no case for
        /// None or NewCircle, so those modes do nothing there.
        /// </summary>
        public enum CreateMode
        {
            None,
            NewLine,
            NewInnerLine,
            NewRectangle,
            Measure,
            NewCircle,
            /// <summary>
            /// Shares the NewRectangle value, so every switch case on NewRectangle also matches it.
            /// </summary>
            NewRect = NewRectangle, // spelling the floor-hole editor uses
        }

        /// <summary>
        /// Click stage within a create tool. Lines use First and Second. Inner lines go First,
        /// Second, ConfirmInnerLineNormal, then Temp for each further segment. Rectangles use Temp
        /// for the stage after a typed width, where only the height follows the cursor.
        /// </summary>
        public enum ClickMode
        {
            None,
            First,
            Second,
            ConfirmInnerLineNormal,
            Temp
        }

        /// <summary>
        /// Only DragPoint and DragLine are moved by UpdateOnDrag and committed by EndDrag.
        /// SelectCurve counts as operating but has no update case.
        /// </summary>
        public enum DragMode
        {
            None,
            DragPoint,
            DragLine,
            SelectCurve
        }

        /// <summary>
        /// Thickness used to offset new inner lines. BreakSegment swaps in the broken wall's
        /// thickness for the duration of the split and then restores it.
        /// </summary>
        public float NewWallThickness { get; set; } = Game.DefaultProperty.WALL_THICKNESS;

        public Vector2 FirstClickPoint
        {
            get { return this.mFirstPoint; }
        }

        public Vector2 SecondClickPoint
        {
            get { return this.mSecondPoint; }
        }

        /// <summary>
        /// When false, the line, inner line and rectangle tools skip snapping; Measure snaps
        /// regardless.
        /// </summary>
        public bool AdsorbSwitchOnCreate { get; set; } = true;

        /// <summary>
        /// Unit vector, perpendicular to the drawn line, pointing to the side the inner wall body
        /// lies on. Each committed inner segment is shifted by half NewWallThickness along it.
        /// </summary>
        public Vector2 InnerLineNormal { get; set; } = Vector2.zero;

        /// <summary>
        /// Converters stored by Init. BeginCreateOperation, RestartOperation and the inner-line
        /// chain read the mouse through mScreenToMeter; guide lines and length views draw through
        /// mMeterToScreen.
        /// </summary>
        DelScreenToMeter mScreenToMeter;
        DelMeterToScreen mMeterToScreen;

        /// <summary>
        /// Floor whose operation layer is edited; null before Init and after Clear.
        /// </summary>
        Game.HouseManager.Floor mFloor;

        public CreateMode OpCreateMode { get; private set; }
        public DragMode OpDragMode { get; private set; }
        public ClickMode OpClickMode { get; private set; }

        /// <summary>
        /// Handles that are meaningful only during the matching drag; EndDrag nulls both.
        /// </summary>
        public CppOperationVertex DraggingPoint { get; private set; }
        public CppSegment DraggingSegment { get; private set; }

        /// <summary>
        /// While true, a line drag drops any move vector shorter than POINT_RADIUS, so the segment
        /// stays put on tiny motions. BeginDragLine sets it, a move that snapped to a parallel wall
        /// face sets it, and OnNotify sets or clears it from the event ID.
        /// </summary>
        private bool mNeedTestOnDragLine = true;

        /// <summary>
        /// Snap targets in meters, rebuilt by InitAdsorbPoints from the layer's vertices or from
        /// wall-face corners. The first click of a tool also appends its start point, so the cursor
        /// can snap back to it.
        /// </summary>
        private List<Vector2> mAdsorbPoints = new List<Vector2>();

        /// <summary>
        /// Records whether the first inner segment's chosen side equalled VectorNormal of its
        /// drawing direction. Later segments in the chain reuse that relation so the wall body
        /// stays on the same side as the chain turns.
        /// </summary>
        bool mIsInnerLinelastForward = false;

        OnEndOperation mOnEndOperation;

        /// <summary>
        /// Set once any TestMove call in the current drag reports success. EndDrag passes its
        /// negation to FloorBaseStructureChangeAction.End.
        /// </summary>
        bool mHasUpdateOnDrag = false;

        public delegate void OnEndOperation();

        /// <summary>
        /// Guide lines for a snapped y and a snapped x. They must be assigned from outside before
        /// any operation, because they are reset without a null check. Update clears them every
        /// frame so only the current snap shows.
        /// </summary>
        public AdsorbLine HorizontalAdsorbLine;
        public AdsorbLine VerticalAdsorbLine;

        //--------------------------------------------
        public void Init(Game.HouseManager.Floor floor, DelScreenToMeter ScreenToMeter, DelMeterToScreen MeterToScreen)
        {
            // Observers on the previous floor's layer are cleared before switching, so OnNotify is
            // not left registered on two layers.
            if (mFloor != null)
            {
                mFloor.OpLayer.ClearObserverCallback();
            }

            mFloor = floor;
            this.mScreenToMeter = ScreenToMeter;
            this.mMeterToScreen = MeterToScreen;
            // The static OnNotify is registered on the new floor's layer; it is the only observer
            // this class adds.
            mFloor.OpLayer.AddObserverCallback(OnNotify);
        }

        public void Clear()
        {
            // Assumes Init has run, since mFloor is used before it is nulled; after Clear, Init is
            // needed again before any other call.
            mFloor.OpLayer.ClearObserverCallback();
            mFloor = null;

            this.mScreenToMeter = null;
            this.mMeterToScreen = null;
            mOnEndOperation = null;

            this.OpCreateMode = CreateMode.None;
            this.OpDragMode = DragMode.None;
            this.OpClickMode = ClickMode.None;

            this.DraggingPoint = null;
            this.DraggingSegment = null;
            HideAllLengthView();
        }

        public bool IsOperating()
        {
            // A create tool in any click stage or any drag mode, SelectCurve included, counts as
            // operating.
            return this.OpCreateMode != CreateMode.None || this.OpDragMode != DragMode.None;
        }

        #region 创建点/线/矩形
        /// <summary>
        /// Begins the create operation.
        /// </summary>
        /// <param name="eMode">E mode.</param>
        public void BeginCreateOperation(CreateMode eMode, OnEndOperation cbOnEndOperation)
        {
            // Starts at the First stage. The callback is stored here and fired once, by
            // FinishCrateOperation.
            this.OpCreateMode = eMode;
            this.OpClickMode = ClickMode.First;
            mOnEndOperation = cbOnEndOperation;

            // The start is seeded from the current mouse position, so the preview begins under the
            // cursor before the next Update.
            mFirstPoint = mScreenToMeter(Input.mousePosition);
            // InitAdsorbPoints branches on OpCreateMode, so the mode must already be set when this
            // runs.
            InitAdsorbPoints();

            HideAllLengthView();
        }

        /// <summary>
        /// Restarts the operation.
        /// </summary>
        public void RestartOperation()
        {
            // Unlike FinishCrateOperation, this keeps the tool and its callback and only drops the
            // stage back to First, discarding any half-drawn segment.
            this.OpClickMode = ClickMode.First;

            mFirstPoint = mScreenToMeter(Input.mousePosition);
            InitAdsorbPoints();

            HideAllLengthView();
			HorizontalAdsorbLine.Reset ();
			VerticalAdsorbLine.Reset ();
        }

        /// <summary>
        /// Finishs the one step.
        /// </summary>
        public void FinishCreatingStep()
        {
            // Each step function is a small state machine advanced by one click; modes without a
            // case do nothing, yet the guides are still reset below.
            switch (this.OpCreateMode)
            {
                case OpVertexManager.CreateMode.NewLine:
                    FinishNewLineStep();
                    break;
                case OpVertexManager.CreateMode.NewInnerLine:
                    FinishNewInnerLineStep();
                    break;
                case OpVertexManager.CreateMode.NewRectangle:
                    FinishNewRectStep();
                    break;
                case OpVertexManager.CreateMode.Measure:
                    FinishMeasureStep();
                    break;
            }
			HorizontalAdsorbLine.Reset ();
			VerticalAdsorbLine.Reset ();
        }

        /// <summary>
        /// 强制结束Drag（比如当前操作被中断
        /// </summary>
        public void FinishDragging()
        {
            // A create tool takes precedence: interrupting it commits one step, as a click would,
            // rather than ending the tool.
            if (this.OpCreateMode != CreateMode.None)
            {
                FinishCreatingStep();
                return;
            }

            if (this.OpDragMode != DragMode.None)
            {
                this.EndDrag();
            }
        }

        /// <summary>
        /// Finishs the crate operation.
        /// </summary>
        public void FinishCrateOperation()
        {
            // Fires the stored callback at most once and then nulls it, so a second call only
            // resets state and views.
            this.OpCreateMode = CreateMode.None;
            this.OpClickMode = ClickMode.None;
            if (mOnEndOperation != null) mOnEndOperation();
            this.mOnEndOperation = null;
            HideAllLengthView();
            TSingleton<UIHelper>.Instance().ShowDrawLineModelBox(false);
			HorizontalAdsorbLine.Reset ();
			VerticalAdsorbLine.Reset ();
        }
        #endregion

        #region 拖拽线/点
        /// <summary>
        /// Resets the layer event ID so OnNotify's bits refer to this drag, rebuilds snap targets
        /// from the current vertices, and opens a change action that EndDrag closes.
        /// </summary>
        public void BeginDragPoint(CppOperationVertex vertex, OnEndOperation cbOnEndOperation)
        {
            DraggingPoint = vertex;
            this.OpDragMode = DragMode.DragPoint;
            mOnEndOperation = cbOnEndOperation;
            mFloor.OpLayer.ResetEventID();
            this.mHasUpdateOnDrag = false;

            this.InitAdsorbPoints();
            FloorBaseStructureChangeAction.Begin(this.mFloor);
        }

        public void BeginDragLine(CppSegment seg, OnEndOperation cbOnEndOperation)
        {
            DraggingSegment = seg;
            this.OpDragMode = DragMode.DragLine;
            mOnEndOperation = cbOnEndOperation;
            mFloor.OpLayer.ResetEventID();
            // Starts guarded, so the segment only moves after the cursor has travelled at least
            // POINT_RADIUS along its normal.
            this.mNeedTestOnDragLine = true;
            this.mHasUpdateOnDrag = false;

            this.InitAdsorbPoints();
            FloorBaseStructureChangeAction.Begin(this.mFloor);
        }

        /// <summary>
        /// Ends the drag.
        /// </summary>
        public void EndDrag()
        {
            // Only point and line drags touched the layer, so only they finish the layer operation
            // and close the change action. Other modes just fire the callback.
            if (this.OpDragMode == DragMode.DragPoint || this.OpDragMode == DragMode.DragLine)
            {
                // The layer operation is finished before the change action is closed below. End
                // receives true when no TestMove call succeeded during the drag.
                mFloor.OpLayer.OnFinishOperation();
                mFloor.OpLayer.ResetEventID();
                this.DraggingSegment = null;
                this.DraggingPoint = null;

                //这里稍有不妥，由于拖拽产生的属性变更需要Undo产生，情况和创建墙类似，
                //正常拖拽没问题，但是当拖拽到无效区拖拽出很多个操作的时候如果正好
                //将其撤销了，再createRoom会有问题
                FloorBaseStructureChangeAction.End(!this.mHasUpdateOnDrag);
            }
            // Fired whatever the mode and then nulled, so a second EndDrag does not fire it again.
            if (mOnEndOperation != null) mOnEndOperation();
            this.mOnEndOperation = null;
            this.OpDragMode = DragMode.None;
			HorizontalAdsorbLine.Reset ();
			VerticalAdsorbLine.Reset ();
        }

        /// <summary>
        /// Deletes the point.
        /// </summary>
        public void DeleteVertex(CppOperationVertex point)
        {
            // Handles the layer no longer reports valid are ignored without an error; the same
            // rule holds for segments and rings below.
            if (mFloor.OpLayer.IsVertexValid(point))
            {
                mFloor.OpLayer.DeletePoint(point);
            }
        }

        public void DeleteSegment(CppSegment seg)
        {
            if (mFloor.OpLayer.IsSegmentValid(seg))
            {
                mFloor.OpLayer.DeleteSegment(seg);
            }
        }

        public void DeleteRing(CppRing ring)
        {
            if (mFloor.OpLayer.IsRingValid(ring))
            {
                mFloor.OpLayer.DeleteRing(ring);
            }
        }

        /// <summary>
        /// Breaks the segment.
        /// </summary>
        /// <param name="seg">Seg.</param>
        public void BreakSegment(CppSegment seg, Vector2 point)
        {
            //将这个点与线段对齐
            Game.HouseManager.Wall wall = mFloor.GetWall(seg);
            // Walks the segment as a polyline. The first piece whose line lies within half the
            // wall thickness of the point, and whose projection falls on the piece, supplies the
            // aligned split point. For piece (0,0)-(4,0), thickness 0.2 and point (1,0.05), the
            // distance 0.05 is within 0.1, so the split is at (1,0). If no piece qualifies, the
            // point is used as given.
            List<Vector2> points = seg.GetPoints();
            Vector2 ptStart = points[0];
            for (int i = 1; i < points.Count; i++)
            {
                Vector2 ptEnd = points[i];
                Vector2 vDir = (ptEnd - ptStart).normalized;

                if (CGMath.PointDistToLine(ptStart, vDir, point) <= wall.Thickness * 0.5f)
                {
                    Vector2 vAlignPoint = CGMath.ProjectPointToLine(ptStart, vDir, point);
                    // A result of 1 is taken as the projection lying on the piece, with a
                    // tolerance of 0.001.
                    if (CGMath.PointSegmentTest(ptStart, ptEnd, vAlignPoint, 0.001f) == 1)
                    {
                        point = vAlignPoint;
                        break;
                    }
                }
                ptStart = ptEnd;
            }

            // The wall's thickness is swapped in around the split, so anything reading
            // NewWallThickness during SplitSegmentWithPoint sees it. It is restored whatever the
            // split returns.
            float fOldWallThickness = this.NewWallThickness;
            this.NewWallThickness = wall.Thickness;

            HSAction.FloorBaseStructureChangeAction.Begin(this.mFloor);
            bool bRet = mFloor.OpLayer.SplitSegmentWithPoint(seg, point);
            // End receives true when the split failed.
            HSAction.FloorBaseStructureChangeAction.End(!bRet);

            this.NewWallThickness = fOldWallThickness;

            if (bRet)
            {
                // The code takes the last entry of GetSegments as the new segment. Its wall
                // inherits the original wall's special flag and height.
                Game.HouseManager.Wall newWall = mFloor.GetWall(mFloor.OpLayer.GetSegments()[mFloor.OpLayer.GetSegments().Length - 1]);
                newWall.SetSpecialWall(wall.IsSpecial);
                newWall.SetSpecialHeight(wall.Height);
            }
        }
        #endregion

        #region Wall属性变更
        /// <summary>
        /// Stretchs the wall.
        /// </summary>
        /// <returns><c>true</c>, if wall was stretched, <c>false</c> otherwise.</returns>
        /// <param name="wall">Wall.</param>
        /// <param name="fNewLength">F new length.</param>
        public bool StretchWall(Game.HouseManager.Wall wall, float fNewLength, OnEndOperation cbOnEndOperation)
        {
            // Returns false without change when the layer reports the segment not stretchable.
            // Otherwise it returns true after the move attempt, whatever TestMovePoint reports.
            CppSegment segStretch = wall.Segment;
            if (!mFloor.OpLayer.IsSegmentStretchable(segStretch))
            {
                return false;
            }

            CppOperationVertex ptStart = mFloor.OpLayer.GetSegmentStart(segStretch);
            CppOperationVertex ptEnd = mFloor.OpLayer.GetSegmentEnd(segStretch);

            CppOperationVertex ptStationary = null;
            CppOperationVertex ptMove = null;
            // The end with exactly one linked vertex is the free end and moves. In every other
            // case the start moves and the end stays fixed.
            if (ptEnd.GetLinkedVerticesCount() == 1)
            {
                //拉伸方向为线段End方向
                ptMove = ptEnd;
                ptStationary = ptStart;
            }
            else
            {
                ptMove = ptStart;
                ptStationary = ptEnd;
            }

            Vector2 vMovePt = ptMove.GetPoint();
            Vector2 vStationaryPt = ptStationary.GetPoint();
            Vector2 vNormal = (vMovePt - vStationaryPt).normalized;
            // The new length is measured from the fixed end along the current direction. With
            // fixed (0,0), moving (3,0) and length 5 the moving end goes to (5,0); a length of 0
            // puts both ends together.
            Vector2 vNewMovePos = vStationaryPt + vNormal * fNewLength;
            mFloor.OpLayer.TestMovePoint(ptMove, vNewMovePos);

            // The callback runs before wall.OnSetLength, and no change action wraps this move.
            if (cbOnEndOperation != null) cbOnEndOperation();

            wall.OnSetLength();
            return true;
        }

        /// <summary>
        /// Extents the wall.
        /// </summary>
        /// <returns><c>true</c>, if wall was extented, <c>false</c> otherwise.</returns>
        /// <param name="wall">Wall.</param>
        /// <param name="fNewThickness">F new thickness.</param>
        public bool ExtentWall(Game.HouseManager.Wall wall, float fNewThickness, OnEndOperation cbOnEndOperation)
        {
            if (TestCanExtentWall(wall, fNewThickness))
            {
                // The thickness is assigned first, so both the callback and OnSetThickness see the
                // new value.
                wall.Thickness = fNewThickness;
                if (cbOnEndOperation != null) cbOnEndOperation();

                wall.OnSetThickness();
                return true;
            }
            return false;
        }

		#endregion

		#region 更新
		/// <summary>
		/// Update the specified vNewPoint.
		/// </summary>
		/// <param name="vMeterPos">V meter position.</param>
		public void Update(Vector2 vMeterPos)
		{
			// Guides are cleared every frame so only snaps found for this position show. A create
			// tool takes precedence over a drag.
			HorizontalAdsorbLine.Reset ();
			VerticalAdsorbLine.Reset ();

            if (this.OpCreateMode != CreateMode.None)
            {
                UpdateNewPoint(vMeterPos);
            }
            else if (this.OpDragMode != DragMode.None)
            {
                UpdateOnDrag(vMeterPos);
            }
		}
		#endregion

        public bool TurnWallToCurve(Game.HouseManager.Wall wall)
        {
            CppSegment oldSeg = wall.Segment;
            // Segments that are already circle curves return false.
            if (!(oldSeg is CppCircleCurve))
            {
                Vector2 v2Start = mFloor.OpLayer.GetSegmentStartPoint(oldSeg);
                Vector2 v2End = mFloor.OpLayer.GetSegmentEndPoint(oldSeg);
                Vector2 v2Mid = (v2Start + v2End) * 0.5f;
                // The bulge side is the negated VectorNormal of the chord; fDis is half the chord
                // length.
                Vector2 vNormal = -CGMath.VectorNormal(v2End - v2Start);
                float fDis = Vector2.Distance(v2Mid, v2Start);

                // Tries bulge heights of 100, 80, 60, 40 and 20 percent of half the chord on this
                // side and keeps the first the layer accepts. For a chord of length 4 the control
                // point goes 2 from the middle (a half circle), then 1.6, 1.2, 0.8 and 0.4.
                for (int i = 5; i > 0; i--)
                {
                    Vector2 vNewPos = v2Mid + vNormal * fDis * i * 0.2f;
                    int nNumSides = (int)CGMath.CalculateCircleCurveNumSides(v2Start, v2End, vNewPos);
                    if (mFloor.OpLayer.TurnSegment2CircleCurve(oldSeg, vNewPos, nNumSides))
                    {
                        CppSegment[] segs = mFloor.OpLayer.GetSegments();
                        // The last entry of GetSegments is taken as the new curve, and the wall is
                        // rebound to it.
                        mFloor.UpdateWall(wall, segs[segs.Length - 1]);
                        return true;
                    }
                }

                // Same sequence on the opposite side, again largest bulge first; if every try
                // fails the method returns false.
                for (int i = -5; i < 0; i++)
                {
                    Vector2 vNewPos = v2Mid + vNormal * fDis * i * 0.2f;
                    int nNumSides = (int)CGMath.CalculateCircleCurveNumSides(v2Start, v2End, vNewPos);
                    if (mFloor.OpLayer.TurnSegment2CircleCurve(oldSeg, vNewPos, nNumSides))
                    {
                        CppSegment[] segs = mFloor.OpLayer.GetSegments();
                        mFloor.UpdateWall(wall, segs[segs.Length - 1]);
                        return true;
                    }
                }
            }
            return false;
        }

        public bool TurnWallToLine(Game.HouseManager.Wall wall)
        {
            // Only circle curves are converted; any other segment returns false.
            CppCircleCurve oldCurve = wall.Segment as CppCircleCurve;
            if (oldCurve != null)
            {
                CppOperationVertex start = mFloor.OpLayer.GetSegmentStart(oldCurve);
                CppOperationVertex end = mFloor.OpLayer.GetSegmentEnd(oldCurve);
                //但是转成线之前先判断一下有没有这样线，不然会有问题
                if (mFloor.OpLayer.GetSegment(start, end) != null)
                    return false;
                // End positions are read before DeleteSegment removes the curve. A straight line
                // is then added between them and the wall is rebound to the last segment, with no
                // change action wrapping these calls.
                Vector2 vStartPos = start.GetPoint();
                Vector2 vEndPos = end.GetPoint();
                mFloor.OpLayer.DeleteSegment(oldCurve);
                mFloor.OpLayer.AddLine(vStartPos, vEndPos);
                CppSegment[] segs = mFloor.OpLayer.GetSegments();
                mFloor.UpdateWall(wall, segs[segs.Length - 1]);
                return true;
            }
            return false;
        }

        #region 创建点/线/矩形
        private void FinishNewLineStep()
        {
            // First click pins the start. The end is seeded at the start, the start becomes a snap
            // target, and the length input appears at that spot.
            if (this.OpClickMode == ClickMode.First)
            {
                this.OpClickMode = ClickMode.Second;
                this.mSecondPoint = this.mFirstPoint;

                mAdsorbPoints.Add(mFirstPoint);

                ShowLengthInputView();
                // The 0.0001 horizontal offset gives the view a direction before the cursor has
                // moved.
                SetLengthInputViewVector(mSecondPoint, mSecondPoint + new Vector2(0.0001f, 0), 30);
            }
            else if (this.OpClickMode == ClickMode.Second && !CGMath.IsZeroVector2(this.mFirstPoint - this.mSecondPoint, POINT_TOLERANCE))
            {
                // Later clicks commit only when the segment is longer than POINT_TOLERANCE. The
                // line is added inside a change action whose End receives true on failure.
                HSAction.FloorBaseStructureChangeAction.Begin(mFloor);
                {
                    bool bRet = mFloor.OpLayer.AddLine(this.mFirstPoint, this.mSecondPoint);
                    HSAction.FloorBaseStructureChangeAction.End(!bRet);
                }

                // The end becomes the next start so the next click chains a new wall, and snap
                // targets are rebuilt to include the new vertices. The tool stays in Second.
                this.mFirstPoint = this.mSecondPoint;

                InitAdsorbPoints();
                SetLengthInputViewVector(mSecondPoint, mSecondPoint + new Vector2(0.0001f, 0), 30);
            }
        }

        private void FinishNewInnerLineStep()
        {
            if (OpClickMode == ClickMode.First)
            {
                OpClickMode = ClickMode.Second;
                this.mSecondPoint = mFirstPoint;

                this.mAdsorbPoints.Add(mFirstPoint);

                ShowLengthInputView();
                SetLengthInputViewVector(mSecondPoint, mSecondPoint + new Vector2(0.0001f, 0), 30);
            }
            else if (OpClickMode == ClickMode.Second && !CGMath.IsZeroVector2(this.mFirstPoint - this.mSecondPoint, POINT_TOLERANCE))
            {
                // Second click fixes the centre line and starts the side choice. The side defaults
                // to VectorNormal of the drawing direction until UpdateNewInnerLinePoint follows
                // the cursor.
                this.OpClickMode = ClickMode.ConfirmInnerLineNormal;
                this.InnerLineNormal = CGMath.VectorNormal((this.mSecondPoint - this.mFirstPoint).normalized);

                HideLengthInputView();
            }
            else if (OpClickMode == ClickMode.ConfirmInnerLineNormal)
            {
                // Third click commits the first segment, shifted half a wall thickness toward the
                // chosen side, and enters Temp, where each click adds one more segment.
                this.OpClickMode = ClickMode.Temp;

                Vector2 vOffset = this.InnerLineNormal * this.NewWallThickness * 0.5f;
                // True when the chosen normal equals VectorNormal of the drawing direction within
                // 0.001. Choosing the other side gives false.
                this.mIsInnerLinelastForward = CGMath.IsZeroVector2(this.InnerLineNormal - CGMath.VectorNormal((this.mSecondPoint - this.mFirstPoint).normalized), 0.001f);
                AddInnerLine(this.mFirstPoint + vOffset, this.mSecondPoint + vOffset);

                this.mFirstPoint = this.mSecondPoint;
                // The new end is seeded from the live mouse position and the normal is recomputed,
                // so the preview is valid before the next Update.
                this.mSecondPoint = mScreenToMeter(Input.mousePosition);
                this.InnerLineNormal = CGMath.VectorNormal((this.mSecondPoint - this.mFirstPoint).normalized);

                InitAdsorbPoints();
                ShowLengthInputView();
                SetLengthInputViewVector(mSecondPoint, mSecondPoint + new Vector2(0.0001f, 0), 30);
            }
            else if (OpClickMode == ClickMode.Temp && !CGMath.IsZeroVector2(this.mFirstPoint - this.mSecondPoint, POINT_TOLERANCE))
            {
                // Temp clicks commit only when longer than POINT_TOLERANCE. The offset uses the
                // normal kept current by UpdateNewInnerLinePoint.
                Vector2 vOffset = this.InnerLineNormal * this.NewWallThickness * 0.5f;
                AddInnerLine(this.mFirstPoint + vOffset, this.mSecondPoint + vOffset);

                this.mFirstPoint = this.mSecondPoint;

                InitAdsorbPoints();
                SetLengthInputViewVector(mSecondPoint, mSecondPoint + new Vector2(0.0001f, 0), 30);
            }
        }

        private void AddInnerLine(Vector2 vStart, Vector2 vEnd)
        {
            CppOperationVertex ptStart = null;
            CppOperationVertex ptEnd = null;

            // Looks for the nearest non-control vertex within POINT_TOLERANCE of each end, by
            // squared distance. Each vertex is tested against the start first, and against the end
            // only if it does not improve the start match.
            float fStart = POINT_TOLERANCE * POINT_TOLERANCE;
            float fEnd = POINT_TOLERANCE * POINT_TOLERANCE;
            foreach (CppOperationVertex vertex in mFloor.OpLayer.GetVertices())
            {
                // Curve control vertices are skipped, so the new line never attaches to them.
                if (vertex.IsCtrlVertex())
                {
                    continue;
                }

                Vector2 pt = vertex.GetPoint();
                if ((pt - vStart).sqrMagnitude < fStart)
                {
                    ptStart = vertex;
                    fStart = (pt - vStart).sqrMagnitude;
                }
                else if ((pt - vEnd).sqrMagnitude < fEnd)
                {
                    ptEnd = vertex;
                    fEnd = (pt - vEnd).sqrMagnitude;
                }
            }
            HSAction.FloorBaseStructureChangeAction.Begin(this.mFloor);
            {
                //加内部线不仅仅是将点移动到合适位置，而内要和原始边界线对齐相交到一起

                //没有相近的点，则无需测试相交
                if (ptStart != null)
                {
                    Vector2 vStartPt = ptStart.GetPoint();
                    // A vertex with one link is slid along its own wall to where that wall's line
                    // crosses the new line, so the walls meet. A vertex joining several walls
                    // stays put and the line starts exactly on it. A vertex with no links leaves
                    // the start unchanged.
                    int nLinkCount = ptStart.GetLinkedVerticesCount();
                    //一个点直接用新的线推出来一个相近的交点
                    if (nLinkCount == 1)
                    {
                        Vector2 vLinkPt = ptStart.GetLinkedVertices()[0].GetPoint();
                        Vector2 vOutPt = new Vector2();
                        // A result of 0 or more is taken as a crossing. A negative result leaves
                        // both the vertex and vStart as they were.
                        if (0 <= CGMath.LineLineIntersection(vStartPt, (vLinkPt - vStartPt).normalized,
                                                                   vStart, (vStart - vEnd).normalized,
                                                                   ref vOutPt, 0.0001f))
                        {
                            mFloor.OpLayer.TestMovePoint(ptStart, vOutPt);
                            vStart = vOutPt;
                        }
                    }
                    else if (nLinkCount > 1)
                    {
                        vStart = vStartPt;
                    }
                }

                // Same alignment for the end. The new line's direction is taken from vStart, which
                // may already have been moved above.
                if (ptEnd != null && ptEnd.GetLinkedVerticesCount() > 0)
                {
                    Vector2 vEndPt = ptEnd.GetPoint();
                    int nLinkCount = ptEnd.GetLinkedVerticesCount();
                    if (nLinkCount == 1)
                    {
                        Vector2 vLinkPt = ptEnd.GetLinkedVertices()[0].GetPoint();
                        Vector2 vOutPt = new Vector2();
                        if (0 <= CGMath.LineLineIntersection(vEndPt, (vLinkPt - vEndPt).normalized,
                                                                   vStart, (vStart - vEnd).normalized,
                                                                   ref vOutPt, 0.0001f))
                        {
                            mFloor.OpLayer.TestMovePoint(ptEnd, vOutPt);
                            vEnd = vOutPt;
                        }
                    }
                    else if (nLinkCount > 1)
                    {
                        vEnd = vEndPt;
                    }
                }

                // The vertex moves above and the new line share one change action. End receives
                // true when AddLine fails, even if a vertex was already moved.
                bool bRet = mFloor.OpLayer.AddLine(vStart, vEnd);
                HSAction.FloorBaseStructureChangeAction.End(!bRet);
            }
        }

        private void FinishNewRectStep()
        {
            // First click pins one corner and shows the width input and the height label, both at
            // near-zero vectors on that corner.
            if (this.OpClickMode == ClickMode.First)
            {
                this.OpClickMode = ClickMode.Second;
                this.mSecondPoint = this.mFirstPoint;

                mAdsorbPoints.Add(mFirstPoint);

                ShowLengthInputView();
                ShowLengthLabelView();
                SetLengthInputViewVector(mSecondPoint, mSecondPoint + new Vector2(0.0001f, 0), 30);
                SetLengthLabelViewVector(mSecondPoint, mSecondPoint + new Vector2(0, 0.0001f), 0, 30);
            }
            else if (this.OpClickMode > ClickMode.First && !CGMath.IsZeroVector2(this.mFirstPoint - this.mSecondPoint, POINT_TOLERANCE))
            {
                // Any later stage, Second or Temp after a typed width, commits once the diagonal
                // is longer than POINT_TOLERANCE. It returns to First and seeds the next rectangle
                // at the opposite corner.
                this.OpClickMode = ClickMode.First;

                HSAction.FloorBaseStructureChangeAction.Begin(this.mFloor);
                {
                    bool bRet = mFloor.OpLayer.AddRectangle(this.mFirstPoint, this.mSecondPoint);
                    HSAction.FloorBaseStructureChangeAction.End(!bRet);
                }

                this.mFirstPoint = this.mSecondPoint;

                InitAdsorbPoints();
                HideAllLengthView();
            }
        }

        private void FinishMeasureStep()
        {
            // Measure never edits the floor. The first click opens the label from the measure
            // prefab; the second hides it and chains the next measurement from the end point.
            if (this.OpClickMode == ClickMode.First)
            {
                this.OpClickMode = ClickMode.Second;
                this.mSecondPoint = this.mFirstPoint;

                mAdsorbPoints.Add(mFirstPoint);

                TSingleton<UIHelper>.Instance().ShowLengthLabelView(true, mMeterToScreen, "Prefab/Models/MeasureLabelPanel");
                SetLengthLabelViewVector(mSecondPoint, mSecondPoint + new Vector2(0.0001f, 0), 0, 0);
            }
            else if (this.OpClickMode == ClickMode.Second)
            {
                this.OpClickMode = ClickMode.First;

                this.mFirstPoint = this.mSecondPoint;

                InitAdsorbPoints();
                HideLengthLabelView();
            }
        }
        #endregion

        #region 更新点的方法
        /// <summary>
        /// Updates the new point.
        /// </summary>
        /// <param name="vMeterPos">V meter position.</param>
        private void UpdateNewPoint(Vector2 vMeterPos)
        {
            switch (this.OpCreateMode)
            {
                case OpVertexManager.CreateMode.NewLine:
                    // Snapping rewrites vMeterPos in place before the tool stores it.
                    if (AdsorbSwitchOnCreate)
                        AdsorbOnCreate(ref vMeterPos);
                    UpdateNewLinePoint(vMeterPos);
                    break;
                case OpVertexManager.CreateMode.NewInnerLine:
                    if (AdsorbSwitchOnCreate)
                    {
                        if (OpClickMode == ClickMode.First || OpClickMode == ClickMode.Second)
                        {
                            AdsorbOnCreate(ref vMeterPos);
                        }
                        else if (OpClickMode == ClickMode.Temp)
                        {
                            // In Temp the inner line snaps only x and y to wall-face corners, not
                            // to points or segments. The flags are passed swapped to AdsorbXY and
                            // swapped back into SetAdsorbInfo, so each guide still matches its
                            // axis.
                            bool bX = false;
                            bool bY = false;
                            AdsorbXY(ref vMeterPos, POINT_RADIUS, ref bY, ref bX);
                            SetAdsorbInfo(vMeterPos, bX, bY);
                        }
                    }
                    UpdateNewInnerLinePoint(vMeterPos);
                    break;
                case OpVertexManager.CreateMode.NewRectangle:
                    if (AdsorbSwitchOnCreate)
                        AdsorbOnCreate(ref vMeterPos);
                    UpdateNewRectPoint(vMeterPos);
                    break;

                case OpVertexManager.CreateMode.Measure:
                    // Measure snaps even when AdsorbSwitchOnCreate is false.
                    AdsorbOnCreate(ref vMeterPos);
                    UpdateOnMeasure(vMeterPos);
                    break;
            }
        }

        /// <summary>
        /// Inits the adsorb points.
        /// </summary>
        private void InitAdsorbPoints()
        {
            // Inner lines snap to wall faces rather than to centre lines, so they get a different
            // target set.
            if (this.OpCreateMode == CreateMode.NewInnerLine)
            {
                InitInnerLineAdsorbPoints();
            }
            else
            {
                InitGeneralAdsorbPoints();
            }
        }

        private void InitGeneralAdsorbPoints()
        {
            mAdsorbPoints.Clear();
            CppOperationVertex[] vertices = mFloor.OpLayer.GetVertices();
            for (int i = 0; i < vertices.Length; i++)
            {
                mAdsorbPoints.Add(vertices[i].GetPoint());
            }
        }

        private void InitInnerLineAdsorbPoints()
        {
            mAdsorbPoints.Clear();
            // Four targets per segment: both ends shifted by plus and minus half the segment's
            // extent along its normal, which are the corners of the wall's two faces. Segment
            // (0,0)-(4,0) with extent 0.2 gives (0,0.1), (0,-0.1), (4,0.1) and (4,-0.1).
            foreach (CppSegment segment in mFloor.OpLayer.GetSegments())
            {
                Vector2 vStartPoint = mFloor.OpLayer.GetSegmentStartPoint(segment);
                Vector2 vEndPoint = mFloor.OpLayer.GetSegmentEndPoint(segment);
                Vector2 vNormal = CGMath.VectorNormal((vEndPoint - vStartPoint).normalized);

                float fExA = mFloor.GetSegmentExtent(segment);   //线段外扩
                Vector2 vOffset = vNormal * fExA * 0.5f;
                mAdsorbPoints.Add(vStartPoint + vOffset);
                mAdsorbPoints.Add(vEndPoint + vOffset);

                mAdsorbPoints.Add(vStartPoint - vOffset);
                mAdsorbPoints.Add(vEndPoint - vOffset);

            }
        }

        #region 吸附
        /// <summary>
        /// Adsorbs the on create.
        /// </summary>
        /// <param name="vMeterPos">V meter position.</param>
        private void AdsorbOnCreate(ref Vector2 vMeterPos)
        {
            bool bX = false;
            bool bY = false;
            // A point snap wins outright and lights both guides. Otherwise x and y are first
            // snapped to target coordinates, and the result is then slid onto a nearby segment.
            if (!AdsorbToPoints(ref vMeterPos, POINT_RADIUS))
            {
                AdsorbXY(ref vMeterPos, POINT_RADIUS, ref bX, ref bY);

                AdsorbToSegments(ref vMeterPos, POINT_RADIUS, ref bX, ref bY);
            }
            else
            {
                bX = bY = true;
            }

            // Flags are passed y first to match SetAdsorbInfo's parameter order.
            SetAdsorbInfo(vMeterPos, bY, bX);
        }

        private void SetAdsorbInfo(Vector2 vMeterPos, bool bAdsorbY, bool bAdsorbX)
        {
            // Guides are placed in screen space: a y snap draws a horizontal line at that screen
            // y, and an x snap draws a vertical one.
            Vector2 vScreenPos = mMeterToScreen(vMeterPos);
            if (bAdsorbY)
            {
                HorizontalAdsorbLine.SetHorizontal(vScreenPos.y);
            }
            if (bAdsorbX)
            {
                VerticalAdsorbLine.SetVertical(vScreenPos.x);
            }
        }

        private bool AdsorbToPoints(ref Vector2 vMeterPos, float fTolerance)
        {
            // Squared tolerance avoids a square root. The first target in range is taken rather
            // than the nearest, so list order decides between close targets.
            fTolerance *= fTolerance;

            for (int i = 0; i < mAdsorbPoints.Count; i++)
            {
                Vector2 vAdsorbPoint = mAdsorbPoints[i];
                if ((vAdsorbPoint - vMeterPos).sqrMagnitude <= fTolerance)
                {
                    vMeterPos = vAdsorbPoint;
                    return true;
                }
            }
            return false;
        }

        private bool AdsorbToSegments(ref Vector2 vMeterPos, float fTolerance, ref bool bAdsorbX, ref bool bAdsorbY)
        {
            fTolerance *= fTolerance;
            foreach (CppSegment segment in mFloor.OpLayer.GetSegments())
            {
                // Segments are walked as polylines. If x was already snapped the point slides
                // vertically to where the piece crosses that x, keeping the snap; likewise
                // horizontally for y. Otherwise, or if those fail, the point is projected
                // perpendicularly onto the piece within tolerance.
                List<Vector2> points = segment.GetPoints();
                Vector2 ptStart = points[0];
                for (int i = 1; i < points.Count; i++)
                {
                    Vector2 ptEnd = points[i];

                    Vector2 vIntsPt = Vector2.zero;
                    if (bAdsorbX)
                    {
                        // A result of 0 is taken as a crossing. The crossing must also be within
                        // tolerance and lie on the piece.
                        if (CGMath.LineLineIntersection(ptStart, (ptEnd - ptStart).normalized, vMeterPos, Vector2.up, ref vIntsPt, 0.0001f) == 0)
                        {
                            if ((vIntsPt - vMeterPos).sqrMagnitude <= fTolerance && CGMath.IsPointOnSegment(ptStart, ptEnd, vIntsPt, 0.001f))
                            {
                                vMeterPos = vIntsPt;
                                return true;
                            }
                        }
                    }
                    if (bAdsorbY)
                    {
                        if (CGMath.LineLineIntersection(ptStart, (ptEnd - ptStart).normalized, vMeterPos, Vector2.right, ref vIntsPt, 0.0001f) == 0)
                        {
                            if ((vIntsPt - vMeterPos).sqrMagnitude <= fTolerance && CGMath.IsPointOnSegment(ptStart, ptEnd, vIntsPt, 0.001f))
                            {
                                vMeterPos = vIntsPt;
                                return true;
                            }
                        }
                    }

                    // A perpendicular snap can break axis alignment, so it sets both flags and
                    // both guides are drawn at the new point.
                    if (CGMath.ProjectPointSegmentTest(ptStart, ptEnd, vMeterPos, ref vIntsPt, 0.001f) >= 0)
                    {
                        if ((vIntsPt - vMeterPos).sqrMagnitude <= fTolerance)
                        {
                            vMeterPos = vIntsPt;
                            bAdsorbX = true;
                            bAdsorbY = true;
                            return true;
                        }
                    }
                    ptStart = ptEnd;
                }
            }
            return false;
        }

        private void AdsorbXY(ref Vector2 vMeterPos, float fTolerance, ref bool bAdsorbX, ref bool bAdsorbY)
        {
            // Each axis keeps its own tolerance, shrunk to every match, so a later target replaces
            // a snap only if it is no farther, within 0.001. With radius 0.1 and a cursor at x
            // 1.0, a target at 1.05 snaps x to 1.05; a later target at 1.02 is then 0.03 from
            // 1.05, below 0.051, so x ends at 1.02.
            float fXTolerance = fTolerance;
            float fYTolerance = fTolerance;

            for (int i = 0; i < mAdsorbPoints.Count; i++)
            {
                Vector2 vAdsorbPoint = mAdsorbPoints[i];

                float fXDis = Mathf.Abs(vMeterPos.x - vAdsorbPoint.x);
                if (fXDis < fXTolerance + 0.001f)
                {
                    fXTolerance = fXDis;
                    vMeterPos.x = vAdsorbPoint.x;
                    bAdsorbX = true;
                }

                float fYDis = Mathf.Abs(vMeterPos.y - vAdsorbPoint.y);
                if (fYDis < fYTolerance + 0.001f)
                {
                    fYTolerance = fYDis;
                    vMeterPos.y = vAdsorbPoint.y;
                    bAdsorbY = true;
                }

                // Stops once both axes are snapped; flags already true on entry count as well.
                if (bAdsorbX && bAdsorbY)
                {
                    break;
                }
            }
        }
        #endregion

        /// <summary>
        /// Update the points on drag
        /// </summary>
        /// <param name="vMeterPos">V meter position.</param>
        private void UpdateOnDrag(Vector2 vMeterPos)
        {
            // Dispatches by drag mode; a drag started without a matching Begin call has a null
            // handle here.
            switch (this.OpDragMode)
            {
                case DragMode.DragPoint:
                    UpdateOnDragPoint(vMeterPos);
                    break;
                case DragMode.DragLine:
                    UpdateOnDragLine(vMeterPos);
                    break;
                default:
                    break;
            }
        }

        private void UpdateOnDragPoint(Vector2 vMeterPos)
        {
            // A curve control vertex bends its curve rather than moving like a wall corner.
            if (DraggingPoint.IsCtrlVertex())
            {
                AdsorbOnDragCtrlPoint(ref vMeterPos);
                DragCtrlPoint(vMeterPos);
            }
            else
            {
                AdsorbOnDragPoint(ref vMeterPos);
                if (mFloor.OpLayer.TestMovePoint(DraggingPoint, vMeterPos))
                {
                    this.mHasUpdateOnDrag = true;
                }
            }
            // If the layer no longer reports the vertex valid after the move, the drag ends at
            // once through EndDrag. Otherwise UpdateWalls and UpdateValidWinDoor run every frame.
            if (!mFloor.OpLayer.IsVertexValid(DraggingPoint))
            {
                EndDrag();
            }
            else
            {
                mFloor.UpdateWalls();
                mFloor.UpdateValidWinDoor();
            }
        }

        private void UpdateOnDragLine(Vector2 vMeterPos)
        {
            // The value is a move vector relative to the segment's current centre, not a position.
            Vector2 vTestMovePos = AdsorbOnDragLine(vMeterPos, out bool bAlignToWall);
            // With the guard set, moves shorter than POINT_RADIUS are dropped: with a radius of
            // 0.1, a move of 0.05 leaves the segment where it is.
            if (mNeedTestOnDragLine && vTestMovePos.sqrMagnitude < POINT_RADIUS * POINT_RADIUS) {
                return;
            }
            if (mFloor.OpLayer.TestMoveSegment(DraggingSegment, vTestMovePos))
            {
                this.mHasUpdateOnDrag = true;
                if (bAlignToWall)
                {
                    // After snapping to a parallel wall face the guard is re-armed, so moves
                    // shorter than POINT_RADIUS are ignored again.
                    mNeedTestOnDragLine = true;
                }
            }
            if (!mFloor.OpLayer.IsSegmentValid(DraggingSegment))
            {
                EndDrag();
            }
            else
            {
                mFloor.UpdateWalls();
                mFloor.UpdateValidWinDoor();
            }
        }

        private void AdsorbOnDragPoint(ref Vector2 vMeterPos)
        {
            bool bX = false;
            bool bY = false;
            // Same as creation snapping, but without the segment snap.
            if (!AdsorbToPoints(ref vMeterPos, POINT_RADIUS))
            {
                AdsorbXY(ref vMeterPos, POINT_RADIUS, ref bX, ref bY);
            }
            else
            {
                bX = bY = true;
            }

            SetAdsorbInfo(vMeterPos, bY, bX);
        }

        private void AdsorbOnDragCtrlPoint(ref Vector2 vMeterPos)
        {
            CppCircleCurve seg = mFloor.OpLayer.GetCircleCurveByCtrlVertex(this.DraggingPoint);
            Vector2 v2Start = mFloor.OpLayer.GetSegmentStartPoint(seg);
            Vector2 v2End = mFloor.OpLayer.GetSegmentEndPoint(seg);
            Vector2 v2Mid = (v2Start + v2End) * 0.5f;
            // ptTempPos and ptTempNeg lie on the chord's perpendicular bisector at half the chord
            // length from its middle. A circle through both ends and either point has the chord as
            // its diameter.
            Vector2 vNormal = CGMath.VectorNormal(v2End - v2Start);
            float fDis = Vector2.Distance(v2Mid, v2Start);
            Vector2 vOffset = vNormal * fDis;
            Vector2 ptTempPos = v2Mid + vOffset;
            Vector2 ptTempNeg = v2Mid - vOffset;

            // Only distance along the bisector is compared. The cursor is moved onto the bisector
            // only when it snaps.
            Vector2 vProjectPt = CGMath.ProjectPointToLine(v2Mid, vNormal, vMeterPos);
            if (CGMath.IsZeroVector2(vProjectPt - ptTempPos, POINT_RADIUS))
            {
                vMeterPos = ptTempPos;
            }
            else if (CGMath.IsZeroVector2(vProjectPt - ptTempNeg, POINT_RADIUS))
            {
                vMeterPos = ptTempNeg;
            }
        }

        /// <summary>
        /// 线上拖拽吸附点，Return value is move vector
        /// </summary>
        /// <returns>The on drag line.</returns>
        /// <param name="vMeterPos">V meter position.</param>
        private Vector2 AdsorbOnDragLine(Vector2 vMeterPos, out bool bAlignToWallSide)
        {
            bAlignToWallSide = false;
            CppOperationVertex ptStart = mFloor.OpLayer.GetSegmentStart(this.DraggingSegment);
            CppOperationVertex ptEnd = mFloor.OpLayer.GetSegmentEnd(this.DraggingSegment);

            Vector2 vStartPt = ptStart.GetPoint();
            Vector2 vEndPt = ptEnd.GetPoint();

            Vector2 vSegmentCenterPt = (vStartPt + vEndPt) * 0.5f;
            Vector2 vNormal = CGMath.VectorNormal((vEndPt - vStartPt).normalized);


            //测试要移动到的位置
            vMeterPos = CGMath.ProjectPointToLine(vSegmentCenterPt, vNormal, vMeterPos);
            // The cursor is first reduced to its projection on the normal through the centre, so
            // only movement across the segment counts. With no such movement the drag returns a
            // zero move.
            if (CGMath.IsZeroVector2(vMeterPos - vSegmentCenterPt, 0.001f))
            {
                return Vector2.zero;
            }

            //拖拽边框能与周围边框对齐的判断
            Vector2 vMovePosition = Vector2.zero;
            Vector2 vTargetPosition;

            if (AlignWithWallSide(vSegmentCenterPt, vNormal, vMeterPos, out vMovePosition, out vTargetPosition))
            {
                // A wall-face snap draws one guide: a normal along y gives the horizontal guide
                // and a normal along x the vertical one. Slanted walls get no guide.
                if (CGMath.IsZeroFloat(vNormal.x, 0.001f))
                {
                    //x轴垂线不可Y吸附
                    SetAdsorbInfo(vTargetPosition, true, false);
                }
                else if (CGMath.IsZeroFloat(vNormal.y, 0.001f))
                {
                    //y轴垂线不可X吸附
                    SetAdsorbInfo(vTargetPosition, false, true);
                }
                bAlignToWallSide = true;
            }
            else
            {
                // Without a face snap, axis-aligned walls still snap x and y to targets. The
                // result is projected back onto the normal, so the move stays perpendicular to the
                // segment.
                if (CGMath.IsZeroFloat(vNormal.x, 0.001f) || CGMath.IsZeroFloat(vNormal.y, 0.001f))
                {
                    bool bX = false;
                    bool bY = false;
                    AdsorbXY(ref vMeterPos, POINT_RADIUS, ref bX, ref bY);
                    SetAdsorbInfo(vMeterPos, bY, bX);
                }
                vMovePosition = CGMath.ProjectPointToLine(vSegmentCenterPt, vNormal, vMeterPos) - vSegmentCenterPt;
            }

            return vMovePosition;
        }

        /// <summary>
        /// 吸附到与相邻边对齐
        /// </summary>
        /// <param name="vMeterPos"></param>
        private bool AlignWithWallSide(Vector2 vSegCenter, Vector2 vSegNormal, Vector2 vMeterPos, out Vector2 vMove, out Vector2 vDestPos)
        {
            vMove = Vector2.zero;
            vDestPos = Vector2.zero;

            // Drag direction from the centre toward the projected cursor. Candidate faces and the
            // dragged wall's leading face are both measured along it.
            Vector2 v2DirFromSegToMeterPos = (vMeterPos - vSegCenter).normalized;

            List<Vector2> lstFilterPoint = new List<Vector2>();
            foreach (CppSegment seg in mFloor.OpLayer.GetSegments())
            {
                if (!seg.Equals(DraggingSegment))
                {
                    Vector2 vStart = mFloor.OpLayer.GetSegmentStartPoint(seg);
                    Vector2 vNormal = CGMath.VectorNormal((mFloor.OpLayer.GetSegmentEndPoint(seg) - vStart).normalized);

                    // Only segments parallel to the dragged one, facing either way, become
                    // candidates.
                    if (CGMath.IsZeroVector2(vNormal - vSegNormal, 0.001f) || CGMath.IsZeroVector2(vNormal + vSegNormal, 0.001f))
                    {
                        float fExA = mFloor.GetSegmentExtent(seg) * 0.5f;   //线段外扩
                        // The other segment's start is projected onto the drag line and shifted by
                        // plus and minus half its extent, giving both of its faces on that line.
                        Vector2 pt = CGMath.ProjectPointToLine(vMeterPos, v2DirFromSegToMeterPos, vStart);
                        lstFilterPoint.Add(pt + fExA * vNormal);
                        lstFilterPoint.Add(pt - fExA * vNormal);
                    }
                }
            }

            float fExtent = mFloor.GetSegmentExtent(DraggingSegment) * 0.5f;

            // The dragged wall's leading face, half its own extent ahead of the cursor.
            Vector2 ptOffset = vMeterPos + v2DirFromSegToMeterPos * fExtent;
            // Snap range is half of POINT_RADIUS; the nearest candidate within it wins.
            float fMinDis = POINT_RADIUS * 0.5f;
            float fDistance2 = fMinDis * fMinDis;
            int nSelectPointIdx = -1;

            for (int i = 0; i < lstFilterPoint.Count; i++)
            {
                Vector2 vAdsorbPt = lstFilterPoint[i];

                //排除在对立方向上的点
                if (Vector2.Dot((vAdsorbPt - vSegCenter).normalized, v2DirFromSegToMeterPos) < 0)
                {
                    continue;
                }

                // Candidates behind the centre relative to the drag direction were skipped above,
                // so the wall never snaps backwards.
                float fDis2 = (vAdsorbPt - ptOffset).sqrMagnitude;
                if (fDis2 < fDistance2)
                {
                    fDistance2 = fDis2;
                    nSelectPointIdx = i;
                }
            }

            if (nSelectPointIdx >= 0)
            {
                vDestPos = lstFilterPoint[nSelectPointIdx];
                // This move puts the leading face on the chosen face. With centre (0,0), direction
                // (0,1), half extent 0.1 and a face at (0,3), the move is (0,2.9).
                vMove = vDestPos - v2DirFromSegToMeterPos * fExtent - vSegCenter;
                return true;
            }

            return false;
        }

        /// <summary>
        /// 更新画线时的线
        /// </summary>
        private void UpdateNewLinePoint(Vector2 vMeterPos)
        {
            // Before the first click the start follows the cursor. Afterwards the end follows it,
            // and the length input tracks the segment.
            if (this.OpClickMode == ClickMode.First)
            {
                this.mFirstPoint = vMeterPos;
            }
            else if (this.OpClickMode == ClickMode.Second)
            {
                this.mSecondPoint = vMeterPos;
                SetLengthInputViewVector(mFirstPoint, mSecondPoint, 30);
            }
        }

        /// <summary>
        /// 更新画内墙时的线
        /// </summary>
        private void UpdateNewInnerLinePoint(Vector2 vMeterPos)
        {
            if (this.OpClickMode == ClickMode.First)
            {
                this.mFirstPoint = vMeterPos;
            }
            else if (this.OpClickMode == ClickMode.Second)
            {
                this.mSecondPoint = vMeterPos;
                SetLengthInputViewVector(mFirstPoint, mSecondPoint, 30);
            }
            else if (this.OpClickMode == ClickMode.ConfirmInnerLineNormal)
            {
                // Side choice: the cursor's perpendicular offset from the line gives the normal.
                // When the cursor lies on the line, VectorNormal of the line is used instead.
                Vector2 vLine = (this.mFirstPoint - this.mSecondPoint).normalized;

                Vector2 ptProject = CGMath.ProjectPointToLine(this.mFirstPoint, vLine, vMeterPos);
                if (CGMath.IsZeroVector2(vMeterPos - ptProject, 0.001f))
                {
                    this.InnerLineNormal = CGMath.VectorNormal(vLine);
                }
                else
                {
                    this.InnerLineNormal = (vMeterPos - ptProject).normalized;
                }
            }
            else if (this.OpClickMode == ClickMode.Temp)
            {
                // Keeps the wall body on the same side relative to the drawing direction as the
                // first segment: forward uses VectorNormal of the new direction, otherwise that of
                // its reverse.
                this.InnerLineNormal = (this.mIsInnerLinelastForward) ? CGMath.VectorNormal((vMeterPos - this.mFirstPoint).normalized)
                                                                      : CGMath.VectorNormal((this.mFirstPoint - vMeterPos).normalized);
                this.mSecondPoint = vMeterPos;
                SetLengthInputViewVector(mFirstPoint, mSecondPoint, 30);
            }
        }

        /// <summary>
        /// 更新画矩形时的线
        /// </summary>
        private void UpdateNewRectPoint(Vector2 vMeterPos)
        {
            // Before a typed width both coordinates of the opposite corner follow the cursor.
            if (OpClickMode == ClickMode.First)
            {
                this.mFirstPoint = vMeterPos;
            }
            else if (OpClickMode == ClickMode.Second)
            {
                this.mSecondPoint = vMeterPos;
                SetLengthViewVectorFirst();
            }
            else if (OpClickMode == ClickMode.Temp)
            {
                // After a typed width only the height follows the cursor; x keeps the typed value.
                this.mSecondPoint.y = vMeterPos.y;
                SetLengthViewVectorSecond();
            }
        }

        /// <summary>
        /// 更新测量数据时的线
        /// </summary>
        private void UpdateOnMeasure(Vector2 vMeterPos)
        {
            // The label tracks the segment from the fixed start to the cursor.
            if (OpClickMode == ClickMode.First)
            {
                this.mFirstPoint = vMeterPos;
            }
            else if (OpClickMode == ClickMode.Second)
            {
                this.mSecondPoint = vMeterPos;
                SetLengthLabelViewVector(mFirstPoint, mSecondPoint, 0, 0);
            }
        }

        private void DragCtrlPoint(Vector2 vMeterPos)
        {
            CppCircleCurve seg = mFloor.OpLayer.GetCircleCurveByCtrlVertex(this.DraggingPoint);
            Vector2 v2Start = mFloor.OpLayer.GetSegmentStartPoint(seg);
            Vector2 v2End = mFloor.OpLayer.GetSegmentEndPoint(seg);
            // The curve's side count is recomputed from the new control position before the layer
            // tests the move; success marks the drag as changed.
            int nNumSides = (int)CGMath.CalculateCircleCurveNumSides(v2Start, v2End, vMeterPos);

            if (mFloor.OpLayer.TestMoveCtrlPoint(this.DraggingPoint, vMeterPos, nNumSides))
            {
                this.mHasUpdateOnDrag = true;
            }
        }

        private bool TestCanExtentWall(Game.HouseManager.Wall wall, float fNewThickness)
        {
            return true;
        }
        #endregion

        #region 回调
        /// <summary>
        /// Static and marked MonoPInvokeCallback because native code calls it; it reaches the state
        /// through Instance(). During a line drag, bit 1 of the event ID re-arms the small-move
        /// guard and its absence clears it.
        /// </summary>
        [MonoPInvokeCallback(typeof(CppOperationLayer.CbOnFinishOperation))]
        static void OnNotify(int eventID)
        {
            //当线上吸附墙后，再对线继续拉伸时必须测试一次，否则就有无效区判断的问题
            if (OpVertexManager.Instance().OpDragMode == DragMode.DragLine)
            {
                int RESTET_EVENT = 1;
                // Only bit 1 is tested; other bits are ignored.
                if ((eventID & RESTET_EVENT) == RESTET_EVENT)
                {
                    Instance().mNeedTestOnDragLine = true;
                }
                else
                {
                    Instance().mNeedTestOnDragLine = false;
                }
            }
            // The event ID is reset after every notification, whatever the drag mode.
            Instance().mFloor.OpLayer.ResetEventID();
        }
        #endregion

        #region 长度录入/显示
        /// <summary>
        /// Hides both views; it is called on start, restart, finish and Clear, so no view lingers
        /// between tools.
        /// </summary>
        public void HideAllLengthView()
        {
            HideLengthInputView();
            HideLengthLabelView();
        }

        private void HideLengthInputView()
        {
            TSingleton<UIHelper>.Instance().ShowLengthInputView(false, null, null);
        }

        private void HideLengthLabelView()
        {
            TSingleton<UIHelper>.Instance().ShowLengthLabelView(false, null, "");
        }

        private void ShowLengthLabelView()
        {
            TSingleton<UIHelper>.Instance().ShowLengthLabelView(true, mMeterToScreen, "");
        }

        private void ShowLengthInputView()
        {
            // Registers OnSetLengthInput, so typed lengths feed back into the current tool.
            TSingleton<UIHelper>.Instance().ShowLengthInputView(true, mMeterToScreen, new DelSetLength(OnSetLengthInput));
        }

        /// <summary>
        /// Callback from the length input. Values typed in other modes or stages are ignored.
        /// </summary>
        private void OnSetLengthInput(float fLength)
        {
            switch (OpCreateMode)
            {
                case CreateMode.NewInnerLine:
                case CreateMode.NewLine:
                    if (OpClickMode == ClickMode.Second)
                    {
                        // A typed length keeps the current direction: start (0,0), cursor (3,4)
                        // and 10 typed give (6,8), then the step commits as a click would. If the
                        // cursor sits on the start, the direction is zero and the tolerance check
                        // skips the commit.
                        Vector2 vNormal = (mSecondPoint - mFirstPoint).normalized;
                        mSecondPoint = mFirstPoint + vNormal * fLength;
                        FinishCreatingStep();
                    }
                    break;

                case CreateMode.NewRectangle:
                    if (OpClickMode == ClickMode.Second)
                    {
                        // Width is typed first, and its sign follows the cursor's side of the
                        // start: start x 1, cursor x 0 and 2 typed give x -1. The tool then moves
                        // to Temp for the height.
                        OpClickMode = ClickMode.Temp;
                        fLength = (mSecondPoint.x > mFirstPoint.x) ? fLength : -fLength;
                        mSecondPoint.x = mFirstPoint.x + fLength;
                        SetLengthViewVectorSecond();
                    }
                    else if (OpClickMode == ClickMode.Temp)
                    {
                        // Height follows the same sign rule, then the rectangle commits.
                        fLength = (mSecondPoint.y > mFirstPoint.y) ? fLength : -fLength;
                        mSecondPoint.y = mFirstPoint.y + fLength;
                        FinishCreatingStep();
                    }
                    break;
            }
        }

        /// <summary>
        /// Repositions whichever length views are visible; hidden views are left alone.
        /// </summary>
        public void RefreshLengthView()
        {
            RefreshLengthLabelView();
            RefreshLengthInputView();
        }

        private void RefreshLengthLabelView()
        {
            LengthLabelView lengthLabelView = TSingleton<UIController>.Instance().GetView<LengthLabelView>();
            if (lengthLabelView.IsVisible())
            {
                lengthLabelView.RefreshAllLengthLabel();
            }
        }

        private void RefreshLengthInputView()
        {
            LengthInputView lengthLabelView = TSingleton<UIController>.Instance().GetView<LengthInputView>();
            if (lengthLabelView.IsVisible())
            {
                lengthLabelView.Refresh();
            }
        }

        /// <summary>
        /// While the rectangle is dragged, the width input sits on the horizontal edge through the
        /// start and the height label on the vertical edge through the start. The endpoint order
        /// swaps by quadrant.
        /// </summary>
        private void SetLengthViewVectorFirst()
        {
            Vector2 vFirst = new Vector2(mSecondPoint.x, mFirstPoint.y);
            Vector2 vSecond = new Vector2(mFirstPoint.x, mSecondPoint.y);
            switch (CGMath.GetPointQuadrantRelativeAnotherPoint(mSecondPoint, mFirstPoint))
            {
                //-
                case Quadrant.First:
                case Quadrant.Third:
                    SetLengthInputViewVector(mFirstPoint, vFirst);
                    SetLengthLabelViewVector(vSecond, mFirstPoint, 0);
                    break;
                //|
                case Quadrant.Second:
                case Quadrant.Fourth:
                    SetLengthInputViewVector(vFirst, mFirstPoint);
                    SetLengthLabelViewVector(mFirstPoint, vSecond, 0);
                    break;
            }
        }

        /// <summary>
        /// After a typed width the roles swap: the input moves to the vertical edge through the
        /// start for the height, and the label to the horizontal edge.
        /// </summary>
        private void SetLengthViewVectorSecond()
        {
            Vector2 vFirst = new Vector2(mFirstPoint.x, mSecondPoint.y);
            Vector2 vSecond = new Vector2(mSecondPoint.x, mFirstPoint.y);
            switch (CGMath.GetPointQuadrantRelativeAnotherPoint(mSecondPoint, mFirstPoint))
            {
                //_
                case Quadrant.First:
                case Quadrant.Third:
                    SetLengthInputViewVector(vFirst, mFirstPoint);
                    SetLengthLabelViewVector(mFirstPoint, vSecond, 0);
                    break;
                //|
                case Quadrant.Second:
                case Quadrant.Fourth:
                    SetLengthInputViewVector(mFirstPoint, vFirst);
                    SetLengthLabelViewVector(vSecond, mFirstPoint, 0);
                    break;
            }
        }

        private void SetLengthInputViewVector(Vector2 vStart, Vector2 vEnd, float fDis = 30)
        {
            LengthInputView lengthLabelView = TSingleton<UIController>.Instance().GetView<LengthInputView>();
            lengthLabelView.SetVector(vStart, vEnd, fDis);
        }

        private void SetLengthLabelViewVector(Vector2 vStart, Vector2 vEnd, int index = 0, float fDis = 30)
        {
            LengthLabelView lengthLabelView = TSingleton<UIController>.Instance().GetView<LengthLabelView>();
            lengthLabelView.SetVectorByIndex(index, vStart, vEnd, fDis);
        }
        #endregion
    }
}
