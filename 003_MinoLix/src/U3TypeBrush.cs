/*
 * A stair brush for a U3-type stair with two platforms. It holds the geometry parameters and
 * copies them from a U3TypeStair in ApplyStairData, which also rotates and positions the brush and
 * resets the smoothing counter. It forwards the parameters to a U3TypeStairBuilder and classifies
 * each generated polygon into one of four materials. OnPolygonCreated dereferences m_U3TypeStair,
 * so ApplyStairData must have received a U3TypeStair before polygons are generated.
 */
using UnityEngine; 
using MinoLix;
using MinoLix.Game.Stair;
using MinoLix.Game.selroRex;

public class U3TypeBrush : MinoLix.Game.selroRex.StairBrush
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

    private int m_NumSteps = 13;
    public int NumSteps
    {
        get { return m_NumSteps; }
        set { m_NumSteps = value; }
    }

    private int m_FirstRotateNum = 3;
    public int FirstRotateNum
    {
        get { return m_FirstRotateNum; }
        set { m_FirstRotateNum = value; }
    }

    private int m_SecondRotateNum = 3;
    public int SecondRotateNum
    {
        get { return m_SecondRotateNum; }
        set { m_SecondRotateNum = value; }
    }

    private int m_FirstPlatIndex = 4;
    public int FirstPlatIndex
    {
        get { return m_FirstPlatIndex; }
        set { m_FirstPlatIndex = value; }
    }
    private int m_SecondPlatIndex = 8;
    public int SecondPlatIndex
    {
        get { return m_SecondPlatIndex; }
        set { m_SecondPlatIndex = value; }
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

    private U3TypeStair m_U3TypeStair;
    /// <summary>
    /// Hands out one smoothing mask per polygon, so no two polygons share smoothing. It is reset to
    /// 0 by ApplyStairData.
    /// </summary>
    private int m_SmoothingMaskIdx;
    protected override void Init()
    {
        base.builderType = alteNex.selroRex.BuilderType.U3TypeStair;
    }

    protected override bool OnBuilderCreated()
    {
        // Returns false without sending any parameters when the builder is not a
        // U3TypeStairBuilder.
        alteNex.selroRex.U3TypeStairBuilder builder = GetBuilder<alteNex.selroRex.U3TypeStairBuilder>();
        if (null == builder)
        {
            return false;
        } 
        builder.SetStepLength(m_StepLength); 
        builder.SetStepHeight(m_StepHeight); 
        builder.SetStepWidth(m_StepWidth); 
        builder.SetStepTotalLength(m_StepTotalLength); 
        builder.SetNumSteps(m_NumSteps);
        builder.SetFirstRotateNum(m_FirstRotateNum);
        builder.SetSecondRotateNum(m_SecondRotateNum);
        builder.SetFirstPlatIndex(m_FirstPlatIndex);
        builder.SetSecondPlatIndex(m_SecondPlatIndex);
        builder.SetTurnBack(m_TurnBack);
        builder.SetRightAngle(m_RightAngle);
        builder.SetSideGround(m_SideGround);
        builder.SetSlopedCeiling(m_SlopedCeiling);

         
        return true;
    }

    public override bool OnPolygonCreated(string itemName, Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
    {
        // The name tests run in order, so a name containing "top" wins over the others. Only
        // "left" or "right" count as side faces here, and every other polygon gets material 4.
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
        else if (itemName.Contains("left") || itemName.Contains("right"))//侧面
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



        // The material name is looked up on the stored stair by the polygon flag just chosen.
        materialName = m_U3TypeStair.GetMatHashCode((PolygonFlags)polyFlags);
        return true;
    }

    public override void ApplyStairData(StairBase stairBase)
    {

        if (stairBase is U3TypeStair)
        {
            var temp = stairBase as U3TypeStair;
            m_U3TypeStair = temp;
            // Width and length are swapped: the brush's step length takes the stair's step width,
            // and the reverse.
            m_StepLength = temp.GetStepWidth();
            m_StepWidth = temp.GetStepLength();
            m_StepHeight = temp.GetStepHeight();
            // Dividing by 0.5 doubles the step length; 0.25 gives a total length of 0.5.
            m_StepTotalLength = m_StepLength / 0.5f;

            m_NumSteps = temp.GetStepNum();
            m_FirstPlatIndex = temp.GetPlatformStep();
            m_FirstRotateNum = temp.GetPlatformStepNum();
            m_SecondPlatIndex = temp.GetSecondPlatformStep();
            m_SecondRotateNum = temp.GetSecondPlatformStepNum();

            // TurnBack mirrors the stair's turn-left flag, and SideGround is true when the stair
            // is not hollow.
            m_TurnBack = temp.GetIsTurnLeft();
            m_SideGround = !temp.GetIsHollow();

            // RotateAround adds to the current rotation: first 180°, then the stair angle, both
            // about the stair's 3D position. Applying the data twice therefore rotates the brush
            // again.
            this.transform.RotateAround(temp.Get3DPos(), Vector3.up, 180);
            this.transform.RotateAround(temp.Get3DPos(), Vector3.up, temp.GetAngle());

            // The anchor starts at base point 3. When turning back it moves one step width toward
            // point 2; otherwise it jumps to point 2.
            Vector2 pos = stairBase.StairBasePoints[3];
            if (m_TurnBack)
            {
                pos += StepWidth * (stairBase.StairBasePoints[2] - stairBase.StairBasePoints[3]).normalized;
            }
            else
            {
                pos = stairBase.StairBasePoints[2];
            }


            // With the defaults, 13 - 4 + 2 - 8 - 3 = 0 and there is no shift. With NumSteps 17
            // the result is 4, and the anchor moves four step lengths along 2→1.
            int temp1 = m_NumSteps - m_FirstPlatIndex + 2 - m_SecondPlatIndex - m_SecondRotateNum;
            if (temp1 > 0)
            {
                pos += StepLength * temp1 * (stairBase.StairBasePoints[1] - stairBase.StairBasePoints[2]).normalized;
            }
            // The height comes from the owning floor's start height.
            this.transform.position = CGMath.Vector2ToVector3(pos, temp.GetOwner<MinoLix.Game.HouseManager.Floor>().GetStartHeight());
        }


        m_SmoothingMaskIdx = 0;
    }

}
