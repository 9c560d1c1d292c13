/*
 * Straight ceiling molding piece that runs the base mesh setup and then switches its
 * MeshRenderer's shadow casting off.
 */
using UnityEngine;

namespace MinoLix.Game
{
    public class CeilingStraight: CeilingLinePart
    {
        public override void OnMeshInited(GameObject obj)
        {
            base.OnMeshInited(obj);
            MeshRenderer mr = obj.GetComponent<MeshRenderer>();
            mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }
    }
}
