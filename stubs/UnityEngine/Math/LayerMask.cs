// Engine stand-in: UnityEngine.LayerMask, with the engine's built-in layers and the program's own from 8 up.
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] s_Names =
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            "BSP", "BillBoard", "Boundary", "CeilingFurniture", "CeilingLine", "FloorFurniture", "FurnitureBlueBox",
            "HandleRailOccCulling", "Obstacle", "OccCulling", "Pillar", "SkirtingLine", "SkirtingLineCheck",
            "WallFurniture", "WinDoor"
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
