/*
 * Models a U-shaped stair as two straight flights joined by a turning platform, drawn and
 * hit-tested as three textured quads. Setters change the walking path, platform width, step
 * length, platform position or turn side, then resize the three parts and notify listeners.
 * UpdatePoints places the part centres around m_vPos, and DrawStairBase rotates the corners by
 * m_fAngle. DrawStairBase also keeps the rotated corners in meters so HitTest2D can test against
 * them. CalcBoundsPoints traces the outline of the whole U. The turn side and platform width are
 * saved to XML next to the base data.
 */
using System;
using System.Xml;
using MinoLix.Core;
using MinoLix.DataMgr;
using UnityEngine;
using MinoLix.Game.HouseManager;
using MinoLix.Draw2D;
using System.Collections.Generic;
using MinoLix.UIMgr;
using MinoLix.Game.selroRex;

namespace MinoLix.Game.Stair
{
    public class UTypeStair : StairDefaultBase
    {
        /*=============================Variables================================*/
        protected bool m_bTurnLeft = true;
        /// <summary>
        /// Platform depth along the walking path. It is taken off the total path before counting
        /// steps.
        /// </summary>
        protected float m_fPlatWidth = 1.8f;
        /*============================ Functions ==============================*/
        public UTypeStair(Floor floor) : base(floor)
        {
            this.m_StairType = StairType.UTypeStair;
            // The X of 2.65 equals one step length of 0.9 plus the longer flight of 1.75; the Y
            // equals the platform width.
            this.m_vSize = new Vector3(2.65f,
                1.8f, floor.GetHeight());
            // Matches the default parts laid end to end: 1.5 first flight + 1.8 platform + 1.75
            // third flight = 5.05.
            this.m_fTotalPath = 5.05f;
            this.m_platformStepNum = 1;
            this.m_vSizeFirst = new Vector2
            (
                1.5f,
                0.9f
            );
            this.m_vSizeSecond = new Vector2(0.9f, 1.8f);
            this.m_vSizeThird = new Vector2
            (
                1.75f,
                0.9f
            );
            InitStepNumber();  //! 先把台阶数求出来
            InitStepHeight();     //! 在求台阶高度
            InitPlatformStep();
        }
        public override void Copy(StairBase stair)
        {
            base.Copy(stair);
            UTypeStair temp = stair as UTypeStair;
            this.m_bTurnLeft = temp.m_bTurnLeft;
            this.m_fPlatWidth = temp.m_fPlatWidth;
        }
        public override Texture2D GetNormalImage()
        {
            return DefaultProperty.NORMAL_USTYLESTAIR_TEXTURE;
        }
        public override Texture2D GetHoverImage()
        {
            return DefaultProperty.HOVER_USTYLESTAIR_TEXTURE;
        }
        public override Texture2D GetErrorImage()
        {
            return DefaultProperty.ERROR_USTYLESTAIR_TEXTURE;
        }
        public override void InitStepNumber()
        {
            // Counts the steps that fit in the path left after the platform. For example, with a
            // step width of 0.26 the path gives (5.05 - 1.8) / 0.26 = 12.5, so n1 = 12 and n2 =
            // 13.
            int n1 = (int)((m_fTotalPath - m_fPlatWidth) / (float)m_fStepWidth);
            int n2 = (int)Math.Ceiling((double)((m_fTotalPath - m_fPlatWidth) / (float)m_fStepWidth));
            // Uses the truncated count only when the division is whole within 0.001. Otherwise the
            // ceiling is used, so a partial step still gets a tread. In the example, 13 plus the
            // single platform step gives 14.
            if (MinoLix.CGMath.IsZeroFloat((float)n1 - (float)((m_fTotalPath - m_fPlatWidth) / (float)m_fStepWidth), 0.001f))
                m_stepNum = n1 + m_platformStepNum;
            else
                m_stepNum = n2 + m_platformStepNum;
            this.InitStepHeight();
            // A new step count changes the geometry, so the house is flagged to be rebuilt.
            TSingleton<MinoLix.Game.HouseManager.House>.Instance().MarkRecreate();
            Notify(new StepNumberChanged());
        }
        public override void SetTotalPath(float fValue)
        {
            m_fTotalPath = fValue;
            // A longer or shorter path changes how many steps fit, so the count and heights are
            // recomputed.
            InitStepNumber();
            Notify(new StairPropertyChanged());
        }
        public override void SetStepLength(float fValue)
        {
            m_fStepLength = fValue;
            UpdateChildTexSize();
            Notify(new StairPropertyChanged());
        }
        public override void SetPlatformStep(int value)
        {
            m_platformStep = value;
            UpdateChildTexSize();
            Notify(new StairPropertyChanged());
        }
        private void UpdateChildTexSize()
        {
            // Steps before the platform form the first flight. For example, with m_platformStep 6,
            // the first flight is 5 step widths long.
            float firstLen = (m_platformStep - 1) * m_fStepWidth;
            // The remaining steps, minus the platform, form the third flight. With 14 steps,
            // platform step 6 and one platform step, that is 14 - 6 - 1 + 1 = 8 step widths.
            float thirdLen = (m_stepNum - m_platformStep - m_platformStepNum + 1) * m_fStepWidth;
            SetFirstSize(new Vector2(firstLen, m_fStepLength));
            SetSecondSize(new Vector2(m_fStepLength, m_fPlatWidth));
            SetThirdSize(new Vector2(thirdLen, m_fStepLength));
            // The footprint is as long as the longer flight plus the platform depth, and as wide
            // as the second part.
            SetSize(new Vector2(m_fStepLength + (firstLen > thirdLen ? firstLen : thirdLen),
                m_vSizeSecond.y));
        }
        public float GetStairwayWidth()
        {
            return m_fPlatWidth;
        }
        public void SetStairwayWidth(float fValue)
        {
            m_fPlatWidth = fValue;
            // The platform width decides how much path is left for steps, so the count must be
            // redone before the parts are resized.
            InitStepNumber();
            UpdateChildTexSize();
            Notify(new StairPropertyChanged());
        }
        public bool GetIsTurnLeft()
        {
            return m_bTurnLeft;
        }
        public void SetIsTurnLeft(bool bState)
        {
            m_bTurnLeft = bState;
            UpdateStairBaseInfo(true);
            Notify(new StairPropertyChanged());
        }
        protected override void UpdatePoints()
        {
            // The longer flight sets the outer length, and the other parts are shifted to line up
            // with it. For example, with first 1.5, third 1.75 and step length 0.9, the second X
            // offset is -(1.75 - 0.9 - 1.5) / 2 = 0.325.
            float secondOffsetX = (m_vSizeThird.x >= m_vSizeFirst.x) ?
                -(m_vSizeThird.x - m_fStepLength - m_vSizeFirst.x) / 2.0f
                : m_fStepLength / 2.0f;
            // Moves the part off the centre line by half the gap between platform width and step
            // length. With 1.8 and 0.9 that is 0.45.
            float secondOffsetY = (m_fPlatWidth - m_fStepLength) / 2.0f;
            Vector2 vOffsetSecond;

            float firstOffsetX = m_vSizeThird.x >= m_vSizeFirst.x ? -m_vSizeThird.x / 2.0f : -m_vSizeFirst.x / 2.0f;
            float firstOffsetY = 0.0f;
            Vector2 vOffsetFirst;

            float thirdOffsetX = m_vSizeThird.x >= m_vSizeFirst.x ? m_fStepLength / 2.0f : -(m_vSizeFirst.x - m_fStepLength - m_vSizeThird.x) / 2.0f;
            float thirdOffsetY = -(m_fPlatWidth - m_fStepLength) / 2.0f;
            Vector2 vOffsetThird;

            // For a left turn, the sign mirrors each Y offset across the stair's centre line.
            int nSign = m_bTurnLeft ? -1 : 1; 
            vOffsetSecond = new Vector2(secondOffsetX, secondOffsetY * nSign);
            vOffsetFirst = new Vector2(firstOffsetX, firstOffsetY * nSign);
            vOffsetThird = new Vector2(thirdOffsetX, thirdOffsetY * nSign);

            m_vCenterFirst = m_vPos + vOffsetSecond;
            m_vCenterSecond = m_vPos + vOffsetFirst;
            m_vCenterThird = m_vPos + vOffsetThird;
        }
        public override void DrawStairBase(MinoLix.Quad2D.DelTransform delMeterToScreen, bool bVirtual = false)
        {
            List<Vector2> vFirst = GetTexturePoints(m_vSizeFirst, m_vCenterFirst);
            List<Vector2> vSecond = GetTexturePoints(m_vSizeSecond, m_vCenterSecond);
            List<Vector2> vThird = GetTexturePoints(m_vSizeThird, m_vCenterThird);

            Texture2D nFirst, nSecond, nThird;
            List<Vector2> lstUv0;
            // The UV order is swapped by turn side so the textures are mirrored along with the
            // geometry. The three UV fields share one list.
            if (m_bTurnLeft)
            {
                lstUvsFirst = lstUvsSecond = lstUvsThird = lstUv0 = new List<Vector2>
                {Vector2.up, Vector2.zero, Vector2.right, Vector2.one};
            }
            else
            {
                lstUvsFirst = lstUvsSecond = lstUvsThird = lstUv0 = new List<Vector2>
                {Vector2.zero, Vector2.up, Vector2.one, Vector2.right};
            }
            // Corners are rotated about m_vPos while still in meters.
            vFirst = MinoLix.CGMath.RotateVectors(vFirst, m_vPos, m_fAngle);
            vSecond = MinoLix.CGMath.RotateVectors(vSecond, m_vPos, m_fAngle);
            vThird = MinoLix.CGMath.RotateVectors(vThird, m_vPos, m_fAngle);

            vertexs.Clear();
            // Copies are stored because the lists below are converted to screen space in place.
            // HitTest2D needs the meter-space corners.
            vertexs.Add(new List<Vector2>(vFirst));
            vertexs.Add(new List<Vector2>(vSecond));
            vertexs.Add(new List<Vector2>(vThird));

            for (int idx = 0; idx < vFirst.Count; idx++)
            {
                vFirst[idx] = delMeterToScreen(vFirst[idx]);
            }
            for (int idx = 0; idx < vSecond.Count; idx++)
            {
                vSecond[idx] = delMeterToScreen(vSecond[idx]);
            }
            for (int idx = 0; idx < vThird.Count; idx++)
            {
                vThird[idx] = delMeterToScreen(vThird[idx]);
            }
            // Texture priority is virtual preview first, then selected (hover or error by
            // validity), then mouse hover, then normal.
            if (bVirtual)
            {
                nFirst = DefaultProperty.VIRTUAL_UFIRST_TEXTURE;
                nSecond = DefaultProperty.VIRTUAL_USECOND_TEXTURE;
                nThird = DefaultProperty.VIRTUAL_UTHIRD_TEXTURE;
            }
            else if (this == TSingleton<StairOperation>.Instance().GetSelectedStair() || this.IsSelected)
            {
                nFirst = this.IsValid ? DefaultProperty.HOVER_UFIRST_TEXTURE : DefaultProperty.ERROR_UFIRST_TEXTURE;
                nSecond = this.IsValid ? DefaultProperty.HOVER_USECOND_TEXTURE : DefaultProperty.ERROR_USECOND_TEXTURE;
                nThird = this.IsValid ? DefaultProperty.HOVER_UTHIRD_TEXTURE : DefaultProperty.ERROR_UTHIRD_TEXTURE;
            }
            else
            {
                var hoverObj = TSingleton<UIController>.Instance().GetView<Draw2DView>().Draw2DModel.HoverObj as StairBase;
                var highlight = hoverObj == this;
                nFirst = highlight ? DefaultProperty.HOVER_UFIRST_TEXTURE : DefaultProperty.NORMAL_UFIRST_TEXTURE;
                nSecond = highlight ? DefaultProperty.HOVER_USECOND_TEXTURE : DefaultProperty.NORMAL_USECOND_TEXTURE;
                nThird = highlight ? DefaultProperty.HOVER_UTHIRD_TEXTURE : DefaultProperty.NORMAL_UTHIRD_TEXTURE;
            }

            MinoLix.GLDraw.DrawQuad2D(vFirst, this.lstUvsFirst, nFirst);
            MinoLix.GLDraw.DrawQuad2D(vSecond, this.lstUvsSecond, nSecond);
            MinoLix.GLDraw.DrawQuad2D(vThird, this.lstUvsThird, nThird);
        }
        public override bool HitTest2D(Vector2 vPos)
        {
            // Tests only the quads stored by the last DrawStairBase call, in meters. Before the
            // first draw the list is empty and the test returns false.
            for (int idx = 0; idx < vertexs.Count; idx++)
            {
                if (MinoLix.CGMath.IsPointInPolygonByScanline(vPos, vertexs[idx]))
                {
                    return true;
                }
            }
            return false;
        }
        protected override List<Vector2> CalcBoundsPoints()
        {
            List<Vector2> lstPts = new List<Vector2>();
            // True when the platform width is exactly two step lengths. The two flights then
            // touch, so the inner corner is not added below.
            bool bState = MinoLix.CGMath.IsZeroFloat(m_fPlatWidth - m_fStepLength * 2f, 0.001f);
            int nSign = m_bTurnLeft ? 1 : -1;
            lstPts.Add(m_vCenterFirst + new Vector2(-m_vSizeFirst.x, -m_vSizeFirst.y * nSign) * 0.5f);
            // When the third flight lies further along X, both outer corners of the first flight
            // belong to the outline. Otherwise one corner is taken at the third flight's far X.
            if (m_vCenterThird.x > m_vCenterFirst.x)
            {
                lstPts.Add(m_vCenterFirst + new Vector2(m_vSizeFirst.x, -m_vSizeFirst.y * nSign) * 0.5f);
                lstPts.Add(m_vCenterFirst + new Vector2(m_vSizeFirst.x, m_vSizeFirst.y * nSign) * 0.5f);
            }
            else
            {
                lstPts.Add(new Vector2(m_vCenterThird.x + m_vSizeThird.x * 0.5f, m_vCenterFirst.y - m_vSizeFirst.y * 0.5f * nSign));
            }
            // Flights of different length leave a step in the outline, so extra corners are added.
            // When they are equal, the two ends line up and those corners are not needed.
            if (!MinoLix.CGMath.IsZeroFloat((m_vSizeFirst.x - m_vSizeThird.x), 0.001f))
            {
                if (!bState && (m_vSizeFirst.x < m_vSizeThird.x))
                {
                    lstPts.Add(new Vector2(m_vCenterFirst.x + m_vSizeFirst.x * 0.5f, m_vCenterThird.y - m_vSizeThird.y * 0.5f * nSign));
                }
                lstPts.Add(m_vCenterThird + new Vector2(m_vSizeThird.x, -m_vSizeThird.y * nSign) * 0.5f);
            }
            lstPts.Add(m_vCenterThird + new Vector2(m_vSizeThird.x, m_vSizeThird.y * nSign) * 0.5f);
            lstPts.Add(m_vCenterThird + new Vector2(-m_vSizeThird.x, m_vSizeThird.y * nSign) * 0.5f);
            lstPts.Add(m_vCenterSecond + new Vector2(-m_vSizeSecond.x, m_vSizeSecond.y * nSign) * 0.5f);
            lstPts.Add(m_vCenterSecond + new Vector2(-m_vSizeSecond.x, -m_vSizeSecond.y * nSign) * 0.5f);
            // Mirroring with nSign reverses the point order, so reversing the list keeps the same
            // winding for both turn sides.
            if (!m_bTurnLeft)
                lstPts.Reverse();
            // The outline is rotated like the drawn quads so the bounds match what is shown.
            lstPts = MinoLix.CGMath.RotateVectors(lstPts, m_vPos, m_fAngle);
            return lstPts;
        }
        //////////////////////////////////////////////////////////////
        ///                     序列化相关                          ///
        //////////////////////////////////////////////////////////////
        public override bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            // A failed base read stops here, before any U-stair field is touched.
            if (!base.SerializeIn(doc, parent))
                return false;

            string state = XmlWrapper.GetNodeValue(parent, "TurnLeft");
            if (string.IsNullOrEmpty(state))
            {
                Debug.LogWarning("[Stair.SerializeIn] Invalid TurnLeft!");
                // A missing turn side discards the stair instead of loading it half-filled.
                this.DeleteMe();
                return false;
            }
            // bool.Parse accepts only "True" or "False" (any case) and throws on other text.
            m_bTurnLeft = bool.Parse(state);
            float val;
            if (!XmlWrapper.GetFloat(parent, "PlatWidth", out val))
            {
                Debug.LogWarning("[Stair.SerializeIn] Invalid PlatWidth!");
                this.DeleteMe();
                return false;
            }
            m_fPlatWidth = val;
            // Runs only after both fields are read, so the geometry is rebuilt from the loaded
            // values.
            UpdateStairBaseInfo(false);
            return true;
        }
        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            base.SerializeOut(doc, parent);
            // These node names must match the ones SerializeIn reads.
            XmlWrapper.CreateNode(doc, parent, "TurnLeft", m_bTurnLeft.ToString());
            XmlWrapper.CreateNode(doc, parent, "PlatWidth", m_fPlatWidth.ToString());
        }
        //////////////////////////////////////////////////////////////
        /*for selroRex*/
        //////////////////////////////////////////////////////////////
        public override void BuildHandrail(StairBrush brush)
        {
            UTypeStair baseStair = this;
            // An existing U-stair handrail is reused, and any other kind is replaced, before the
            // rail is generated for this stair.
            if (!(baseStair.Handrail is global::UTypeStairHandrail))
                baseStair.Handrail = new global::UTypeStairHandrail();
            baseStair.Handrail.GenerateRail(baseStair, brush);
        }
    }
}
