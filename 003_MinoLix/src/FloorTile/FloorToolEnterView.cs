/*
 * Runs the screen where the user picks a room on the current floor before entering floor-tile
 * editing. A left click picks the first room under the cursor, and OnRender outlines that room
 * every frame. The enter button is interactable only after a successful pick; it writes the room
 * into the FloorTileEditView model and switches to FloorTileEditState. A right-button release
 * clears the pick. The exit button returns to the state given to SetPreState, or to RoamState when
 * none was given, and re-enables the main bar. Showing the view disables enter and passes Init to
 * the floor drop-down's initialisation.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI.Extention;
using MinoLix.Core;
using MinoLix.CameraMgr;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.States;
using MinoLix.Game.State;
using MinoLix.UIMgr;
using MinoLix.MainBar;
using UnityEngine.UI;

namespace MinoLix.FloorTile
{
    public class FloorToolEnterView : ViewPresenter
    {
        // 颜色不能设成128，因为Tween中的Cell也是128，背后面积会覆盖掉；白色也会有问题，砖上的线会被覆盖掉
        private Color m_colRoomSelected = new Color32(0, 122, 204, 200);

        [SerializeField]
        private GameObject m_EnterBtn;
        [SerializeField]
        private GameObject m_ExitBtn;
        [SerializeField]
        private FloorDropDown m_FloorDropDown;

        /// <summary>
        /// Set from outside through SetPreState; while null, exit falls back to RoamState.
        /// </summary>
        private BaseState m_PreState = null;
        /// <summary>
        /// Room from the last left click; null means nothing is picked, so nothing is drawn and
        /// enter is ignored.
        /// </summary>
        private Room m_SelectedRoom = null;

        protected override void PostInit()
        {
            base.PostInit();

            UIEventListener.Get(m_EnterBtn).onClick = OnClickEnterBtn;
            UIEventListener.Get(m_ExitBtn).onClick = OnClickExitBtn;
        }

        protected override void OnShow()
        {
            base.OnShow();

            // Enter stays disabled until OnLButtonDown finds a room.
            DisableEnterBtn();
            InitFloorDropDown();
        }

        protected override void OnHide()
        {
            base.OnHide();

            m_SelectedRoom = null;
            // 这里没有设置FloorDropDown为空，如果下拉框第1项就是当前层的，则值改变事件不会被调用
        }

        private void OnClickEnterBtn(GameObject obj)
        {
            // This check also covers a left click that missed every room, because that sets the
            // selection to null without disabling the button.
            if (m_SelectedRoom != null)
            {
                FloorTileEditModel model = TSingleton<UIController>.Instance().GetView<FloorTileEditView>().GetModel() as FloorTileEditModel;
                model.SelectedRoom = m_SelectedRoom;

                // The room is stored in the edit model before the state switch is requested.
                TSingleton<StateManager>.Instance().GotoStateAsync(typeof(FloorTileEditState));
            }
        }

        private void OnClickExitBtn(GameObject obj)
        {
            GotoPreState();
            TSingleton<UIController>.Instance().GetView<MainBarView>().DisableBtnOrActiveBtn(true);
        }

        public override void OnRender()
        {
            DrawSelectedRoom();
        }

        /// <summary>
        /// pos is a Vector3 but GetHoverRoom takes a Vector2, so the implicit conversion drops z
        /// before the camera lookup.
        /// </summary>
        public override bool OnLButtonDown(Vector3 pos)
        {
            m_SelectedRoom = GetHoverRoom(pos);
            if (m_SelectedRoom != null)
            {
                EnableEnterBtn();
            }

            return true;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            return true;
        }

        public override bool OnRButtonDown(Vector3 pos)
        {
            return true;
        }

        public override bool OnRButtonUp(Vector3 pos)
        {
            // A right-button release clears the pick and the button together, so the two stay in
            // step.
            m_SelectedRoom = null;
            DisableEnterBtn();

            return true;
        }

        private void GotoPreState()
        {
            if (m_PreState != null)
            {
                // Only the saved state's runtime type is passed; the state manager is asked for a
                // state of that type.
                TSingleton<StateManager>.Instance().GotoStateAsync(m_PreState.GetType());
            }
            else
            {
                TSingleton<StateManager>.Instance().GotoStateAsync(typeof(RoamState));
            }
        }

        private void EnableEnterBtn()
        {
            m_EnterBtn.GetComponent<Button>().interactable = true;
        }

        private void DisableEnterBtn()
        {
            m_EnterBtn.GetComponent<Button>().interactable = false;
        }

        private void DrawSelectedRoom()
        {
            if (m_SelectedRoom != null)
            {
                // Every outline vertex gets the same z of 9.
                float z = 9f;
                GPCWrapper.Polygon polyonNotCutHole = m_SelectedRoom.FloorPolygon;
                // Outer and hole contours are outlined alike.
                for (int i = 0; i < polyonNotCutHole.NofContours; i++)
                {
                    // Collinear points within 0.001 are merged, so a straight wall is drawn as one
                    // run.
                    Vector2[] roomBoundaryArray = CGMath.MergeCollinearPoints(polyonNotCutHole.GetContour(i).ToList(), 0.001f).ToArray();
                    // One extra slot closes the loop: 4 corners give 5 points, with the last equal
                    // to the first.
                    Vector3[] roomBoundaryArray3D = new Vector3[roomBoundaryArray.Length + 1];
                    for (int j = 0; j < roomBoundaryArray.Length; j++)
                    {
                        roomBoundaryArray3D[j] = CGMath.Vector2ToVector3(roomBoundaryArray[j], z);
                    }
                    roomBoundaryArray3D[roomBoundaryArray3D.Length - 1] = roomBoundaryArray3D[0];

                    GLDraw.DrawThickLine3Ds(roomBoundaryArray3D, m_colRoomSelected, 32u, 0.05f);
                }
            }
        }

        private Room GetHoverRoom(Vector2 vScreenPos)
        {
            // The Vector2 is widened back with z 0 for ScreenToWorldPoint, then the world point is
            // flattened to 2D.
            Vector2 point = CGMath.Vector3ToVector2(TSingleton<CameraManager>.Instance().GetCamera().ScreenToWorldPoint(vScreenPos));

            List<Room> listRooms = TSingleton<House>.Instance().GetCurrentFloor().GetRooms();
            for (int i = 0; i < listRooms.Count; i++)
            {
                // The first room containing the point within 0.001 wins; if none matches, the
                // method returns null.
                if (listRooms[i].IsPointInRoom(point, 0.001f, false) == true)
                {
                    return listRooms[i];
                }
            }

            return null;
        }

        public void SetPreState(BaseState state)
        {
            m_PreState = state;
        }

        private void Init()
        {
            // Clears the pick and resets the camera, but only when the current state is a
            // FloorToolEnterState.
            m_SelectedRoom = null;
            DisableEnterBtn();

            FloorToolEnterState state = TSingleton<StateManager>.Instance().GetCurState() as FloorToolEnterState;
            if (state != null)
            {
                state.InitCameraPos();
            }
        }

        private void InitFloorDropDown()
        {
            m_FloorDropDown.InitFloorDropDown(false, true, Init, null);
        }
    }
}
