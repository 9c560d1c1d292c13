// Engine stand-in: UnityEngine.Physics raycasts against the enabled colliders of the scene's active objects.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        internal Vector3 m_Point;
        internal Vector3 m_Normal;
        internal float m_Distance;
        internal Collider m_Collider;
        internal int m_TriangleIndex;

        public Vector3 point => m_Point;
        public Vector3 normal => m_Normal;
        public float distance => m_Distance;
        public Collider collider => m_Collider;
        /// <summary>
        /// Always the collider's own transform in this stub, unlike Unity, which gives the
        /// transform of the attached Rigidbody when the hit collider has one.
        /// </summary>
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
        public int triangleIndex => m_TriangleIndex;
    }

    public class Physics
    {
        // Every layer but "Ignore Raycast".
        internal const int DefaultRaycastLayers = ~(1 << 2);
        private static readonly bool[,] s_Ignored = new bool[32, 32];

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            s_Ignored[layer1, layer2] = ignore;
            s_Ignored[layer2, layer1] = ignore;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        }

        // The nearest hit.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            bool found = false;
            foreach (RaycastHit h in Hits(ray, maxDistance, layerMask))
            {
                if (!found || h.m_Distance < hitInfo.m_Distance)
                {
                    hitInfo = h;
                    found = true;
                }
            }
            return found;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = Hits(ray, maxDistance, layerMask);
            // Sorted nearest first in this stub, unlike Unity, whose RaycastAll returns its hits
            // in no set order.
            hits.Sort((a, b) => a.m_Distance.CompareTo(b.m_Distance));
            return hits.ToArray();
        }

        private static List<RaycastHit> Hits(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            if (ray.direction == Vector3.zero)
            {
                return hits;
            }
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                RaycastHit h;
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.RaycastLocal(ray, maxDistance, out h))
                {
                    hits.Add(h);
                }
            }
            return hits;
        }
    }
}
