/*
 * Convex ceiling corner piece; once its mesh is set up through CeilingLinePart, its MeshRenderer
 * is set to cast no shadows.
 */
using UnityEngine;

namespace MinoLix.Game
{
    public class CeilingConvex: CeilingLinePart
    {
        public override void OnMeshInited(GameObject obj)
        {
            base.OnMeshInited(obj);
            MeshRenderer mr = obj.GetComponent<MeshRenderer>();
            mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }
    }
}
