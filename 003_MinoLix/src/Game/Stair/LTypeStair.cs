/*
 * L-shaped stair drawn in plan as three rectangles: a first run, a square corner landing and a
 * third run, placed around m_vPos and mirrored by m_bTurnLeft. Changing the total path or step
 * length recounts the steps, which reinitialises heights, marks the house for recreation and
 * raises StepNumberChanged. The platform step and step length resize the three parts.
 * DrawStairBase caches each part's outline in meters for HitTest2D before converting it to screen
 * space, so hit testing follows the last drawing. The turn direction is saved and loaded as the
 * TurnLeft node.
 */
using MinoLix.Core;
using MinoLix.DataMgr;
using MinoLix.Draw2D;
using MinoLix.Game.HouseManager;
using MinoLix.Game.selroRex;
using MinoLix.Game.WinDoor;
using static MinoLix.Quad2D;
using MinoLix.UIMgr;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using UnityEngine;

namespace MinoLix.Game.Stair
{
	public class LTypeStair : StairDefaultBase
	{
		/// <summary>
		/// True by default; it mirrors the part centres, the outline and the texture UVs, and is
		/// written out as TurnLeft.
		/// </summary>
		protected bool m_bTurnLeft = true;

		/// <summary>
		/// The default parts add up: 0.9 + 1.75 gives the 2.65 width, 0.9 + 1.5 gives the 2.4
		/// depth, and 1.5 + 0.9 + 1.75 gives the 4.15 total path. m_platformStepNum is set before
		/// InitStepNumber because that one landing step is added to the counted steps.
		/// </summary>
		public LTypeStair(Floor floor)
			: base(floor)
		{
			m_StairType = StairType.LTypeStair;
			m_vSize = new Vector3(2.65f, 2.4f, floor.GetHeight());
			m_fTotalPath = 4.15f;
			m_platformStepNum = 1;
			m_vSizeFirst = new Vector2(0.9f, 1.5f);
			m_vSizeSecond = new Vector2(0.9f, 0.9f);
			m_vSizeThird = new Vector2(1.75f, 0.9f);
			InitStepNumber();
			InitStepHeight();
			InitPlatformStep();
		}

		/// <summary>
		/// Expects stair to be an LTypeStair, because the turn flag is read from the cast result.
		/// </summary>
		public override void Copy(StairBase stair)
		{
			base.Copy(stair);
			LTypeStair target = stair as LTypeStair;
			m_bTurnLeft = target.m_bTurnLeft;
		}

		public override Texture2D GetNormalImage()
		{
			return DefaultProperty.NORMAL_LSTYLESTAIR_TEXTURE;
		}

		public override Texture2D GetHoverImage()
		{
			return DefaultProperty.HOVER_LSTYLESTAIR_TEXTURE;
		}

		public override Texture2D GetErrorImage()
		{
			return DefaultProperty.ERROR_LSTYLESTAIR_TEXTURE;
		}

		/// <summary>
		/// Counts steps on the path left after the landing, rounding up, then adds the landing
		/// step. The truncated quotient a is kept only when CGMath.IsZeroFloat treats its
		/// difference from the exact quotient as zero, so 13.0000001 gives 13 instead of the
		/// ceiling 14, while 13.2 gives 14. With path 4.15, step length 0.9 and width 0.25, (4.15 -
		/// 0.9) / 0.25 = 13, plus one landing step makes 15.
		/// </summary>
		public override void InitStepNumber()
		{
			int a = (int)((m_fTotalPath - m_fStepLength) / m_fStepWidth);
			int b = (int)Math.Ceiling((m_fTotalPath - m_fStepLength) / m_fStepWidth);
			if (CGMath.IsZeroFloat(a - (m_fTotalPath - m_fStepLength) / m_fStepWidth))
				m_stepNum = a + m_platformStepNum;
			else
				m_stepNum = b + m_platformStepNum;

			InitStepHeight();
			House.Instance().MarkRecreate();
			Notify(new StepNumberChanged());
		}

		/// <summary>
		/// Listeners get StepNumberChanged from InitStepNumber before StairPropertyChanged.
		/// </summary>
		public override void SetTotalPath(float fValue)
		{
			m_fTotalPath = fValue;
			InitStepNumber();
			Notify(new StairPropertyChanged());
		}

		/// <summary>
		/// The new length changes both the remaining path and the part sizes, so steps are
		/// recounted before UpdateChildTexSize reads m_stepNum.
		/// </summary>
		public override void SetStepLength(float fValue)
		{
			m_fStepLength = fValue;
			InitStepNumber();
			UpdateChildTexSize();

			Notify(new StairPropertyChanged());
		}

		/// <summary>
		/// UpdateChildTexSize treats this value as the landing's step position: the steps before it
		/// form the first run and the rest the third run. The step count itself is not changed.
		/// </summary>
		public override void SetPlatformStep(int value)
		{
			m_platformStep = value;
			UpdateChildTexSize();
			Notify(new StairPropertyChanged());
		}

		/// <summary>
		/// The first run holds platformStep - 1 steps, the landing is a step-length square, and the
		/// third run holds stepNum - platformStep - platformStepNum + 1 steps. With 15 steps,
		/// landing at step 6, one landing step and width 0.25, the first run is 5 × 0.25 = 1.25
		/// deep and the third 9 × 0.25 = 2.25 long. The overall size adds the step length to each.
		/// </summary>
		private void UpdateChildTexSize()
		{
			float firstheight = (float)(m_platformStep-1) * m_fStepWidth;
			float thirdlength = (float)(m_stepNum - m_platformStep-m_platformStepNum + 1) * m_fStepWidth;

			SetFirstSize(new Vector2(
				m_fStepLength,
				firstheight));

			SetSecondSize(new Vector2(
				m_fStepLength,
				m_fStepLength));

			SetThirdSize(new Vector2(
				thirdlength,
				m_fStepLength));

			SetSize(new Vector2(m_fStepLength + thirdlength, m_fStepLength + firstheight));
		}

		/// <summary>
		/// Collects eight corner points across the three parts, with x mirrored by the turn
		/// direction. Mirroring reverses the winding, so the right-turn list is reversed to keep
		/// the same orientation. The points are then rotated about m_vPos by m_fAngle.
		/// </summary>
		protected override List<Vector2> CalcBoundsPoints()
		{
			List<Vector2> bottomPoints = new List<Vector2>();
			int direction = this.m_bTurnLeft ? 1 : -1;
			bottomPoints.Add(m_vCenterFirst + new Vector2(m_vSizeFirst.x * direction, -m_vSizeFirst.y) * 0.5f);
			bottomPoints.Add(m_vCenterFirst + new Vector2(m_vSizeFirst.x * direction, m_vSizeFirst.y) * 0.5f);
			bottomPoints.Add(m_vCenterFirst + new Vector2(-m_vSizeFirst.x * direction, m_vSizeFirst.y) * 0.5f);
			bottomPoints.Add(m_vCenterThird + new Vector2(m_vSizeThird.x * direction, m_vSizeThird.y) * 0.5f);
			bottomPoints.Add(m_vCenterThird + new Vector2(-m_vSizeThird.x * direction, m_vSizeThird.y) * 0.5f);
			bottomPoints.Add(m_vCenterThird + new Vector2(-m_vSizeThird.x * direction, -m_vSizeThird.y) * 0.5f);
			bottomPoints.Add(m_vCenterSecond + new Vector2(-m_vSizeSecond.x * direction, -m_vSizeSecond.y) * 0.5f);
			bottomPoints.Add(m_vCenterSecond + new Vector2(m_vSizeSecond.x * direction, -m_vSizeSecond.y) * 0.5f);
			if (!this.m_bTurnLeft)
				bottomPoints.Reverse();
			bottomPoints = CGMath.RotateVectors(bottomPoints, m_vPos, m_fAngle);
			return bottomPoints;
		}

		public bool GetIsTurnLeft()
		{
			return m_bTurnLeft;
		}

		/// <summary>
		/// UpdateStairBaseInfo(true) rebuilds the layout for the new side before listeners are
		/// told.
		/// </summary>
		public void SetIsTurnLeft(bool bState)
		{
			m_bTurnLeft = bState;
			UpdateStairBaseInfo(true);
			Notify(new StairPropertyChanged());
		}

		/// <summary>
		/// Sets the three part centres relative to m_vPos in the unrotated frame. The direction
		/// flips every x offset, so a right turn mirrors a left one. CalcBoundsPoints and
		/// DrawStairBase apply the rotation afterwards.
		/// </summary>
		protected override void UpdatePoints()
		{
			float fOffsetX1 = -m_vSizeThird.x / 2, fOffsetX2 = m_fStepLength / 2;
			float fOffsetY2 = -m_vSizeFirst.y / 2;
			float fOffsetX3 = -m_vSizeThird.x / 2, fOffsetY3 = -m_vSizeFirst.y / 2;
			Vector2 vFirstOffset, vSecondOffset, vThridOffset;
			int direction = this.m_bTurnLeft ? -1 : 1;

			vFirstOffset = new Vector2(fOffsetX1 * direction, fOffsetX2);
			vSecondOffset = new Vector2(fOffsetX3 * direction, fOffsetY2);
			vThridOffset = new Vector2(fOffsetX2 * direction, fOffsetY3);

			m_vCenterFirst = m_vPos + vFirstOffset;
			m_vCenterSecond = m_vPos + vSecondOffset;
			m_vCenterThird = m_vPos + vThridOffset;
		}

		public override void DrawStairBase(DelTransform delMeterToScreen, bool bVirtual = false)
		{
			List<Vector2> firstStand = GetTexturePoints(m_vSizeFirst, m_vCenterFirst);
			List<Vector2> secondStand = GetTexturePoints(m_vSizeSecond, m_vCenterSecond);
			List<Vector2> thridStand = GetTexturePoints(m_vSizeThird, m_vCenterThird);
			Texture2D textureFirst, textureSecond, TextureThird;

			// UVs are mirrored with the geometry so each texture follows the turn. The first and
			// second parts share one list.
			if (m_bTurnLeft)
			{
				lstUvsFirst = lstUvsSecond =new List<Vector2>{
					new Vector2(1,0),
					new Vector2(1,1),
					new Vector2(0,1),
					new Vector2(0,0)};

				lstUvsThird = new List<Vector2>{
					new Vector2(1,0),
					new Vector2(1,1),
					new Vector2(0,1),
					new Vector2(0,0)};
			}
			else
			{
				lstUvsFirst = lstUvsSecond = new List<Vector2>{
					new Vector2(0,0),
					new Vector2(0,1),
					new Vector2(1,1),
					new Vector2(1,0)};

				lstUvsThird = new List<Vector2>{
					new Vector2(0,0),
					new Vector2(0,1),
					new Vector2(1,1),
					new Vector2(1,0)};
			}

			// Parts are rotated into place before caching. The copies stored in vertexs stay in
			// meters, because the loops below convert the original lists to screen coordinates in
			// place.
			firstStand = CGMath.RotateVectors(firstStand, m_vPos, m_fAngle);
			secondStand = CGMath.RotateVectors(secondStand, m_vPos, m_fAngle);
			thridStand = CGMath.RotateVectors(thridStand, m_vPos, m_fAngle);

			vertexs.Clear();
			vertexs.Add(new List<Vector2>(firstStand));
			vertexs.Add(new List<Vector2>(secondStand));
			vertexs.Add(new List<Vector2>(thridStand));
			for (int idx = 0; idx < firstStand.Count; ++idx)
				firstStand[idx] = delMeterToScreen(firstStand[idx]);
			for (int idx = 0; idx < secondStand.Count; ++idx)
				secondStand[idx] = delMeterToScreen(secondStand[idx]);
			for (int idx = 0; idx < thridStand.Count; ++idx)
				thridStand[idx] = delMeterToScreen(thridStand[idx]);

			// Texture priority: a virtual preview comes first, then selection, shown as hover or
			// error depending on IsValid, then mouse hover over this stair, otherwise normal.
			if (bVirtual)
			{
				textureFirst = DefaultProperty.VIRTUAL_LFIRST_TEXTURE;
				textureSecond = DefaultProperty.VIRTUAL_LSECOND_TEXTURE;
				TextureThird = DefaultProperty.VIRTUAL_LTHIRD_TEXTURE;
			}
			else if (ReferenceEquals(this, StairOperation.Instance().GetSelectedStair()) || IsSelected)
			{
				textureFirst = IsValid ? DefaultProperty.HOVER_LFIRST_TEXTURE : DefaultProperty.ERROR_LFIRST_TEXTURE;
				textureSecond = IsValid ? DefaultProperty.HOVER_LSECOND_TEXTURE : DefaultProperty.ERROR_LSECOND_TEXTURE;
				TextureThird = IsValid ? DefaultProperty.HOVER_LTHIRD_TEXTURE : DefaultProperty.ERROR_LTHIRD_TEXTURE;
			}
			else
			{
				bool bResult = ReferenceEquals(UIController.Instance().GetView<Draw2DView>().Draw2DModel.HoverObj, this);
				textureFirst = bResult ? DefaultProperty.HOVER_LFIRST_TEXTURE : DefaultProperty.NORMAL_LFIRST_TEXTURE;
				textureSecond = bResult ? DefaultProperty.HOVER_LSECOND_TEXTURE : DefaultProperty.NORMAL_LSECOND_TEXTURE;
				TextureThird = bResult ? DefaultProperty.HOVER_LTHIRD_TEXTURE : DefaultProperty.NORMAL_LTHIRD_TEXTURE;
			}
			GLDraw.DrawQuad2D(firstStand, lstUvsFirst, textureFirst);
			GLDraw.DrawQuad2D(secondStand, lstUvsSecond, textureSecond);
			GLDraw.DrawQuad2D(thridStand, lstUvsThird, TextureThird);
		}

		/// <summary>
		/// Tests against the meter-space outlines cached by the last DrawStairBase, so vPos must be
		/// in meters; before the first draw the result is false.
		/// </summary>
		public override bool HitTest2D(Vector2 vPos)
		{
			if (vertexs.Count != 0)
			{
				foreach (var item in vertexs)
				{
					if (CGMath.IsPointInPolygonByScanline(vPos, item))
					{
						// The cached outlines stay until the next DrawStairBase refills them.
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Base fields are read first. A missing or empty TurnLeft node logs a warning, deletes
		/// this stair and reports failure. bool.Parse accepts True or False in any letter case and
		/// throws on other text.
		/// </summary>
		public override bool SerializeIn(XmlDocument doc, XmlNode parent)
		{
			if (!base.SerializeIn(doc, parent))
				return false;
			string bTurnLeft = XmlWrapper.GetNodeValue(parent, "TurnLeft");
			if (string.IsNullOrEmpty(bTurnLeft))
			{
				UnityEngine.Debug.LogWarning("[Stair.SerializeIn] Invalid TurnLeft!");
				DeleteMe();
				return false;
			}
			m_bTurnLeft = bool.Parse(bTurnLeft);
			UpdateStairBaseInfo(false);
			return true;
		}

		/// <summary>
		/// bool.ToString writes True or False, which SerializeIn reads back with bool.Parse.
		/// </summary>
		public override void SerializeOut(XmlDocument doc, XmlNode parent)
		{
			base.SerializeOut(doc, parent);
			XmlWrapper.CreateNode(doc, parent, "TurnLeft", m_bTurnLeft.ToString());
		}

		/// <summary>
		/// An existing L-type handrail is kept. A new one is created only when the handrail is null
		/// or of another type, and it is then regenerated for this stair.
		/// </summary>
		public override void BuildHandrail(StairBrush brush)
		{
			LTypeStair stair = this;
			if (!(stair.Handrail is LTypeStairHandrail))
				stair.Handrail = new LTypeStairHandrail();
			stair.Handrail.GenerateRail(stair, brush);
		}
	}
}
