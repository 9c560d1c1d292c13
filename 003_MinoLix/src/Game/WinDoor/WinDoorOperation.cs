/*
 * Runs one interactive session at a time for placing, copying, moving or resizing doors, windows,
 * wall holes and rails on walls. A Begin method fills the shared session fields, and Update is
 * then fed pointer positions, which it snaps to a wall, clamps and validates. EndOperation then
 * commits the result as a new or updated item, or discards it, and clears the session either way.
 * Other members spawn items from drag info, copy items to another floor by segment ID, and swap a
 * door or window for another type of the same real size. They also remove or re-add items for undo
 * and classify single doors.
 */
using MinoLix;
using MinoLix.CPPOPERATIONLAYER;
using MinoLix.Game.HouseManager;
using MinoLix.HSAction;
using System.Collections.Generic;
using UnityEngine;
using MinoLix.DatabaseTableObj;
using MinoLix.Core;
using MinoLix.UIMgr;
using MinoLix.Draw2D;
using MinoLix.Core.IO;

namespace MinoLix.Game.WinDoor
{
    ///<summary>
    /// 门窗操作类
    ///</summary>
    public class WinDoorOperation : TSingleton<WinDoorOperation>
    {
        /// <summary>
        /// Largest distance, in the units of the pointer position, at which TestProjection snaps
        /// the pointer onto a wall or arc piece; a pointer farther away leaves the item unattached.
        /// </summary>
        const float TOLERENCE = 0.8f;
        /// <summary>
        /// Set by every Begin method and cleared by EndOperation; the session fields below only
        /// mean something while it is true.
        /// </summary>
        bool m_bInOperation = false;
        // 工作层
        Floor m_Floor;
        // 拖拽层
        Drag2DInfo m_DragInfo;
        // 拖拽的对象
        Draggable2DItem m_DragInstance = null;
        // 拖拽的点,DragEnd/DraggStart
        DraggalbeItemCorner m_DragPoint = null;
        // 如果是点拖拽，则表示不动的那个点
        DraggalbeItemCorner m_FixedPoint = null;
        // 备份老的线段数据
        CppSegment m_OrignalSegment = null;
        // 拖拽距离差
        Vector2 m_vDragPosDelta = Vector2.zero;
        // 缩放备份
        Vector3 m_vOrignalScale = Vector3.zero;
        // 存放替换材质信息
        Dictionary<int, Spawn3DMaterialInfo> m_windoorChangeMaterialInfo = null;

        //门窗的resource
        Resource m_Resource = null;

        // 新创建的
        Draggable2DItem m_NewDraggable2DItem = null;
        // 是否进行操作
        public bool IsOperating() { return m_bInOperation; }
        // 获取拖拽信息
        public Drag2DInfo GetDragInfo()
        {
            return m_DragInfo;
        }

        // 开始拖拽新的ITEM
        public void BeginAddDraggableItem(DragType eType, Floor floor)
        {
            // Starts a fresh placement with no existing item and a blank drag info of the given
            // type, so Update uses InitSegment and EndOperation spawns a new item.
            m_DragInstance = null;
            m_DragInfo = new Drag2DInfo(eType);
            m_bInOperation = true;
            m_Floor = floor;
        }

        //开始复制可拖拽ITEM
        public void BeginCopyDraggableItem(Drag2DInfo copy, Floor floor)
        {
            // The copied info is detached from its wall, so Update must snap the copy onto a wall
            // before EndOperation will spawn it.
            m_DragInstance = null;
            m_DragPoint = null;
            m_DragInfo = new Drag2DInfo(copy, false);
            m_DragInfo.AttachedSeg = null;
            m_bInOperation = true;
            m_Floor = floor;
        }

        //开始复制窗门及其内容
        public void BeginCopyWindoor(WinDoorBase windoorBase)
        {
            // Besides the geometry, this keeps a copy of the source's replacement materials and a
            // deep copy of its resource; EndOperation hands both to the new door or window and
            // then clears them.
            Drag2DInfo sourcInfo = windoorBase != null ? windoorBase.GetDragInfo() : null;
            Floor floor = windoorBase.GetOwner<Wall>().GetOwner<Floor>();

            m_DragInstance = null;
            m_DragPoint = null;
            m_DragInfo = new Drag2DInfo(sourcInfo, false);
            m_DragInfo.AttachedSeg = null;
            m_bInOperation = true;
            m_Floor = floor;

            m_windoorChangeMaterialInfo = windoorBase.GetDictChangeMaterialInfosCopy();
            if (windoorBase.Resource != null)
            {
                m_Resource = windoorBase.Resource.DeepCopy() as Resource;
            }
        }

        // 开始拖拽已经存在的ITEM
        public void BeginDragDraggableItem(Draggable2DItem draggableItem, Vector2 vStartPos)
        {
            // Moves an existing item. The original scale and segment are saved so that Update can
            // tell when the item leaves its first wall or returns to it.
            m_DragInstance = draggableItem;
            m_DragInfo = m_DragInstance.GetDragInfo();
            m_vOrignalScale = m_DragInfo.GetScale();
            m_OrignalSegment = m_DragInfo.AttachedSeg;
            m_bInOperation = true;
            m_Floor = (m_DragInstance as LogicObject).GetOwner<Wall>().GetOwner<Floor>();
            m_DragPoint = null;

            //计算拖拽点和实际起始点的差值
            Vector2 vAdjustPos = vStartPos;
            // The grab offset keeps the item from jumping to the pointer. With the item drawn at
            // (5,0) and the pointer projected to (5.3,0), the delta is (-0.3,0), so a later
            // pointer at (6.3,0) places the item at (6,0). On an arc, the projection also rewrites
            // the info's start point.
            TestProjection(m_DragInfo.AttachedSeg, ref vAdjustPos, ref m_DragInfo.m_StartPoint);
            m_vDragPosDelta = m_DragInfo.GetDrawPosition() - vAdjustPos;

            //清空编辑层刷
            Draggable2DItemDragAction.Begin(m_DragInstance);
        }

        // 开始拖动角点进行缩放
        public void BeginDragItemPoint(Draggable2DItem windoor, DraggalbeItemCorner point)
        {

            m_DragInstance = windoor;
            m_DragInfo = m_DragInstance.GetDragInfo();
            m_bInOperation = true;
            m_Floor = windoor.GetOwner<Wall>().GetOwner<Floor>();

            m_DragPoint = point;
            // The corner that is not dragged stays put and anchors the projection, direction and
            // length checks in TestScaleDragItem.
            m_FixedPoint = m_DragInfo.DragStart == point ? m_DragInfo.DragEnd : m_DragInfo.DragStart;

            // Opens the drag action that EndOperation closes with Draggable2DItemDragAction.End
            // after the changes are applied.
            Draggable2DItemDragAction.Begin(m_DragInstance);
        }

        // 正在拖动中
        public bool IsDragginItem()
        {
            // Moving and resizing are told apart by m_DragPoint: a whole-item drag has an instance
            // but no corner.
            return (m_DragInstance != null && m_DragPoint == null);
        }

        // 正在缩放中
        public bool IsScalingItem()
        {
            return (m_DragPoint != null);
        }

        // 操作完成
        public void EndOperation(bool bDispose)
        {
            // Cleared first, so GetNewDragItem reports an item only for the commit made by this
            // call.
            m_NewDraggable2DItem = null;
            // Passing true discards the session; passing false commits it only when the drag info
            // is valid. The fields are cleared at the end in both cases.
            if (!bDispose)
            {
                if (m_DragInfo.IsValid())
                {
                    //更新信息
                    if (m_DragInstance == null)
                    {
                        // 添加新的进去
                        if (m_DragInfo.AttachedSeg != null)
                        {
                            Draggable2DItem newItem = null;
                            // Relies on enum order: every DragType below WallHole is treated as a
                            // door or window and gets the copied resource, the materials and the
                            // door-type check.
                            if (m_DragInfo.m_eType < DragType.WallHole)
                            {
                                newItem = CreateNewWinDoor(m_Floor, m_DragInfo);

                                WinDoorBase windoorBase = newItem as WinDoorBase;
                                if (windoorBase != null)
                                {
                                    //复制ReplacWin也就是复制与其他窗户替换关系
                                    if (m_Resource != null)
                                    {
                                        windoorBase.Resource = m_Resource.DeepCopy() as Resource;
                                    }
                                    //复制新的窗户并且替换窗户材质信息
                                    if (m_windoorChangeMaterialInfo != null)
                                    {
                                        windoorBase.SetDictChangeMaterialInfos(m_windoorChangeMaterialInfo);
                                    }

                                    //开门还是内门重新判定下
                                    TSingleton<WinDoorOperation>.Instance().UpdateSingleDoorType(windoorBase);
                                }
                            }
                            else if (m_DragInfo.m_eType == DragType.WallHole)
                            {
                                newItem = CreateNewWinDoor(m_Floor, m_DragInfo);
                            }
                            else if (m_DragInfo.m_eType == DragType.Rail)
                            {
                                newItem = CreateNewWinDoor(m_Floor, m_DragInfo);
                            }

                            // CreateNewWinDoor returns null when the segment has no wall or the
                            // type has no spawn case, and in that case no create action is
                            // recorded.
                            if (newItem != null)
                            {
                                Draggable2DItemCreateAction.DoAction(newItem);
                                m_NewDraggable2DItem = newItem;
                                m_DragInfo.UpdateDrawData();
                            }
                        }
                    }
                    else
                    {
                        // 更新拖拽的法线
                        if (m_DragInfo.GetAttachSeg() != null)
                        {
                            m_DragInfo.UpdateNormal();
                        }
                        // Whole-item moves rebuild validity and draw data here; a corner resize
                        // has already moved its point in TestScaleDragItem.
                        if (m_DragPoint == null)
                        {
                            m_DragInfo.ResetValid();
                            m_DragInfo.UpdateDrawData();
                        }
                        m_DragInstance.UpdateWithDragInfo();
                        Draggable2DItemDragAction.End();
                    }
                    // Any committed add or update marks the house as changed.
                    TSingleton<House>.Instance().MarkDirty(true);

                }
            }
            // The reset runs even after a discard, so the next Begin starts with no copy data and
            // no dragged corner.
            m_bInOperation = false;
            m_DragInfo = null;
            m_DragInstance = null;
            m_DragPoint = null;
            m_FixedPoint = null;
            m_OrignalSegment = null;
            m_windoorChangeMaterialInfo = null;
            m_Resource = null;
        }

        // 获取新创建的拖拽物体
        public Draggable2DItem GetNewDragItem()
        {
            return m_NewDraggable2DItem;
        }

        // 通过信息创建绘制物体
        public Draggable2DItem CreateNewWinDoor(Floor floor, Drag2DInfo info)
        {
            // Items are spawned under the wall that owns the attached segment; if there is no such
            // wall, nothing is created and null is returned.
            LogicObject target = floor.GetWall(info.AttachedSeg);
            if (target == null)
            {
                return null;
            }

            return CreateNewWinDoor(target, info);
        }
        /// <summary>
        /// Spawns the concrete type for info.m_eType at the info's size and position, with identity
        /// rotation and unit spawn scale; a type without a case yields null.
        /// </summary>
        Draggable2DItem CreateNewWinDoor(LogicObject owner, Drag2DInfo info)
        {
            Vector3 vScale = info.m_vSize;
            Vector3 vPos = info.m_vPos.Vector2ToVector3();
            Quaternion vRot = Quaternion.identity;
            Vector3 vSpawnScale = Vector3.one;
            Draggable2DItem draggableItem = null;
            if (info.m_eType == DragType.WallHole)
            {
                // Wall holes load no prefab and use the Floor place type; their convex flag is
                // copied from the info.
                WallHole wallhole = Spawn3D.Spawn<WallHole>(owner, "", vScale, vPos, vRot, vSpawnScale, info, PlaceType.Floor);
                wallhole.SetConvex(info.m_bConvex);
                draggableItem = wallhole;
            }
            else
            {
                // Every other type loads its prefab from the info's resource path, resolved
                // through PathHelper.GetStreamAssetPath.
                string prefabFile = PathHelper.GetStreamAssetPath(info.m_strResPath);
                switch (info.m_eType)
                {
                    case DragType.SingleDoor:
                        draggableItem = Spawn3D.Spawn<SingleDoor>(owner, prefabFile, vScale, vPos, vRot, vSpawnScale, info, PlaceType.DoorAndWindow);
                        break;
                    case DragType.DoubleDoor:
                        draggableItem = Spawn3D.Spawn<DoubleDoor>(owner, prefabFile, vScale, vPos, vRot, vSpawnScale, info, PlaceType.DoorAndWindow);
                        break;
                    case DragType.MoveableDoor:
                        draggableItem = Spawn3D.Spawn<MoveableDoor>(owner, prefabFile, vScale, vPos, vRot, vSpawnScale, info, PlaceType.DoorAndWindow);
                        break;
                    case DragType.NormalWindow:
                        draggableItem = Spawn3D.Spawn<NormalWindow>(owner, prefabFile, vScale, vPos, vRot, vSpawnScale, info, PlaceType.DoorAndWindow);
                        break;
                    case DragType.BayWindow:
                        draggableItem = Spawn3D.Spawn<BayWindow>(owner, prefabFile, vScale, vPos, vRot, vSpawnScale, info, PlaceType.DoorAndWindow);
                        break;
                    case DragType.FrenchWindow:
                        draggableItem = Spawn3D.Spawn<FrenchWindow>(owner, prefabFile, vScale, vPos, vRot, vSpawnScale, info, PlaceType.DoorAndWindow);
                        break;
                    case DragType.Rail:
                        {
                            Rail rail = Spawn3D.Spawn<Rail>(owner, prefabFile, vScale, vPos, vRot, vSpawnScale, info, PlaceType.HandRail);
                            float upWallHeight = info.m_upWallHeight;
                            // A height of zero or less is not applied to the rail.
                            if (upWallHeight > 0f)
                            {
                                rail.SetUpWallHeight(upWallHeight);
                            }
                            draggableItem = rail;
                            break;
                        }
                }
            }
            return draggableItem;
        }


        // 拷贝楼层
        public void CopyFloorWinDoorToNewFloor(Floor srcFloor, Floor destFloor)
        {
            // Each source door, window and rail is recreated only when the destination floor has a
            // segment with the same ID, and the copy is attached to that segment at the source
            // position. Wall holes are not part of this copy.
            CppOperationLayer opLayer = destFloor.OpLayer;
            CppSegment[] segs = opLayer.GetSegments();

            List<Draggable2DItem> objs = new List<Draggable2DItem>();
            objs.AddRange(srcFloor.GetWinDoors(null));
            objs.AddRange(srcFloor.GetRails(null));
            for (int i = 0; i < objs.Count; i++)
            {
                Drag2DInfo info = objs[i].GetDragInfo();
                CppSegment srcSeg = info.GetAttachSeg();

                //如果重复就不添加了，此功能用于复制其他楼层的数据到本楼层
                CppSegment destSeg = destFloor.OpLayer.GetSegmentByID(srcSeg.GetID());
                if (destSeg != null)
                {
                    Drag2DInfo newInfo = new Drag2DInfo(info, false);
                    newInfo.AttachSegmentPure(destSeg, info.GetvPos());
                    CreateNewWinDoor(destFloor, newInfo);
                }
            }
        }

        // 测试投影
        protected bool TestProjection(CppSegment seg, ref Vector2 vMeterPos, ref Vector2 startPoint)
        {
            //获取线段数据
            CppOperationLayer opLayer = House.Instance().GetCurrentFloor().OpLayer;
            // Snaps vMeterPos onto seg when the pointer is close enough and returns true; on
            // failure both refs keep their values. Segment endpoints come from the current floor's
            // layer, not from m_Floor.
            Vector2 vSegmentStart = opLayer.GetSegmentStartPoint(seg);
            Vector2 vSegmentEnd = opLayer.GetSegmentEndPoint(seg);

            //直线检测
            Vector2 vProjectPoints = Vector2.zero;
            if (!(seg is CppCircleCurve))
            {
                // A hit is accepted only when the test returns 1 and the projected point lies
                // within TOLERENCE. For example, a pointer 0.5 off a straight wall snaps onto it,
                // while one 1.0 off does not.
                int n = CGMath.ProjectPointSegmentTest(vSegmentStart, vSegmentEnd, vMeterPos, ref vProjectPoints, 0.001f);
                if (n == 1 && Vector2.Distance(vProjectPoints, vMeterPos) < TOLERENCE)
                {
                    vMeterPos = vProjectPoints;
                    return true;
                }
            }
            else
            {
                // An arc is tested as its polyline: the first piece that is close enough wins, and
                // that piece's first point is written to startPoint.
                List<Vector2> points = seg.GetPoints();
                Vector2 vCenter = opLayer.GetCircleCurveCenterPoint(seg as CppCircleCurve);
                for (int i = 0; i < points.Count - 1; ++i)
                {
                    int next = i + 1;
                    int n = CGMath.ProjectPointSegmentTest(points[i], points[next], vMeterPos, ref vProjectPoints, 0.001f);
                    if (n == 1 && Vector2.Distance(vProjectPoints, vMeterPos) < TOLERENCE)
                    {
                        startPoint = points[i];
                        vMeterPos = vProjectPoints;
                        return true;
                    }
                }
                return false;
            }

            return false;
        }

        // 调整坐标
        protected Vector2 AdjustPoint(float fHalfWidth, Vector2 vMeterPos, out CppSegment seg, ref Vector2 startPoint)
        {
            // Tries the currently attached segment first, so a drag stays on its wall while the
            // pointer remains near it. Only then are the floor's other walls scanned in order, and
            // the first one that projects is taken. With no hit, seg stays null and the position
            // is returned unchanged.
            seg = null;

            CppSegment orignalSeg = null;
            if (m_DragInfo.AttachedSeg != null)
            {
                orignalSeg = m_DragInfo.AttachedSeg;
                if (TestProjection(m_DragInfo.AttachedSeg, ref vMeterPos, ref startPoint))
                {
                    seg = m_DragInfo.AttachedSeg;
                    return vMeterPos;
                }
            }

            List<Wall> walls = m_Floor.GetWalls();
            for (int i = 0; i < walls.Count; ++i)
            {
                // The attached segment was already tried above, so it is skipped here.
                if (walls[i].Segment != orignalSeg)
                {
                    if (TestProjection(walls[i].Segment, ref vMeterPos, ref startPoint))
                    {
                        seg = walls[i].Segment;
                        break;
                    }
                } 
            }

            return vMeterPos;
        }

        // 更新信息
        public void Update(Vector2 vMeterPos)
        {
            // 如果是缩放
            if (m_DragPoint != null)
            {
                // A corner drag resizes instead of moving, and TestScaleDragItem handles the
                // pointer entirely.
                TestScaleDragItem(vMeterPos);
                return;
            }

            // 投影坐标
            CppSegment seg = null;
            // Snapping may also rewrite the drag info's start point when the wall is an arc.
            vMeterPos = AdjustPoint(m_DragInfo.GetWidth() * 0.5f, vMeterPos, out seg, ref m_DragInfo.m_StartPoint);
            bool isCircleCurve = seg != null ? seg is CppCircleCurve : false;

            // 调整投影坐标
            Vector2 trueMeterPos = m_DragInstance != null && !isCircleCurve ? vMeterPos + m_vDragPosDelta : vMeterPos;
            if (!isCircleCurve && seg != null)
            {
                //这里是控制门窗拖拽时候，已经在没有线段的位置的情况不会消失
                CppOperationLayer opLayer = House.Instance().GetCurrentFloor().OpLayer;
                Vector2 vSeg1 = opLayer.GetSegmentStartPoint(seg);
                Vector2 vSeg2 = opLayer.GetSegmentEndPoint(seg);
                // The clamp margin is half the real width, made positive so that mirrored items
                // behave the same: size.x 0.9 with scale.x -1 gives 0.45.
                float relevantLength = Mathf.Abs(m_DragInfo.GetSize().x * m_DragInfo.GetScale().x * 0.5f);
                CGMath.ClampPointOnSegment(vSeg1, vSeg2, relevantLength, ref trueMeterPos);
                // The delta is re-derived from the clamped point, so the clamp carries over into
                // the next Update.
                m_vDragPosDelta = trueMeterPos - vMeterPos;
            }
            // Moving off the first wall drops mirroring by making the x and z scale positive.
            // Returning to the first wall from another one restores the scale saved at drag start.
            if(m_DragInstance is WinDoorBase && seg!=m_OrignalSegment)
            {
                Vector3 scale = m_DragInfo.GetScale();
                (m_DragInstance as WinDoorBase).SetScale(new Vector3(Mathf.Abs(scale.x), scale.y, Mathf.Abs(scale.z)));
            }else if(m_DragInstance is WinDoorBase && seg != m_DragInfo.AttachedSeg)
            {
                (m_DragInstance as WinDoorBase).SetScale(m_vOrignalScale);
            }
            // 检测是否可以设置
            if (seg != null)
            {
                // If TestCanMove rejects this wall and point, SetInvalidData records them and the
                // grab offset is dropped, so the next frame starts from the raw pointer.
                if (!m_DragInfo.TestCanMove(m_Floor.GetWall(seg), trueMeterPos))
                {
                    m_DragInfo.SetInvalidData(seg, trueMeterPos);
                    m_vDragPosDelta = Vector2.zero;
                    return;
                }
            }
            else if (m_DragInstance != null)
            {
                // An existing item pulled off every wall is treated the same way; a new item with
                // no wall still reaches InitSegment below with a null segment.
                m_DragInfo.SetInvalidData(seg, trueMeterPos);
                m_vDragPosDelta = Vector2.zero;
                return;
            }

            //在线段上了
            if (m_DragInstance != null)
            {
                // Existing items are re-attached to the wall they are now on, while a new item has
                // its segment set up from scratch.
                m_DragInfo.AttachSegment(m_Floor.OpLayer, seg, trueMeterPos);
            }
            else
            {
                m_DragInfo.InitSegment(m_Floor.OpLayer, seg, trueMeterPos);
            }
        }

        //删除窗户实例并隐藏绘制层的辅助点
        public void DeleteDragItemAndHideEditView(Draggable2DItem draggableItem)
        {
            // Items that no longer report an owning wall are left alone, and in that case the
            // view's selection is not touched.
            LogicObject owner = (draggableItem as LogicObject).GetOwner<Wall>();
            if (owner != null)
            {
                if (draggableItem is WinDoorBase)
                {
                    owner.GetOwner<Floor>().RemoveWinDoor(draggableItem as WinDoorBase);
                }
                else if (draggableItem is WallHole)
                {
                    owner.GetOwner<Floor>().RemoveWallHole(draggableItem as WallHole);
                }
                else if (draggableItem is Rail)
                {
                    owner.GetOwner<Floor>().RemoveRail(draggableItem as Rail);
                }
                //让绘制层将选择对象的辅助点隐藏不再显示
                TSingleton<UIController>.Instance().GetView<Draw2DView>().ClearSelectState();
            }
        }

        //删除拖拽物体
        public void DeleteDragItem(Draggable2DItem draggableItem)
        {
            // Removes the item the same way as DeleteDragItemAndHideEditView but leaves the 2D
            // view's selection state untouched.
            LogicObject owner = (draggableItem as LogicObject).GetOwner<Wall>();
            if (owner != null)
            {
                if (draggableItem is WinDoorBase)
                {
                    owner.GetOwner<Floor>().RemoveWinDoor(draggableItem as WinDoorBase);
                    return;
                }
                else if (draggableItem is WallHole)
                {
                    owner.GetOwner<Floor>().RemoveWallHole(draggableItem as WallHole);
                    return;
                }
                else if (draggableItem is Rail)
                {
                    owner.GetOwner<Floor>().RemoveRail(draggableItem as Rail);
                    return;
                }
            }
        }

        //添加拖拽物体，主要用于撤销删除物体操作
        public void AddDragItem(Draggable2DItem draggableItem)
        {
            // The item must still report the wall it was removed from; that wall's floor takes it
            // back into the list for its kind.
            Wall owner = (draggableItem as LogicObject).GetOwner<Wall>();
            if (owner != null)
            {
                if (draggableItem is WinDoorBase)
                {
                    owner.GetOwner<Floor>().AddWinDoor(draggableItem as WinDoorBase);
                    return;
                }
                else if (draggableItem is WallHole)
                {
                    owner.GetOwner<Floor>().AddWallHole(draggableItem as WallHole);
                    return;
                }
                else if (draggableItem is Rail)
                {
                    owner.GetOwner<Floor>().AddRail(draggableItem as Rail);
                    return;
                }
            }
        }

        // 测试缩放拖拽物体
        private void TestScaleDragItem(Vector2 vPos)
        {
            //计算新的修改的坐标点
            vPos = CGMath.ProjectPointToLine(m_DragPoint.Point, m_FixedPoint - m_DragPoint, vPos);

            // 判断方向是否反向
            Vector2 vOri0 = (m_DragPoint - m_FixedPoint).normalized;
            // The pointer has been projected onto the line through both corners. A dot product
            // below 0.001 means the new point is at the fixed corner, past it, or nearly
            // perpendicular, so the resize is ignored.
            Vector2 vOri1 = (vPos - m_FixedPoint.Point).normalized;
            if (Vector2.Dot(vOri0, vOri1) < 0.001f)
            {
                return;
            }

            // 判断长度是否太短
            float fMinWidth = 0f;
            // Rails and doors/windows each have their own minimum width, lowered by 0.001 so that
            // a width exactly at the minimum passes.
            if (m_DragInfo.m_eType == DragType.Rail)
            {
                fMinWidth = DefaultProperty.MIN_RAIL_WIDTH - 0.001f;
            }
            else
            {
                fMinWidth = DefaultProperty.MIN_WINDOOR_WIDTH - 0.001f;
            }
            if (Vector2.Distance(m_FixedPoint.Point, vPos) < fMinWidth)
            {
                return;
            }

            //如果拖拽的时间窗户，看看是否和其他窗户相交
            List<WinDoorBase> windoors = m_Floor.GetWinDoors((m_DragInstance as LogicObject).GetOwner<Wall>());
            List<WallHole> holes = m_Floor.GetWallHoles((m_DragInstance as LogicObject).GetOwner<Wall>());
            List<Rail> rails = m_Floor.GetRails((m_DragInstance as LogicObject).GetOwner<Wall>());
            // All three lists come from the same wall; the dragged item is taken out of its own
            // list so it is not tested against itself.
            if (m_DragInstance is WinDoorBase)
            {
                windoors.Remove(m_DragInstance as WinDoorBase);
            }
            else if (m_DragInstance is WallHole)
            {
                holes.Remove(m_DragInstance as WallHole);
            }
            else if (m_DragInstance is Rail)
            {
                rails.Remove(m_DragInstance as Rail);
            }
            // A single conflict with another door, window, hole or rail on this wall cancels the
            // whole resize.
            for (int i = 0; i < windoors.Count; i++)
            {
                Drag2DInfo dragInfo = windoors[i].GetDragInfo();
                Vector2 tempStart = dragInfo.DragStart.Point;
                Vector2 tempEnd = dragInfo.DragEnd.Point;
                if (!TestDragPoint(tempStart, tempEnd, vPos))
                {
                    return;
                }
            }
            for (int i = 0; i < holes.Count; i++)
            {
                Drag2DInfo dragInfo = holes[i].GetDragInfo();
                Vector2 tempStart = dragInfo.DragStart.Point;
                Vector2 tempEnd = dragInfo.DragEnd.Point;
                if (!TestDragPoint(tempStart, tempEnd, vPos))
                {
                    return;
                }
            }
            for (int i = 0; i < rails.Count; i++)
            {
                Drag2DInfo dragInfo = rails[i].GetDragInfo();
                Vector2 tempStart = dragInfo.DragStart.Point;
                Vector2 tempEnd = dragInfo.DragEnd.Point;
                if (!TestDragPoint(tempStart, tempEnd, vPos))
                {
                    return;
                }
            }

            // 判断长度是否超出范围
            Vector2 wallStart = m_Floor.OpLayer.GetSegmentStartPoint(m_DragInfo.AttachedSeg);
            // A wall endpoint lying between the fixed corner and the new point would mean the item
            // reaches past the wall, so that resize is refused.
            if (CGMath.IsPointOnSegment(m_FixedPoint.Point, vPos, wallStart, 0.001f))
            {
                return;
            }
            Vector2 wallEnd = m_Floor.OpLayer.GetSegmentEndPoint(m_DragInfo.AttachedSeg);
            if (CGMath.IsPointOnSegment(m_FixedPoint.Point, vPos, wallEnd, 0.001f))
            {
                return;
            }
            // The maximum width gets the same 0.001 slack as the minimum.
            if (Vector2.Distance(m_FixedPoint.Point, vPos) > DefaultProperty.MAX_WINDOOR_WIDTH + 0.001f)
            {
                return;
            }

            // The corner moves only after every check has passed; otherwise it keeps its previous
            // position.
            m_DragPoint.Point = vPos;
            m_DragInfo.UpdatePoint();

        }

        // 测试两个点拖动相互是否相交,相交表示当前情况不允许拖拽
        bool TestDragPoint(Vector2 vStart, Vector2 vEnd, Vector2 vPos)
        {
            //先判断那个点离定点远，远的那个作为参照
            float fLength0 = Vector2.Distance(vStart, m_FixedPoint.Point);
            // Checks one other item's span against the proposed corner, where true means no
            // conflict. The span's end nearer the fixed corner is the reference, and the farther
            // end sets the direction.
            float fLength1 = Vector2.Distance(vEnd, m_FixedPoint.Point);
            Vector2 vRefrence = Vector2.zero;
            Vector2 vTarget = Vector2.zero;
            if (fLength0 < fLength1)
            {
                vRefrence = vStart;
                vTarget = vEnd;
            }
            else
            {
                vRefrence = vEnd;
                vTarget = vStart;
            }

            // 方向归一化
            Vector2 vRefrenceFix = (vTarget - vRefrence).normalized;
            // A conflict is a point collinear with the span on the target side of the reference
            // end. With reference (2,0), target (3,0) and vPos (2.5,0), both directions are (1,0),
            // the ratio is 1 and false is returned; vPos (1,0) gives -1 and returns true. A point
            // off the line also returns false.
            Vector2 vFix = (vPos - vRefrence).normalized;

            // 是否在同一个方向上
            if (CGMath.IsZeroFloat(CGMath.VectorCross(vRefrenceFix, vFix), 0.001f))
            {
                // 过滤掉不同方向
                float fScale = 0f;

                //区分x和y是否都为0，为0那么方向一样
                if (CGMath.IsZeroFloat(vFix.x))
                {
                    // When x of the pointer direction is near zero, the ratio uses y instead,
                    // avoiding a division by that near-zero x.
                    fScale = vRefrenceFix.y / vFix.y;
                }
                else
                {
                    fScale = vRefrenceFix.x / vFix.x;
                }
                if (fScale > 0)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        //获得和旧的窗户物体具体属性一样的新窗户物体
        public WinDoorBase GetNewWinDoorByChangeType(WinDoorBase winDoorBase, DragType eNewType)
        {
            // Builds a door or window of another type from the old item's 3D data with the same
            // real size. WallHole, Rail and other types without a case give null.
            WinDoorBase newWinDoor = null;

            Drag2DInfo info = winDoorBase.GetDragInfo();
            CppOperationLayer opLayer = (winDoorBase.GetTopOwner() as Floor).OpLayer;
            Drag2DInfo newInfo = new Drag2DInfo(eNewType);
            newInfo.Copy3DData(opLayer, info);

            LogicObject owner = winDoorBase.GetOwner<Wall>();
            newInfo.m_eType = eNewType;

            Vector3 tempScale = newInfo.GetScale();
            Vector3 tempSize = newInfo.GetSize();
            // Real size is scale times size on each axis. Each case spawns at the new type's
            // default size with scale = real / default; for example, a real width of 1.2 over a
            // default width of 0.8 gives scale 1.5, so the real width stays 1.2.
            Vector3 tempRealSize = new Vector3(tempScale.x * tempSize.x, tempScale.y * tempSize.y, tempScale.z * tempSize.z);

            string prefabFile = MinoLix.Core.IO.PathHelper.GetStreamAssetPath(newInfo.m_strResPath);

            switch (eNewType)
            {
                case DragType.SingleDoor:
                    Vector3 singleDoorScale = CalculateScale(tempRealSize, DefaultProperty.SINGLE_DOOR_SIZE);
                    newWinDoor = TSingleton<SpawnManager>.Instance().Spawn<SingleDoor>(owner, prefabFile, DefaultProperty.SINGLE_DOOR_SIZE, newInfo.m_vPos, Quaternion.identity, singleDoorScale, newInfo, PlaceType.DoorAndWindow);
                    break;
                case DragType.DoubleDoor:
                    Vector3 doubleDoorScale = CalculateScale(tempRealSize, DefaultProperty.DOUBLE_DOOR_SIZE);
                    newWinDoor = TSingleton<SpawnManager>.Instance().Spawn<DoubleDoor>(owner, prefabFile, DefaultProperty.DOUBLE_DOOR_SIZE, newInfo.m_vPos, Quaternion.identity, doubleDoorScale, newInfo, PlaceType.DoorAndWindow);
                    break;
                case DragType.MoveableDoor:
                    // MoveableDoor has its scale computed against MOVE_DOOR_SIZE0, the size it
                    // spawns with, so the resulting real size matches the old one.
                    Vector3 moveableDoorScale = CalculateScale(tempRealSize, DefaultProperty.MOVE_DOOR_SIZE0);
                    newWinDoor = TSingleton<SpawnManager>.Instance().Spawn<MoveableDoor>(owner, prefabFile, DefaultProperty.MOVE_DOOR_SIZE0, newInfo.m_vPos, Quaternion.identity, moveableDoorScale, newInfo, PlaceType.DoorAndWindow);
                    break;
                case DragType.NormalWindow:
                    Vector3 normalWindowScale = CalculateScale(tempRealSize, DefaultProperty.WINDOW_SIZE);
                    newWinDoor = TSingleton<SpawnManager>.Instance().Spawn<NormalWindow>(owner, prefabFile, DefaultProperty.WINDOW_SIZE, newInfo.m_vPos, Quaternion.identity, normalWindowScale, newInfo, PlaceType.DoorAndWindow);
                    break;
                case DragType.FrenchWindow:
                    Vector3 frenchWindowNameScale = CalculateScale(tempRealSize, DefaultProperty.FRENCH_WINDOW_SIZE);
                    newWinDoor = TSingleton<SpawnManager>.Instance().Spawn<FrenchWindow>(owner, prefabFile, DefaultProperty.FRENCH_WINDOW_SIZE, newInfo.m_vPos, Quaternion.identity, frenchWindowNameScale, newInfo, PlaceType.DoorAndWindow);
                    break;
                case DragType.BayWindow:
                    Vector3 bayWindowScale = CalculateScale(tempRealSize, DefaultProperty.BAY_WINDOW_SIZE0);
                    newWinDoor = TSingleton<SpawnManager>.Instance().Spawn<BayWindow>(owner, prefabFile, DefaultProperty.BAY_WINDOW_SIZE0, newInfo.m_vPos, Quaternion.identity, bayWindowScale, newInfo, PlaceType.DoorAndWindow);
                    break;
            }

            return newWinDoor;
        }

        /// <summary>
        /// Divides per axis; a zero component in fixedSize gives an infinite or NaN scale under
        /// float division.
        /// </summary>
        Vector3 CalculateScale(Vector3 sizeOne, Vector3 fixedSize)
        {
            Vector3 calResult = new Vector3(sizeOne.x / fixedSize.x, sizeOne.y / fixedSize.y, sizeOne.z / fixedSize.z);
            return calResult;
        }

        //更新所有房间的门类型
        public void UpdateSingleDoor()
        {
            // Only the current floor's rooms are visited.
            List<Room> roomList = House.Instance().GetCurrentFloor().GetRooms();
            for (int i = 0; i < roomList.Count; i++)
            {
                UpdateSingleDoor(roomList[i]);
            }
        }
        //更新房间里的门类型
        public void UpdateSingleDoor(Room room)
        {
            // Doors on every wall of the room are gathered, and only single doors in a kitchen or
            // bathroom room are changed. This pass never sets the entry or interior type, so other
            // doors keep their current type.
            Floor curFloor = TSingleton<House>.Instance().GetCurrentFloor();

            //找到房间下的墙
            List<Wall> wallList = curFloor.GetWallsByRoom(room);
            List<WinDoorBase> tempEntryDoor = new List<WinDoorBase>();

            //找到房间下墙上的门
            for (int i = 0; i < wallList.Count; i++)
            {
                tempEntryDoor.AddRange(curFloor.GetWinDoors(wallList[i]));
            }
            //将门一个一个判断是否是厨卫门
            for (int i = 0; i < tempEntryDoor.Count; i++)
            {
                Drag2DInfo dragInfo = tempEntryDoor[i].GetDragInfo();
                if (dragInfo.m_eType == DragType.SingleDoor)
                {
                    if (IsKitchenOrBathRoomWindoor(tempEntryDoor[i]))
                    {
                        dragInfo.m_DoorType = DoorType.KitchenAndBathroomDoor;
                    }
                }
            }
        }
        /// <summary>
        /// Entry versus interior is decided first, and a kitchen or bathroom result then overrides
        /// it; types other than SingleDoor keep their door type.
        /// </summary>
        public void UpdateSingleDoorType(WinDoorBase door)
        {
            Drag2DInfo info = door.GetDragInfo();
            if (info.m_eType == DragType.SingleDoor)
            {
                if (door.IsEntryDoor())
                {
                    info.m_DoorType = DoorType.EntryDoor;
                }
                else
                {
                    info.m_DoorType = DoorType.InteriorDoor;
                }
                if (door.IsKitchenOrBathroom())
                {
                    info.m_DoorType = DoorType.KitchenAndBathroomDoor;
                }
            }
        }
        /// <summary>
        /// Checks every room that owns the door's wall segment and matches its name exactly against
        /// two fixed room names. A door with no wall or no owning rooms does not match.
        /// </summary>
        bool IsKitchenOrBathRoomWindoor(WinDoorBase door)
        {
            var wall = door.GetOwner<Wall>();
            if (wall != null)
            {
                var tempRoom = wall.GetOwner<Floor>().GetOwnerRooms(wall.Segment);
                if (tempRoom != null)
                {
                    for (int i = 0; i < tempRoom.Count; i++)
                    {
                        if (tempRoom[i].RoomName.Equals("厨房") || tempRoom[i].RoomName.Equals("卫生间"))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
