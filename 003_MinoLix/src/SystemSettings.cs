/*
 * Physics layer numbers and a switch for collisions between the walking character and furniture.
 */
using UnityEngine;
using MinoLix.Game;

namespace MinoLix
{
    public static class SystemSettings
    {
        /// <summary>
        /// The values are Unity layer indices, so they must match the project's layer setup and
        /// stay within 0 to 31.
        /// </summary>
        public enum CollisionLayer
        {
            Character = 12,
            OccCulling = 22,
            CeilingFurniture = 27,
            FloorFurniture = 28,
            WallFurniture = 29,
			FurniturnBlueBox = 30
        }
		public static void OpenFurCollision(bool bOnpen)
		{
			// Passing true turns collisions on for all five layer pairs, because the ignore flag
			// is the inverse. The choice is also recorded in DefaultProperty.
			Physics.IgnoreLayerCollision((int)SystemSettings.CollisionLayer.CeilingFurniture, (int)SystemSettings.CollisionLayer.Character, !bOnpen);
            Physics.IgnoreLayerCollision((int)SystemSettings.CollisionLayer.FloorFurniture, (int)SystemSettings.CollisionLayer.Character, !bOnpen);
            Physics.IgnoreLayerCollision((int)SystemSettings.CollisionLayer.WallFurniture, (int)SystemSettings.CollisionLayer.Character, !bOnpen);
            Physics.IgnoreLayerCollision((int)SystemSettings.CollisionLayer.OccCulling, (int)SystemSettings.CollisionLayer.Character, !bOnpen);
			Physics.IgnoreLayerCollision((int)SystemSettings.CollisionLayer.FurniturnBlueBox, (int)SystemSettings.CollisionLayer.Character, !bOnpen);
			DefaultProperty.IGNORELAYERCOLLISION = bOnpen;
		}
    }
}
