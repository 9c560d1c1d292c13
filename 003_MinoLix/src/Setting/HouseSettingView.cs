using MinoLix.Core;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.selroRex;
using MinoLix.HSAction;
using MinoLix.Impl;
using MinoLix.Manager.ConfigMgr;
using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.Setting
{
    /// <summary>
    /// Settings of the room selected in the 2D editor (prefab 2DSettingPanel): its name, picked
    /// from the preset names, and its floor material, which the fast material list beneath sets.
    /// </summary>
    public class HouseSettingView : AbstractSidePanelViewPresenter
    {
        [SerializeField]
        private Dropdown m_ddRoomName;

        private Room m_Room;
        private bool m_bUpdating = false;

        protected override void PostInit()
        {
            base.PostInit();
            m_ddRoomName.onValueChanged.AddListener(OnRoomNameChanged);
            RoomNameRequest.PostRequest(new object[] { TSingleton<URLconfig>.Instance().RoomTypeUrl, m_Model });
        }

        public void InitData(Room room)
        {
            m_Room = room;
            ShowRoomName();
        }

        /// <summary>
        /// Lays the material on the room's floor as one undoable 2D step.
        /// </summary>
        public void ChangeRoomMaterial(EmMaterial mat)
        {
            if (m_Room == null || mat == null)
            {
                return;
            }
            ActionManager actMgr = ActionManager.Get(ActionType.AMT_2D);
            actMgr.Begin<RoomFloorMaterialChangeAction>(m_Room);
            m_Room.ChangeMaterial(mat, PolygonFlags.Floor);
            actMgr.End(false);
        }

        public override void ApplyModelChanged()
        {
            HouseSettingModel model = m_Model as HouseSettingModel;
            if (model == null)
            {
                return;
            }
            m_bUpdating = true;
            m_ddRoomName.ClearOptions();
            m_ddRoomName.AddOptions(model.GetPresetRoomNames());
            m_bUpdating = false;
            ShowRoomName();
        }

        private void ShowRoomName()
        {
            if (m_Room == null)
            {
                return;
            }
            int index = m_ddRoomName.options.FindIndex((Dropdown.OptionData o) => o.text == m_Room.RoomName);
            if (index >= 0)
            {
                m_bUpdating = true;
                m_ddRoomName.value = index;
                m_bUpdating = false;
            }
        }

        private void OnRoomNameChanged(int index)
        {
            if (m_bUpdating || m_Room == null || index < 0 || index >= m_ddRoomName.options.Count)
            {
                return;
            }
            // One undoable 2D step, kept only when the name differs.
            ActionManager actMgr = ActionManager.Get(ActionType.AMT_2D);
            actMgr.Begin<RoomNameSetAction>(m_Room);
            m_Room.RoomName = m_ddRoomName.options[index].text;
            actMgr.End();
            TSingleton<House>.Instance().MarkDirty();
        }
    }
}
