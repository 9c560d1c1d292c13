// Engine stand-in: UnityEngine.Bounds (axis-aligned box).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Bounds also has Contains, ClosestPoint and SqrDistance, which this stub lacks.
    /// </summary>
    public struct Bounds
    {
        private Vector3 m_Center;
        private Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        /// <summary>
        /// These are read-only in this stub, while Unity lets center, extents, size, min and max
        /// each be set.
        /// </summary>
        public Vector3 center => m_Center;
        public Vector3 extents => m_Extents;
        public Vector3 size => m_Extents * 2f;
        public Vector3 min => m_Center - m_Extents;
        public Vector3 max => m_Center + m_Extents;

        /// <summary>
        /// This is internal in this stub; in Unity, SetMinMax and the Encapsulate(Vector3) below
        /// are public.
        /// </summary>
        internal void SetMinMax(Vector3 min, Vector3 max)
        {
            m_Extents = (max - min) * 0.5f;
            m_Center = min + m_Extents;
        }

        internal void Encapsulate(Vector3 point)
        {
            SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
        }

        public void Encapsulate(Bounds bounds)
        {
            Encapsulate(bounds.m_Center - bounds.m_Extents);
            Encapsulate(bounds.m_Center + bounds.m_Extents);
        }

        public void Expand(float amount)
        {
            amount *= 0.5f;
            m_Extents += new Vector3(amount, amount, amount);
        }

        public bool Intersects(Bounds bounds)
        {
            Vector3 a0 = min, a1 = max, b0 = bounds.min, b1 = bounds.max;
            return a0.x <= b1.x && a1.x >= b0.x && a0.y <= b1.y && a1.y >= b0.y && a0.z <= b1.z && a1.z >= b0.z;
        }

        // Slab test; the distance is negative when the ray starts inside, as the engine gives.
        public bool IntersectRay(Ray ray, out float distance)
        {
            return IntersectRay(ray.origin, ray.direction, min, max, out distance, out _);
        }

        internal static bool IntersectRay(Vector3 o, Vector3 d, Vector3 lo, Vector3 hi, out float tEnter, out int axisEnter)
        {
            float t0 = float.NegativeInfinity, t1 = float.PositiveInfinity;
            axisEnter = -1;
            tEnter = 0f;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z;
                float di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                float li = i == 0 ? lo.x : i == 1 ? lo.y : lo.z;
                float hi_ = i == 0 ? hi.x : i == 1 ? hi.y : hi.z;
                if (Math.Abs(di) < 1E-12f)
                {
                    if (oi < li || oi > hi_)
                    {
                        return false;
                    }
                    continue;
                }
                float a = (li - oi) / di, b = (hi_ - oi) / di;
                if (a > b)
                {
                    (a, b) = (b, a);
                }
                if (a > t0)
                {
                    t0 = a;
                    axisEnter = i;
                }
                t1 = Math.Min(t1, b);
                if (t0 > t1 || t1 < 0f)
                {
                    return false;
                }
            }
            tEnter = t0;
            return true;
        }

        public override string ToString()
        {
            return "Center: " + m_Center + ", Extents: " + m_Extents;
        }
    }
}
