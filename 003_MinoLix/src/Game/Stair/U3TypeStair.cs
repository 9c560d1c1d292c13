/*
 * Models a U-shaped stair made of five rectangles: three flights whose lengths come from step
 * counts, and two square landings between them. All five are centred on m_vPos and rotated by
 * m_fAngle. The total path, step length and landing step counts set the step total, and the two
 * platform-step indices split that total among the flights. UpdateChildTexSize turns these counts
 * into part sizes, and UpdatePoints places the part centres. CalcBoundsPoints and DrawStairBase
 * turn those centres and sizes into an outline and textured quads, and DrawStairBase also stores
 * the quads in meter space for HitTest2D.
 */
using static MinoLix.Quad2D;
using MinoLix.DataMgr;
using MinoLix.Core;
using UnityEngine;
using MinoLix.UIMgr;
using MinoLix.Draw2D;
using MinoLix.Game.HouseManager;
using System;
using System.Collections.Generic;
using System.Xml;
using LitJson;

namespace MinoLix.Game.Stair
{
    public class U3TypeStair : StairDefaultBase
    {
        /// <summary>
        /// U3平台结束数
        /// </summary>
        protected int m_secondPlatformStep;

        /// <summary>
        /// Mirrors the layout across the stair's local x axis by flipping the y offsets of the part
        /// centres, the winding of the outline and the UV order of every quad.
        /// </summary>
        protected bool m_bTurnLeft = true;

        /// <summary>
        /// 第二平台的级数
        /// </summary>
        protected int m_secondPlatformStepNum = 1;

        public U3TypeStair(Floor floor)
            : base(floor)
        {
            // Steps are computed in dependency order: InitStepNumber reads m_platformStepNum, set
            // just above, and m_secondPlatformStepNum from its initializer, and both platform-step
            // methods read the m_stepNum it produces.
            m_StairType = StairType.U3TypeStair;
            m_vSize = new Vector3(1.9f, 2.8f, floor.GetHeight());
            m_fTotalPath = 4.8f;
            m_platformStepNum = 1;
            // These defaults match what UpdateChildTexSize yields for a 0.9 step length and 0.25
            // step width: flights of 4 steps are 1.0 long, and the landings are 0.9 square.
            m_vSizeFirst = new Vector2(1, (float)0.9);
            m_vSizeSecond = new Vector2((float)0.9, (float)0.9);
            m_vSizeThird = new Vector2((float)0.9, 1);
            m_vSizeFourth = new Vector2((float)0.9, (float)0.9);
            m_vSizeFifth = new Vector2(1, (float)0.9);
            InitStepNumber();
            InitStepHeight();
            // With 14 steps this gives ceil(12 / 3) + 1 = 5.
            InitPlatformStep();
            // With 14 steps this gives ceil(12 / 3 * 2) + 1 + 1 = 10, and UpdateChildTexSize turns
            // 14, 5 and 10 into three flights of four steps each.
            InitSecondPlatformStep();
        }

        public override void Copy(StairBase stair)
        {
            base.Copy(stair);
            // Expects another U3TypeStair, since the cast result is dereferenced without a check.
            U3TypeStair u3stair = stair as U3TypeStair;
            m_bTurnLeft = u3stair.m_bTurnLeft;
            m_secondPlatformStep = u3stair.m_secondPlatformStep;
            m_secondPlatformStepNum = u3stair.m_secondPlatformStepNum;
        }

        public override Texture2D GetNormalImage()
        {
            return DefaultProperty.NORMAL_THREETURNSTAIR_TEXTURE;
        }

        public override Texture2D GetHoverImage()
        {
            return DefaultProperty.HOVER_THREETURNSTAIR_TEXTURE;
        }

        public override Texture2D GetErrorImage()
        {
            return DefaultProperty.ERROR_THREETURNSTAIR_TEXTURE;
        }

        public override void InitStepNumber()
        {
            // The run left for flights is the path minus the two landings. For example, 4.8 - 2 *
            // 0.9 = 3.0, and 3.0 / 0.25 gives 12 flight steps.
            int stepInt = (int)((m_fTotalPath - m_fStepLength * 2) / m_fStepWidth);
            // The truncated value is kept when the quotient is integral within CGMath tolerance,
            // so float noise such as 12.0000001 does not round up to 13. Otherwise the ceiling
            // keeps a partial step, and each landing's steps are then added, so 12 becomes 14.
            int stepFloatCeiling = (int)Math.Ceiling((m_fTotalPath - m_fStepLength * 2) / m_fStepWidth);
            //两个平台各有一级踏步，+2；
            if (CGMath.IsZeroFloat(stepInt - ((m_fTotalPath - m_fStepLength * 2) / m_fStepWidth)))
                m_stepNum = stepInt + m_platformStepNum + m_secondPlatformStepNum;
            else
                m_stepNum = stepFloatCeiling + m_platformStepNum + m_secondPlatformStepNum;

            // Only the heights follow the new total here. m_platformStep and m_secondPlatformStep
            // keep their indices, and part sizes are not refreshed.
            InitStepHeight();
            // Marks the house for rebuild and sends StepNumberChanged on every call, including the
            // call from the constructor.
            TSingleton<House>.Instance().MarkRecreate();
            Notify(new StepNumberChanged());
        }

        /// <summary>
        /// 踏步数变化,总级数+2
        /// 此方法初始化第一平台的级数
        /// </summary>
        public override void InitPlatformStep()
        {
            //中间一段的级数
            m_platformStep = (int)(Math.Ceiling((m_stepNum - 2) / 3.0f)) + m_platformStepNum;

        }

        /// <summary>
        /// 逆时针计算各边的边界点
        /// </summary>
        /// <returns></returns>
        protected override List<Vector2> CalcBoundsPoints()
        {
            List<Vector2> lstPoints = new List<Vector2>();

            // The sign mirrors the y offsets for a right turn. It is the opposite of the sign
            // UpdatePoints uses, because the corners here are picked relative to centres that are
            // already mirrored.
            int iMutiplyNum = (m_bTurnLeft ? 1 : -1);
            // Begins at the first flight's corner next to the first landing and walks the outline
            // from there.
            lstPoints.Add(m_vCenterFirst + new Vector2(-m_vSizeFirst.x, -m_vSizeFirst.y * iMutiplyNum) * 0.5f);

            // Whichever outer flight reaches further decides the corner where the outline steps
            // between the first and fifth flights. The gap between those flights lies inside the
            // polygon in both branches.
            if (m_vCenterFifth.x > m_vCenterFirst.x)
            {
                lstPoints.Add(m_vCenterFirst + new Vector2(m_vSizeFirst.x, -m_vSizeFirst.y * iMutiplyNum) * 0.5f);
                lstPoints.Add(m_vCenterFirst + new Vector2(m_vSizeFirst.x, m_vSizeFirst.y * iMutiplyNum) * 0.5f);
            }
            else
            {
                lstPoints.Add(m_vCenterFirst + new Vector2(m_vSizeFirst.x, -m_vSizeFirst.y * iMutiplyNum) * 0.5f);
                lstPoints.Add(m_vCenterFirst + new Vector2(m_vSizeFirst.x, m_vSizeFirst.y * iMutiplyNum) * 0.5f);
                // The first flight is at least as wide, so the outline turns at the fifth flight's
                // outer edge on the first flight's inner edge. When the widths are equal, this
                // repeats the corner just added.
                lstPoints.Add(new Vector2(m_vCenterFifth.x + m_vSizeFifth.x * 0.5f, m_vCenterFirst.y + m_vSizeFirst.y * 0.5f * iMutiplyNum));
            }
            
            // Adds the step corner only when the fifth flight is strictly wider, meaning its
            // centre lies further along x.
            if (!CGMath.IsZeroFloat(m_vCenterFirst.x - m_vCenterFifth.x) && m_vCenterFifth.x > m_vCenterFirst.x)
            {
                lstPoints.Add(new Vector2(m_vCenterFirst.x + m_vSizeFirst.x * 0.5f, m_vCenterFifth.y - m_vSizeFifth.y * 0.5f * iMutiplyNum));
            }
            
            lstPoints.Add(m_vCenterFifth + new Vector2(m_vSizeFifth.x, -m_vSizeFifth.y * iMutiplyNum) * 0.5f);
            lstPoints.Add(m_vCenterFifth + new Vector2(m_vSizeFifth.x, m_vSizeFifth.y * iMutiplyNum) * 0.5f);
            lstPoints.Add(m_vCenterFifth + new Vector2(-m_vSizeFifth.x, m_vSizeFifth.y * iMutiplyNum) * 0.5f);
            // From the fifth flight the outline runs back along the outer side of the fourth
            // landing, the middle flight and the second landing.
            lstPoints.Add(m_vCenterFourth + new Vector2(-m_vSizeFourth.x, m_vSizeFourth.y * iMutiplyNum) * 0.5f);
            
            lstPoints.Add(m_vCenterThird + new Vector2(-m_vSizeThird.x, m_vSizeThird.y * iMutiplyNum) * 0.5f);
            lstPoints.Add(m_vCenterThird + new Vector2(-m_vSizeThird.x, -m_vSizeThird.y * iMutiplyNum) * 0.5f);
            lstPoints.Add(m_vCenterSecond + new Vector2(-m_vSizeSecond.x, -m_vSizeSecond.y * iMutiplyNum) * 0.5f);
            // Mirroring the y offsets reverses the winding, so the list is reversed to keep the
            // same orientation for both turn directions.
            if (m_bTurnLeft == false)
                lstPoints.Reverse();

            // The corners are built unrotated around m_vPos, so the whole outline is rotated once
            // at the end.
            lstPoints = CGMath.RotateVectors(lstPoints, m_vPos, m_fAngle);

            return lstPoints;
        }

        /// <summary>
        /// 踏步数变化,总级数+2
        /// 此方法初始化第二平台的级数
        /// </summary>
        public void InitSecondPlatformStep()
        {
            // 2重新+，是因为第一平台结束后的第一级，踏步会向上取整，导致计算失误
            m_secondPlatformStep = (int)Math.Ceiling((m_stepNum - 2) / 3.0f * 2) + m_platformStepNum + 1;

        }
        public override void SetTotalPath(float fValue)
        {
            // The step total and heights follow the new path, but part sizes are left as they
            // were.
            m_fTotalPath = fValue;
            InitStepNumber();

            Notify(new StairPropertyChanged());
        }

        public override void SetStepLength(float fValue)
        {
            m_fStepLength = fValue;
            // The step length is both the landing size and a width term in the step count, so the
            // total and the sizes are both recomputed.
            InitStepNumber();
            UpdateChildTexSize();

            Notify(new StairPropertyChanged());
        }

        public override void SetPlatformStep(int value)
        {
            // Only the part sizes follow, and m_secondPlatformStep is not shifted to match.
            m_platformStep = value;
            UpdateChildTexSize();

            Notify(new StairPropertyChanged());
        }

        public override void SetPlatformStepNum(int value)
        {
            base.SetPlatformStepNum(value);
            UpdateChildTexSize();
        }

        /// <summary>
        /// 重新计算第一第二平台的大小
        /// </summary>
        private void UpdateChildTexSize()
        {
            // The first flight has one step fewer than its index, because the step at the index
            // belongs to the landing. For example, (5 - 1) * 0.25 = 1.0.
            float firstSizeX = (m_platformStep - 1) * m_fStepWidth;
            // These are the steps between the end of the first landing and the second landing
            // index, for example (10 - 5 - 1) * 0.25 = 1.0.
            float thirdSizeY = (m_secondPlatformStep - m_platformStep - m_platformStepNum) * m_fStepWidth;
            // These are the steps after the second landing, for example (14 - 10 - 1 + 1) * 0.25 =
            // 1.0.
            float fifthSizeX = (m_stepNum - m_secondPlatformStep - m_secondPlatformStepNum + 1) * m_fStepWidth;
            SetFirstSize(new Vector2(firstSizeX, m_fStepLength));
            SetSecondSize(new Vector2(m_fStepLength, m_fStepLength));
            SetThirdSize(new Vector2(m_fStepLength, thirdSizeY));
            SetFourthSize(new Vector2(m_fStepLength, m_fStepLength));
            SetFifthSize(new Vector2(fifthSizeX, m_fStepLength));
            // The overall width is one landing plus the wider outer flight, and the height is two
            // landings plus the middle flight. For example, 0.9 + 1.0 = 1.9 and 1.8 + 1.0 = 2.8.
            SetSize(new Vector2((m_fStepLength + (m_vSizeFifth.x > firstSizeX ? m_vSizeFifth.x : firstSizeX))
                , 2 * m_fStepLength + thirdSizeY));
        }

        public int GetSecondPlatformStep()
        {
            return m_secondPlatformStep;
        }

        public void SetSecondPlatformStep(int value)
        {
            // Moving this index shifts steps between the middle flight and the fifth flight, so
            // the sizes are recomputed.
            m_secondPlatformStep = value;
            UpdateChildTexSize();

            Notify(new StairPropertyChanged());
        }

        public int GetSecondPlatformStepNum()
        {
            return m_secondPlatformStepNum;
        }

        public void SetSecondPlatformStepNum(int value)
        {
            m_secondPlatformStepNum = value;
            // Changing the landing's step count changes the total first, so UpdateChildTexSize
            // sees the new m_stepNum.
            InitStepNumber();
            UpdateChildTexSize();

            Notify(new StairPropertyChanged());
        }


        public bool GetIsTurnLeft()
        {
            return m_bTurnLeft;
        }


        /// <summary>
        /// 计算第一二三部分的中点,屏幕坐标
        ///               O--------------------O O5
        ///               |                    |0.9(m_fStepLength)
        ///        -------O O3-------O O4       O
        ///              0.9        --|--      0.9(m_fStepLength)
        ///               O          O
        ///               |          |
        ///         O2....O..........O O1 第一个矩形是second,地平面为first
        ///         0.9   1        ----|----
        ///    1 表示第一级踏步的宽度 0.9 表示平台 
        /// </summary>
        protected override void UpdatePoints()
        {
            //平台向左偏移
            float fShiftLeftSizeFirst = (m_vSizeFifth.x <= m_vSizeFirst.x) ? m_fStepLength / 2.0f : -(m_vSizeFifth.x - m_fStepLength - m_vSizeFirst.x) / 2.0f;
            // The two rows of first and second, and of fourth and fifth, sit half of (landing +
            // middle flight) above and below m_vPos, so the whole stair is centred vertically. For
            // example, (0.9 + 1.0) / 2 = 0.95.
            float fShiftBottomSizeFirst = (m_fStepLength + m_vSizeThird.y) / 2.0f;

            // The landings and middle flight share one column. Its centre at minus half the wider
            // outer flight puts the column's outer edge at -(wider + step length) / 2, so the
            // stair is centred horizontally. With flights of 1.0, the column spans -0.95 to -0.05.
            float fShiftLeftSizeSecond = (m_vSizeFifth.x <= m_vSizeFirst.x) ? -m_vSizeFirst.x / 2.0f : -m_vSizeFifth.x / 2.0f;
            float fShiftBottomSizeSecond = (m_fStepLength + m_vSizeThird.y) / 2.0f;

            float fShiftLeftSizeThird = (m_vSizeFifth.x <= m_vSizeFirst.x) ? -m_vSizeFirst.x / 2.0f : -m_vSizeFifth.x / 2.0f;
            float fShiftBottomSizeThird = 0.0f;

            float fShiftLeftSizeFourth = (m_vSizeFifth.x <= m_vSizeFirst.x) ? -m_vSizeFirst.x / 2.0f : -m_vSizeFifth.x / 2.0f;
            float fShiftBottomSizeFourth = -(m_fStepLength + m_vSizeThird.y) / 2.0f;

            // When the first flight is wider, the fifth flight is shifted so that it still starts
            // at the landing column. For example, widths of 1.5 and 1.0 put its centre at -(1.5 -
            // 0.9 - 1.0) / 2 = 0.2.
            float fShiftLeftSizeFifth = (m_vSizeFifth.x <= m_vSizeFirst.x) ? -(m_vSizeFirst.x - m_fStepLength - m_vSizeFifth.x) / 2.0f : m_fStepLength / 2.0f;
            float fShiftBottomSizeFifth = -(m_fStepLength + m_vSizeThird.y) / 2.0f;

            // For a left turn the first flight goes below m_vPos and the fifth flight above it.
            int isTurnLeft = m_bTurnLeft ? -1 : 1;
            Vector2 vLocalCenterFirst = new Vector2(fShiftLeftSizeFirst, fShiftBottomSizeFirst * isTurnLeft);
            Vector2 vLocalCenterSecond = new Vector2(fShiftLeftSizeSecond, fShiftBottomSizeSecond * isTurnLeft);
            Vector2 vLocalCenterThird = new Vector2(fShiftLeftSizeThird, fShiftBottomSizeThird * isTurnLeft);
            Vector2 vLocalCenterFourth = new Vector2(fShiftLeftSizeFourth, fShiftBottomSizeFourth * isTurnLeft);
            Vector2 vLocalCenterFifth = new Vector2(fShiftLeftSizeFifth, fShiftBottomSizeFifth * isTurnLeft );

            m_vCenterFirst = this.m_vPos + vLocalCenterFirst;
            m_vCenterSecond = this.m_vPos + vLocalCenterSecond;
            m_vCenterThird = this.m_vPos + vLocalCenterThird;
            m_vCenterFourth =  this.m_vPos + vLocalCenterFourth;
            m_vCenterFifth = this.m_vPos + vLocalCenterFifth;
        }

        public override void DrawStairBase(DelTransform delMeterToScreen, bool bVirtual = false)
        {
            var pointsFirst = GetTexturePoints(m_vSizeFirst, m_vCenterFirst);
            var pointsSecond = GetTexturePoints(m_vSizeSecond, m_vCenterSecond);
            var pointsThird = GetTexturePoints(m_vSizeThird, m_vCenterThird);
            var pointsFourth = GetTexturePoints(m_vSizeFourth, m_vCenterFourth);
            var pointsFifth = GetTexturePoints(m_vSizeFifth, m_vCenterFifth);
            
            if (m_bTurnLeft)
            {
                // All five parts share one UV list instance, and the right-turn order mirrors the
                // texture to match the mirrored layout.
                lstUvsFirst = lstUvsSecond = lstUvsThird = lstUvsFourth = lstUvsFifth = new List<Vector2> { Vector2.up, Vector2.zero, Vector2.right, Vector2.one };
            }
            else
            {
                lstUvsFirst = lstUvsSecond = lstUvsThird = lstUvsFourth = lstUvsFifth = new List<Vector2> { Vector2.zero, Vector2.up, Vector2.one, Vector2.right };
            }

            // The quads are built around unrotated centres, so each one is rotated about m_vPos
            // like the outline.
            pointsFirst = CGMath.RotateVectors(pointsFirst, m_vPos, m_fAngle);
            pointsSecond = CGMath.RotateVectors(pointsSecond, m_vPos, m_fAngle);
            pointsThird = CGMath.RotateVectors(pointsThird, m_vPos, m_fAngle);
            pointsFourth = CGMath.RotateVectors(pointsFourth, m_vPos, m_fAngle);
            pointsFifth = CGMath.RotateVectors(pointsFifth, m_vPos, m_fAngle);

            // The quads are copied before the in-place screen transform below, so HitTest2D tests
            // in meter space against what was last drawn.
            vertexs.Clear();
            vertexs.Add(new List<Vector2>(pointsFirst));
            vertexs.Add(new List<Vector2>(pointsSecond));
            vertexs.Add(new List<Vector2>(pointsThird));
            vertexs.Add(new List<Vector2>(pointsFourth));
            vertexs.Add(new List<Vector2>(pointsFifth));
            
            for (int i = 0; i < pointsFirst.Count; i++)
            {
                pointsFirst[i] = delMeterToScreen(pointsFirst[i]);
            }
            for (int i = 0; i < pointsSecond.Count; i++)
            {
                pointsSecond[i] = delMeterToScreen(pointsSecond[i]);
            }
            for (int i = 0; i < pointsThird.Count; i++)
            {
                pointsThird[i] = delMeterToScreen(pointsThird[i]);
            }
            for (int i = 0; i < pointsFourth.Count; i++)
            {
                pointsFourth[i] = delMeterToScreen(pointsFourth[i]);
            }
            for (int i = 0; i < pointsFifth.Count; i++)
            {
                pointsFifth[i] = delMeterToScreen(pointsFifth[i]);
            }

            Texture2D imgFirst, imgSecond, imgThird, imgFourth, imgFifth;
            if (bVirtual)
            {
                imgFirst = DefaultProperty.VIRTUAL_THREEFIRST_TEXTURE;
                imgSecond = DefaultProperty.VIRTUAL_THREESECOND_TEXTURE;
                imgThird = DefaultProperty.VIRTUAL_THREETHIRD_TEXTURE;
                imgFourth = DefaultProperty.VIRTUAL_THREEFOURTH_TEXTURE;
                // The fifth flight reuses the first flight's textures in every state.
                imgFifth = DefaultProperty.VIRTUAL_THREEFIRST_TEXTURE;
            }
            else
            {
                // A selected stair shows the hover texture, or the error texture when IsValid is
                // false. Hover over an unselected stair only changes normal to hover.
                if (this == TSingleton<StairOperation>.Instance().GetSelectedStair() || this.IsSelected)
                {
                    imgFirst = IsValid ? DefaultProperty.HOVER_THREEFIRST_TEXTURE : DefaultProperty.ERROR_THREEFIRST_TEXTURE;
                    imgSecond = IsValid ? DefaultProperty.HOVER_THREESECOND_TEXTURE : DefaultProperty.ERROR_THREESECOND_TEXTURE;
                    imgThird = IsValid ? DefaultProperty.HOVER_THREETHIRD_TEXTURE : DefaultProperty.ERROR_THREETHIRD_TEXTURE;
                    imgFourth = IsValid ? DefaultProperty.HOVER_THREEFOURTH_TEXTURE : DefaultProperty.ERROR_THREEFOURTH_TEXTURE;
                    imgFifth = IsValid ? DefaultProperty.HOVER_THREEFIRST_TEXTURE : DefaultProperty.ERROR_THREEFIRST_TEXTURE;
                }
                else
                {
                    bool isHover = (TSingleton<UIController>.Instance().GetView<Draw2DView>().Draw2DModel.HoverObj as StairBase == this);
                    imgFirst = isHover ? DefaultProperty.HOVER_THREEFIRST_TEXTURE : DefaultProperty.NORMAL_THREEFIRST_TEXTURE;
                    imgSecond = isHover ? DefaultProperty.HOVER_THREESECOND_TEXTURE : DefaultProperty.NORMAL_THREESECOND_TEXTURE;
                    imgThird = isHover ? DefaultProperty.HOVER_THREETHIRD_TEXTURE : DefaultProperty.NORMAL_THREETHIRD_TEXTURE;
                    imgFourth = isHover ? DefaultProperty.HOVER_THREEFOURTH_TEXTURE : DefaultProperty.NORMAL_THREEFOURTH_TEXTURE;
                    imgFifth = isHover ? DefaultProperty.HOVER_THREEFIRST_TEXTURE : DefaultProperty.NORMAL_THREEFIRST_TEXTURE;
                }
            }

            // All quads go through the same UV list, so the turn direction affects every part
            // alike.
            GLDraw.DrawQuad2D(pointsFirst, lstUvsFirst, imgFirst);
            GLDraw.DrawQuad2D(pointsSecond, lstUvsSecond, imgSecond);
            GLDraw.DrawQuad2D(pointsThird, lstUvsThird, imgThird);
            GLDraw.DrawQuad2D(pointsFourth, lstUvsFourth, imgFourth);
            GLDraw.DrawQuad2D(pointsFifth, lstUvsFifth, imgFifth);
            
        }

        public void SetIsTurnLeft(bool bState)
        {
            m_bTurnLeft = bState;
            // Flipping the turn changes centres and outline, so the stair info is rebuilt and
            // StairPropertyChanged is sent.
            UpdateStairBaseInfo(true);
            Notify(new StairPropertyChanged());
        }

        /// <summary>
        /// Tests the quads stored by the latest DrawStairBase, so vPos must be in meter space, and
        /// hits follow the last drawn layout.
        /// </summary>
        public override bool HitTest2D(Vector2 vPos)
        {
            for (int i = 0; i < vertexs.Count; i++)
            {
                if (CGMath.IsPointInPolygonByScanline(vPos, vertexs[i]))
                {
                    return true;
                }
            }

            return false;
        }

        public override bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            // If the base data fails, the stair is rejected before any U3 field is read.
            if (!base.SerializeIn(doc, parent))
            {
                return false;
            }

            // A missing or empty value deletes the stair and aborts the load. Boolean.Parse
            // accepts True or False in any case and throws on any other text.
            String sValue = XmlWrapper.GetNodeValue(parent, "TurnLeft");
            if (String.IsNullOrEmpty(sValue))
            {
                Debug.LogWarning("[Stair.SerializeIn] Invalid TurnLeft!");
                DeleteMe();
                return false;
            }
            m_bTurnLeft = Boolean.Parse(sValue);

            int iValue;
            // Each of the two landing fields is required, and a missing one deletes the stair just
            // as a missing turn flag does.
            if (!XmlWrapper.GetInt(parent, "SecondPlatStep", out iValue))
            {
                Debug.LogWarning("[Stair.SerializeIn] Invalid SecondPlatStep!");
                DeleteMe();
                return false;
            }
            // The loaded index is used as stored rather than recomputed from the step total.
            m_secondPlatformStep = iValue;

            if (!XmlWrapper.GetInt(parent, "SecondPlatStepNum", out iValue))
            {
                Debug.LogWarning("[Stair.SerializeIn] Invalid SecondPlatStepNum!");
                DeleteMe();
                return false;
            }
            m_secondPlatformStepNum = iValue;

            // The rebuild runs only after all three fields are read, so layout uses the loaded
            // turn and landing values.
            UpdateStairBaseInfo(false);
            return true;
        }

        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            base.SerializeOut(doc, parent);

            // bool.ToString writes True or False, which Boolean.Parse in SerializeIn reads back.
            XmlWrapper.CreateNode(doc, parent, "TurnLeft", m_bTurnLeft.ToString());
            XmlWrapper.CreateNode(doc, parent, "SecondPlatStep", m_secondPlatformStep.ToString());
            XmlWrapper.CreateNode(doc, parent, "SecondPlatStepNum", m_secondPlatformStepNum.ToString());
        }

        public override void BuildHandrail(selroRex.StairBrush brush)
        {
            var stair = this;
            // Any handrail of another type is replaced, so the rail generator always matches this
            // stair's shape.
            if (!(stair.Handrail is selroRex.U3TypeStairHandrail))
            {
                stair.Handrail = new selroRex.U3TypeStairHandrail();
            }

            stair.Handrail.GenerateRail(stair, brush);
        }
    }

}
