/*
 * UI model storing one selected Spawn3D for the Windoor list; SelectObj reads and writes it
 * directly with no checks or notifications.
 */
using MinoLix.Game;
using MinoLix.UIMgr;

namespace MinoLix.Edit3D
{
    class WindoorListModel : UIModel
    {
        Spawn3D m_Obj3D;                        //For WindoorList
        public Spawn3D SelectObj
        {
            get
            {
                return m_Obj3D;
            }
            set
            {
                m_Obj3D = value;
            }
        }
    }
}
