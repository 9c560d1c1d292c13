using System.Collections.Generic;
using MinoLix.UIMgr;

namespace MinoLix.Setting
{
    /// <summary>
    /// Preset room names for the room settings panel. RoomNameRequest fills them from a worker
    /// thread.
    /// </summary>
    public class HouseSettingModel : UIModel
    {
        private List<string> m_lstPresetRoomNames = new List<string>();

        public void SetPresetRoomNames(List<string> names)
        {
            lock (m_lstPresetRoomNames)
            {
                m_lstPresetRoomNames = new List<string>(names);
            }
            PostChanged();
        }

        public List<string> GetPresetRoomNames()
        {
            lock (m_lstPresetRoomNames)
            {
                return new List<string>(m_lstPresetRoomNames);
            }
        }
    }
}
