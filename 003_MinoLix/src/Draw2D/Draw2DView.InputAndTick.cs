using UnityEngine;
using MinoLix.UIMgr;
using MinoLix.Core;
using MinoLix.MainBar;
using MinoLix.Draw2D;
using UnityEngine.UI;
using MinoLix.CursorMgr;
using UnityEngine.EventSystems;

#if UNITY_STANDALONE_WINDOWS
#endif
using MinoLix.OM;
using MinoLix.Game.Stair;
using MinoLix.Game.HouseManager;
using MinoLix.Tool;
using MinoLix.Game.WinDoor;
using MinoLix.Game.RightMenu;
using MinoLix.Game;
namespace MinoLix.Draw2D
{
    public partial class Draw2DView : ViewPresenter
    {
        #region 绘制户型图 GUI 相关方法  
        #region 右键菜单
        private void ShowVirtualStairRightMenu(Vector2 vMeterPos)
        {
            RightMenuParamter kRightContentParam = new RightMenuParamter();
            StairBase pChosenStair = Draw2DModel.HoverObj as StairBase;
            if (pChosenStair != null)
            {
                kRightContentParam.userData = pChosenStair;
                kRightContentParam.mousePos2D = vMeterPos;
                TSingleton<RightMenuImplement>.Instance().ShowMenu(ERightContentType.VirtualStair, kRightContentParam, "楼梯");
            }
        }
        private void ShowCornerRightMenu(Vector2 vMeterPos)
        {
            RightMenuParamter kRightContentParam = new RightMenuParamter();
            kRightContentParam.userData = Draw2DModel.HoverVertex;
            kRightContentParam.mousePos2D = vMeterPos;
            TSingleton<RightMenuImplement>.Instance().ShowMenu(ERightContentType.Common, kRightContentParam, "墙角");
        }
        private void ShowWallRightMenu(Vector2 vMeterPos)
        {
            RightMenuParamter kRightContentParam = new RightMenuParamter();
            kRightContentParam.userData = Draw2DModel.HoverWall;
            kRightContentParam.mousePos2D = vMeterPos;
            TSingleton<RightMenuImplement>.Instance().ShowMenu(ERightContentType.Wall2D, kRightContentParam, null);
        }
        private void ShowRoomRightMenu(Vector2 vMeterPos)
        {
            RightMenuParamter kRightContentParam = new RightMenuParamter();
            var pRoom = GetHoverOnRoom(vMeterPos);
            kRightContentParam.userData = pRoom;
            Draw2DModel.SelectedRoom = pRoom;
            TSingleton<RightMenuImplement>.Instance().ShowMenu(ERightContentType.Common, kRightContentParam, "房间");
        }
        #endregion

        #region OnMbutton
        /// <summary>
        /// 滚轮按下事件
        /// </summary>
        /// <param name="pos">鼠标位置</param>
        /// <returns>是否拦截成功</returns>
        public override bool OnMButtonDown(Vector3 pos)
        {
            m_vClick = pos;
            m_bMiddlePressed = true;
            m_vCanvasCenter = Draw2DModel.GetPixelOrigin();
            return true;
        }

        /// <summary>
        /// 滚轮弹起事件
        /// </summary>
        /// <param name="pos">鼠标位置</param>
        /// <returns>是否拦截成功</returns>
        public override bool OnMButtonUp(Vector3 pos)
        {
            m_vClick = Vector2.zero;
            m_bMiddlePressed = false;
            if (TSingleton<CursorManager>.Instance().GetCurrentType() == CursorType.Drag)
            {
                if (TSingleton<OpVertexManager>.Instance().OpCreateMode == OpVertexManager.CreateMode.Measure)
                {
                    TSingleton<CursorManager>.Instance().SetCursorType(CursorType.Measure, CursorTexturePos.BottomLeft);
                }
                else
                {
                    TSingleton<CursorManager>.Instance().SetCursorType(CursorType.Normal);
                }
            }
            return true;
        }
        #endregion

        #region OnMouse
        /// <summary>
        /// 监听鼠标移动事件
        /// </summary>
        /// <param name="pos">鼠标位置</param>
        /// <param name="ePressedKey">是否附加了特殊键</param>
        /// <returns>是否拦截成功</returns>
        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            m_bMouseMoved = true;
            Vector2 v2ScreenPos = ScreenToMeter(pos);
            // 画布拖动
            if (m_bMiddlePressed && IsMouseEventCanProcess(pos))
            {
                TSingleton<OpVertexManager>.Instance().RefreshLengthView();
                ProcessDrag(pos);
                return true;
            }

            if (TSingleton<OpVertexManager>.Instance().IsOperating())
            {
                TSingleton<OpVertexManager>.Instance().Update(v2ScreenPos);
                return true;
            }
            if (TSingleton<UIController>.Instance().GetView<Draw2DGlobalView>().IsCopyingEdit)
            {
                if (IsPointInArea(v2ScreenPos))
                {
                    TSingleton<CursorManager>.Instance().SetCursorType(CursorType.Drag);
                }
                else
                {
                    TSingleton<CursorManager>.Instance().SetCursorType(CursorType.Normal);
                }
                if (!m_IsDragBgImage)
                    return true;
                Floor pCurFloor = TSingleton<House>.Instance().GetCurrentFloor();
                if (pCurFloor == null)
                    return true;
                Vector2 vOrigin = v2ScreenPos + m_vBgImageOffset;
                pCurFloor.SetBgCenterPos(vOrigin);

                return true;
            }
            if (TSingleton<WinDoorOperation>.Instance().IsOperating())
            {
                TSingleton<WinDoorOperation>.Instance().Update(v2ScreenPos);
                return true;
            }
            if (TSingleton<PillarOperation>.Instance().IsOperating())
            {
                TSingleton<PillarOperation>.Instance().Update(v2ScreenPos);
                return true;
            }
            if (TSingleton<FlueOperation>.Instance().IsOperating())
            {
                TSingleton<FlueOperation>.Instance().Update(v2ScreenPos, m_bLeftPressed);
                return true;
            }
            if (TSingleton<StairOperation>.Instance().IsOperating())
            {
                TSingleton<StairOperation>.Instance().Update(v2ScreenPos, m_bLeftPressed, m_bAltBtnDown);
                return true;
            }
            return false;
        }


        #endregion



        #region Tick
        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            TipsCarousel();
            if (m_HouseImgPanel.activeSelf)
            {
                if (IsMouseInTitle()==false)
                {
                    if (m_timerEditAuto >= 5.0f)
                    {
                        m_timerEditAuto = 0;
                        OnCloseCopyingPanelBtn(m_HouseImgPanelBtn);
                    }
                    else
                    {
                        m_timerEditAuto += Time.deltaTime;
                    }
                }
            }
            
            if (!TSingleton<WinDoorOperation>.Instance().IsOperating() &&
                !TSingleton<PillarOperation>.Instance().IsOperating() &&
                !TSingleton<OpVertexManager>.Instance().IsOperating() &&
                !m_bRightPressed
                && !m_bMiddlePressed)
            {
                Vector3 posInput = TSingleton<InputController>.Instance().GetMousePos();
                Vector2 posWorld = ScreenToMeter(posInput);
                if (IsMousePointOnUI(posInput))
                {
                    m_eDragMode = DragMode.None;
                    Draw2DModel.ClearHover();
                    return;
                }

                Draw2DModel.ClearHover();
                do
                {
                    if (IsHoverOnWinDoorCorner(posWorld))
                    {
                        m_eDragMode = DragMode.DragItemCorner;
                        break;
                    }
                    if (IsHoverOnPillar(posWorld))
                    {
                        m_eDragMode = DragMode.Pillar;
                        break;
                    }
                    if (IsHoverOnFlue(posWorld))
                    {
                        m_eDragMode = DragMode.Flue;
                        break;
                    }
                    if (IsHoverOnStairBase(posWorld))
                    {
                        m_eDragMode = DragMode.StairBase;
                        break;
                    }
                    if (IsHoverOnCorner(posWorld))
                    {
                        m_eDragMode = DragMode.Corner;
                        break;
                    }
                    if (IsHoverOnDragItemWindoor(posWorld))
                    {
                        m_eDragMode = DragMode.WinDoor;
                        break;
                    }
                    if (IsHoverOnDragItemWallHole(posWorld))
                    {
                        m_eDragMode = DragMode.WallHole;
                        break;
                    }
                    if (IsHoverOnDragItemRail(posWorld))
                    {
                        m_eDragMode = DragMode.Rail;
                        break;
                    }
                    if (IsHoverOnWall(posWorld))
                    {
                        m_eDragMode = DragMode.Wall;
                        break;
                    }
                    if (IsHoverOnRoom(posWorld))
                    {
                        m_eDragMode = DragMode.Room;
                        break;
                    }
                    m_eDragMode = DragMode.Canvas;

                } while (false);
            }
        }
        #endregion




        private bool IsMouseInTitle()
        {
            Vector2 screenPoint = TSingleton<InputController>.Instance().GetMousePos();
            return ScreenPointTest(m_HouseImgPanelBtn.GetComponent<RectTransform>(), screenPoint);
        }
        #region 滚前处理事件
        /// <summary>
        /// 滚轮滚动事件
        /// </summary>
        /// <param name="delta">滚轮滚动值</param>
        /// <returns>是否拦截成功</returns>
        public override bool OnMouseScroll(float delta)
        {
            if (TSingleton<WinDoorOperation>.Instance().IsOperating())
            {
                return false;
            }
            Vector2 v2MousePos = Input.mousePosition;
            // 滚动方式不同, 按下中值时只改变比例尺, 不移动位置
            if (!m_bMiddlePressed)
            {
                // 保持缩放原点不动
                float scale100 = Draw2DModel.GetPixelScale() * 100.0f;
                if((scale100 <= 20.0f && delta < 0f) || (scale100 >= 200f && delta > 0.0f))
                {
                    return false;
                }
                m_vCanvasCenter = Draw2DModel.GetPixelOrigin();
                Vector2 v2CenterOffset = m_vCanvasCenter - v2MousePos;
                float preScale = Draw2DModel.GetPixelScale();
                Draw2DModel.ScalePixel(delta);
                //设置滑动条
                TSingleton<UIController>.Instance().GetView<Draw2DGlobalView>().InitScaleSlider();
                float currScale = Draw2DModel.GetPixelScale();
                Vector2 newCenter = v2CenterOffset * (currScale / preScale) + v2MousePos;
                Draw2DModel.SetCenter(newCenter);
            }

            // 缩放完毕后, 需转坐标, 改变比例尺, 进行一次更新, 重绘画线
            if (TSingleton<OpVertexManager>.Instance().IsOperating())
            {
                UnityEngine.Vector2 pos = ScreenToMeter(v2MousePos);
                TSingleton<OpVertexManager>.Instance().Update(pos);
            }
            return true;
        }
        #endregion

        #region OnKeyDown
        /// <summary>
        /// 处理键盘按下事件
        /// </summary>
        /// <param name="key">键盘值</param>
        /// <param name="eKeyStat">特殊键点持续时间</param>
        /// <returns>是否拦截成功</returns>
        public override bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
        {
            if (key == KeyCode.LeftShift || key == KeyCode.RightShift)
            {
                m_IsPressShift = true;
                return true;
            }
            else if (key == KeyCode.LeftControl || key == KeyCode.RightControl)
            {
                m_IsPressControl = true;
                return false;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 处理键盘抬起事件
        /// </summary>
        /// <param name="key">键盘值</param>
        /// <param name="eKeyStat">特殊键点持续时间</param>
        /// <returns>是否拦截成功</returns>
        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            m_IsPressShift = false;
            m_IsPressControl = false;
            if (key == KeyCode.Delete && eKeyStat == PressedKey.None)
            {
                if (Draw2DModel.SelectedDragItem == null)
                {
                    OnDeletePoint(Draw2DModel.SelectedVertex);
                }
                if (TSingleton<Draw2DMultipleSelectedOperation>.Instance().InMultipleState == true)
                {
                    TSingleton<Draw2DMultipleSelectedOperation>.Instance().DeleteMultipleObj();
                }
            }
            else if (key == KeyCode.H && eKeyStat == PressedKey.None)
            {
                m_bShowRoom = !m_bShowRoom;
                ShowRoom(m_bShowRoom);
            }
            else if (key == KeyCode.Escape && eKeyStat == PressedKey.None)
            {
                if (TSingleton<OpVertexManager>.Instance().IsOperating())
                {
                    if (TSingleton<OpVertexManager>.Instance().OpCreateMode != OpVertexManager.CreateMode.None
                        && TSingleton<OpVertexManager>.Instance().OpClickMode > OpVertexManager.ClickMode.First)
                    {
                        //俯视图画线，按 Esc 后, 重新画线
                        TSingleton<OpVertexManager>.Instance().RestartOperation();
                    }
                    else
                    {
                        // 取消操作
                        TSingleton<CursorManager>.Instance().SetCursorType(CursorType.Normal);
                        TSingleton<OpVertexManager>.Instance().FinishDragging();
                        TSingleton<OpVertexManager>.Instance().FinishCrateOperation();
                        TSingleton<UIHelper>.Instance().ShowDrawLineModelBox(false);
                        TSingleton<UIHelper>.Instance().ShowDrawRectModelBox(false);
                        EnableCapture(true);
                        TSingleton<UIController>.Instance().GetView<MainBarView>().EnableCapture(true);
                    }
                }
                else if (TSingleton<WinDoorOperation>.Instance().IsOperating() && !TSingleton<WinDoorOperation>.Instance().IsDragginItem())
                {
                    TSingleton<WinDoorOperation>.Instance().EndOperation(true);
                    EnableCapture(true);
                    TSingleton<UIController>.Instance().GetView<MainBarView>().EnableCapture(true);
                }
                else if (TSingleton<PillarOperation>.Instance().IsOperating())
                {
                    EnableCapture(true);
                    TSingleton<UIController>.Instance().GetView<MainBarView>().EnableCapture(true);
                    TSingleton<PillarOperation>.Instance().EndOperation(false, true);
                }
                else if (TSingleton<FlueOperation>.Instance().IsOperating())
                {
                    EnableCapture(true);
                    TSingleton<UIController>.Instance().GetView<MainBarView>().EnableCapture(true);
                    TSingleton<FlueOperation>.Instance().EndOperation();
                }
                else if(TSingleton<StairOperation>.Instance().IsOperating())
                {
                    EnableCapture(true);
                    TSingleton<UIController>.Instance().GetView<MainBarView>().EnableCapture(true);
                    TSingleton<StairOperation>.Instance().EndOperation();
                }
                else if (TSingleton<Draw2DMultipleSelectedOperation>.Instance().InMultipleState == true)
                {
                    TSingleton<Draw2DMultipleSelectedOperation>.Instance().ClearMultipleSelecteOperation();
                }
                ClearSelectState();
                TSingleton<Draw2DMultipleSelectedOperation>.Instance().ClearMultipleSelecteOperation();
            }
            else if (key == KeyCode.Space && eKeyStat == PressedKey.None)
            {
                GoBackPreToggle();
            }
            else if (key == KeyCode.LeftAlt && eKeyStat == PressedKey.None)
            {
                m_bAltBtnDown = false;
            }
            return true;
        }

        /// <summary>
        /// 处理键盘按下事件
        /// </summary>
        /// <param name="key">键盘值</param>
        /// <param name="eKeyStat">特殊键点持续时间</param>
        /// <returns>是否拦截成功</returns>
        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            if (TSingleton<OpVertexManager>.Instance().OpCreateMode != OpVertexManager.CreateMode.None)
            {
                return false;
            }
            switch (key)
            {
                case KeyCode.Z:
                    {
                        if (eKeyStat == PressedKey.Hold || eKeyStat == PressedKey.RepressHold)
                        {
                            Undo();
                        }
                        else if (!TSingleton<House>.Instance().GetCurrentFloor().IsRoomsEmpty())
                        {
                            AdjustToCenter(false, 0.8f);
                        }
                    }
                    return true;
                case KeyCode.Y:
                    {
                        if (eKeyStat == PressedKey.Hold || eKeyStat == PressedKey.RepressHold)
                        {
                            Redo();
                        }
                    }
                    return true;
                case KeyCode.C:
                    {
                        if (eKeyStat == PressedKey.Hold || eKeyStat == PressedKey.RepressHold)
                        {
                            m_copyItem = Draw2DModel.SelectedDragItem;
                            Vector3 mousePos = Input.mousePosition;
                            Vector2 v2DesPos = ScreenToMeter(mousePos);
                            if(IsHoverOnPillar(v2DesPos))
                            {
                                Pillar pillar = TSingleton<PillarOperation>.Instance().GetCurrentPillar();
                                CopyItem((LogicObject)pillar);
                            }
                            else if(IsHoverOnFlue(v2DesPos))
                            {
                                Flue flue = TSingleton<FlueOperation>.Instance().GetCurrentFlue();
                                CopyItem((LogicObject)flue);
                            }
                            else if(IsHoverOnStairBase(v2DesPos))
                            {
                                StairBase stairBase = TSingleton<StairOperation>.Instance().GetCurrentStairBase();
                                CopyItem((LogicObject)stairBase);
                            }
                            else if (m_copyItem != null)
                            {
                                CopyItem(m_copyItem);
                            }
                            else
                            {
                                TSingleton<UIHelper>.Instance().LogMessage("请选中物体", HUD.MessageColor.Black);
                            }
                        }
                        else if (eKeyStat == PressedKey.None)
                        {
                            ClearOperation();
                            OnAddWindow(m_tglAddWindow);
                            Vector2 mousePos = TSingleton<InputController>.Instance().GetMousePos();
                            Vector2 v2DesPos = ScreenToMeter(mousePos);
                            TSingleton<OpVertexManager>.Instance().Update(v2DesPos);
                        }
                    }
                    return true;
                case KeyCode.Q:
                    {
                        if (eKeyStat == PressedKey.Hold || eKeyStat == PressedKey.RepressHold)
                        {
                            // Process by Down Btn and Up Btn
                        }
                        else if (eKeyStat == PressedKey.None)
                        {
                            ClearOperation();
                            OnDrawWallClick(m_tglDrawWall);
                            Vector2 mousePos = TSingleton<InputController>.Instance().GetMousePos();
                            Vector2 v2DesPos = ScreenToMeter(mousePos);
                            TSingleton<OpVertexManager>.Instance().Update(v2DesPos);
                        }
                    }
                    return true;
                case KeyCode.F:
                    {
                        if (eKeyStat == PressedKey.Hold || eKeyStat == PressedKey.RepressHold)
                        {
                            // Process by Down Btn and Up Btn
                        }
                        else if (eKeyStat == PressedKey.None)
                        {
                            ClearOperation();
                            OnDrawRoomClick(m_tglDrawRoom);
                            Vector2 mousePos = TSingleton<InputController>.Instance().GetMousePos();
                            Vector2 v2DesPos = ScreenToMeter(mousePos);
                            TSingleton<OpVertexManager>.Instance().Update(v2DesPos);
                        }
                    }
                    return true;
                case KeyCode.M:
                    {
                        if (eKeyStat == PressedKey.Hold || eKeyStat == PressedKey.RepressHold)
                        {
                            // Process by Down Btn and Up Btn
                        }
                        else if (eKeyStat == PressedKey.None)
                        {
                            ClearOperation();
                            OnAddDoor(m_tglAddDoor);
                            Vector2 mousePos = TSingleton<InputController>.Instance().GetMousePos();
                            Vector2 v2DesPos = ScreenToMeter(mousePos);
                            TSingleton<OpVertexManager>.Instance().Update(v2DesPos);
                        }
                    }
                    return true;
                case KeyCode.LeftAlt:
                    m_bAltBtnDown = true;
                    return true;
                case KeyCode.Delete:
                    return true;
                default:
                    {
                        if (key == KeyCode.LeftControl || key == KeyCode.RightControl)
                        {
                            m_IsPressControl = true;
                            return false;
                        }
                        return false;
                    }
            }
        }


        private void ClearOperation()
        {
            TSingleton<CursorManager>.Instance().SetCursorType(CursorType.Normal);

            if (TSingleton<FlueOperation>.Instance().IsOperating())
            {
                OnRClickUpFlueOperation();
            }
            if (TSingleton<StairOperation>.Instance().IsOperating())
            {
                OnRClickUpStairBaseOperation();
            }

            if (TSingleton<OpVertexManager>.Instance().IsOperating())
            {
                OnRClickUpOpVertexOperation();
            }
            else if (TSingleton<WinDoorOperation>.Instance().IsOperating() && !TSingleton<WinDoorOperation>.Instance().IsDragginItem())
            {
                OnRClickUpWinDoorOperation();
            }
            else if (TSingleton<PillarOperation>.Instance().IsOperating())
            {
                OnRClickUpPillarOperation();
            }
        }

        private void CopyItem(Draggable2DItem m_copyItem)
        {
            if (m_copyItem is WinDoorBase)
            {
                var DragInfo = (m_copyItem as WinDoorBase);
                TSingleton<WinDoorOperation>.Instance().BeginCopyWindoor(DragInfo);
            }
            else if (m_copyItem is WallHole)
            {
                Drag2DInfo kInfo = (m_copyItem as WallHole)?.GetDragInfo();
                kInfo.m_bConvex = (m_copyItem as WallHole).IsConvex();
                Floor pFloor = (m_copyItem as WallHole).GetOwner<Wall>().GetOwner<Floor>();
                TSingleton<WinDoorOperation>.Instance().BeginCopyDraggableItem(kInfo, pFloor);
            }
            else if (m_copyItem is Rail)
            {
                Drag2DInfo kInfo = (m_copyItem as Rail)?.GetDragInfo();
                Floor pFloor = (m_copyItem as Rail).GetOwner<Wall>().GetOwner<Floor>();
                kInfo.m_upWallHeight = (m_copyItem as Rail).GetUpWallHeight();
                TSingleton<WinDoorOperation>.Instance().BeginCopyDraggableItem(kInfo, pFloor);
            }
        }
        private void CopyItem(LogicObject obj)
        {
            if(obj is Pillar)
            {
                Pillar pillar = (Pillar)obj;
                Vector3 mousePos = Input.mousePosition;
                UnityEngine.Vector2 pos = ScreenToMeter(mousePos);
                TSingleton<PillarOperation>.Instance().BeginCopy(pos, pillar);
            }
            else if (obj is Flue)
            {
                Flue flue = (Flue)obj;
                Vector3 mousePos = Input.mousePosition;
                UnityEngine.Vector2 pos = ScreenToMeter(mousePos);
                TSingleton<FlueOperation>.Instance().BeginCopy(pos, flue);
            }
            else if(obj is StairBase)
            {
                StairBase stairBase = (StairBase)obj;
                Vector3 mousePos = Input.mousePosition;
                UnityEngine.Vector2 pos = ScreenToMeter(mousePos);
                TSingleton<StairOperation>.Instance().BeginCopy(pos, stairBase);
            }
        }
        /// <summary> 户型图面 draw wall </summary>
        private void OnDrawWallClick(GameObject obj)
        {
            ClickDrawWall(obj);
        }

        /// <summary> 户型图面 draw wall </summary>
        private void ClickDrawWall(GameObject obj)
        {
            if (TSingleton<OpVertexManager>.Instance().IsOperating())
                return;
            DisableOtherUI();
            TSingleton<UIHelper>.Instance().ShowDrawLineModelBox(true);
            if (Draw2DModel.DragDrawLineModel == DrawLineModelView.DrawLineSchema.DrawLineCenter)
            {
                //绘制中线
                TSingleton<OpVertexManager>.Instance().BeginCreateOperation(OpVertexManager.CreateMode.NewLine, OnFinishOpVertexOperation);
            }
            else if (Draw2DModel.DragDrawLineModel == DrawLineModelView.DrawLineSchema.DrawLineInner)
            {
                //绘制内线
                TSingleton<OpVertexManager>.Instance().BeginCreateOperation(OpVertexManager.CreateMode.NewInnerLine, OnFinishOpVertexOperation);
            }
            UpdateEnabledToggle(obj);
        }

        /// <summary>
        /// 测量
        /// </summary>
        private void OnMeasureClick(GameObject obj)
        {
            Floor pFloor = TSingleton<House>.Instance().GetCurrentFloor();
            if (pFloor == null)
            {
                Debug.Log("[Draw2DView.OnDrawWallClick] Empty floor");
                return;
            }

            EnableCapture(false);
            TSingleton<UIController>.Instance().GetView<MainBarView>().EnableCapture(false);

            TSingleton<OpVertexManager>.Instance().BeginCreateOperation(OpVertexManager.CreateMode.Measure, OnFinishOpVertexOperation);
            TSingleton<CursorManager>.Instance().SetCursorType(CursorType.Measure, CursorTexturePos.BottomLeft);

        }

        /// <summary> 户型图面 draw room </summary>
        private void OnDrawRoomClick(GameObject obj)
        {
            ClickDrawRoom(obj);
        }

        /// <summary>
        /// 户型图面 draw room
        /// </summary>
        /// <param name="obj"></param>
        private void ClickDrawRoom(GameObject obj)
        {
            if (TSingleton<OpVertexManager>.Instance().IsOperating())
                return;
            DisableOtherUI();

            Floor pFloor = TSingleton<House>.Instance().GetCurrentFloor();
            if (pFloor == null)
            {
                Debug.Log("[Draw2DView.OnDrawWallClick] Empty floor");
                return;
            }

            TSingleton<OpVertexManager>.Instance().BeginCreateOperation(OpVertexManager.CreateMode.NewRectangle, OnFinishOpVertexOperation);
            TSingleton<UIHelper>.Instance().ShowDrawRectModelBox(true);
            UpdateEnabledToggle(obj);
        }

        // 户型图面 添加门 
        private void OnAddDoor(GameObject obj)
        {
            ClickAddDoor(obj);
        }

        private void ClickAddDoor(GameObject obj)
        {
            DisableOtherUI();
            Floor pFloor = TSingleton<House>.Instance().GetCurrentFloor();
            TSingleton<WinDoorOperation>.Instance().BeginAddDraggableItem(DragType.SingleDoor, pFloor);
            TSingleton<WinDoorOperation>.Instance().Update(ScreenToMeter(TSingleton<InputController>.Instance().GetMousePos()));
            UpdateEnabledToggle(obj);
        }

        // 户型图面 添加双开门 
        private void OnAddDoubleDoor(GameObject obj)
        {
            ClickAddDoubleDoor(obj);
        }
        private void ClickAddDoubleDoor(GameObject obj)
        {
            DisableOtherUI();
            Floor pFloor = TSingleton<House>.Instance().GetCurrentFloor();
            TSingleton<WinDoorOperation>.Instance().BeginAddDraggableItem(DragType.DoubleDoor, pFloor);
            TSingleton<WinDoorOperation>.Instance().Update(ScreenToMeter(TSingleton<InputController>.Instance().GetMousePos()));
            UpdateEnabledToggle(obj);
        }

        // 户型图面 添加移门
        private void OnAddMoveDoor(GameObject obj)
        {
            ClickAddMoveDoor(obj);
        }
        private void ClickAddMoveDoor(GameObject obj)
        {
            DisableOtherUI();
            Floor pFloor = TSingleton<House>.Instance().GetCurrentFloor();
            TSingleton<WinDoorOperation>.Instance().BeginAddDraggableItem(DragType.MoveableDoor, pFloor);
            TSingleton<WinDoorOperation>.Instance().Update(ScreenToMeter(TSingleton<InputController>.Instance().GetMousePos()));
            UpdateEnabledToggle(obj);
        }

        /// <summary>  户型图面 添加窗  </summary>
        private void OnAddWindow(GameObject obj)
        {
            ClickAddWindow(obj);
        }
        private void ClickAddWindow(GameObject obj)
        {
            DisableOtherUI();
            Floor pFloor = TSingleton<House>.Instance().GetCurrentFloor();
            TSingleton<WinDoorOperation>.Instance().BeginAddDraggableItem(DragType.NormalWindow, pFloor);
            TSingleton<WinDoorOperation>.Instance().Update(ScreenToMeter(TSingleton<InputController>.Instance().GetMousePos()));
            UpdateEnabledToggle(obj);
        }

        /// <summary>  户型图面 添加飘窗  </summary>
        private void OnAddBayWindow(GameObject obj)
        {
            ClickAddBayWindow(obj);
        }
        #endregion
        #endregion
    }

}
