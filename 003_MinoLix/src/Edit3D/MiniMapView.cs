/*
 * Side-panel presenter for the corner minimap that shows and switches the camera mode
 * (perspective/roam, overlook, top view) across the plain 3D, render, lights-edit and drop-ceiling
 * preview state families. Buttons and keys 1–3 read the current state from StateManager, then
 * either switch state directly or hand off to that family's view. ApplyModelChange and
 * SetStateBtnSprite highlight the matching entry of m_StateBtn, and the floor dropdown is rebuilt
 * with callbacks that call the current state's floor-selection interface. While IsDrawCamera is
 * set, OnRenderUI draws a camera marker for roam states. A click on the map without a drag moves
 * the roam camera to the matching world point, using m_bMouseMoved to tell clicks from drags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extention;
using MinoLix.Core;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.State;
using MinoLix.Game.States;
using MinoLix.CameraMgr;
using MinoLix.UIMgr;
using MinoLix.SidePanel;
using MinoLix.LightsEdit;
using MinoLix.RenderView;
using MinoLix.Main;
using MinoLix.Tool;

namespace MinoLix.Edit3D
{
    class MiniMapView : AbstractSidePanelViewPresenter
    {
        [SerializeField]
        private GameObject m_PerspectiveBtn;
        [SerializeField]
        private GameObject m_OverlookBtn;
        [SerializeField]
        private GameObject m_TopViewBtn;
        [SerializeField]
        private GameObject m_RenderTopViewBtn;
        [SerializeField]
        private RectTransform m_CornerMap;
        [SerializeField]
        private RectTransform m_FloorDropdownRct;
        [SerializeField]
        private FloorDropDown m_FloorDropDown;
        protected List<Dropdown.OptionData> m_FloorOptionDatas = new List<Dropdown.OptionData>();

        /// <summary>
        /// Set false on left-button down and true on any mouse move, so OnLButtonUp treats the
        /// release as a map click only when nothing moved in between.
        /// </summary>
        private bool m_bMouseMoved = false;

        /// <summary>
        /// Mode buttons by index: 0 perspective/roam, 1 overlook, 2 top view. Slot 2 is swapped by
        /// SwichTopView between the normal and the render top-view button.
        /// </summary>
        GameObject[] m_StateBtn;
        /// <summary>
        /// Last side-panel scale passed to IsDrawCamera; SetDrawCamera does nothing while it is
        /// NormalState.
        /// </summary>
        SidePanel.SidePanelScaleState m_curSidePanelState;

        #region Public
        protected override void PostInit()
        {
            base.PostInit();

            // ApplyModelChange and SetStateBtnSprite pick the button to highlight by its index in
            // this array.
            m_StateBtn = new GameObject[]
            {
                m_PerspectiveBtn, m_OverlookBtn, m_TopViewBtn
            };

            UIEventListener.Get(m_PerspectiveBtn).onClick = ClickPerspectiveBtn;
            UIEventListener.Get(m_OverlookBtn).onClick = ClickOverlookBtn;
            UIEventListener.Get(m_TopViewBtn).onClick = ClickTopViewBtn;
            // Both top-view buttons share one handler; SwichTopView decides which one is visible.
            UIEventListener.Get(m_RenderTopViewBtn).onClick = ClickTopViewBtn;
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Must run before SetStateBtnSprite so that slot 2 already points at the top-view
            // button shown for the current state.
            SwichTopView();
            SetStateBtnSprite();
        }

        #region SidePanel
        public void IsDrawCamera(SidePanelScaleState state)
        {
            // States other than NormalState and MaxState are recorded but leave IsDrawCamera
            // unchanged.
            m_curSidePanelState = state;

            switch (state)
            {
                case SidePanelScaleState.NormalState:
                    m_Model.Cast<Edit3DModel>().IsDrawCamera = false;
                    break;
                case SidePanelScaleState.MaxState:
                    m_Model.Cast<Edit3DModel>().IsDrawCamera = true;
                    break;
            }
        }

        public void SetDrawCamera(bool isDraw)
        {
            // In NormalState the camera marker stays off whatever isDraw is.
            if (m_curSidePanelState != SidePanelScaleState.NormalState)
            {
                m_Model.Cast<Edit3DModel>().IsDrawCamera = isDraw;
            }
        }

        public override void OnRenderUI()
        {
            // Runs on each UI render pass, so the marker is redrawn every frame while the flag is
            // set.
            if(m_Model.Cast<Edit3DModel>().IsDrawCamera)
            {
                DrawCamera();
            }
        }
        #endregion

        public void ApplyModelChange()
        {
            // Highlights the button for the current roam, overlook or top-view state and applies
            // that mode's camera-input and half-wall steps. The floor dropdown is rebuilt even
            // when no branch matched.
            BaseState curState = TSingleton<StateManager>.Instance().GetCurState();
            if (curState is RoamState || curState is Render_RoamState || curState is LightsEditRoamState)
            {
                SetStateBtnSpriteState(m_StateBtn[0]);
                EnterPerspectiveState();
                
            }
            else if (curState is OverlookState || curState is Render_OverlookState || curState is LightsEditOverlookState)
            {
                SetStateBtnSpriteState(m_StateBtn[1]);
                EnterOverlookState();
                
            }
            else if (curState is TopViewState || curState is Render_TopView || curState is LightsEditTopViewState)
            {
                SetStateBtnSpriteState(m_StateBtn[2]);
                EnterTopViewState();
            }
            InitFloorDropDown();
        }

        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            switch (key)
            {
                case KeyCode.Alpha1:
                    // Keys act only on the press and not while a text input has focus. The key is
                    // still reported as handled (true) in every case, so nothing else reacts to
                    // 1–3.
                    if (eKeyStat == PressedKey.Down && !TSingleton<UIHelper>.Instance().IsSelectedInputFiled())
                    {
                        ClickPerspectiveBtn(m_PerspectiveBtn);
                    }
                    return true;
                case KeyCode.Alpha2:
                    if (eKeyStat == PressedKey.Down && !TSingleton<UIHelper>.Instance().IsSelectedInputFiled())
                    {
                        ClickOverlookBtn(m_OverlookBtn);
                    }
                    return true;
                case KeyCode.Alpha3:
                    if (eKeyStat == PressedKey.Down && !TSingleton<UIHelper>.Instance().IsSelectedInputFiled())
                    {
                        ClickTopViewBtn(m_TopViewBtn);
                    }
                    return true;
                default:
                    break;
            }
            // All other keys are left to other handlers.
            return false;
        }

        public override bool OnLButtonDown(Vector3 pos)
        {
            m_bMouseMoved = false;
            // A press inside the corner map is consumed so it does not reach the scene.
            if(ViewPresenter.ScreenPointTest(m_CornerMap, (Vector2)pos))
            {
                return true;
            }
            return false;
        }

        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            m_bMouseMoved = true;
            // Returning false lets other handlers still receive the move.
            return false;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            // With the camera marker hidden, the map does not take clicks.
            if(!m_Model.Cast<Edit3DModel>().IsDrawCamera)
            {
                return false;
            }
            if (!m_bMouseMoved && 
                ViewPresenter.ScreenPointTest(m_CornerMap, (Vector2)pos))
            {
                BaseState curState = TSingleton<StateManager>.Instance().GetCurState();
                if (curState is RoamState || curState is LightsEditRoamState || curState is Render_RoamState ||
                    curState is DropCeilingPreviewRoamState)
                {
                    Vector3[] arrCornersPos = new Vector3[4];
                    Vector2 vMapTransPos = Vector2.zero;

                    // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right.
                    // Averaging the x of corners 0 and 3 and the y of corners 0 and 1 therefore
                    // gives the map's centre.
                    m_CornerMap.GetWorldCorners(arrCornersPos);
                    vMapTransPos.x = (arrCornersPos[0].x + arrCornersPos[3].x) * 0.5f;
                    vMapTransPos.y = (arrCornersPos[0].y + arrCornersPos[1].y) * 0.5f;

                    // The click is made relative to the map centre and divided by the canvas scale
                    // to undo UI scaling. For example, centre (200,150), click (250,200) and
                    // scaleFactor 2 give (25,25).
                    Vector2 vMapPos = (Vector2)pos - vMapTransPos;
                    Vector2 vWorldPos = MainGameLoop.Get().MapPos2WorldPos(vMapPos / m_Canvas.scaleFactor);
                    Floor floor = TSingleton<House>.Instance().GetCurrentFloor();
                    // The camera moves only when PointRectTest returns 1 for the current floor's
                    // bounds and the point lies inside a room.
                    int nRetFlag = CGMath.PointRectTest(floor.GetBound(), vWorldPos);
                    if(nRetFlag == 1 && TSingleton<House>.Instance().IsPos2DInRoom(vWorldPos))
                    {
                        // Combines the 2D point with the current floor's start height to form the
                        // new camera position.
                        Vector3 vNewPos2D = CGMath.Vector2ToVector3(vWorldPos, floor.GetStartHeight());
                        TSingleton<CameraManager>.Instance().Current.SetPosition(vNewPos2D);
                    }
                }
                // Returns true for any still click on the map, including in non-roam states where
                // nothing moves.
                return true;
            }
            return false;
        }

        #endregion

        #region Private
        private void SwichTopView()
        {
            // Render states show the render top-view button instead of the normal one and put it
            // in slot 2 of m_StateBtn.
            if(TSingleton<StateManager>.Instance().GetCurState() is RenderState)
            {
                m_RenderTopViewBtn.SetActive(true);
                m_TopViewBtn.SetActive(false);
                m_StateBtn[2] = m_RenderTopViewBtn;
            }
            else
            {
                m_RenderTopViewBtn.SetActive(false);
                m_TopViewBtn.SetActive(true);
                m_StateBtn[2] = m_TopViewBtn;
            }
        }

        private void DrawCamera()
        {
            // Exact type comparison, unlike the is checks elsewhere, so only these four classes
            // themselves draw the marker and their subclasses do not.
            Type type = TSingleton<StateManager>.Instance().GetCurState().GetType();
            if (type == typeof(RoamState) || 
                type == typeof(Render_RoamState) || 
                type == typeof(LightsEditRoamState) || 
                type == typeof(DropCeilingPreviewRoamState))
            {
                RoamCamera camera = TSingleton<CameraManager>.Instance().Current as RoamCamera;
                // Without a roam camera or its character there is nothing to place on the map.
                if (camera == null || camera.Character == null)
                {
                    return;
                }
                Vector3 vCharacterWorldPos = camera.Character.transform.position;
                // Inverse of the click mapping in OnLButtonUp: the map offset is multiplied by the
                // canvas scale and then added to the map centre.
                Vector2 vCharacterMapPos = MainGameLoop.Get().WorldPosMapPos2(vCharacterWorldPos) * m_Canvas.scaleFactor;
                Vector3[] arrCornersPos = new Vector3[4];
                Vector2 vMapTransPos = Vector2.zero;
                m_CornerMap.GetWorldCorners(arrCornersPos);
                vMapTransPos.x = (arrCornersPos[0].x + arrCornersPos[3].x) * 0.5f;
                vMapTransPos.y = (arrCornersPos[0].y + arrCornersPos[1].y) * 0.5f;

                Vector2 vMainCamita2DPos = Vector2.zero;
                vMainCamita2DPos = vCharacterMapPos + vMapTransPos;
                // The camera's forward is projected to 2D and normalised, then y is negated. The
                // side axis is CGMath.VectorNormal of that direction.
                Vector2 vTargetCamea2DDir = CGMath.Vector3ToVector2(TSingleton<CameraManager>.Instance().Current.GetCamera().transform.forward).normalized;
                vTargetCamea2DDir.y *= -1;
                Vector2 vNormalCamea2DDir = CGMath.VectorNormal(vTargetCamea2DDir);
                // Quad 30 units wide and 30 long. Its back edge is centred on the character (±15
                // along the side axis), and it extends 30 along the facing direction.
                Vector2[] arrCameaPosVerts = new Vector2[4]{
                    vMainCamita2DPos - vNormalCamea2DDir * 0.5f * 30,
                    vMainCamita2DPos - vNormalCamea2DDir * 0.5f * 30 + vTargetCamea2DDir * 30,
                    vMainCamita2DPos + vNormalCamea2DDir * 0.5f * 30 + vTargetCamea2DDir * 30,
                    vMainCamita2DPos + vNormalCamea2DDir * 0.5f * 30,
                };
                // UV corners follow the vertex order, so texture v runs from the character outward
                // along the facing direction and u runs across it.
                Vector2[] arrUv = new Vector2[4]{ 
                Vector2.zero , Vector2.up , Vector2.one , Vector2.right};
                Material m = TSingleton<MaterialPool>.Instance().GetMaterial(DefaultProperty.DRAGUI_MATERIAL);
                m.SetTexture("_MainTex", DefaultProperty.CAMERA_TARGET_TEXTURE);
                m.SetColor("_Color", Color.white);
                GLDraw.DrawQuad2D(arrCameaPosVerts.ToList(), arrUv.ToList(), m);
                // A yellow disc of radius 3 marks the character's own position on top of the quad.
                GLDraw.DrawRoundFace2D(vMainCamita2DPos, 3f, Color.yellow);
            }
        }

        private void ClickPerspectiveBtn(GameObject obj)
        {
            // Plain 3D states switch state here. Render, lights-edit and drop-ceiling preview
            // states hand off to their own view. Any other state ignores the click.
            BaseState firstState = TSingleton<StateManager>.Instance().GetCurState();

            if (firstState is ThreeDState)
            {
                SwitchToPerspective();
            }
            else if (firstState is RenderState)
            {
                TSingleton<UIController>.Instance().GetView<RenderCameraSettingView>().OnClickRenderRoam();
            }
            else if (firstState is LightsEditState)
            {
                TSingleton<UIController>.Instance().GetView<LightsEditView>().SwitchToPerspective();
            }
            else if (firstState is DropCeilingPreview3DState)
            {
                TSingleton<UIController>.Instance().GetView<DropCeilingPreview3DView>().SwitchToPerspective();
            }
        }

        private void ClickOverlookBtn(GameObject obj)
        {
            BaseState firstState = TSingleton<StateManager>.Instance().GetCurState();

            if (firstState is ThreeDState)
            {
                SwitchToOverLook();
            }
            else if (firstState is RenderState)
            {
                TSingleton<UIController>.Instance().GetView<RenderCameraSettingView>().OnClickRenderOverLook();
            }
            else if (firstState is LightsEditState)
            {
                TSingleton<UIController>.Instance().GetView<LightsEditView>().SwitchToOverLook();
            }
            else if (firstState is DropCeilingPreview3DState)
            {
                TSingleton<UIController>.Instance().GetView<DropCeilingPreview3DView>().SwitchToOverLook();
            }
        }

        private void ClickTopViewBtn(GameObject obj)
        {
            BaseState firstState = TSingleton<StateManager>.Instance().GetCurState();

            if (firstState is ThreeDState)
            {
                SwitchToTopView();
            }
            else if (firstState is RenderState)
            {
                TSingleton<UIController>.Instance().GetView<RenderCameraSettingView>().OnClickRenderPanorama();
            }
            else if (firstState is LightsEditState)
            {
                TSingleton<UIController>.Instance().GetView<LightsEditView>().SwitchToTopView();
            }
            else if (firstState is DropCeilingPreview3DState)
            {
                TSingleton<UIController>.Instance().GetView<DropCeilingPreview3DView>().SwitchToTopView();
            }
        }

        private void EnterPerspectiveState()
        {
            Edit3DSettingView m_Edit3DSettingView = TSingleton<UIController>.Instance().GetView<Edit3DSettingView>();
            m_Edit3DSettingView.Get3DSettingPanleInstance().EnableCameraInput(true);

            // All three modes leave the floor dropdown fully opaque and usable.
            ChangeDropDownState(1, true);
        }

        private void EnterOverlookState()
        {
            Edit3DSettingView m_Edit3DSettingView = TSingleton<UIController>.Instance().GetView<Edit3DSettingView>();
            // Calls LoadHalfWall and then disables camera input, as leaving perspective does.
            m_Edit3DSettingView.LoadHalfWall();
            ExitPerspectiveState();

            ChangeDropDownState(1, true);
        }

        private void EnterTopViewState()
        {
            // Runs both exit steps: camera input off, then ReloadHalfWall.
            ExitPerspectiveState();
            ExitOverlookState();

            ChangeDropDownState(1, true);
        }

        //设置DropDown的透明度和是否可用
        private void ChangeDropDownState(float myAlpha, bool canUse)
        {
            // Color is a struct, so it is read, changed and written back; changing a copy alone
            // would not apply. myAlpha is in the 0–1 range.
            Color my = m_FloorDropdownRct.GetComponent<Image>().color;
            my.a = myAlpha;
            m_FloorDropdownRct.GetComponent<Image>().color = my;
            m_FloorDropdownRct.GetComponent<Dropdown>().interactable = canUse;
        }

        private void ExitPerspectiveState()
        {
            Edit3DSettingView m_Edit3DSettingView = TSingleton<UIController>.Instance().GetView<Edit3DSettingView>();
            m_Edit3DSettingView.Get3DSettingPanleInstance().EnableCameraInput(false);
        }

        private void ExitOverlookState()
        {
            Edit3DSettingView m_Edit3DSettingView = TSingleton<UIController>.Instance().GetView<Edit3DSettingView>();
            m_Edit3DSettingView.ReloadHalfWall();
        }

        /// <summary>
        /// 切换到3D-OverLook到OverLook
        /// </summary>
        public void SwitchToOverLook()
        {
            // The guard keeps the async transition from restarting when already in this state.
            if (!(TSingleton<StateManager>.Instance().GetCurState() is OverlookState))
            {
                TSingleton<StateManager>.Instance().GotoStateAsync(typeof(OverlookState));
            }
        }

        /// <summary>
        /// 切换到3D-OverLook到3D-Roam
        /// </summary>
        public void SwitchToPerspective()
        {
            if (!(TSingleton<StateManager>.Instance().GetCurState() is RoamState))
            {
                if (TSingleton<House>.Instance().InitCamera)
                {
                    TSingleton<StateManager>.Instance().GotoStateAsync(typeof(RoamState));
                }
                else
                {
                    TSingleton<StateManager>.Instance().GotoStateAsync(typeof(RoamState));
                }
            }
        }

        /// <summary>
        /// 切换到3D-OverLook到3D-TopView
        /// </summary>
        public void SwitchToTopView()
        {
            if (!(TSingleton<StateManager>.Instance().GetCurState() is TopViewState))
            {
                TSingleton<StateManager>.Instance().GotoStateAsync(typeof(TopViewState));
            }
        }

        /// <summary>
        /// 改变state按钮的sprite
        /// </summary>
        public void SetStateBtnSprite()
        {
            // Within each family the roam state maps to button 0 and overlook to 1. Any other
            // member of the family maps to 2, the top-view button.
            BaseState firstState = TSingleton<StateManager>.Instance().GetCurState();
            
            if(firstState is ThreeDState)
            {
                if(firstState is RoamState)
                {
                    SetStateBtnSpriteState(m_StateBtn[0]);
                }
                else if(firstState is OverlookState)
                {
                    SetStateBtnSpriteState(m_StateBtn[1]);
                }
                else
                {
                    SetStateBtnSpriteState(m_StateBtn[2]);
                }
            }
            else if(firstState is RenderState)
            {
                if (firstState is Render_RoamState)
                {
                    SetStateBtnSpriteState(m_StateBtn[0]);
                }
                else if (firstState is Render_OverlookState)
                {
                    SetStateBtnSpriteState(m_StateBtn[1]);
                }
                else
                {
                    SetStateBtnSpriteState(m_StateBtn[2]);
                }
            }
            else if(firstState is LightsEditState)
            {
                if(firstState is LightsEditRoamState)
                {
                    SetStateBtnSpriteState(m_StateBtn[0]);
                }
                else if(firstState is LightsEditOverlookState)
                {
                    SetStateBtnSpriteState(m_StateBtn[1]);
                }
                else
                {
                    SetStateBtnSpriteState(m_StateBtn[2]);
                }
            }
            else if(firstState is DropCeilingPreview3DState)
            {
                if (firstState is DropCeilingPreviewRoamState)
                {
                    SetStateBtnSpriteState(m_StateBtn[0]);
                }
                else if (firstState is DropCeilingPreviewOverLookState)
                {
                    SetStateBtnSpriteState(m_StateBtn[1]);
                }
                else
                {
                    SetStateBtnSpriteState(m_StateBtn[2]);
                }
            }
        }
        private void SetStateBtnSpriteState(GameObject obj)
        {
            // The button's spriteState images are assigned straight to its Image. The chosen
            // button shows its highlighted sprite and every other entry its disabled sprite.
            obj.GetComponent<Image>().sprite = obj.GetComponent<Button>().spriteState.highlightedSprite;
            for (int i = 0; i < m_StateBtn.Length; i ++ )
            {
                if(!obj.Equals(m_StateBtn[i]))
                {
                    m_StateBtn[i].GetComponent<Image>().sprite = m_StateBtn[i].GetComponent<Button>().spriteState.disabledSprite;
                }
            }
        }

        public void InitFloorDropDown()
        {
            // Overlook states pass (canUse, isAllFloorCanUse) = (true, true), roam states (false,
            // false), and every other state (false, true), together with the two floor callbacks
            // below.
            bool canUse = false, isAllFloorCanUse = true;

            BaseState curState = TSingleton<StateManager>.Instance().GetCurState();
            //设置DropDown按钮的属性
            if (curState is OverlookState ||
                curState is Render_OverlookState ||
                curState is DropCeilingPreviewOverLookState ||
                curState is LightsEditOverlookState)
            {
                canUse = true;
            }
            else if (curState is RoamState ||
                curState is Render_RoamState ||
                curState is DropCeilingPreviewRoamState ||
                curState is LightsEditRoamState)
            {
                isAllFloorCanUse = false;
            }
            m_FloorDropDown.InitFloorDropDown(canUse, isAllFloorCanUse, MiniMapSelectOneFloor, MiniMapSelectAllFloor);
        }

        public void SwitchFloor(Floor floor)
        {
            // The map texture is rebuilt after the dropdown changes floor so the minimap shows the
            // new floor.
            m_FloorDropDown.SwitchFloor(floor);
            MainGameLoop.Get().UpdateMapTexture();
        }

        void MiniMapSelectOneFloor()
        {
            // Single-floor callback: each family calls its mode's floor-selection interface. The
            // map texture is refreshed in every case, including states outside these groups.
            BaseState curState = TSingleton<StateManager>.Instance().GetCurState();
            //小地图点击
            if (curState is OverlookState ||
                curState is Render_OverlookState ||
                curState is DropCeilingPreviewOverLookState ||
                curState is LightsEditOverlookState)
            {
                (curState as IOverlookFloorSelectable).LookOneFloor();
            }
            else if(curState is RoamState ||
                curState is Render_RoamState ||
                curState is DropCeilingPreviewRoamState ||
                curState is LightsEditRoamState)
            {
                (curState as IRoamStateFloorSelectable).InitFloorAndCamera();
            }
            else if(curState is TopViewState ||
                curState is Render_TopView ||
                curState is DropCeilingPreviewTopViewState ||
                curState is LightsEditTopViewState)
            {
                (curState as ITopViewStateFloorSelectable).InitFloorAndCamera();
            }
            MainGameLoop.Get().UpdateMapTexture();
        }

        void MiniMapSelectAllFloor()
        {
            // Only overlook states act on the all-floors choice; elsewhere this does nothing.
            // Unlike the single-floor callback, it does not refresh the map texture.
            BaseState curState = TSingleton<StateManager>.Instance().GetCurState();
            if (curState is OverlookState ||
                curState is Render_OverlookState ||
                curState is DropCeilingPreviewOverLookState ||
                curState is LightsEditOverlookState)
            {
                (curState as IOverlookFloorSelectable).LookAllFloor();
            }
        }

        #endregion

    }
}
