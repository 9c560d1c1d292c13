/*
 * Holds everything about one hit: the physics raycast hit, the 3D object, the polygon, the custom
 * mesh and the material index.
 */
using UnityEngine;

namespace MinoLix.Game
{
    public struct HitResult
    {
        public RaycastHit HitInfo;
        public Spawn3D HitObject3D;
        public HitPolygonInfo HitPolygon;
        public CustomMesh HitCustomMesh;
        public int MaterialIndex;
    };
}
