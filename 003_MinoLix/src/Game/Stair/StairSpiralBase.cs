/*
 * Models a spiral stair by its total sweep angle, angle per step, inner radius, outer width and
 * turn direction. InitStepNumber derives the step count from the ratio of the two angles, then
 * updates step height, marks the House singleton for recreation and sends StepNumberChanged.
 * CalculateLines builds the 2D footprint as an outer arc and an inner arc joined by two straight
 * edges, all turned by the stair angle. DrawStairBase picks a texture from the virtual, selected
 * and hover state, and mirrors the UVs for a right turn. Serialization round-trips the turn and
 * angle settings, and BuildHandrail makes sure a spiral handrail is in place before generating it.
 */
namespace MinoLix.Game.Stair
{
    using UnityEngine;
    using System.Collections.Generic;
    using System.Xml;
    using MinoLix.DataMgr;
    using MinoLix.Game.HouseManager;
    using MinoLix.Game.selroRex;
    using MinoLix.UIMgr;
    using MinoLix;
    using MinoLix.Draw2D;
    using MinoLix.Core;

    /// <summary>
    /// Stair which step length impact the total path
    /// </summary>
    public class StairSpiralBase : StairBase
    {
        /// <summary>
        /// is the stair spiral
        /// </summary>
        protected bool m_bStele;

        /// <summary>
        /// is the stair turn left
        /// </summary>
        protected bool m_bTurnLeft = true;

        /// <summary>
        /// spiral stair circle's reference radius
        /// </summary>
        protected float m_fRadius = 0.05f;
        /// <summary>
        /// spiral stair angle
        /// </summary>
        protected float m_TotalAngle = ((float)350);
        /// <summary>
        /// Angle for each step
        /// </summary>
        protected float m_StepAngle = ((float)25);
        /// <summary>
        /// the length between step attached edge and step free edge
        /// </summary>
        protected float m_fSpiStepLength = 0.6f;
        /// <summary>
        /// The remain angle of the stair hole
        /// </summary>
        private float m_fHoleRemainAngle = 90.0f;

        /// <summary>
        /// Construct
        /// </summary>
        public StairSpiralBase(Floor floor) : base(floor)
        {
        }

        /// <summary>
        /// Deep Copy
        /// </summary>
        public override void Copy(StairBase stair)
        {
            base.Copy(stair);

            // The argument must be a StairSpiralBase. Any other type makes the cast null, and the
            // reads below would then throw.
            StairSpiralBase stairBase = stair as StairSpiralBase;

            this.m_bStele = stairBase.m_bStele;
            this.m_bTurnLeft = stairBase.m_bTurnLeft;
            this.m_fRadius = stairBase.m_fRadius;
            this.m_TotalAngle = stairBase.m_TotalAngle;
            this.m_StepAngle = stairBase.m_StepAngle;
            this.m_fSpiStepLength = stairBase.m_fSpiStepLength;
            // The private hole angle is copied too, even though it is never serialized.
            this.m_fHoleRemainAngle = stairBase.m_fHoleRemainAngle;
        }

        #region setter and getter

        public bool GetBStele()
        {
            return m_bStele;
        }

        public float GetRadius()
        {
            return m_fRadius;
        }

        // mark for property changed or stair state changed
        public void SetRadius(float fValue)
        {
            // Radius changes do not recompute the step count or the base info. They only send a
            // notification.
            m_fRadius = fValue;
            Notify(new StairPropertyChanged());
        }

        public override void InitStepNumber()
        {
            // For 350 / 25 = 14 exactly, the difference is zero and the count is 14. For 360 / 25
            // = 14.4, the difference is -0.4, so the ceiling gives 15. The 0.001 tolerance keeps a
            // ratio such as 14.0004 at 14 instead of 15.
            int stepnum1 = (int)(m_TotalAngle / m_StepAngle);
            int stepnum2 = (int)System.Math.Ceiling(m_TotalAngle / m_StepAngle);
            if (CGMath.IsZeroFloat((stepnum1 - (m_TotalAngle / m_StepAngle)), 0.001f))
            {
                m_stepNum = stepnum1;
            }
            else
            {
                m_stepNum = stepnum2;
            }
            // Step height is refreshed only after m_stepNum holds the new count.
            InitStepHeight();
            TSingleton<House>.Instance().MarkRecreate();
            Notify(new StepNumberChanged());
        }

        public float GetSpiStepLength()
        {
            return m_fSpiStepLength;
        }

        public void SetSpiStepLength(float fValue)
        {
            // This setter stores the value only. It sends no notification and does not refresh
            // anything.
            m_fSpiStepLength = fValue;
        }

        public float GetTotalAngle()
        {
            return m_TotalAngle;
        }

        public void SetTotalAngle(float fValue)
        {
            m_TotalAngle = fValue;
            // The notification here comes from InitStepNumber, as a StepNumberChanged event, not a
            // StairPropertyChanged.
            InitStepNumber();
        }

        public float GetStepAngle()
        {
            return m_StepAngle;
        }

        public void SetStepAngle(float fValue)
        {
            m_StepAngle = fValue;
            InitStepNumber();
        }

        public bool GetIsTurnLeft()
        {
            return m_bTurnLeft;
        }

        public void SetIsTurnLeft(bool bState)
        {
            // Turn direction changes the footprint, so the base info is rebuilt before observers
            // are told.
            m_bTurnLeft = bState;
            UpdateStairBaseInfo(true);
            Notify(new StairPropertyChanged());
        }
        #endregion

        #region public functions
        /// <summary>
        /// Calculate stair base line segments
        /// </summary>
        protected override List<List<Vector2>> CalculateLines()
        {
            List<List<Vector2>> vertexs = new List<List<Vector2>>();

            // A sign of +1 or -1 mirrors every angle below for a right turn.
            int isLeft = m_bTurnLeft ? 1 : -1;

            // This is a point half the footprint width from m_vPos, turned 90 degrees about it. It
            // is the outer starting point of the spiral.
            Vector2 vCenter = CGMath.RotateVector2(new Vector2(
                m_vPos.x + m_vSize.x * 0.5f,
                m_vPos.y
                ), m_vPos, 90f);

            //    ┌---┐  
            //    |   | ╲ 
            //    |   |  ╲ 
            //    |   |   ╲ 
            //    └---┘    ╲ 
            //         └----┘ 

            var curSpiAngle = m_TotalAngle * isLeft;
            // The outer arc spans 360 minus the hole angle. With a hole angle of 90, a left turn
            // and a 350 total, vPoint0 sits at 350, vPoint1 at 215 and vPoint2 at 80. For a right
            // turn, C# % keeps the sign of the dividend, so -350 % 360 stays -350.
            var curcenterRemainAngle = (360 - m_fHoleRemainAngle) * isLeft;
            Vector2 vPoint0 = CGMath.RotateVector2(vCenter, m_vPos, curSpiAngle % 360);
            Vector2 vPoint1 = CGMath.RotateVector2(vPoint0, m_vPos, -curcenterRemainAngle / 2);
            Vector2 vPoint2 = CGMath.RotateVector2(vPoint0, m_vPos, -curcenterRemainAngle);
            // This is the inner starting point, at m_fRadius from m_vPos instead of the outer
            // half-width.
            Vector2 sCenter = CGMath.RotateVector2(new Vector2(
                m_vPos.x + m_fRadius,
                m_vPos.y
                ), m_vPos, 90f);

            var RadiusRemainAngle = m_TotalAngle * isLeft;
            //    ┌-┐  
            //    | ╲ 
            //    |  ╲ 
            //    |   ╲ 
            //    └----┘ 


            var curRadiusRemainAngle = -m_fHoleRemainAngle * isLeft;
            // The inner arc runs forward by the hole angle. With a left turn, a 350 total and a
            // hole angle of 90, sPoint0 is at 350, sPoint1 at 395 and sPoint2 at 440, the same
            // direction as 80. So it ends on the same ray as vPoint2, which lets the last edge
            // close the outline.
            Vector2 sPoint0 = CGMath.RotateVector2(sCenter, m_vPos, RadiusRemainAngle % 360);
            Vector2 sPoint1 = CGMath.RotateVector2(sPoint0, m_vPos, -curRadiusRemainAngle / 2);
            Vector2 sPoint2 = CGMath.RotateVector2(sPoint0, m_vPos, -curRadiusRemainAngle);

            // The four entries form a closed loop: outer span, edge in to the inner point, inner
            // span, and edge back out. Each three-point entry lists its two end points followed by
            // the midpoint of that span.
            vertexs.Add(new List<Vector2> { vPoint2, vPoint0, vPoint1 });
            vertexs.Add(new List<Vector2> { vPoint0, sPoint0 });
            vertexs.Add(new List<Vector2> { sPoint0, sPoint2, sPoint1 });
            vertexs.Add(new List<Vector2> { sPoint2, vPoint2 });

            for (int i = 0; i < vertexs.Count; i++)
            {
                // The footprint is built with no stair rotation, then every entry is turned by
                // m_fAngle about m_vPos.
                vertexs[i] = CGMath.RotateVectors(vertexs[i], m_vPos, m_fAngle);
            }

            return vertexs;
        }
        public float CalcMaxTotalAngle()
        {
            // The floor height is divided by 2.2, scaled to degrees and rounded up. A height of
            // 2.8 gives 1.2727 × 360 = 458.18, so 459.
            return Mathf.Ceil(((m_Owner as Floor).GetHeight() / 2.2f) * 360);
        }
        /// <summary>
        /// Draw stair base texture
        /// </summary>
        public override void DrawStairBase(Quad2D.DelTransform delMeterToScreen, bool bVirtual)
        {
            // The quad corners come from the stair size turned by m_fAngle and anchored at m_vPos.
            List<Vector2> lstSize = GetQuad2DSize(GetSize(), Vector2.zero, m_fAngle);
            Quad2D quad2D = new Quad2D(m_vPos, lstSize[0], lstSize[1], lstSize[2], lstSize[3]);
            List<Vector2> vertices = null;
            List<Vector2> lstUVs = null;
            quad2D.GetRenderData(out vertices, out lstUVs, delMeterToScreen);
            // For a right turn, UV 0 is swapped with 3 and 1 with 2, which mirrors the texture on
            // the same quad.
            if (!this.m_bTurnLeft)
            {
                Vector2 temp = lstUVs[0];
                lstUVs[0] = lstUVs[3];
                lstUVs[3] = temp;
                temp = lstUVs[1];
                lstUVs[1] = lstUVs[2];
                lstUVs[2] = temp;
            }
            Texture2D texture;
            // Texture priority runs in this order: virtual preview, then selected (error image if
            // invalid), then hovered in the 2D view, then normal.
            if (bVirtual)
            {
                texture = GetVirtualImage();
            }
            else if (this == TSingleton<StairOperation>.Instance().GetSelectedStair() || this.IsSelected)
            {
                texture = this.IsValid ? GetHoverImage() : GetErrorImage();
            }
            else if (TSingleton<UIController>.Instance().GetView<Draw2DView>().Draw2DModel.HoverObj as StairBase == this)
            {
                texture = GetHoverImage();
            }
            else
            {
                texture = GetNormalImage();
            }
            GLDraw.DrawQuad2D(vertices, lstUVs, texture);
        }

        #endregion

        #region ISerializedable members

        /// <summary>
        /// Load from Xml
        /// </summary>
        public override bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            // Once the base load succeeds, every node below is required. m_bStele and the hole
            // angle are not read, so they keep the values set by construction.
            if (!base.SerializeIn(doc, parent))
            {
                return false;
            }
            string value = XmlWrapper.GetNodeValue(parent, "TurnLeft");
            if (string.IsNullOrEmpty(value))
            {
                Debug.LogWarning("[Stair.SerializeIn] Invalid TurnLeft!");
                DeleteMe();
                return false;
            }
            m_bTurnLeft = bool.Parse(value);

            float fValue = 0f;
            if (!XmlWrapper.GetFloat(parent, "Radius", out fValue))
            {
                Debug.LogWarning("[Stair.SerializeIn] Invalid Radius!");
                DeleteMe();
                return false;
            }
            m_fRadius = fValue;

            float fValueTotalAngle = 0f;
            if (!XmlWrapper.GetFloat(parent, "TotalAngle", out fValueTotalAngle))
            {
                Debug.LogWarning("[Stair.SerializeIn] Invalid TotalAngle!");
                DeleteMe();
                return false;
            }
            m_TotalAngle = fValueTotalAngle;

            float fValueStepAngle = 0f;
            if (!XmlWrapper.GetFloat(parent, "StepAngle", out fValueStepAngle))
            {
                Debug.LogWarning("[Stair.SerializeIn] Invalid StepAngle!");
                DeleteMe();
                return false;
            }
            m_StepAngle = fValueStepAngle;

            float fSpiStepLength = 0f;
            if (!XmlWrapper.GetFloat(parent, "SpiStepLength", out fSpiStepLength))
            {
                Debug.LogWarning("[Stair.SerializeIn] Invalid SpiStepLength!");
                DeleteMe();
                return false;
            }
            m_fSpiStepLength = fSpiStepLength;
            // Like the default stair, loading sets fields directly, without InitStepNumber or
            // notifications.
            return true;

        }

        /// <summary>
        /// Save to Xml
        /// </summary>
        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            base.SerializeOut(doc, parent);

            // These node names match the keys read back in SerializeIn.
            XmlWrapper.CreateNode(doc, parent, "TurnLeft", m_bTurnLeft.ToString());
            XmlWrapper.CreateNode(doc, parent, "Radius", m_fRadius.ToString());
            XmlWrapper.CreateNode(doc, parent, "TotalAngle", m_TotalAngle.ToString());
            XmlWrapper.CreateNode(doc, parent, "StepAngle", m_StepAngle.ToString());
            XmlWrapper.CreateNode(doc, parent, "SpiStepLength", m_fSpiStepLength.ToString());
        }

        #endregion
        public override void BuildHandrail(StairBrush brush)
        {
            StairSpiralBase thisStairSpiBase = this;

            // The is-check is also false for a null handrail, so a missing rail or one of another
            // type is replaced before generation.
            if (!(thisStairSpiBase.Handrail is SpiralStairHandrail))
            {
                thisStairSpiBase.Handrail = new SpiralStairHandrail();
            }

            thisStairSpiBase.Handrail.GenerateRail(thisStairSpiBase, brush);
        }
    }
}
