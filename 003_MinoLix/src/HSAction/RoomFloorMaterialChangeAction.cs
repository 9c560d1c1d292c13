/*
 * Records a swap of a room's floor material. OnInstantiate keeps the material in place before the
 * edit and OnEnd keeps the one after it. Undo and Redo pass the kept EmMaterial to ChangeMaterial
 * with PolygonFlags.Floor. Both snapshots stay null until they are taken.
 */
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.selroRex;

namespace MinoLix.HSAction
{
	/// <summary>
	/// 房间地面材质变化命令action
	/// </summary>
	public class RoomFloorMaterialChangeAction : ActionBase
	{
		private Room m_Room = null;
		private EmMaterial m_StartFloorMaterial = null;
		private EmMaterial m_EndFloorMaterial = null;

		public override void OnInstantiate(object obj, params object[] args)
		{
			m_Room = obj as Room;
			if (null != m_Room)
			{
				m_StartFloorMaterial = m_Room.FloorMaterial;
			}
		}

		public override void OnEnd()
		{
			if (null != m_Room)
			{
				m_EndFloorMaterial = m_Room.FloorMaterial;
			}
		}
		
		public override void Undo()
		{
			if(null != m_Room) 
				m_Room.ChangeMaterial(m_StartFloorMaterial, PolygonFlags.Floor);

		}

		public override void Redo()
		{
			if(null != m_Room) 
				m_Room.ChangeMaterial(m_EndFloorMaterial, PolygonFlags.Floor );

		}
	}
}
