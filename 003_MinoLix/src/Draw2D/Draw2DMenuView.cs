/*
 * Draws a small floating menu of copy, rotate and delete buttons beside the object selected on the
 * 2D plan. While Obj3d is set, Tick computes a screen position from that object's operation-layer
 * geometry and passes it to SetPosition, and ValidPosition clamps the result to the canvas.
 * MeterToScreen does every conversion, using the scale and origin held by the Draw2DModel. Button
 * clicks branch on the object's runtime type and call the matching operation singleton to copy,
 * rotate or delete it. InitUI runs on each show, shows or hides the rotation button and resizes
 * the menu to match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Core;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.Game.HouseManager;

using MinoLix.Game;
using MinoLix.CPPOPERATIONLAYER;
using MinoLix.Game.WinDoor;
using MinoLix.HSAction;
using UnityEngine.UI;

namespace MinoLix.Draw2D
{
    /// <summary>
    /// Presenter bound to a Draw2DModel through m_Model; that model's pixel scale and origin decide
    /// where the menu lands.
    /// </summary>
    public class Draw2DMenuView : MinoLix.UIMgr.ViewPresenter
    {
        [SerializeField]
        private GameObject m_CopyBtn;
        [SerializeField]
        private GameObject m_RotationBtn;
        [SerializeField]
        private GameObject m_DeleteBtn;

        /// <summary>
        /// The object the menu acts on. While it is null, Tick leaves the menu where it is and each
        /// button only logs a message.
        /// </summary>
        private LogicObject m_Obj3d = null;
        public LogicObject Obj3d
        {
            get{return m_Obj3d;}
            set{m_Obj3d = value;}
        }

        /// <summary>
        /// Gives each button its own click handler and shares one pair of hover handlers, which
        /// toggle a child named Image.
        /// </summary>
        protected override void PostInit()
        {
            base.PostInit();

            UIEventListener.Get(m_CopyBtn).onClick = ClickCopyBtn;
            UIEventListener.Get(m_RotationBtn).onClick = ClickRotationBtn;
            UIEventListener.Get(m_DeleteBtn).onClick = ClickDeleteBtn;

            // 按钮鼠标移动加亮
            UIEventListener.Get(m_CopyBtn).onEnter = OnEnterBtn;
            UIEventListener.Get(m_RotationBtn).onEnter = OnEnterBtn;
            UIEventListener.Get(m_DeleteBtn).onEnter = OnEnterBtn;

            //按鈕鼠標離開恢復
            UIEventListener.Get(m_CopyBtn).onExit = OnExitBtn;
            UIEventListener.Get(m_RotationBtn).onExit = OnExitBtn;
            UIEventListener.Get(m_DeleteBtn).onExit = OnExitBtn;
        }

        /// <summary>
        /// Re-anchors every frame, so the menu follows the object while the view pans or zooms.
        /// </summary>
        public override void Tick(float deltaTime)
        {
            if(Obj3d != null)
            {
                SetPosition(GetLogicObjectPos(Obj3d));
            }
        }


        /// <summary>
        /// Returns Vector2.zero for any object that none of the branches match. Draggable items use
        /// the normal-aware placement in ChangePosByDrag2DInfo, and pillars, flues and stairs share
        /// one corner-offset rule.
        /// </summary>
        public Vector2 GetLogicObjectPos(LogicObject logObject)
        {
            Draw2DModel model = m_Model.Cast<Draw2DModel>();

            Vector2 pos = Vector2.zero;

            if(logObject is Draggable2DItem)
            {
                //windoor

                Drag2DInfo info = (logObject as Draggable2DItem).GetDragInfo();
                ChangePosByDrag2DInfo(ref pos, model, info);
            }
            else if(logObject is Pillar)
            {
                //pillar

                Pillar pillar = logObject as Pillar;

                pos = pillar.Get2DPos();
                pos = MeterToScreen(pos);

                // Corners 0 and 2 of the quad are used as diagonal corners, so their screen
                // distance gives the footprint's on-screen width and height. The pillar's real
                // size goes in as z, then x.
                List<Vector2> pillarQuad = TSingleton<PillarOperation>.Instance().GetQuad2DSize(pillar.GetSpawnInfo().GetRealSize().z, pillar.GetSpawnInfo().GetRealSize().x);
                Vector2 minPoint = MeterToScreen(pillarQuad[0]);
                Vector2 maxPoint = MeterToScreen(pillarQuad[2]);
                Vector2 pillarSize = new Vector2(Math.Abs(minPoint.x - maxPoint.x), Math.Abs(minPoint.y - maxPoint.y));

                // Shifts x by the full width and y by 1.1 times the height. For example, pos
                // (200,100) with size (40,20) becomes (160,122).
                pos = new Vector2(pos.x - pillarSize.x, pos.y + pillarSize.y * 1.1f);

            }
            else if(logObject is Flue)
            {
                // Flue

                Flue flue = logObject as Flue;

                pos = flue.Get2DPos();
                pos = MeterToScreen(pos);

                List<Vector2> fluedQuad = TSingleton<FlueOperation>.Instance().GetQuad2DSize(flue.GetSize(), flue.GetAngle());
                Vector2 minPoint = MeterToScreen(fluedQuad[0]);
                Vector2 maxPoint = MeterToScreen(fluedQuad[2]);
                Vector2 fluedSize = new Vector2(Math.Abs(minPoint.x - maxPoint.x), Math.Abs(minPoint.y - maxPoint.y));

                pos = new Vector2(pos.x - fluedSize.x, pos.y + fluedSize.y * 1.1f);

            }
            else if(logObject is MinoLix.Game.Stair.StairBase)
            {
                // Stair

                MinoLix.Game.Stair.StairBase stair = logObject as MinoLix.Game.Stair.StairBase;

                pos = stair.Get2DPos();
                pos = MeterToScreen(pos);

                // Puts the stair operation's size state into its default before the quad is
                // requested from the same singleton.
                TSingleton<StairOperation>.Instance().SetDefaultSize();
                List<Vector2> stairQuad = TSingleton<StairOperation>.Instance().GetQuad2DSize(stair.GetSize(), stair.GetAngle());
                Vector2 minPoint = MeterToScreen(stairQuad[0]);
                Vector2 maxPoint = MeterToScreen(stairQuad[2]);
                Vector2 stairSize = new Vector2(Math.Abs(minPoint.x - maxPoint.x), Math.Abs(minPoint.y - maxPoint.y));

                pos = new Vector2(pos.x - stairSize.x, pos.y + stairSize.y * 1.1f);

            }

            return pos;
        }

        /// <summary>
        /// Starts from the centre of the item's draw quad in screen units. It then pushes that
        /// point by part of the screen bounding box, steered by the wall normal and that normal
        /// rotated by -90 degrees. Last, it adds a fixed pixel nudge chosen by the direction the
        /// normal faces.
        /// </summary>
        private void ChangePosByDrag2DInfo(ref Vector2 pos, Draw2DModel model, Drag2DInfo info)
        {
            // 坐标在操作层中以 右手座标系来定义的。
            Quad2D quad = info.GetDrawQuad();
            Vector2 down = Vector2.down;     //左下角菜单位置
            Vector2 up = Vector2.up;
            Vector2 left = Vector2.left;
            Vector2 right = Vector2.right;

            Vector2 vDragItemNormalInOpplayer = info.m_DragItemNormal;
            Vector2 vOrthoNormal = CGMath.RotateVector2(vDragItemNormalInOpplayer, Vector2.zero, -90.0f);

            // Copies the vertices first, so converting them to screen units leaves quad.m_Vertices
            // unchanged.
            List<Vector2> itemBounds = new List<Vector2>(quad.m_Vertices);
            for(int i = 0; i < itemBounds.Count; i++)
            {
                itemBounds[i] = MeterToScreen(itemBounds[i]);
            }
            pos = CGMath.GetCenterPoint(itemBounds);

            // Indexes 0 to 3 need at least four vertices. fXLen and fYLen are the screen
            // bounding-box sizes.
            float fXLen = Mathf.Max(itemBounds[0].x, itemBounds[1].x, itemBounds[2].x, itemBounds[3].x) - Mathf.Min(itemBounds[0].x, itemBounds[1].x, itemBounds[2].x, itemBounds[3].x);
            float fYLen = Mathf.Max(itemBounds[0].y, itemBounds[1].y, itemBounds[2].y, itemBounds[3].y) - Mathf.Min(itemBounds[0].y, itemBounds[1].y, itemBounds[2].y, itemBounds[3].y);

            Vector2 vOffSet = new Vector2((float)fXLen, -(float)fYLen);
            // This is a per-component product. For example, normal (1,0) with a perpendicular of
            // (0,1) gives the factor (0.5,0.5), so an 80 by 20 box yields the offset (40,-10).
            vOffSet *= (vDragItemNormalInOpplayer + vOrthoNormal) * 0.5f;
            Vector2 vByWallOffSet = Vector2.zero;                      //根据墙体法线方向进行微调、默认为0

            float fMargeOffSet = 5; //记录菜单与物件的一定间距

            // The tests run in the order down, right, up, left, so a diagonal normal takes the
            // first direction with a positive dot product, and a zero normal gets no nudge. The 34
            // and 106 are the menu height and wider width that InitUI sets.
            if(Vector2.Dot(vDragItemNormalInOpplayer, down) > 0)
            {
                vByWallOffSet = new Vector2(0.0f, fMargeOffSet);
            }
            else if(Vector2.Dot(vDragItemNormalInOpplayer, right) > 0)
            {
                vByWallOffSet = new Vector2(-34, fMargeOffSet);
            }
            else if(Vector2.Dot(vDragItemNormalInOpplayer, up) > 0)
            {
                vByWallOffSet = new Vector2(-106.0f, -34 - fMargeOffSet);
            }
            else if(Vector2.Dot(vDragItemNormalInOpplayer, left) > 0)
            {
                vByWallOffSet = new Vector2(0.0f, -34 - fMargeOffSet);
            }

            vOffSet += vByWallOffSet;
            pos = pos + vOffSet;
        }


        /// <summary>
        /// Keeps the whole menu on the canvas. With a canvas 800 wide and a menu 106 wide, x is
        /// limited to 0..694, so x=750 becomes 694.
        /// </summary>
        protected override Vector2 ValidPosition(Vector2 vPos)
        {
            Vector2 vSize = GetSize();
            Vector2 vCanvasSize = CanvasSize();
            vPos.x = Mathf.Clamp(vPos.x, 0, vCanvasSize.x - vSize.x);
            vPos.y = Mathf.Clamp(vPos.y, 0, vCanvasSize.y - vSize.y);
            return vPos;
        }

        protected override void OnShow()
        {
            base.OnShow();
            // The rotation button depends on Obj3d, so Obj3d should be set before the menu is
            // shown.
            InitUI();
        }

        protected override void OnHide()
        {
            base.OnHide();
            // Turns the highlight images off, so a button hovered at hide time is not still lit on
            // the next show.
            OnExitBtn(m_DeleteBtn);
            OnExitBtn(m_RotationBtn);
            OnExitBtn(m_CopyBtn);
        }

        public void InitUI()
        {
            if(m_objTransform != null)
            {
                WinDoorBase windoor = Obj3d as WinDoorBase;

                // Rotation is offered for wall holes and for windows or doors that IsRotateWindoor
                // accepts. Everything else gets the narrower 76-pixel menu.
                if(!(Obj3d is WallHole) && (windoor == null || !IsRotateWindoor(windoor)))
                {
                    m_RotationBtn.SetActive(false);
                    m_objTransform.sizeDelta = new Vector2(76, 34);
                    return;
                }

                m_RotationBtn.SetActive(true);
                m_objTransform.sizeDelta = new Vector2(106, 34);
            }
        }

        /// <summary>
        /// Returns true only for single and double doors. Every other type, listed or not, leaves
        /// the flag false.
        /// </summary>
        private bool IsRotateWindoor(WinDoorBase windoor)
        {
            Drag2DInfo info = windoor.GetDragInfo();
            bool bIsRotatable = false;
            switch(info.m_eType)
            {
                case DragType.SingleDoor:
                    bIsRotatable = true;
                break;

                case DragType.DoubleDoor:
                    bIsRotatable = true;
                break;

                case DragType.MoveableDoor:
                    bIsRotatable = false;
                break;

                case DragType.NormalWindow:
                    bIsRotatable = false;
                break;

                case DragType.FrenchWindow:
                    bIsRotatable = false;
                break;

                case DragType.BayWindow:
                    bIsRotatable = false;
                break;
            }
            return bIsRotatable;
        }

        /// <summary>
        /// Negates y, scales by pixels per meter, then adds the pixel origin. For example, (2,1) at
        /// 50 px/m with origin (400,300) gives (100,-50), then (500,250).
        /// </summary>
        Vector2 MeterToScreen(Vector2 ptInOpLayer)
        {
            Draw2DModel model = m_Model.Cast<Draw2DModel>();
            ptInOpLayer.y = -ptInOpLayer.y;
            ptInOpLayer = ptInOpLayer * model.GetPixelPerMeter();
            return ptInOpLayer + model.GetPixelOrigin();
        }

        /// <summary>
        /// The click handlers only guard against a null Obj3d and forward it. The GameObject
        /// argument is not used.
        /// </summary>
        private void ClickCopyBtn(GameObject obj)
        {
            if(Obj3d != null)
            {
                OnCopy(Obj3d);
            }
            else
            {
                Debug.Log("Draw2DMenuView Obj3d is null");
            }
        }

        private void ClickRotationBtn(GameObject obj)
        {
            if(Obj3d != null)
            {
                OnRotation(Obj3d);
            }
            else
            {
                Debug.Log("Draw2DMenuView Obj3d is null");
            }
        }

        private void ClickDeleteBtn(GameObject obj)
        {
            if(Obj3d != null)
            {
                OnDelete(Obj3d);
            }
            else
            {
                Debug.Log("Draw2DMenuView Obj3d is null");
            }
        }


        /// <summary>
        /// The type checks run in order, so the first match wins. The menu is hidden afterwards in
        /// every case, including when no type matches.
        /// </summary>
        private void OnCopy(LogicObject obj3d)
        {
            if(obj3d is WinDoorBase)
            {
                WinDoorBase winDoor = obj3d as WinDoorBase;
                TSingleton<MinoLix.Game.WinDoor.WinDoorOperation>.Instance().BeginCopyWindoor(winDoor);
            }
            else if(obj3d is WallHole)
            {
                WallHole wallHole = obj3d as WallHole;
                Drag2DInfo info = wallHole != null ? wallHole.GetDragInfo() : null;
                // Copies the hole's convex state into the drag info before the copy begins.
                info.m_bConvex = wallHole.IsConvex();

                // The target floor is reached through the wall that owns the item.
                Floor floor = wallHole.GetOwner<Wall>().GetOwner<Floor>();
                TSingleton<MinoLix.Game.WinDoor.WinDoorOperation>.Instance().BeginCopyDraggableItem(info, floor);
            }
            else if(obj3d is Rail)
            {
                Rail rail = obj3d as Rail;
                Drag2DInfo info = rail != null ? rail.GetDragInfo() : null;

                Floor floor = rail.GetOwner<Wall>().GetOwner<Floor>();
                info.m_upWallHeight = rail.GetUpWallHeight();

                TSingleton<MinoLix.Game.WinDoor.WinDoorOperation>.Instance().BeginCopyDraggableItem(info, floor);
            }
            else if(obj3d is Pillar)
            {
                Pillar pillar = obj3d as Pillar;

                TSingleton<MinoLix.Game.PillarOperation>.Instance().BeginCopy(pillar.Get2DPos(), pillar);
            }
            else if(obj3d is Flue)
            {
                Flue Flue = obj3d as Flue;

                TSingleton<MinoLix.Game.FlueOperation>.Instance().BeginCopy(Flue.Get2DPos(), Flue);
            }
            else if(obj3d is MinoLix.Game.Stair.StairBase)
            {
                MinoLix.Game.Stair.StairBase stair = obj3d as MinoLix.Game.Stair.StairBase;

                TSingleton<StairOperation>.Instance().BeginCopy(stair.Get2DPos(), stair);
            }

            TSingleton<UIHelper>.Instance().ShowDraw2DMenuView(false);
        }


        /// <summary>
        /// Windows and doors rotate inside an undoable 2D action through DoAction. Wall holes call
        /// Rotate directly, without that bracket.
        /// </summary>
        private void OnRotation(LogicObject obj3d)
        {
            WinDoorBase windoor = obj3d as WinDoorBase;
            if(windoor != null)
            {
                DoAction<Draggable2DItemDragAction>(() =>
                {
                    windoor.QuickRotate();
                });
            }
            else if(obj3d is WallHole)
            {
                (obj3d as WallHole).Rotate();
            }
            else
            {
                Debug.Log("Draw2DMenuView windoor is null");
            }
        }


        /// <summary>
        /// For draggable items, pillars and stairs, the operation singleton removes the object
        /// first and the matching delete action's DoAction runs after. Flues go only through
        /// FlueDeleteAction. The selection in Draw2DView is cleared for every type.
        /// </summary>
        private void OnDelete(LogicObject obj3d)
        {
            if(obj3d is WinDoorBase)
            {
                WinDoorBase winDoor = obj3d as WinDoorBase;
                TSingleton<MinoLix.Game.WinDoor.WinDoorOperation>.Instance().DeleteDragItemAndHideEditView(winDoor);
                MinoLix.HSAction.Draggable2DItemDeleteAction.DoAction(winDoor);
            }
            else if(obj3d is WallHole)
            {
                WallHole wallHole = obj3d as WallHole;
                TSingleton<MinoLix.Game.WinDoor.WinDoorOperation>.Instance().DeleteDragItemAndHideEditView(wallHole);
                MinoLix.HSAction.Draggable2DItemDeleteAction.DoAction(wallHole);
            }
            else if(obj3d is Rail)
            {
                Rail rail = obj3d as Rail;
                TSingleton<MinoLix.Game.WinDoor.WinDoorOperation>.Instance().DeleteDragItemAndHideEditView(rail);
                MinoLix.HSAction.Draggable2DItemDeleteAction.DoAction(rail);
            }
            else if(obj3d is Pillar)
            {
                Pillar pillar = obj3d as Pillar;

                TSingleton<PillarOperation>.Instance().DeletePillar(pillar);
                PillarDeleteAction.DoAction(pillar);
            }
            else if(obj3d is Flue)
            {
                FlueDeleteAction.DoAction(obj3d as Flue);
            }
            else if(obj3d is MinoLix.Game.Stair.StairBase)
            {
                MinoLix.Game.Stair.StairBase stair = obj3d as MinoLix.Game.Stair.StairBase;

                TSingleton<StairOperation>.Instance().DeleteStairBase(stair);
                StairDeleteAction.DoAction(stair);
            }

            TSingleton<UIController>.Instance().GetView<Draw2DView>().ClearSelectState();
        }

        /// <summary>
        /// The caller's change must run between Begin and End on the 2D action manager.
        /// </summary>
        void DoAction<T>(Action action) where T : ActionBase, new()
        {
            BeginAction<T>();
            action();
            EndAction();
        }

        void BeginAction<T>() where T : ActionBase, new()
        {
            // Detaches the edit view as an observer during the action, and EndAction reattaches
            // it. Both steps read Obj3d, so Obj3d must not change between them.
            Obj3d.RemoveObserver(TSingleton<UIController>.Instance().GetView<WinDoorEditView>());
            ActionManager.Get(ActionType.AMT_2D).Begin<T>(Obj3d);
        }

        void EndAction()
        {
            // Passes Draw2DView's UpdateUndoRedo to End as its callback.
            ActionManager.Get(ActionType.AMT_2D).End(TSingleton<UIController>.Instance().GetView<Draw2DView>().UpdateUndoRedo);
            Obj3d.AddObserver(TSingleton<UIController>.Instance().GetView<WinDoorEditView>());
        }

        private void OnEnterBtn(GameObject obj)
        {
            // No highlight appears while the window/door operation is busy. OnExitBtn has no such
            // check, so leaving a button always clears its highlight.
            if(TSingleton<WinDoorOperation>.Instance().IsOperating())
                return;

            Transform imgTransform = obj.transform.Find("Image");

            if(imgTransform != null)
            {
                imgTransform.gameObject.SetActive(true);
            }
        }

        private void OnExitBtn(GameObject obj)
        {
            Transform imgTransform = obj.transform.Find("Image");

            if(imgTransform != null)
            {
                imgTransform.gameObject.SetActive(false);
            }
        }
    }

}
