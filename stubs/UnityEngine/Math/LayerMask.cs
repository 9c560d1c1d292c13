// Engine stand-in: UnityEngine.LayerMask, with the engine's built-in layers and the program's own from 8 up.
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        // The program's layers that SystemSettings.CollisionLayer numbers stand at those numbers; the others take free ones.
        private static readonly string[] s_Names =
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            "BSP", "BillBoard", "Boundary", "CeilingLine", "Character", "HandleRailOccCulling", "Obstacle", "Pillar",
            "SkirtingLine", "SkirtingLineCheck", "WinDoor", null, null, null, "OccCulling", null,
            null, null, null, "CeilingFurniture", "FloorFurniture", "WallFurniture", "FurnitureBlueBox"
        };

        public static int NameToLayer(string layerName) => Array.IndexOf(s_Names, layerName);

        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null)
            {
                throw new ArgumentNullException(nameof(layerNames));
            }
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
