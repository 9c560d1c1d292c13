/*
 * A skirting-line mesh spawned in a room. Its material is applied once the mesh is ready and
 * copied to the floor's skirting material on each change. SpawnSkirtingLine creates one from the
 * asset path supplied by SkirtingLineOperation.
 */
using System.Security.Permissions;
using MinoLix.Core;
using UnityEngine;
using MinoLix.Game.HouseManager;

namespace MinoLix.Game
{
    public class SkirtingLine : Spawn3D
    {
        public SkirtingLine() { }
        private EmMaterial m_Material = null;
        public EmMaterial Material
        {
            get { return m_Material; }
            set { m_Material = value; }
        }
        public override void OnMeshInited(GameObject obj)
        {
            base.OnMeshInited(obj);
            // A material assigned before the mesh exists is applied here through slot 0.
            if (Material != null)
            {
                Spawn3DMaterialChange matChange = new Spawn3DMaterialChange(this, 0);
                matChange.ChangeMaterial(Material);
            }
            GameObject setLayerData = this.GetMeshObject();
            if (setLayerData != null)
                setLayerData.layer = LayerMask.NameToLayer("SkirtingLine");
        }

        public override bool ChangeMaterial(EmMaterial mat, object data = null)
        {
            // A null material is rejected; otherwise the method returns true whatever the base
            // call does.
            if (mat == null)
                return false;
            base.ChangeMaterial(mat, data);
            // The floor that owns the room records the last material applied, so its
            // SkirtingLineMat matches this line.
            MinoLix.Game.HouseManager.Room room = GetOwner<MinoLix.Game.HouseManager.Room>();
            if (room != null)
            {
                Floor floor = room.GetOwner<MinoLix.Game.HouseManager.Floor>();
                if (floor != null && floor.SkirtingLineMat != mat)
                    floor.SkirtingLineMat = mat;
            }
            return true;
        }
        public void SetForward(Vector3 vNormal)
        {
            GetTransform().forward = vNormal;
        }

        public static SkirtingLine SpawnSkirtingLine(MinoLix.Game.HouseManager.Room room, Vector3 vSize, Vector3 vPos, Vector3 vScale, Quaternion rotation)
        {
            
            string strAssetPath = TSingleton<SkirtingLineOperation>.Instance().GetAssetPath();
            // No configured asset path means nothing is spawned and null is returned.
            if (string.IsNullOrEmpty(strAssetPath))
                return null;
            // Spawn takes rotation before scale, and the line is placed as Unmovable.
            return Spawn<SkirtingLine> (room, strAssetPath, vSize,
                 vPos, rotation,vScale, null, PlaceType.Unmovable);
        }
    }
}
