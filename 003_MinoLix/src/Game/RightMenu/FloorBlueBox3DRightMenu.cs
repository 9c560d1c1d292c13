/*
 * Right-click menu for a polygon hit in 3D (HitPolygonInfo) with reload and
 * restore-default-material items. Reload builds a new EmMaterial from the current material's
 * AssetID and applies it. Restore default gives wall, hole, ceiling, stair and column faces the
 * default wall material, and area tops and floors the default floor material. Polygons with other
 * flags keep their material.
 */
using MinoLix.Game.selroRex;
using UnityEngine.Events;
using MinoLix.Core;

namespace MinoLix.Game.RightMenu
{
    /// <summary>
    /// 右键菜单的基础菜单，包含有重新加载和恢复默认的菜单项
    /// </summary>
    public class FloorBlueBox3DRightMenu : RightMenuContent
    {
        public FloorBlueBox3DRightMenu()
        {
            AddItem(null, "重新加载", OnRestLoad);
            AddItem(null, "恢复默认材质", OnRestoreDefault);
        }

        private void OnRestLoad(RightMenuParamter data)
        {
            if (data.userData is HitPolygonInfo)
            {
                HitPolygonInfo _data = data.userData as HitPolygonInfo;
                // A new EmMaterial is built from the same asset id and applied, instead of
                // re-applying the current material object.
                EmMaterial mat = new EmMaterial(_data.EmMaterial.AssetID);
                _data.ChangeMaterial(mat);
            }
        }

        private void OnRestoreDefault(RightMenuParamter data)
        {
            if (data.userData is HitPolygonInfo)
            {
                HitPolygonInfo _data = data.userData as HitPolygonInfo;
                // Every wall-like face, including hole sides and bottoms, ceilings, stair faces
                // and column faces, gets WALL_MATERIAL.
                if (_data.PolyFlag == PolygonFlags.Wall
                    || _data.PolyFlag == PolygonFlags.WallHole
                    || _data.PolyFlag == PolygonFlags.WallHole_Bottom
                    || _data.PolyFlag == PolygonFlags.WinDoorHole
                    || _data.PolyFlag == PolygonFlags.WinDoorHole_Bottom
                    || _data.PolyFlag == PolygonFlags.Ceiling
                    || _data.PolyFlag == PolygonFlags.Stair_Top
                    || _data.PolyFlag == PolygonFlags.Stair_Front
                    || _data.PolyFlag == PolygonFlags.Stair_Side
                    || _data.PolyFlag == PolygonFlags.Stair_Side
                    || _data.PolyFlag == PolygonFlags.Column_Top
                    || _data.PolyFlag == PolygonFlags.Column_Side
                    || _data.PolyFlag == PolygonFlags.Column_Bottom)
                {
                    _data.ChangeMaterial(DefaultProperty.WALL_MATERIAL);
                }
                // This is a separate check. A flag in neither list, such as any flag not named in
                // either condition, leaves the material as it is.
                if (_data.PolyFlag == PolygonFlags.Area_Top || _data.PolyFlag == PolygonFlags.Floor)
                {
                    _data.ChangeMaterial(DefaultProperty.FLOOR_MATERIAL);
                }
            }
        }
    }
}
