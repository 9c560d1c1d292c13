using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

namespace PritaDex.Exporter
{
    /// <summary>
    /// Three floats in the native layout (12 bytes); a colour goes in as r, g, b.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FVector
    {
        public float x, y, z;

        public FVector(float fX, float fY, float fZ)
        {
            x = fX;
            y = fY;
            z = fZ;
        }

        public FVector(Vector3 v) : this(v.x, v.y, v.z)
        {
        }

        public FVector(Color c) : this(c.r, c.g, c.b)
        {
        }

        public Vector3 TransformToVector3()
        {
            return new Vector3(x, y, z);
        }

        public static List<Vector3> TransformToVector3(List<FVector> list)
        {
            List<Vector3> ret = new List<Vector3>(list.Count);
            foreach (FVector v in list)
            {
                ret.Add(v.TransformToVector3());
            }
            return ret;
        }
    }
}
