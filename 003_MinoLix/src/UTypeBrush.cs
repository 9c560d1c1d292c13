/*
 * A stair brush for a U-type stair with one platform. ApplyStairData copies the geometry from a
 * UTypeStair, including the stairway width used as the platform width. It also rotates and
 * positions the brush, keeps the stair for material lookups and resets the smoothing counter.
 * OnBuilderCreated forwards the parameters to a UTypeStairBuilder. OnPolygonCreated gives each
 * polygon its own smoothing mask and one of four materials, and it needs a UTypeStair to have been
 * applied first.
 */
using UnityEngine; 
using MinoLix;
using MinoLix.Game.Stair;
using MinoLix.Game.selroRex;
using MinoLix.Game.HouseManager;

public class UTypeBrush : MinoLix.Game.selroRex.StairBrush
{
    private float m_StepLength = 0.2f;
    public float StepLength
    {
        get { return m_StepLength; }
        set { m_StepLength = value; }
    }

    private float m_StepHeight = 0.2f;
    public float StepHeight
    {
        get { return m_StepHeight; }
        set { m_StepHeight = value; }
    }

    private float m_StepWidth = 2.0f;
    public float StepWidth
    {
        get { return m_StepWidth; }
        set { m_StepWidth = value; }
    }

    private float m_StepTotalLength = 0.4f;
    public float StepTotalLength
    {
        get { return m_StepTotalLength; }
        set { m_StepTotalLength = value; }
    }

    private float m_PlatWidth = 4;
    public float PlatWidth
    {
        get { return m_PlatWidth; }
        set { m_PlatWidth = value; }
    }
    private int m_NumSteps = 14;
    public int NumSteps
    {
        get { return m_NumSteps; }
        set { m_NumSteps = value; }
    }

    private int m_RotateNum = 4;
    public int RotateNum
    {
        get { return m_RotateNum; }
        set { m_RotateNum = value; }
    }

    private int m_PlatIndex = 5;
    public int PlatIndex
    {
        get { return m_PlatIndex; }
        set { m_PlatIndex = value; }
    }

    private bool m_TurnBack = true;
    public bool TurnBack
    {
        get { return m_TurnBack; }
        set { m_TurnBack = value; }
    }

    private bool m_RightAngle = true;
    public bool RightAngle
    {
        get { return m_RightAngle; }
        set { m_RightAngle = value; }
    }
    private bool m_SideGround = false;
    public bool SideGround
    {
        get { return m_SideGround; }
        set { m_SideGround = value; }
    }
    private bool m_SlopedCeiling = true;
    public bool SlopedCeiling
    {
        get { return m_SlopedCeiling; }
        set { m_SlopedCeiling = value; }
    }
    /// <summary>
    /// Incremented once per polygon so each polygon gets a distinct smoothing mask. It is reset to
    /// 0 by ApplyStairData.
    /// </summary>
    private int m_SmoothingMaskIdx;
    private UTypeStair m_UTypeStair;

    protected override void Init()
    {
        base.builderType = alteNex.selroRex.BuilderType.UTypeStair;
    }

    protected override bool OnBuilderCreated()
    {
        // Returns false without sending any parameters when the builder is not a
        // UTypeStairBuilder.
        alteNex.selroRex.UTypeStairBuilder builder = GetBuilder<alteNex.selroRex.UTypeStairBuilder>();
        if (null == builder)
        {
            return false;
        } 
        builder.SetStepLength(m_StepLength); 
        builder.SetStepHeight(m_StepHeight); 
        builder.SetStepWidth(m_StepWidth); 
        builder.SetStepTotalLength(m_StepTotalLength); 
        builder.SetPlatWidth(m_PlatWidth); 
        builder.SetNumSteps(m_NumSteps);
        builder.SetRotateNum(m_RotateNum);
        builder.SetPlatIndex(m_PlatIndex);
        builder.SetTurnBack(m_TurnBack);
        builder.SetRightAngle(m_RightAngle);
        builder.SetSideGround(m_SideGround);
        builder.SetSlopedCeiling(m_SlopedCeiling);
        return true;
    }

    public override bool OnPolygonCreated(string itemName, Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
    {
        // The checks are ordered, so "top" takes precedence. Names containing "Side" also count as
        // side faces here. Anything unmatched becomes material 4.
        if (itemName.Contains("top")) //顶端
        {
            smoothingMask = m_SmoothingMaskIdx++;
            materialId = 1;
            polyFlags = (uint)PolygonFlags.Poly_EMPLinearStairTop;
        }
        else if (itemName.Contains("front"))//正面
        {
            smoothingMask = m_SmoothingMaskIdx++;
            materialId = 2; 
            polyFlags = (uint)PolygonFlags.Poly_EMPLinearStairFront;
        }
        else if (itemName.Contains("left") || itemName.Contains("right") || itemName.Contains("Side"))//侧面
        {
            smoothingMask = m_SmoothingMaskIdx++;
            materialId = 3; 
            polyFlags = (uint)PolygonFlags.Poly_EMPLinearStairLeft;
        }
        else//外围
        {
            smoothingMask = m_SmoothingMaskIdx++;
            materialId = 4; 
            polyFlags = (uint)PolygonFlags.Poly_EMPLinearStairOutside;
        }
        uvMode = 0;



        // Throws if no UTypeStair has been applied, because m_UTypeStair is then null.
        materialName = m_UTypeStair.GetMatHashCode((PolygonFlags)polyFlags);
        return true;
    }

    public override void ApplyStairData(StairBase stairBase)
    {
        if (stairBase is UTypeStair)
        {
            var temp = stairBase as UTypeStair;
            m_UTypeStair = temp;
            // The stair's step width becomes the brush's step length and vice versa.
            m_StepLength = temp.GetStepWidth();
            m_StepWidth = temp.GetStepLength();
            m_StepHeight = temp.GetStepHeight();
            // Twice the step length; 0.3 gives a total length of 0.6.
            m_StepTotalLength = m_StepLength / 0.5f;
            // The platform width is the stair's stairway width.
            m_PlatWidth = temp.GetStairwayWidth();

            m_NumSteps = temp.GetStepNum();
            m_PlatIndex = temp.GetPlatformStep();
            m_RotateNum = temp.GetPlatformStepNum();

            m_TurnBack = temp.GetIsTurnLeft();
            m_SideGround = !temp.GetIsHollow();

            // Both rotations add to the current one about the stair's 3D position, so repeated
            // calls keep turning the brush.
            this.transform.RotateAround(temp.Get3DPos(), Vector3.up, 180);
            this.transform.RotateAround(temp.Get3DPos(), Vector3.up, temp.GetAngle());

            // Turning back moves the anchor from point 3 one step width toward point 2; otherwise
            // the anchor is point 2 itself.
            Vector2 pos = stairBase.StairBasePoints[3];
            if (m_TurnBack)
            {
                pos += m_StepWidth * (stairBase.StairBasePoints[2] - stairBase.StairBasePoints[3]).normalized;
            }
            else
            {
                pos = stairBase.StairBasePoints[2];
            }


            // NumSteps 14, PlatIndex 5 and RotateNum 4 give 14 + 2 - 10 - 4 = 2, so the anchor
            // moves two step lengths along 2→1. Zero or negative values leave it in place.
            int temp1 = m_NumSteps + 2 - m_PlatIndex * 2 - m_RotateNum;
            if (temp1 > 0)
            {
                pos += StepLength * temp1 * (stairBase.StairBasePoints[1] - stairBase.StairBasePoints[2]).normalized;
            }
            // The anchor is lifted to the owning floor's start height.
            this.transform.position = CGMath.Vector2ToVector3(pos, temp.GetOwner<Floor>().GetStartHeight());
        }


        m_SmoothingMaskIdx = 0;
    }
}
