/*
 * Collects the window/door bases, wall holes and rails that the wall's owning Floor reports for
 * one wall. The lists are filled once, when the object is constructed.
 */
using System.Collections.Generic;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.WinDoor;

namespace MinoLix.Game
{

	public class ObjectsOnWall
	{
		public MinoLix.Game.HouseManager.Wall wall;
		public List<WinDoorBase> winDoorBases = new List<WinDoorBase>();
		public List<WallHole> wallHoles = new List<WallHole>();
		public List<Rail> rails = new List<Rail>();

		public ObjectsOnWall(MinoLix.Game.HouseManager.Wall wall)
		{
			var parentFloor = wall.GetOwner<Floor>();
			this.wall = wall;
			// The parent Floor's results replace the empty lists created by the field
			// initializers.
			winDoorBases = parentFloor.GetWinDoors(wall);
			wallHoles = parentFloor.GetWallHoles(wall);
			rails = parentFloor.GetRails(wall);
		}
    }
}
