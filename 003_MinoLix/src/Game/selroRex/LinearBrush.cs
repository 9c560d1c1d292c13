/*
 * Drives the straight-stair builder from a LinearStair model. ApplyStairData copies step sizes,
 * count, platform index and side-ground setting from the stair, keeps the stair for material
 * lookups, and orients and positions the transform. OnBuilderCreated passes those fields to the
 * builder. OnPolygonCreated then tags each polygon with a fresh smoothing index and a material and
 * flag chosen by the face name, using m_LinearStair, which only ApplyStairData sets.
 */
using MinoLix.Core;
using MinoLix.Game.selroRex;
using MinoLix.Game.Stair;
using UnityEngine;

namespace MinoLix.Game.selroRex
{
    public class LinearBrush : StairBrush
    {
        protected float m_StepLength = 0.2f;
        protected float m_StepHeight = 0.2f;
        protected float m_StepWidth = 2f;
        protected float m_StepTotalLength = 0.4f;
        protected int m_NumSteps = 10;
        protected bool m_SlopedCeiling = true;

        protected LinearStair m_LinearStair;
        /// <summary>
        /// Counts polygons to hand out unique smoothing groups; reset to 0 by ApplyStairData.
        /// </summary>
        protected int m_SmoothingMaskIdx;

        /// <summary>
        /// Set only through AddtoFirstStep; ApplyStairData leaves it unchanged, so it keeps its
        /// default of 0 unless assigned.
        /// </summary>
        protected float m_AddtoFirstStep;
        protected int m_PlatIndex;
        /// <summary>
        /// Holds the inverse of the stair's hollow flag after ApplyStairData.
        /// </summary>
        protected bool m_SideGround;

     
        public float StepLength { get => m_StepLength; set => m_StepLength = value; }
        public float StepHeight { get => m_StepHeight; set => m_StepHeight = value; }
        public float StepWidth { get => m_StepWidth; set => m_StepWidth = value; }
        public float StepTotalLength { get => m_StepTotalLength; set => m_StepTotalLength = value; }
        public float AddtoFirstStep { get => m_AddtoFirstStep; set => m_AddtoFirstStep = value; }

        public int NumSteps { get => m_NumSteps; set => m_NumSteps = value; }
        public int PlatIndex { get => m_PlatIndex; set => m_PlatIndex = value; }
        public bool SlopedCeiling { get => m_SlopedCeiling; set => m_SlopedCeiling = value; }



        protected override void Init()
        {
            builderType = alteNex.selroRex.BuilderType.LinearStair;
        }

        protected override bool OnBuilderCreated()
        {
            // A null builder makes the brush report failure without pushing any values.
            alteNex.selroRex.LinearStairBuilder builder = GetBuilder<alteNex.selroRex.LinearStairBuilder>();

            if (builder == null)
            {
                return false;
            }

            builder.SetStepLength(m_StepLength);
            builder.SetStepHeight(m_StepHeight);
            builder.SetStepWidth(m_StepWidth);
            builder.SetStepTotalLength(m_StepTotalLength);
            builder.SetAddToFirstStep(m_AddtoFirstStep);

            builder.SetNumSteps(m_NumSteps);
            builder.SetPlatIndex(m_PlatIndex);
            builder.SetSlopedCeiling(m_SlopedCeiling);
            builder.SetSideGround(m_SideGround);

            return true;
        }

        /// <summary>
        /// Name checks run in order top, front, left/right, then any other face, and the first
        /// match wins. Every polygon gets the next smoothing index, so none share a group.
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
            materialName = m_LinearStair.GetMatHashCode((PolygonFlags)polyFlags);


            return true;
        }

        public override void ApplyStairData(StairBase stairBase)
        {
            if(stairBase is LinearStair)
            {
                LinearStair myStairBase = stairBase as LinearStair;
                m_LinearStair = myStairBase;
                // The brush's step length takes the stair's step width, and its step width takes
                // the stair's step length.
                m_StepLength = myStairBase.GetStepWidth();
                m_StepWidth = myStairBase.GetStepLength();
                m_StepHeight = myStairBase.GetStepHeight();
                // Total length is twice the step length; for example, 0.25 gives 0.5.
                m_StepTotalLength = m_StepLength / 0.5f;
                m_NumSteps = myStairBase.GetStepNum();
                m_PlatIndex = myStairBase.GetPlatformStep();
                m_SideGround = !myStairBase.GetIsHollow();

                // Unlike the L-type brush, only the stair angle is applied, as a rotation about
                // the stair's 3D position relative to the current rotation.
                transform.RotateAround(myStairBase.Get3DPos(), Vector3.up, myStairBase.GetAngle());
                // The brush origin is placed on the first base point, at the owning floor's start
                // height.
                transform.position = CGMath.Vector2ToVector3(stairBase.StairBasePoints[0], myStairBase.GetOwner<MinoLix.Game.HouseManager.Floor>().GetStartHeight());
            }
            // The reset happens even when stairBase is not a LinearStair.
            m_SmoothingMaskIdx = 0;
        }


    }
}
