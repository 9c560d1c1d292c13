/*
 * Lets a mesh's UVs be shifted, scaled and rotated at runtime, starting from a snapshot of the UVs
 * taken in Start. Each setter stores one parameter and rebuilds all UVs from that snapshot, so
 * repeated changes replace each other instead of compounding. Start must run before any setter,
 * because the snapshot and the mesh are null until then.
 */
using MinoLix.Core;
using UnityEngine;
using UnityEngine.Rendering;

namespace MinoLix.Game.selroRex
{
    public class MeshUvSetting : MonoBehaviour
    {
        private Vector2 UvBase = Vector2.zero;
        private Vector2 UvTiling = Vector2.one;

        private float Angle = 0;


        private Vector2[] originUvs;
        private Mesh mesh;

        /// <summary>
        /// Largest absolute U and V found in the original UVs. Both stay 0 for a mesh without UVs.
        /// </summary>
        public float MaxU { get; private set; }
        public float MaxV { get; private set; }

        private void Start()
        {
            mesh = GetComponent<MeshFilter>().sharedMesh;
            originUvs = mesh.uv;
            for (int i = 0; i < originUvs.Length; i++)
            {
                Vector2 uv = originUvs[i];
                if (MaxU < Mathf.Abs(uv.x))
                    MaxU = Mathf.Abs(uv.x);
                if (MaxV < Mathf.Abs(uv.y))
                    MaxV = Mathf.Abs(uv.y);
            }
        }

        private void RecaculateUvs()
        {
            Vector2[] recaculatedUvs = new Vector2[originUvs.Length];

            for (int i = 0; i < originUvs.Length; i++)
            {
                Vector2 uv = originUvs[i];

                // The offset is subtracted before tiling is applied, and rotation about the origin
                // comes last. With base (0.5, 0) and tiling (2, 1), a UV of (1, 1) first becomes
                // (0.5, 1) and then (1, 1).
                uv -= UvBase;
                uv *= UvTiling;

                recaculatedUvs[i] = uv;
            }

            CGMath.RotateVectors(recaculatedUvs, Vector2.zero, Angle);

            // The mesh came from sharedMesh, so the new UVs apply to every renderer that shares
            // this mesh asset.
            mesh.uv = recaculatedUvs;
            mesh.RecalculateTangents();
        }

        public void SetUvBase(Vector2 uvBase)
        {
            UvBase = uvBase;
            RecaculateUvs();
        }

        public void SetUTiling(float uTiling)
        {
            UvTiling.x = uTiling;
            RecaculateUvs();
        }

        public void SetVTiling(float vTiling)
        {
            UvTiling.y = vTiling;
            RecaculateUvs();
        }

        public void Rotate(float angle)
        {
            Angle = angle;
            RecaculateUvs();
        }
    }
}
