using MinoLix.Core;
using MinoLix.Core.IO;
using MinoLix.Game;
using MinoLix.Game.State;
using MinoLix.Game.States;
using MinoLix.OM;
using MinoLix.Tool;
using MinoLix.UI;
using MinoLix.UIMgr;
using MinoLix.Utility;
using PritaDex.Utility;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using HouseManager = MinoLix.Game.HouseManager;
using WinDoor = MinoLix.Game.WinDoor;

namespace MinoLix.Draw2D
{
    public partial class Draw2DView : ViewPresenter
    {
        private ColorSegment2D[] m_DrawLines = new ColorSegment2D[202];
        private Color m_cGridColor = new Color32(210, 210, 210, 255);
        private Color m_cMidGridColor = new Color32(102, 102, 102, 255);
        private Color m_cWallLineColor = new Color32(102, 102, 102, 255);
        private Color m_cAdsorbLineColor = Color.green;
        private Color m_cNormalWallColor = new Color32(188, 188, 188, 255);
        private Color m_cMainWallColor = Color.black;
        private Color m_cSpecialWallColor = Color.white;
        private Color m_cHoverWallColor = new Color32(68, 136, 225, 255);
        private Color m_cNormalPointColor = new Color32(153, 153, 153, 127);
        private Color m_cHoverPointColor = new Color32(68, 136, 225, 255);
        private Color m_cDraggingLineNormalColor = new Color(0.2f, 0.2f, 0.2f, 1f);
        private Color m_cDraggingLineErrorColor = Color.red;
        private Color m_cInnerLineColor = new Color32(122, 228, 255, 136);
        private Color32 col = new Color32(127, 127, 127, 255);

        private Vector2 m_vClick = Vector2.zero;

        private Vector2 m_vCanvasCenter = Vector2.zero;

        private bool m_bRoomState = true;

        private bool m_bShowRoom = true;
        private float m_TipsIntervalTime = 13;
        private Vector2 m_vBgImageOffset = Vector2.zero;

        private Color m_IsSelectedColor = new Color32(6, 152, 255, 100);
        private List<Vector2> m_lstBgImgRect = new List<Vector2>();

        public bool ShowName { get; set; } = true;

        public bool ShowProportion { get; set; } = true;

        public class BackupData
        {
            public float m_fPixelScale = 1.0f;
            public Vector2 m_vCenter = Vector2.zero;
        }

        /// <summary>
        /// Re-clicks the tool toggle that is currently selected so its mode restarts. It returns
        /// early while any vertex, flue, stair, pillar or window/door drag is in progress, so an
        /// active operation is never interrupted.
        /// </summary>
        private void GoBackPreToggle()
        {
            if (null == m_CurrentSelectToggle) return;
            if (TSingleton<OpVertexManager>.Instance().IsOperating()) return;
            if (TSingleton<FlueOperation>.Instance().IsOperating()) return;
            if (TSingleton<StairOperation>.Instance().IsOperating()) return;

            if (TSingleton<PillarOperation>.Instance().IsOperating()) return;
            if (TSingleton<WinDoor.WinDoorOperation>.Instance().IsOperating()) return;

            if (m_tglDrawWall == m_CurrentSelectToggle) { ClickDrawWall(m_tglDrawWall); return; }
            if (m_tglDrawRoom == m_CurrentSelectToggle) { ClickDrawRoom(m_tglDrawRoom); return; }
            if (m_tglAddBayWindow == m_CurrentSelectToggle) { ClickAddBayWindow(m_tglAddBayWindow); return; }
            if (m_tglAddDoor == m_CurrentSelectToggle) { ClickAddDoor(m_tglAddDoor); return; }
            if (m_tglAddDoubleDoor == m_CurrentSelectToggle) { ClickAddDoubleDoor(m_tglAddDoubleDoor); return; }
            if (m_tglAddFrenchWindow == m_CurrentSelectToggle) { ClickAddFrenchWindow(m_tglAddFrenchWindow); return; }
            if (m_tglAddMoveDoor == m_CurrentSelectToggle) { ClickAddMoveDoor(m_tglAddMoveDoor); return; }
            if (m_tglAddPillar == m_CurrentSelectToggle) { ClickAddPillar(m_tglAddPillar); return; }
            if (m_tglAddWallOpening == m_CurrentSelectToggle) { ClickAddWallOpening(m_tglAddWallOpening); return; }
            if (m_tglAddWindow == m_CurrentSelectToggle) { ClickAddWindow(m_tglAddWindow); return; }
        }

        /// <summary>
        /// Hit radius for a window or door point. It never goes below OpVertexManager.POINT_RADIUS
        /// and grows to half the extent of the attached wall. For example, an extent of 0.4 gives
        /// 0.2, and 0.2 is used if it is larger than POINT_RADIUS.
        /// </summary>
        private float GetWinDoorPointRadius(WinDoor.Drag2DInfo info)
        {
            // Without an attached segment there is no extent to measure, so the radius is 0.
            if (null == info || null == info.AttachedSeg) return 0.0f;


            HouseManager.Floor floor = TSingleton<HouseManager.House>.Instance().GetCurrentFloor();


            float fRadius = OpVertexManager.POINT_RADIUS;
            float fRad = floor.GetSegmentExtent(info.AttachedSeg) * 0.5f;
            if (fRad > fRadius) fRadius = fRad;

            return fRadius;
        }

        /// <summary>
        /// The counter is never reset here, so only the first call ever shows a message. Later
        /// calls only increment the counter.
        /// </summary>
        private void TipsOnlyOnce(string tip)
        {
            m_TipsCalledCount++;
            if (m_TipsCalledCount == 1)
            {
                TSingleton<UIHelper>.Instance().LogMessage(tip, HUD.MessageColor.Black);
            }
        }

        /// <summary>
        /// Advances to the next tip once m_TipsIntervalTime (13 seconds) has passed since the last
        /// change, and wraps from the last tip back to the first.
        /// </summary>
        private void TipsCarousel()
        {
            if (m_TipsShowTime + m_TipsIntervalTime < Time.time)
            {
                m_TipsShowTime = Time.time;
                // If the current tip is not in the list, it resets to the first entry but returns
                // before assigning m_textTip. The new text therefore only shows on the next cycle.
                if (!m_lstTips.Contains(m_strTip))
                {
                    m_strTip = m_lstTips[0];
                    return;
                }
                else
                {
                    int index = m_lstTips.IndexOf(m_strTip);
                    if (index == m_lstTips.Count - 1)
                    {
                        m_strTip = m_lstTips[0];
                    }
                    else
                    {
                        m_strTip = m_lstTips[index + 1];
                    }
                }

                this.m_textTip.text = m_strTip;
            }
        }

        /// <summary>
        /// Edits a copy of the house info and writes it back through SetHouseInfo. A null name is
        /// stored as an empty string.
        /// </summary>
        private void HouseModelNameChanged(string name)
        {
            HouseManager.HouseInfo houseInfo = TSingleton<HouseManager.House>.Instance().GetHouseInfoCopy();
            if (name == null)
                name = "";
            houseInfo.m_strName = name;
            TSingleton<MinoLix.Game.HouseManager.House>.Instance().SetHouseInfo(houseInfo, true);
        }

        public void OnTransparentsWall(float tranValue)
        {
            // Converts the incoming value from a percentage to a fraction, so 50 becomes 0.5.
            m_fWallTransparentValue = tranValue * 0.01f;
        }

        /// <summary>
        /// Clears selection and hover in the model and in the pillar, flue and stair operations,
        /// then hides the right-hand menu and the 2D menu view.
        /// </summary>
        public void ClearSelectState()
        {
            this.Draw2DModel.ClearSelected();
            this.Draw2DModel.ClearHover();
            TSingleton<PillarOperation>.Instance().ClearSelected();
            TSingleton<FlueOperation>.Instance().ClearSelected();
            TSingleton<StairOperation>.Instance().ClearSelected();
            m_bIsMultipleSelected = false;
            this.RightMenuCtrl(View2DFlag.None);
            TSingleton<UIHelper>.Instance().ShowDraw2DMenuView(false);
        }

        /// <summary>
        /// Takes the wall colour from the house info and pushes it to the global view's colour
        /// panel so the two stay in sync.
        /// </summary>
        private void SetWallColor()
        {
            HouseManager.HouseInfo houseInfo = TSingleton<HouseManager.House>.Instance().GetHouseInfoCopy();
            m_cNormalWallColor = houseInfo.m_cWall2DColor;
            TSingleton<UIController>.Instance().GetView<Draw2DGlobalView>().SetColorPanel(m_cNormalWallColor);
        }

        /// <summary>
        /// 若当前楼层没有客厅，则将面积最大的房间设为客厅
        /// </summary>
        private void SetDefaultLivingRoom()
        {
            List<HouseManager.Room> rooms = TSingleton<HouseManager.House>.Instance().GetCurrentFloor().GetRooms();
            // With no rooms there is nothing to mark.
            if (rooms.Count < 1) return;

            int biggestIndex = 0;
            // Only rooms with an area strictly greater than 0 can replace index 0. If every area
            // is 0 or below, the first room is marked. On equal areas, the earlier room wins.
            float maxAcreage = 0;
            for (int i = 0; i < rooms.Count; i++)
            {
                HouseManager.Room room = rooms[i];
                if (room.RoomName == "客厅")
                {
                    // An existing living room anywhere on the floor stops the method without
                    // changing anything, even if larger rooms were seen before it.
                    return;
                }
                else
                {
                    float acreage = room.FloorAcreage;
                    if (acreage > maxAcreage)
                    {
                        maxAcreage = acreage;
                        biggestIndex = i;
                    }
                }
            }

            rooms[biggestIndex].RoomName = "客厅";

        }

        /// <summary>
        /// Rubber-band selection is drawn and applied every call while multi-select is active and
        /// Control is not held. The rectangle runs from the click point to the current mouse
        /// position.
        /// </summary>
        private void MultipleOperation()
        {
            if (m_bIsMultipleSelected && !m_IsPressControl)
            {
                Rect rect = TSingleton<Draw2DMultipleSelectedOperation>.Instance().GetRectData(m_vClick, Input.mousePosition);
                GLDraw.DrawTritrip2D(TSingleton<Draw2DMultipleSelectedOperation>.Instance().GetRectPoints(rect), new Color32(6, 152, 255, LINECOUNT));
                TSingleton<Draw2DMultipleSelectedOperation>.Instance().MultipleSelectOperation(rect);
            }
        }

        /// <summary>
        /// Only the toolbar and the main menu count as UI here. Other panels are not tested.
        /// </summary>
        private bool IsMousePointOnUI(Vector3 vPos)
        {

            if (ViewPresenter.ScreenPointTest(m_ToolBar, vPos) || ViewPresenter.ScreenPointTest(m_MainMenu, vPos))
            {
                return true;
            }

            return false;
        }

        public void SetEditCopyingPanelOpen()
        {
            m_HouseImgPanel.SetActive(true);
            m_HouseImgPanelBtn.SetActive(true);
            m_panelEditHouseImgTip.SetActive(true);
        }
        public void SetEditCopyingPanelClose()
        {
            m_HouseImgPanel.SetActive(false);
            m_HouseImgPanelBtn.SetActive(false);
            m_panelEditHouseImgTip.SetActive(false);
        }

        [ConsoleAttribute]
        static void CenterHouse()
        {
            TSingleton<UIController>.Instance().GetView<Draw2DView>().AdjustToCenter(false);
        }

        /// <summary>
        /// An empty current floor is refused with a message. Otherwise the given loupan name is
        /// written into the house info before saving.
        /// </summary>
        [ConsoleAttribute]
        static private void Save(string loupan)
        {
            if (TSingleton<HouseManager.House>.Instance().GetCurrentFloor().IsEmpty())
            {
                TSingleton<UIHelper>.Instance().LogMessage("空户型不能保存.", HUD.MessageColor.Black);
                return;
            }

            HouseManager.HouseInfo pInfo = TSingleton<HouseManager.House>.Instance().GetHouseInfoCopy();
            pInfo.m_strLoupan = loupan;
            TSingleton<HouseManager.House>.Instance().SetHouseInfo(pInfo, true);
            string fullFileName = TSingleton<UserHelper>.Instance().GenerateCacheFilePath();
            if (!string.IsNullOrEmpty(fullFileName))
            {
                // Any existing cache file is deleted before the asynchronous save targets that
                // same path.
                FileHelper.DeleteFile(fullFileName);
                TSingleton<MinoLix.Game.State.StateManager>.Instance().GotoStateAsync(typeof(SaveState), new SavingOptions(typeof(Draw2DState), HouseManager.HouseType.e_2DType, fullFileName, false));
            }
        }

        [ConsoleAttribute]
        static private void LoadPure()
        {
            string path = null;
            // A result of 0 from the file dialog is treated as cancelled.
            if (0 == StaticFuncs.DisplayFileSelect(PcWindowsSetting.ParentHandle, "打开户型文件", "hpack文件(*.hpack)|*.hpack||", ref path))
                return;
            if (!string.IsNullOrEmpty(path))
            {
                TSingleton<Game.HouseManager.House>.Instance().SetLoadingPath(path);
                // The state change only starts after the loading path is set, and a refused state
                // change is reported to the user.
                if (!TSingleton<MinoLix.Game.State.StateManager>.Instance().GotoStateAsync(typeof(LoadHpackState)))
                    TSingleton<UIHelper>.Instance().LogMessage("打开文件失败！", HUD.MessageColor.Black);
            }
        }
    }
}
