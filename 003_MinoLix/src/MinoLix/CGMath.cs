using UnityEngine;

namespace MinoLix
{
    /// <summary>
    /// The program's geometry helper: zero and equality tests within a tolerance, vector
    /// conversions, projections and polygon tests on the floor plan (x, y in 2D; x, z in 3D).
    /// </summary>
    public static class CGMath
    {
        public const float ZeroTolerance = 0.0001f;

        public static bool IsZeroFloat(float f, float fTolerance = ZeroTolerance)
        {
            return Mathf.Abs(f) <= fTolerance;
        }

        public static bool IsZeroVector2(this Vector2 v, float fTolerance = ZeroTolerance)
        {
            return IsZeroFloat(v.x, fTolerance) && IsZeroFloat(v.y, fTolerance);
        }

        public static bool IsZeroVector(this Vector3 v, float fTolerance = ZeroTolerance)
        {
            return IsZeroFloat(v.x, fTolerance) && IsZeroFloat(v.y, fTolerance) && IsZeroFloat(v.z, fTolerance);
        }

        /// <summary>
        /// The left-hand normal: v turned a quarter counter-clockwise, (-y, x).
        /// </summary>
        public static Vector2 VectorNormal(Vector2 v)
        {
            return new Vector2(-v.y, v.x);
        }
    }
}
