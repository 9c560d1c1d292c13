/*
 * Drives the L-shaped stair builder from an LTypeStair model. ApplyStairData copies the stair's
 * step sizes, counts and turn setting into the brush fields, keeps the stair for material lookups,
 * and rotates and places the transform. OnBuilderCreated pushes those fields to the builder, so
 * the stair's values only reach it if ApplyStairData ran first. OnPolygonCreated gives each
 * generated polygon a fresh smoothing index and a face-type material and flag, and reads
 * m_LTypeStair, which only ApplyStairData assigns. GetSublevelPillarPos is a geometry helper that
 * nudges a point horizontally inward from its neighbouring edges.
 */
using System.Collections.Generic;
using MinoLix.Core;
using MinoLix.Game.selroRex;
using MinoLix.Game.Stair;
using UnityEngine;

namespace MinoLix.Game.selroRex
{
    public class LTypeBrush : StairBrush
    {
        protected float m_StepLength = 0.2f;
        protected float m_StepHeight = 0.2f;
        protected float m_StepWidth = 2f;
        protected float m_StepTotalLength = 0.4f;
        protected int m_NumSteps = 14;
        protected int m_RotateNum = 3;
        protected int m_PlatIndex = 5;
        protected bool m_TurnBack = true;
        protected bool m_RightAngle = true;
        protected bool m_SlopedCeiling = true;

        /// <summary>
        /// Set only by ApplyStairData; used to resolve material names per polygon flag.
        /// </summary>
        protected LTypeStair m_LTypeStair;
        /// <summary>
        /// Incremented once per generated polygon and reset to 0 by ApplyStairData.
        /// </summary>
        protected int m_SmoothingMaskIdx;
        /// <summary>
        /// Holds the inverse of the stair's hollow flag.
        /// </summary>
        protected bool m_SideGround;


        public float StepLength { get => m_StepLength; set => m_StepLength = value; }
        public float StepHeight { get => m_StepHeight; set => m_StepHeight = value; }
        public float StepWidth { get => m_StepWidth; set => m_StepWidth = value; }
        public float StepTotalLength { get => m_StepTotalLength; set => m_StepTotalLength = value; }
        public int NumSteps { get => m_NumSteps; set => m_NumSteps = value; }
        public int RotateNum { get => m_RotateNum; set => m_RotateNum = value; }
        public int PlatIndex { get => m_PlatIndex; set => m_PlatIndex = value; }
        public bool TurnBack { get => m_TurnBack; set => m_TurnBack = value; }
        public bool RightAngle { get => m_RightAngle; set => m_RightAngle = value; }
        public bool SideGround { get => m_SideGround; set => m_SideGround = value; }
        public bool SlopedCeiling { get => m_SlopedCeiling; set => m_SlopedCeiling = value; }

        /// <summary>
        /// Returns origin shifted horizontally toward center by stepwidth * coefficient per
        /// contribution. A neighbour equal to Vector3.zero counts as absent. Example: with only
        /// lastpos present, stepwidth 2 and coefficient 0.1, origin moves 0.2 along the horizontal
        /// normal of the lastpos-origin edge, on the side facing center.
        /// </summary>
        protected Vector3 GetSublevelPillarPos(Vector3 origin, Vector3 center, Vector3 lastpos, Vector3 nextpos, float stepwidth, float coefficient=0.1f)
        {
            Vector3 offsetA = Vector3.zero;
            Vector3 offsetB = Vector3.zero;
            float angle = Vector3.Angle(origin - lastpos, origin - nextpos);
            float angle45 = CGMath.FloatCompare(45, angle);

            // With both neighbours present and FloatCompare(45, angle) giving 1 or 0, the shift
            // points straight from origin to center. Otherwise the offset is built from the edge
            // normals below.
            if (lastpos!=Vector3.zero && nextpos != Vector3.zero && (angle45 == 1 || angle45 == 0))
            {
                Vector3 dirABasic = center - origin;
                offsetA = dirABasic.normalized * stepwidth* coefficient;
            }
            else
            {
                Vector3 normal = Vector3.zero;
                // The three points lastpos, origin and origin + up span the vertical plane through
                // this edge, so its normal is horizontal and perpendicular to the edge.
                if(lastpos != Vector3.zero)
                {
                    normal = Vector3.zero;
                    List<Vector3> vectors = new List<Vector3>();
                    vectors.Add(lastpos);
                    vectors.Add(origin);
                    vectors.Add(origin + Vector3.up);
                    // When PolygonNormal returns false, this edge adds nothing to the offset.
                    if (CGMath.PolygonNormal(vectors, ref normal))
                    {
                        // The normal is flipped if needed so it points toward center rather than
                        // away from it.
                        if (Vector3.Dot(normal, center - origin) < 0)
                            normal = -normal;

                        offsetA = normal * stepwidth* coefficient;
                    }
                }

                if (nextpos != Vector3.zero)
                {
                    normal = Vector3.zero;
                    List<Vector3> vectors = new List<Vector3>();
                    vectors.Add(nextpos);
                    vectors.Add(origin);
                    vectors.Add(origin + Vector3.up);
                    if (CGMath.PolygonNormal(vectors, ref normal))
                    {
                        if (Vector3.Dot(normal, center - origin) < 0)
                            normal = -normal;

                        offsetB = normal * stepwidth * coefficient;
                    }
                }


            }

            // The two edge contributions add up, so a corner point moves diagonally between both
            // edges.
            Vector3 final = offsetA + offsetB;
            // Dropping Y keeps the result at origin's height, even if center or a neighbour lies
            // above or below it.
            final = new Vector3(final.x, 0, final.z);
            return origin + final;
        }

        protected override void Init()
        {
            builderType = alteNex.selroRex.BuilderType.LTypeStair;
        }

        protected override bool OnBuilderCreated()
        {
            alteNex.selroRex.LTypeStairBuilder builder = GetBuilder<alteNex.selroRex.LTypeStairBuilder>();

            if (builder == null)
            {
                return false;
            }

            builder.SetStepLength(m_StepLength);
            builder.SetStepHeight(m_StepHeight);
            builder.SetStepWidth(m_StepWidth);
            builder.SetStepTotalLength(m_StepTotalLength);

            builder.SetNumSteps(m_NumSteps);
            builder.SetRotateNum(m_RotateNum);
            builder.SetPlatIndex(m_PlatIndex);
            builder.SetTurnBack(m_TurnBack);
            builder.SetRightAngle(m_RightAngle);
            builder.SetSideGround(m_SideGround);
            builder.SetSlopedCeiling(m_SlopedCeiling);

            return true;
        }

        /// <summary>
        /// Name tests run in order (top, front, left/right, then everything else), so a name
        /// containing both "top" and "front" is treated as top. Each polygon takes the next
        /// smoothing index, so no two polygons share a group until the counter is reset.
        /// </summary>
        public override bool OnPolygonCreated(string itemName, Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            if (itemName.Contains("top"))
            {
                smoothingMask = m_SmoothingMaskIdx++;
                materialId = 1;
                polyFlags = 60u;
            }
            else if (itemName.Contains("front"))
            {
                smoothingMask = m_SmoothingMaskIdx++;
                materialId = 2;
                polyFlags = 61u;
            }
            else if (itemName.Contains("left") || itemName.Contains("right"))
            {
                smoothingMask = m_SmoothingMaskIdx++;
                materialId = 3;
                polyFlags = 62u;
            }
            else
            {
                smoothingMask = m_SmoothingMaskIdx++;
                materialId = 4;
                polyFlags = 63u;
            }

            uvMode = 0;
            // The numeric flag is cast to PolygonFlags only to look up the stair's material name
            // for that face type.
            materialName = m_LTypeStair.GetMatHashCode((PolygonFlags)polyFlags);


            return true;
        }

        /// <summary>
        /// Copies stair data only when stairBase is an LTypeStair, but resets the smoothing counter
        /// in every case.
        /// </summary>
        public override void ApplyStairData(StairBase stairBase)
        {
            if (stairBase is LTypeStair)
            {
                LTypeStair myStairBase = stairBase as LTypeStair;
                m_LTypeStair = myStairBase;
                // The brush's step length takes the stair's step width, and its step width takes
                // the stair's step length.
                m_StepLength = myStairBase.GetStepWidth();
                m_StepWidth = myStairBase.GetStepLength();
                m_StepHeight = myStairBase.GetStepHeight();
                // Total length is twice the step length: 0.2 gives 0.4, which matches the field
                // defaults.
                m_StepTotalLength = m_StepLength / 0.5f;
                m_NumSteps = myStairBase.GetStepNum();
                m_PlatIndex = myStairBase.GetPlatformStep();
                m_RotateNum = myStairBase.GetPlatformStepNum();
                m_TurnBack = myStairBase.GetIsTurnLeft();
                m_SideGround = !myStairBase.GetIsHollow();

                // RotateAround turns relative to the current rotation, so -90 and then the stair
                // angle are both added to whatever rotation the transform already has.
                transform.RotateAround(myStairBase.Get3DPos(), Vector3.up, -90f);
                transform.RotateAround(myStairBase.Get3DPos(), Vector3.up, myStairBase.GetAngle());

                // With TurnBack, the anchor is base point 2 moved StepWidth toward base point 1.
                // StepWidth here already holds the stair's step length copied above. Without
                // TurnBack, base point 1 is used directly.
                Vector2 pos = stairBase.StairBasePoints[2];
                if (m_TurnBack)
                {
                    pos += StepWidth * (stairBase.StairBasePoints[1] - stairBase.StairBasePoints[2]).normalized;
                }
                else
                {
                    pos = stairBase.StairBasePoints[1];
                }

                // The 2D anchor is lifted to the start height of the floor that owns the stair.
                transform.position = CGMath.Vector2ToVector3(pos, myStairBase.GetOwner<MinoLix.Game.HouseManager.Floor>().GetStartHeight());
            }
            m_SmoothingMaskIdx = 0;
        }
    }
}
