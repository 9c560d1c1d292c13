/*
 * Context menu for a wall face. It copies and pastes area groups between faces and creates or
 * deletes a room's skirting lines. OnCopy stores the clicked face as the shared copy base on the
 * wall-face operation. Paste later copies that base's area group onto the target face's room and
 * segment. After the base show, Show sets which item objects are visible from the copy base, the
 * face's area group, and whether the owning room already has skirting lines.
 */
namespace MinoLix.Game.RightMenu
{
    using MinoLix.Core;
    using MinoLix.Game.HouseManager;
    using MinoLix.MessageBox;
    using MinoLix.Tool;
    using MinoLix.UIMgr;
    using MinoLix.WallFace;
    using UnityEngine;

    internal class WallFaceRightMenu : RightMenuContent
    {
        public WallFaceRightMenu()
        {
            // The items are kept in fields so Show can toggle their objects.
            m_CopyMenuItem = AddItem(null, "复制", OnCopy, null);
            m_PasteMenuItem = AddItem(null, "粘贴", OnPaste, null);
            m_DeleteRoomSkirtinglineItem = AddItem(null, "删除房间踢脚线", OnDestroyRoomSkirtinglines, null);
            m_AddRoomSkirtinglineItem = AddItem(null, "创建房间踢脚线", OnAddRoomSkirtinglines, null);
        }
        public override void Show(RightMenuParamter value)
        {
            base.Show(value);
            MinoLix.WallFace.WallFaceData wallFaceData = value.userData as MinoLix.WallFace.WallFaceData;
            WallFaceData baseData = TSingleton<WallFaceOperation>.Instance().WallFaceDataCopyBase;
            // enableCopy is true only when a copy base exists and differs from this face, either
            // by a segment not equal within 0.001 or by a different owner room. For example, the
            // face that was itself copied gives false.
            bool enableCopy = baseData != null && (!baseData.Seg2D.EqualsWithTolerance(wallFaceData.Seg2D, 0.001f) || (baseData.OwnerRoom != wallFaceData.OwnerRoom));
            bool enablePaste = wallFaceData.AreaGroup.IsVaild;
            // The copy item's object is shown when this face has a valid area group and either no
            // base exists yet or the base is a different face. The paste item's object follows
            // enableCopy alone.
            m_CopyMenuItem.GetItemObj().SetActive(enablePaste && (baseData == null || enableCopy));
            m_PasteMenuItem.GetItemObj().SetActive(enableCopy);
            bool hasSkirtingLines = wallFaceData.OwnerRoom.HasSkirtingLines();
            // Exactly one of the two skirting-line items is visible, chosen by whether the room
            // already has skirting lines.
            m_AddRoomSkirtinglineItem.GetItemObj().SetActive(!hasSkirtingLines);
            m_DeleteRoomSkirtinglineItem.GetItemObj().SetActive(hasSkirtingLines);
        }

        private void OnCopy(RightMenuParamter data)
        {
            MinoLix.WallFace.WallFaceData userData = data.userData as MinoLix.WallFace.WallFaceData;
            TSingleton<WallFaceOperation>.Instance().WallFaceDataCopyBase = userData;
        }

        private void OnPaste(RightMenuParamter data)
        {
            MinoLix.WallFace.WallFaceData userData = data.userData as MinoLix.WallFace.WallFaceData;
            // Pasting over a face that already has a valid area group asks for confirmation first.
            // The target is held in m_SelectedWallFaceData until the dialog replies.
            if (userData.AreaGroup.IsVaild)
            {
                m_SelectedWallFaceData = userData;
                TSingleton<UIHelper>.Instance().ShowMessageBox("提示", "是否更换当前墙面 ?", MessageBoxStyle.MB_YESNO, new UIEventListener.VoidDelegate(OnConfirmPaste), true);
            }
            else
            {
                WallFaceData baseData = TSingleton<WallFaceOperation>.Instance().WallFaceDataCopyBase;
                // The base group is copied for the target's room and segment, then applied to the
                // target together with the base face's length.
                WallFaceAreaGroup group = baseData.AreaGroup.Copy(userData.OwnerRoom, userData.Seg2D);
                userData.SetAreaGroupByCopy(baseData.Length, group);
            }
        }

        private void OnConfirmPaste(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().HideMessageBox();
            string name = obj.name;
            // The dialog callback receives the clicked button object and pastes only when its name
            // is YesBtn; any other button just closes the box.
            if (name == "YesBtn")
            {
                WallFaceData baseData = TSingleton<WallFaceOperation>.Instance().WallFaceDataCopyBase;
                WallFaceAreaGroup group = baseData.AreaGroup.Copy(m_SelectedWallFaceData.OwnerRoom, m_SelectedWallFaceData.Seg2D);
                m_SelectedWallFaceData.SetAreaGroupByCopy(baseData.Length, group);
            }

        }

        private void OnDestroyRoomSkirtinglines(RightMenuParamter data)
        {
            MinoLix.WallFace.WallFaceData userData = data.userData as MinoLix.WallFace.WallFaceData;
            TSingleton<SkirtingLineOperation>.Instance().DeleteRoomSkirtingLines(userData.OwnerRoom);
            // Both skirting-line handlers refresh this face's skirting-line hole data after
            // changing the room's lines; only deletion also marks the house dirty.
            userData.UpdateSkirtinglineHoleData();
            TSingleton<House>.Instance().MarkDirty(true);
        }

        private void OnAddRoomSkirtinglines(RightMenuParamter data)
        {
            MinoLix.WallFace.WallFaceData userData = data.userData as MinoLix.WallFace.WallFaceData;
            TSingleton<SkirtingLineOperation>.Instance().CreateRoomSkirtingLines(userData.OwnerRoom);
            userData.UpdateSkirtinglineHoleData();
        }

        private RightMenuItem m_CopyMenuItem;
        private RightMenuItem m_PasteMenuItem;
        private RightMenuItem m_AddRoomSkirtinglineItem;
        private RightMenuItem m_DeleteRoomSkirtinglineItem;
        /// <summary>
        /// Paste target kept between OnPaste and the confirmation callback.
        /// </summary>
        private WallFaceData m_SelectedWallFaceData;
    }
}
