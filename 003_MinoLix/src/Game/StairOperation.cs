/*
 * Handles placing, selecting, dragging, copying and deleting stairs on the house's current floor.
 * The current operation mode (none, add, selected, move), the selected stair and the cursor
 * position are shared state across calls. BeginCreateStairBase starts a preview quad, and
 * EndCreateOperation builds the real stair at the last snapped cursor position. Update is called
 * each frame with the cursor. It starts a drag when the press lands on the selected stair,
 * otherwise it advances the drag or the preview. While dragging, the position is snapped to room
 * contour vertices, and optionally to a matching stair on the previous floor. Overlap validity is
 * then recomputed for every stair on the floor.
 */
using System;
using System.Collections.Generic;
using MinoLix;
using MinoLix.Core;
using MinoLix.Game.HouseManager;
using MinoLix.Game.Stair;
using MinoLix.HSAction;
using UnityEngine;

namespace MinoLix.Game
{
    /// <summary>
    /// Singleton, so the mode, selection and cursor fields below persist between frames and between
    /// the begin, update and end calls.
    /// </summary>
    public class StairOperation : TSingleton<StairOperation>
    {
        /// <summary>
        /// Routes Update: Add refreshes the preview, Move drags the selected stair, and Selected
        /// lets a press on that stair start a drag.
        /// </summary>
        private EStructure2DOperation m_OpeType = EStructure2DOperation.None;

        /// <summary> 默认楼梯尺寸 </summary>
        private Vector2 m_DefaultSize = new Vector2(1.75f, 0.45f);

        /// <summary>
        /// Never read or written in this class; IsOperating derives the same answer from m_OpeType
        /// instead.
        /// </summary>
        protected bool m_bInOperation = false; //是否正在操作
        /// <summary>
        /// Stair centre minus cursor at drag start, so the stair keeps the grab point under the
        /// cursor instead of jumping its centre to it.
        /// </summary>
        private Vector2 m_vDPos = Vector3.zero; //拖动时的偏移
        /// <summary>
        /// Set to the cursor at the start of each Update, then replaced by the snapped stair
        /// centre. EndCreateOperation also uses it as the spawn point.
        /// </summary>
        private Vector2 m_vCurPos = Vector2.zero; //选中时的起始位置
        /// <summary>
        /// Used both for contour-vertex snapping (per axis) and for the distance check when
        /// aligning with a stair on the previous floor.
        /// </summary>
        private float m_fAbsorbTolerance = 0.06f;

        private Texture2D m_NormalImage; //预制模型材质
        private Texture2D m_HoverImage; //预制模型悬停材质
        private Texture2D m_ErrorImage; //预制模型是否合法材质

        /// <summary>
        /// The one stair that Move and Selected act on. Once a selection is made, AbsorbPoint takes
        /// its corner points instead of the default-size rectangle.
        /// </summary>
        private StairBase m_SelectedStairBase; //选中的构件物体
        /// <summary>
        /// Preview quad for the stair being created. It is built lazily on the first preview
        /// update, then updated in place, and it is not cleared when an operation ends.
        /// </summary>
        private Quad2D m_DrawData; //绘制数据
        private StairType m_stairType;
        /// <summary>
        /// Last stair built by EndCreateOperation.
        /// </summary>
        private StairBase m_stairBase;

        #region 实体选中操作

        public StairBase GetSelectedStair()
        {
            return m_SelectedStairBase;
        }

        #endregion

        #region 楼梯操作

        /// <summary>
        /// 开始构建楼梯
        /// </summary>
        /// <param name="vPos">鼠标坐标(世界坐标)</param>
        public void BeginCreateStairBase(Vector2 vPos, StairType type)
        {
            // The type must be stored before SetDefaultSize, because the size is chosen from it.
            m_stairType = type;
            m_OpeType = EStructure2DOperation.Add;
            m_vCurPos = vPos;
            SetDefaultSize();
            // Snaps the start position and builds the preview immediately, so the quad exists
            // before the first Update.
            UpdateDrawDataOnCreateStairBase();
        }

        // 设置默认尺寸
        public void SetDefaultSize()
        {
            // A type not listed here keeps whatever size was set before. For example, a linear
            // stair gets 3.5 x 0.9 and its preview half-extents are 1.75 and 0.45.
            switch (m_stairType)
            {
                case StairType.LinearStair:
                    m_DefaultSize = new Vector2(3.5f,0.9f);
                    break;
                case StairType.LTypeStair:
                    m_DefaultSize = new Vector2(2.65f, 2.4f);
                    break;
                case StairType.UTypeStair:
                    m_DefaultSize = new Vector2(2.65f, 1.8f);
                    break;
                case StairType.U3TypeStair:
                    m_DefaultSize = new Vector2(1.9f,2.8f);
                    break;
                case StairType.SteleSpiStair:
                    m_DefaultSize = new Vector2(1.3f,1.3f);
                    break;
                case StairType.CavitySpiStair:
                    m_DefaultSize = new Vector2(3.8f, 3.8f);
                    break;
            }
        }

        /// <summary>
        /// 开始拖动物体
        /// </summary>
        /// <param name="stairBase">选中的楼梯</param>
        /// <param name="pos">坐标</param>
        public void BeginDragStairBase(StairBase stairBase, Vector2 pos)
        {
            m_SelectedStairBase = stairBase;
            m_OpeType = EStructure2DOperation.Move;
            // Example: a stair at (2,1) grabbed at (2.5,1) gives an offset of (-0.5,0). A later
            // cursor at (3,1) places the stair at (2.5,1).
            m_vDPos = m_SelectedStairBase.Get2DPos() - pos;

            // Paired with StairMoveAction.End in EndOpeStep, which only runs while the mode is
            // still Move.
            StairMoveAction.Begin(m_SelectedStairBase);
        }

        public void SelectStairBase(StairBase stairBase)
        {
            m_SelectedStairBase = stairBase;
            m_OpeType = EStructure2DOperation.Selected;
        }

        /// <summary>
        /// 清除选中状态
        /// </summary>
        public void ClearSelected()
        {
            // Leaves m_OpeType unchanged, so a Selected mode with no stair makes OnSelectStairBase
            // false until a new selection is made.
            m_SelectedStairBase = null;
        }

        /// <summary>
        /// 复制楼梯
        /// </summary>
        /// <param name="vPos"></param>
        /// <param name="stairBase"></param>
        public void BeginCopy(Vector2 vPos, StairBase stairBase)
        {
            // The copy is spawned at the source stair's position. Dragging from vPos therefore
            // stores source position minus vPos as the grab offset.
            StairBase copyObj = Copy(stairBase);
            m_vCurPos = vPos;
            BeginDragStairBase(copyObj, m_vCurPos);
        }

        public StairBase Copy(StairBase stairBase, Floor floor = null)
        {
            // With no target floor, the copy goes onto the source stair's own floor.
            if (floor == null)
            {
                floor = stairBase.GetOwner<Floor>();
            }
            StairType type = GetStairType(stairBase);
            // NewStair already adds the stair to the floor and records a create action before the
            // source's properties and size are copied onto it.
            StairBase copyObj = NewStair(floor, type, stairBase.Get2DPos());
            copyObj.Copy(stairBase);
            copyObj.SetSize(stairBase.GetSize());
            return copyObj;
        }

        public void GenerateSpecialFloorStair(Floor floor, StairBase stair)
        {
            // Either argument null does nothing.
            if (floor != null && stair != null)
            {
                Copy(stair, floor);
            }
        }

        /// <summary>
        /// 获取堆叠楼梯类型
        /// </summary>
        /// <param name="stair"></param>
        /// <returns></returns>
        public StairType GetStairType(StairBase stair)
        {
            // Order of the type tests matters only for subclass relations. Anything matching none
            // of the first five, null included (an is-test on null is false), is reported as
            // CavitySpiStair.
            if (stair is LinearStair)
            {
                return StairType.LinearStair;
            }
            else if (stair is LTypeStair)
            {
                return StairType.LTypeStair;
            }
            else if (stair is UTypeStair)
            {
                return StairType.UTypeStair;
            }
            else if (stair is U3TypeStair)
            {
                return StairType.U3TypeStair;
            }
            else if (stair is SteleSpiStair)
            {
                return StairType.SteleSpiStair;
            }
            return StairType.CavitySpiStair;
        }

        #endregion

        #region 对外的实体操作

        /// <summary>
        /// 结束楼梯操作
        /// </summary>
        public StairBase EndCreateOperation()
        {

            // The stair always goes onto the current floor at m_vCurPos, which the last preview
            // refresh already snapped.
            Floor curFloor = TSingleton<House>.Instance().GetCurrentFloor();
            m_stairBase =  NewStair(curFloor, m_stairType, m_vCurPos);

            // Clears mode and selection, so a following Update no longer refreshes the preview.
            EndOperation();
            return m_stairBase;
        }

        /// <summary>
        /// 结束当前操作步骤
        /// </summary>
        public void EndOpeStep()
        {
            // A step ending while already in None drops the selection. Ending a Move returns to
            // None but keeps the stair selected until the next call in None.
            if (m_OpeType != EStructure2DOperation.None)
            {
                if (m_OpeType == EStructure2DOperation.Move)
                {
                    // 移动的
                    StairMoveAction.End();
                }

                // Selected survives the end of a step, so the stair stays selected after a click
                // without a drag.
                if (m_OpeType != EStructure2DOperation.Selected)
                {
                    m_OpeType = EStructure2DOperation.None;
                }
            }
            else
            {
                m_SelectedStairBase = null;
            }
        }

        /// <summary>
        /// 结束操作
        /// </summary>
        public void EndOperation()
        {
            m_OpeType = EStructure2DOperation.None;
            m_SelectedStairBase = null;
        }

        #endregion

        #region 刷新过程

        /// <summary>
        /// 每帧刷新
        /// </summary>
        /// <param name="vPos"></param>
        /// <param name="bLPress"></param>
        public void Update(Vector2 vPos, bool bLPress,bool bAltBtnDown = false)
        {
            m_vCurPos = vPos;
            // Only a press inside the selected stair starts a drag. BeginDragStairBase switches
            // the mode to Move, so later frames take the drag branch.
            if (bLPress && (OnSelectStairBase() && m_SelectedStairBase.HitTest2D(vPos)))
            {
                BeginDragStairBase(m_SelectedStairBase, vPos);
            }
            else if (OnDragStairBase())
            {
                UpdateOnDrag(bAltBtnDown);
            }
            else if (OnCreateStairBase())
            {
                UpdateDrawDataOnCreateStairBase();
            }
        }

        /// <summary>
        /// 拖动过程中更新点
        /// </summary>
        void UpdateOnDrag(bool bAltBtnDown = false)
        {
            // Turns the cursor position back into the stair centre using the offset captured at
            // drag start.
            m_vCurPos += m_vDPos;

            // Wall snapping comes first, so when Alt is held a previous-floor stair within
            // tolerance overrides it.
            m_vCurPos = AbsorbPoint(m_vCurPos);

            // 如果按下alt则吸附上一层楼梯
            if (bAltBtnDown)
            {
                m_vCurPos = AbsorbPreFloorStair(m_vCurPos);
            }
             
            m_SelectedStairBase.SetvPos(m_vCurPos);

            // Every stair on the current floor is re-evaluated, not just the moved one, because
            // moving one stair can also make another overlap or stop overlapping.
            List<StairBase> stairSet = TSingleton<House>.Instance().GetCurrentFloor().GetStairBases();
            for (int i = 0; i < stairSet.Count; i++)
            {
                stairSet[i].IsValid = IsValidLogicobj(stairSet[i]);
            }
        }

        #endregion

        #region 内部工具函数

        /// <summary>
        /// 点吸附
        /// </summary>
        /// <param name="pos"></param>
        Vector2 AbsorbPoint(Vector2 pos)
        {
            // Corners are taken as four points with 0 and 2 on one diagonal; the midpoint of that
            // pair is used as the centre. The default rectangle is listed bottom-left, top-left,
            // top-right, bottom-right around pos.
            List<Vector2> Points = new List<Vector2>();
            if (m_SelectedStairBase != null)
            {
                Points = m_SelectedStairBase.StairBasePoints;
            }
            else
            {
                float fWidth = m_DefaultSize.x / 2;
                float fHeight = m_DefaultSize.y / 2;
                Vector2 v0 = new Vector2(-fWidth, fHeight);
                Vector2 v1 = new Vector2(-fWidth, -fHeight);
                Vector2 v2 = new Vector2(fWidth, -fHeight);
                Vector2 v3 = new Vector2(fWidth, fHeight);
                Vector2 p0 = pos + v1;
                Vector2 p1 = pos + v0;
                Vector2 p2 = pos + v3;
                Vector2 p3 = pos + v2;

                Points.Add(p0);
                Points.Add(p1);
                Points.Add(p2);
                Points.Add(p3);
            }

            List<Vector2> offsetPoints = new List<Vector2>();
            // Corner offsets relative to the centre, so they can be re-added to the candidate
            // position pos.
            offsetPoints.Add(Points[0] - ((Points[0] + Points[2]) * 0.5f));
            offsetPoints.Add(Points[1] - ((Points[0] + Points[2]) * 0.5f));
            offsetPoints.Add(Points[2] - ((Points[0] + Points[2]) * 0.5f));
            offsetPoints.Add(Points[3] - ((Points[0] + Points[2]) * 0.5f));

            // Outside every room on the current floor, the position is returned unsnapped.
            Room room = GetCurrentRoom(pos);
            if (room != null)
            {
                List<List<Vector2>> InnerConPoints = room.GetInnerContourPoints();
                Vector2 absorbPos = Vector2.zero;
                bool bAbsorb = false;
                bool bAbsorbY = false;
                int iSPointNum = 0;
                int iSPointY = 0;
                // X and Y are snapped independently, possibly to different vertices. For each
                // axis, only the first corner and vertex pair within tolerance counts, because of
                // its flag.
                for (var k = 0; k < InnerConPoints.Count; k++)
                {
                    var element = InnerConPoints[k];
                    for (int conNum = 0; conNum < element.Count; conNum++)
                    {
                        Vector2 AbsorbPoint = element[conNum];
                        for (int i = 0; i < offsetPoints.Count; i++)
                        {
                            if (!bAbsorb && IsAbsorbX(AbsorbPoint, offsetPoints[i] + pos,ref absorbPos))
                            {
                                bAbsorb = true;
                                iSPointNum = i;
                            }

                            if (!bAbsorbY && IsAbsorbY(AbsorbPoint, offsetPoints[i] + pos, ref absorbPos))
                            {
                                bAbsorbY = true;
                                iSPointY = i;
                            }
                        }
                    }
                }

                if (bAbsorb)
                {
                    // Index i±2 is the diagonally opposite corner; half their x-distance is the
                    // half-width.
                    int xIndex = iSPointNum + 2;
                    if (iSPointNum + 2 >= offsetPoints.Count)
                    {
                        xIndex = iSPointNum - 2;
                    }
                    // Example: default 3.5 x 0.9 at pos (0,0) with a vertex at x=1.8. Corner x
                    // 1.75 is within 0.06, so the snap target is 1.8 and the centre moves to
                    // 1.8-1.75=0.05, putting that edge on the vertex.
                    if (absorbPos.x - pos.x > 0)
                    {
                        pos.x = absorbPos.x - Mathf.Abs((offsetPoints[iSPointNum].x - offsetPoints[xIndex].x) * 0.5f);

                    }
                    else
                    {
                        pos.x = absorbPos.x + Mathf.Abs((offsetPoints[iSPointNum].x - offsetPoints[xIndex].x) * 0.5f);
                    }
                }

                if (bAbsorbY)
                {
                    // Same as the X case, using the half-height from the opposite corner's
                    // y-distance.
                    int yIndex = iSPointY + 2;
                    if (iSPointY + 2 >= offsetPoints.Count)
                    {
                        yIndex = iSPointY - 2;
                    }
                    if (absorbPos.y - pos.y > 0)
                    {
                        pos.y = absorbPos.y - Mathf.Abs((offsetPoints[iSPointY].y - offsetPoints[yIndex].y) * 0.5f);

                    }
                    else
                    {
                        pos.y = absorbPos.y + Mathf.Abs((offsetPoints[iSPointY].y - offsetPoints[yIndex].y) * 0.5f);
                    }
                }
            }
            return pos;
        }

        // 吸附上一层楼梯
        Vector2 AbsorbPreFloorStair(Vector2 vPos)
        {
            if (m_SelectedStairBase != null)
            {
                Floor curFloor = m_SelectedStairBase.GetOwner<Floor>();
                // With no previous floor there is nothing to align to.
                curFloor = TSingleton<House>.Instance().GetPreFloor(curFloor);
                if (curFloor == null)
                {
                    return vPos;
                }

                // 上一层的所有楼梯组
                List<StairBase> preFloorStair = curFloor.GetStairBases();

                // The loop does not stop at a hit. vPos is replaced on each match, so later stairs
                // are measured from the snapped position and the last match wins.
                for (int i = 0; i < preFloorStair.Count; i++)
                {
                    StairBase preStair = preFloorStair[i];
                    // 类型相同且在容差范围内进行吸附
                    if (preStair.GetStairType() == m_SelectedStairBase.GetStairType()
                        && (preStair.GetSize() == m_SelectedStairBase.GetSize())
                        && Vector2.Distance(preStair.Get2DPos(), vPos) <= m_fAbsorbTolerance)
                    {
                        vPos = preStair.Get2DPos();
                    }
                }
            }

            return vPos;
        }

        Room GetCurrentRoom(Vector2 vPos)
        {
            // Returns the first room whose floor polygon contains the point, in the floor's room
            // order, or null if no room contains it.
            List<Room> Rooms = TSingleton<House>.Instance().GetCurrentFloor().GetRooms();
            for (int i = 0; i < Rooms.Count; i++)
            {
                if (Rooms[i].FloorPolygon.PointTest(vPos))
                {
                    return Rooms[i];
                }
            }
            return null;
        }

        bool IsAbsorbPoint(Vector2 vAbsorbPoint, Vector2 vPoint)
        {
            // True when the two points are within m_fAbsorbTolerance as judged by
            // CGMath.IsZeroVector2.
            if (CGMath.IsZeroVector2(vPoint - vAbsorbPoint, m_fAbsorbTolerance))
            {
                vPoint = vAbsorbPoint;
                return true;
            }
            return false;
        }

        bool IsAbsorbX(Vector2 vAbsorbPoint, Vector2 vPoint, ref Vector2 pos)
        {
            // Writes only pos.x. This lets the caller collect an X target and a Y target from
            // different vertices in one vector.
            if (CGMath.IsZeroFloat(vPoint.x - vAbsorbPoint.x, m_fAbsorbTolerance))
            {
                pos.x = vAbsorbPoint.x;
                return true;
            }
            return false;
        }

        bool IsAbsorbY(Vector2 vAbsorbPoint, Vector2 vPoint, ref Vector2 pos)
        {
            // Writes only pos.y, mirroring IsAbsorbX.
            if (CGMath.IsZeroFloat(vPoint.y - vAbsorbPoint.y, m_fAbsorbTolerance))
            {
                pos.y = vAbsorbPoint.y;
                return true;
            }
            return false;
        }

        public void DeleteStairBase(StairBase stairBase)
        {
            // The selection is cleared first, so no later drag or update keeps using the removed
            // stair.
            if (stairBase == m_SelectedStairBase)
            {
                m_SelectedStairBase = null;
            }
            // Removal goes through the stair's owning floor, which need not be the current one.
            stairBase.GetOwner<Floor>().DeleteStairBase(stairBase);
        }

        public StairBase GetCurrentStairBase()
        {
            return m_SelectedStairBase;
        }

        StairBase NewStair(Floor floor, StairType type, Vector2 vSpawnPos)
        {
            StairBase stairBase = null;
            // Each listed type maps to its class. The new stair is positioned, added to the floor
            // and recorded as a create action before it is returned.
            switch (type)
            {
                case StairType.LinearStair://直线
                    stairBase = new LinearStair(floor);
                    break;
                case StairType.LTypeStair:// L型
                    stairBase = new LTypeStair(floor);
                    break;
                case StairType.UTypeStair:// U型
                    stairBase = new UTypeStair(floor);
                    break;
                case StairType.U3TypeStair:// 3U型
                    stairBase = new U3TypeStair(floor);
                    break;
                case StairType.SteleSpiStair:// 实心旋转
                    stairBase = new SteleSpiStair(floor);
                    break;
                case StairType.CavitySpiStair:// 空心旋转
                    stairBase = new CavitySpiStair(floor);
                    break;
            }
            stairBase.SetvPos(vSpawnPos);
            floor.AddStairBase(stairBase);
            StairCreateAction.DoAction(stairBase);
            return stairBase;
        }

        public bool OnCreateStairBase()
        {
            return m_OpeType == EStructure2DOperation.Add;
        }

        public bool OnSelectStairBase()
        {
            // Selected mode alone is not enough; a stair must also be held.
            return m_OpeType == EStructure2DOperation.Selected && m_SelectedStairBase != null;
        }

        public bool OnDragStairBase()
        {
            return m_OpeType == EStructure2DOperation.Move && m_SelectedStairBase != null;
        }

        public bool IsOperating()
        {
            // Selected mode without a drag does not count as operating.
            return OnCreateStairBase() || OnDragStairBase();
        }

        private bool IsValidLogicobj(LogicObject logObj)
        {
            // 验证楼梯xy投影是否重叠
            if (logObj != null)
            {
                // Tests only against stairs on the current floor and skips the object itself. Null
                // input returns true.
                List<StairBase> stairBases = TSingleton<House>.Instance().GetCurrentFloor().GetStairBases();

                Vector2 vStairPos = Vector2.zero;
                float halfWidth = 0;
                float halfHeight = 0;
                Vector2 tempStairSize = Vector2.zero;

                StairBase stairBase = logObj as StairBase;
                // An object that is not a stair is tested as a zero-size point at the origin.
                if (stairBase != null)
                {
                    Vector2 stairSize = stairBase.GetSize();

                    halfWidth = stairSize.x / 2f;
                    halfHeight = stairSize.y / 2f;

                    vStairPos = stairBase.Get2DPos();
                }

                for (int i = 0; i < stairBases.Count; i++)
                {
                    if (logObj != stairBases[i])
                    {
                        if (stairBases[i] != null)
                        {
                            StairBase tempStair = stairBases[i]; // 暂存被对比的楼梯
                            Vector2 tempStairPos = tempStair.Get2DPos(); // 获取坐标

                            tempStairSize = tempStair.GetSize(); // 获取楼梯大小

                            float tempHalfWidth = tempStairSize.x / 2f;
                            float tempHalfHeight = tempStairSize.y / 2f;

                            // Axis-aligned overlap: the object is invalid only when the centre
                            // gaps on both axes are strictly below the summed half-sizes. Two
                            // 3.5-wide stairs exactly 3.5 apart in x only touch and stay valid.
                            if (Mathf.Abs(vStairPos.x - tempStairPos.x) < (halfWidth + tempHalfWidth) &&
                                Mathf.Abs(vStairPos.y - tempStairPos.y) < (halfHeight + tempHalfHeight))
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }
        #endregion

        #region 预制模型相关

        // 绘制数据
        private void UpdateDrawDataOnCreateStairBase()
        {
            // Snaps the cursor before building the quad, so the preview shows where
            // EndCreateOperation will place the stair.
            m_vCurPos = AbsorbPoint(m_vCurPos);
            List<Vector2> newPoints = GetQuad2DSize(m_DefaultSize, 0);
            if (m_DrawData != null)
            {
                // The quad is reused after first creation, so only its vertices change from frame
                // to frame.
                m_DrawData.UpdateVertices(m_vCurPos, newPoints[0], newPoints[1], newPoints[2], newPoints[3]);
            }
            else
            {
                m_DrawData = new Quad2D(m_vCurPos, newPoints[0], newPoints[1], newPoints[2], newPoints[3]);
            }
        }

        Texture2D GetNormalImage()
        {
            // Caches the texture for the current type. A type outside the switch returns whatever
            // was cached last.
            switch (m_stairType)
            {
                case StairType.LinearStair: // 直线形状
                    m_NormalImage = DefaultProperty.NORMAL_LINEARSTAIR_TEXTURE;
                    break;
                case StairType.LTypeStair:
                    m_NormalImage = DefaultProperty.NORMAL_LSTYLESTAIR_TEXTURE;
                    break;
                case StairType.UTypeStair:
                    m_NormalImage = DefaultProperty.NORMAL_USTYLESTAIR_TEXTURE;
                    break;
                case StairType.U3TypeStair:
                    m_NormalImage = DefaultProperty.NORMAL_THREETURNSTAIR_TEXTURE;
                    break;
                case StairType.SteleSpiStair:
                    m_NormalImage = DefaultProperty.NORMAL_STELESPISTAIR_TEXTURE;
                    break;
                case StairType.CavitySpiStair:
                    m_NormalImage = DefaultProperty.NORMAL_CAVITYSPISTAIR_TEXTURE;
                    break;
            }

            return m_NormalImage;
        }

        Texture2D GetHoverImage()
        {
            switch (m_stairType)
            {
                case StairType.LinearStair:// 直线形状
                    m_HoverImage = DefaultProperty.HOVER_LINEARSTAIR_TEXTURE;
                    break;
                case StairType.LTypeStair:
                    m_HoverImage = DefaultProperty.HOVER_LSTYLESTAIR_TEXTURE;
                    break;
                case StairType.UTypeStair:
                    m_HoverImage = DefaultProperty.HOVER_USTYLESTAIR_TEXTURE;
                    break;
                case StairType.U3TypeStair:
                    m_HoverImage = DefaultProperty.HOVER_THREETURNSTAIR_TEXTURE;
                    break;
                case StairType.SteleSpiStair:
                    m_HoverImage = DefaultProperty.HOVER_STELESPISTAIR_TEXTURE;
                    break;
                case StairType.CavitySpiStair:
                    m_HoverImage = DefaultProperty.HOVER_CAVITYSPISTAIR_TEXTURE;
                    break;
            }
            return m_HoverImage;
        }

        Texture2D GetErrorImage()
        {
            switch (m_stairType)
            {
                case StairType.LinearStair:// 直线形状
                    m_ErrorImage = DefaultProperty.ERROR_LINEARSTAIR_TEXTURE;
                    break;
                case StairType.LTypeStair:
                    m_ErrorImage = DefaultProperty.ERROR_LSTYLESTAIR_TEXTURE;
                    break;
                case StairType.UTypeStair:
                    m_ErrorImage = DefaultProperty.ERROR_USTYLESTAIR_TEXTURE;
                    break;
                case StairType.U3TypeStair:
                    m_ErrorImage = DefaultProperty.ERROR_THREETURNSTAIR_TEXTURE;
                    break;
                case StairType.SteleSpiStair:
                    m_ErrorImage = DefaultProperty.ERROR_STELESPISTAIR_TEXTURE;
                    break;
                case StairType.CavitySpiStair:
                    m_ErrorImage = DefaultProperty.ERROR_CAVITYSPISTAIR_TEXTURE;
                    break;
            }
            return m_ErrorImage;
        }

        public List<Vector2> GetQuad2DSize(Vector2 vSize, float angle)
        {
            List<Vector2> result = new List<Vector2>();
            // Returns the bottom, top, left and right edge midpoints, scaled by size and rotated
            // about the origin. For example, (3.5,0.9) gives (0,-0.45), (0,0.45), (-1.75,0),
            // (1.75,0).
            Vector2 v0 = new Vector2(0, -0.5f);
            Vector2 v1 = new Vector2(0, 0.5f);
            Vector2 v2 = new Vector2(-0.5f, 0);
            Vector2 v3 = new Vector2(0.5f, 0);
            result.Add(v0 * vSize.y);
            result.Add(v1 * vSize.y);
            result.Add(v2 * vSize.x);
            result.Add(v3 * vSize.x);
            
            return CGMath.RotateVectors(result, Vector2.zero, angle);
        }

        public void DrawCreatingStairBase(Quad2D.DelTransform delMeterToScreen)
        {
            // Nothing is drawn before the first preview quad exists. Vertices are converted from
            // meters to screen through the given delegate.
            if (m_DrawData != null)
            {
                List<Vector2> vVertices = null;
                List<Vector2> vUVs = null;
                m_DrawData.GetRenderData(out vVertices, out vUVs, delMeterToScreen);

                // Each listed type draws the preview with its normal texture; a type outside the
                // switch draws nothing.
                switch (m_stairType)
                {
                    case StairType.LinearStair:// 直线形状
                        GLDraw.DrawQuad2D(vVertices, vUVs, GetNormalImage());
                       break;
                    case StairType.UTypeStair:
                        GLDraw.DrawQuad2D(vVertices, vUVs, GetNormalImage());
                        break;
                    case StairType.LTypeStair:
                        GLDraw.DrawQuad2D(vVertices, vUVs, GetNormalImage());
                        break;
                    case StairType.U3TypeStair:
                        GLDraw.DrawQuad2D(vVertices, vUVs, GetNormalImage());
                        break;
                    case StairType.SteleSpiStair:
                        GLDraw.DrawQuad2D(vVertices, vUVs, GetNormalImage());
                        break;
                    case StairType.CavitySpiStair:
                        GLDraw.DrawQuad2D(vVertices, vUVs, GetNormalImage());
                        break;
                }
            }
        }

        #endregion
    }
}
