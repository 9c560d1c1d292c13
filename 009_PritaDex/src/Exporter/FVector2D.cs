using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

namespace PritaDex.Exporter
{
    /// <summary>
    /// Two floats in the native layout (8 bytes).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FVector2D
    {
        public float x, y;

        public FVector2D(float fX, float fY)
        {
            x = fX;
            y = fY;
        }

        public FVector2D(Vector2 v) : this(v.x, v.y)
        {
        }

        public Vector2 TransformToVector2()
        {
            return new Vector2(x, y);
        }

        public static List<Vector2> TransformToVector2(List<FVector2D> list)
        {
            List<Vector2> ret = new List<Vector2>(list.Count);
            foreach (FVector2D v in list)
            {
                ret.Add(v.TransformToVector2());
            }
            return ret;
        }
    }
}
