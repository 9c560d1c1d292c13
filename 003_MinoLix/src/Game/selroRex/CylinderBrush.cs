/*
 * Sets the builder type to cylinder and, once the cylinder builder exists, copies the seven shape
 * fields into it. It then tags each generated polygon. Polygons from the item named "Cap" are
 * split by the sign of their normal's y component, and every other item gets the same side-wall
 * values. The material name for every polygon comes from the Column that owns the brush data.
 */
using MinoLix.Core;
using UnityEngine;

namespace MinoLix.Game.selroRex
{
    /// <summary>
    /// Column brush: it pushes its cylinder parameters to the selroRex builder and tags each generated
    /// polygon with a wall or ceiling flag and a material.
    /// </summary>
    public class CylinderBrush : EmBrush
    {
        protected float m_Z = 2;
        protected float m_OuterRadius = 2.0f;
        protected float m_InnerRadius = 1.9f;
        protected int m_Sides = 16;
        protected bool m_AlignToSide = true;
        protected bool m_Hollow = false;
        protected bool m_Prism = false;


        public float Z { get => m_Z; set => m_Z = value; }
        public float OuterRadius { get => m_OuterRadius; set => m_OuterRadius = value; }
        public float InnerRadius { get => m_InnerRadius; set => m_InnerRadius = value; }
        public int Sides { get => m_Sides; set => m_Sides = value; }
        public bool AlignToSide { get => m_AlignToSide; set => m_AlignToSide = value; }
        public bool Hollow { get => m_Hollow; set => m_Hollow = value; }
        public bool Prism { get => m_Prism; set => m_Prism = value; }

        protected override void Init()
        {
            builderType = alteNex.selroRex.BuilderType.Cylinder;
        }

        protected override bool OnBuilderCreated()
        {
            alteNex.selroRex.CylinderBuilder builder = GetBuilder<alteNex.selroRex.CylinderBuilder>();

            // When GetBuilder yields null the brush reports failure and pushes none of its
            // parameters.
            if (builder == null)
            {
                return false;
            }

            builder.SetZ(m_Z);
            builder.SetOuterRadius(m_OuterRadius);
            builder.SetInnerRadius(m_InnerRadius);
            builder.SetSides(m_Sides);
            builder.SetAlignToSide(m_AlignToSide);
            builder.SetHollow(m_Hollow);
            builder.SetPrism(m_Prism);

            return true;
        }

        public override bool OnPolygonCreated(string itemName, Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            // A cap whose normal points up (y > 0) gets smoothing group 1 and the wall flag. A
            // downward cap, or one with y exactly 0, gets group 2 and the ceiling flag.
            if (itemName == "Cap")
            {
                smoothingMask = (normal.y > 0 ? 1 : 2);
                polyFlags = (uint)(normal.y > 0 ? PolygonFlags.PF_Wall_P : PolygonFlags.PF_CeilIng_P);
            }
            else
            {
                int sides = int.Parse(itemName.Substring(5));
                // All side polygons share smoothing group 3, so the curved wall shades as one
                // surface across all m_Sides faces.
                smoothingMask = 3;
                polyFlags = (uint)PolygonFlags.PF_Out_Wall_N;
            }

            // The material id mirrors the smoothing group: 1 for the upward cap, 2 for the
            // downward cap, 3 for the sides.
            materialId = smoothingMask;
            materialName = (Data.m_objOwner as MinoLix.Game.Column).GetMatHashCode((PolygonFlags)polyFlags);

            return true;
        }
    }
}
