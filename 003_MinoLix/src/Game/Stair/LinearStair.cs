/*
 * Straight stair whose plan is one rectangle: its length follows the total path and its width the
 * step length. The step count is the total path divided by the step width, rounded up, with no
 * landing step added. Setting a platform step lengthens the run to make room for a landing. Bounds
 * are the rectangle's four corners rotated about m_vPos.
 */
using MinoLix.Core;
using MinoLix.DataMgr;
using MinoLix.Game.HouseManager;
using MinoLix.Game.selroRex;
using MinoLix.Game.WinDoor;
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace MinoLix.Game.Stair
{
	public class LinearStair : StairDefaultBase
	{
		/// <summary>
		/// The 3.5 length matches the 3.5 total path; SetStepLength later replaces the 0.9 width
		/// with the step length.
		/// </summary>
		public LinearStair(Floor floor):base(floor)
		{
			m_StairType = StairType.LinearStair;
			m_vSize = new Vector3(3.5f, 0.9f, floor.GetHeight());
			m_fTotalPath = 3.5f;
			m_platformStepNum = 0;
			InitStepNumber();
			InitStepHeight();
			InitPlatformStep();
		}

		public override Texture2D GetNormalImage()
		{
			return DefaultProperty.NORMAL_LINEARSTAIR_TEXTURE;
		}

		public override Texture2D GetHoverImage()
		{
			return DefaultProperty.HOVER_LINEARSTAIR_TEXTURE;
		}

		public override Texture2D GetErrorImage()
		{
			return DefaultProperty.ERROR_LINEARSTAIR_TEXTURE;
		}

		public override Texture2D GetVirtualImage()
		{
			return DefaultProperty.VIRTUAL_LINEARSTAIR_TEXTURE;
		}

		/// <summary>
		/// The same rounding as the L-type stair, without subtracting a corner landing: 3.5 / 0.25
		/// = 14 steps, and 3.6 / 0.25 = 14.4 becomes 15.
		/// </summary>
		public override void InitStepNumber()
		{
			int a = (int)(m_fTotalPath / m_fStepWidth);
			int b = (int)Math.Ceiling(m_fTotalPath / m_fStepWidth);
			if (CGMath.IsZeroFloat(a - m_fTotalPath / m_fStepWidth))
				m_stepNum = a + m_platformStepNum;
			else
				m_stepNum = b + m_platformStepNum;

			InitStepHeight();
			House.Instance().MarkRecreate();
			Notify(new StepNumberChanged());
		}

		public override void InitPlatformStep()
		{
			m_platformStep = 0;
		}

		public override void SetTotalPath(float fValue)
		{
			m_fTotalPath = fValue;
			InitStepNumber();
			SetSize(new Vector2(fValue, m_fStepLength));
			Notify(new StairPropertyChanged());
		}

		public override void SetStepLength(float fValue)
		{
			m_fStepLength = fValue;
			InitStepNumber();
			SetSize(new Vector2(m_fTotalPath, fValue));

			Notify(new StairPropertyChanged());
		}

		/// <summary>
		/// A positive platform step trades one step width for a landing as long as the step length.
		/// With 14 steps, width 0.25 and length 0.9, the run becomes 13 × 0.25 + 0.9 = 4.15 instead
		/// of 14 × 0.25 = 3.5.
		/// </summary>
		public override void SetPlatformStep(int value)
		{
			m_platformStep = value;
			if (m_platformStep > 0)
				SetSize(new Vector2((m_stepNum - 1) * m_fStepWidth + m_fStepLength, m_vSize.y));
			else
				SetSize(new Vector2(m_stepNum * m_fStepWidth, m_vSize.y));

			Notify(new StairPropertyChanged());
		}

		public override bool SerializeIn(XmlDocument doc, XmlNode parent)
		{
			if (!base.SerializeIn(doc, parent))
				return false;
			UpdateStairBaseInfo(false);
			return true;
		}

		public override void SerializeOut(XmlDocument doc, XmlNode parent)
		{
			base.SerializeOut(doc, parent);
		}

		/// <summary>
		/// Before rotation the corners run counter-clockwise, starting from the top left.
		/// </summary>
		protected override List<Vector2> CalcBoundsPoints()
		{
			float x = m_vSize.x * 0.5f;
			float y = m_vSize.y * 0.5f;
			List<Vector2> bottomPoints = new List<Vector2>();
			bottomPoints.Add(m_vPos + new Vector2(-x, y));
			bottomPoints.Add(m_vPos + new Vector2(-x, -y));
			bottomPoints.Add(m_vPos + new Vector2(x, -y));
			bottomPoints.Add(m_vPos + new Vector2(x, y));
			return CGMath.RotateVectors(bottomPoints, m_vPos, m_fAngle);
		}

		/// <summary>
		/// The handrail is replaced only when it is null or not a straight-stair handrail, and it
		/// is then regenerated for this stair.
		/// </summary>
		public override void BuildHandrail(StairBrush brush)
		{
			LinearStair stair = this;
			if (!(stair.Handrail is LinearStairHandrail))
				stair.Handrail = new LinearStairHandrail();
			stair.Handrail.GenerateRail(stair, brush);
		}
	}
}
