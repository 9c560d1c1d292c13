/*
 * Records a room rename. OnInstantiate keeps the name before the edit and OnEnd keeps the name
 * after it, and Undo and Redo assign the kept name to RoomName. Execute reports a change only when
 * the current name differs from the start name by ordinal string equality.
 */
using MinoLix.Game.HouseManager;

namespace MinoLix.HSAction
{
	/// <summary>
	/// 房间名称设置命令action
	/// </summary>
	public class RoomNameSetAction : ActionBase
	{
		private Room m_Room = null;
		private string m_StartRoomName = "";
		private string m_EndRoomName = "";

		public override void OnInstantiate(object obj, params object[] args)
		{
			m_Room = obj as Room;
			if (null != m_Room)
			{
				m_StartRoomName = m_Room.RoomName;
			}
		}

		public override void OnEnd()
		{
			if (null != m_Room)
			{
				m_EndRoomName = m_Room.RoomName;
			}
		}

		public override bool Execute()
		{
			return null != m_Room && !m_Room.RoomName.Equals(m_StartRoomName);
		}

		public override void Undo()
		{
			if(null != m_Room)
				m_Room.RoomName = m_StartRoomName;
		}

		public override void Redo()
		{
			if(null != m_Room)
				m_Room.RoomName = m_EndRoomName;
		}
	}
}
