/*
 * Ceiling molding object for one room. SpawnCeilingLine creates it with the room's CeilingLineData
 * list as user data, and OnInstantiated turns each entry into a straight, convex or concave child
 * piece sized from DefaultProperty. The line keeps its pieces so that Destroy can remove them
 * along with it. It takes its material from the owning floor, and ChangeMaterialPure stores new
 * choices on that floor.
 */
using UnityEngine;
using System.Collections.Generic;
using MinoLix.Core;

namespace MinoLix.Game
{
    public class CeilingLine: Spawn3D
    {
        public EmMaterial Material { get; set; }
        public override void OnInstantiated()
        {
            base.OnInstantiated();

            // The list arrives as the user data passed by SpawnCeilingLine, which takes it from
            // room.GetCeilingLineDatas.
            List<CeilingLineData> ceilingLineDatas = GetSpawnInfo().GetUserData() as List<CeilingLineData>;

            for(int i = 0; i < ceilingLineDatas.Count; ++i)
            {
                CeilingLineData data = ceilingLineDatas[i];
                CeilingLinePart part = null;
                string filePath = TSingleton<CeilingLineOperation>.Instance().GetAssetPath();
                string loadName = null;
                // LineType picks both the piece class and the submesh name loaded from the shared
                // asset at filePath.
                switch (data.LineType)
                {
                    case CeilingLineType.Line:
                        loadName = TSingleton<CeilingLineOperation>.Instance().GetStaightPath();
                        part = CeilingLinePart.Spawn<CeilingStraight>(this, data, filePath, loadName, DefaultProperty.CEILING_LINESIZE);
                        break;
                    case CeilingLineType.Convex:
                        loadName = TSingleton<CeilingLineOperation>.Instance().GetConvexPath();
                        part = CeilingLinePart.Spawn<CeilingConvex>(this, data, filePath, loadName,DefaultProperty.CEILING_CONVEXSIZE);
                        break;
                    case CeilingLineType.Concave:
                        loadName = TSingleton<CeilingLineOperation>.Instance().GetConcavePath();
                        part = CeilingLinePart.Spawn<CeilingConcave>(this, data, filePath, loadName, DefaultProperty.CEILING_CONCAVESIZE);
                        break;
                }

                m_lstCeilingPart.Add(part);
            }

            
        }

        public override void OnMeshInited(GameObject obj)
        {
            base.OnMeshInited(obj);
            // Material is assigned by SpawnCeilingLine only after Spawn3D.Spawn returns, so it is
            // applied here only if mesh setup runs after that assignment.
            if (Material != null)
            {
                Spawn3DMaterialChange mc = new Spawn3DMaterialChange(this, 0);
                mc.ChangeMaterial(Material);
            }

            SetLayer(m_GameObject, LayerMask.NameToLayer("CeilingLine"));
        }

        /// <summary>
        /// Does not recolour this mesh. It records mat on the owning floor, and SpawnCeilingLine
        /// reads that value for every later line on the floor. An empty material, or a missing room
        /// or floor, leaves everything unchanged.
        /// </summary>
        public override void ChangeMaterialPure(EmMaterial mat, object data = null)
        {
            if (mat.IsEmpty())
                return;

            HouseManager.Room room = GetOwner<HouseManager.Room>();
            if(room != null)
            {
                HouseManager.Floor floor = room.GetOwner<HouseManager.Floor>();
                if(floor != null && floor.CeilingLineMat != mat)
                {
                    floor.CeilingLineMat = mat;
                }
            }
        }
        public List<CeilingLinePart> GetAllParts()
        {
            // Returns a copy, so callers cannot add or remove pieces from the internal list.
            return new List<CeilingLinePart>(m_lstCeilingPart);
        }

        private List<CeilingLinePart> m_lstCeilingPart = new List<CeilingLinePart>();

        /// <summary>
        /// Pieces are destroyed first, then the line itself, all through SpawnManager.
        /// </summary>
        public void Destroy()
        {
            for(int i = 0;i < m_lstCeilingPart.Count;++i)
            {
                TSingleton<SpawnManager>.Instance().Destroy(m_lstCeilingPart[i]);
            }

            TSingleton<SpawnManager>.Instance().Destroy(this);
        }

        public static CeilingLine SpawnCeilingLine(HouseManager.Room room)
        {
            
            Vector3 size = DefaultProperty.CEILING_LINESIZE;

            List<CeilingLineData> lstCeilingLine = room.GetCeilingLineDatas();
            // The line is spawned at the origin with identity rotation and unit scale, so its
            // pieces keep the world positions computed by CeilingLineOperation.
            CeilingLine ceilingLine = Spawn3D.Spawn<CeilingLine>(room, "", size, Vector3.zero, Quaternion.identity, Vector3.one,lstCeilingLine, PlaceType.Unmovable);
            

            HouseManager.Floor floor = room.GetOwner<HouseManager.Floor>();
            ceilingLine.Material = floor.CeilingLineMat;

            return ceilingLine;
        }

        /// <summary>
        /// The line is exportable only while it is neither deleted nor culled.
        /// </summary>
        public bool IsExportableCeilingLine(bool bIgnoreVisible = false)
        {
            if (IsDeleted() || IsCulling())
                return false;

            return true;
        }
    }
}
