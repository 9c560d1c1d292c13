/*
 * Records every editable parameter of a stair so that one edit can be undone or redone as a whole.
 * OnInstantiate reads the stair type once and snapshots the size, the angle and the parameters of
 * that kind. OnEnd takes the same readings after the edit, Execute compares the live values with
 * the start snapshot, and Undo and Redo write back the start or end set. SteleSpiStair and
 * CavitySpiStair are handled as StairSpiralBase and every other type as StairDefaultBase, with
 * extra fields for the L, U and U3 types. All five methods branch on the same stored type, so
 * start and end fields are read and written in matching pairs.
 */
using MinoLix.Game;
using MinoLix.Game.Stair;
using UnityEngine;

namespace MinoLix.HSAction
{
	/// <summary>
	/// 楼梯属性变化命令action
	/// </summary>
	
	public class StairPropertyChangeAction : ActionBase
	{
		/// <summary>
		/// Size and angle apply to every stair kind and are restored before any kind-specific
		/// parameter.
		/// </summary>
		private Vector2 m_StartSize = Vector2.zero;
		private Vector2 m_EndSize = Vector2.zero;

		private StairBase m_StairBase = null;
		/// <summary>
		/// Set once in OnInstantiate and never refreshed, so OnEnd, Execute, Undo and Redo take the
		/// same branch and casts even if the stair's reported type changes during the edit.
		/// </summary>
		private StairType m_StairType;
		private float m_fStartAngle = 0;
		private float m_fEndAngle = 0;

		/// <summary>
		/// Parameters shared by every non-spiral stair, read from StairDefaultBase.
		/// </summary>
		private float m_fStartTotalPath = 0;
		private float m_fEndTotalPath = 0;
		/// <summary>
		/// These initial values stay in place for stair kinds that never read them. Undo and Redo
		/// branch on the same type, so unread fields are never written back to the stair.
		/// </summary>
		private bool m_bStartIsHollow = true;
		private bool m_bEndIsHollow = true;
		private float m_fStartStepLength = 0.9f;
		private float m_fEndStepLength = 0.9f;
		private float m_fStartStepWidth = 0.25f;
		private float m_fEndStepWidth = 0.25f;
		private int m_StartPlatformStep = 0;
		private int m_EndPlatformStep = 0;
		private int m_StartPlatformStepNum = 0;
		private int m_EndPlatformStepNum = 0;

		/// <summary>
		/// One pair of fields holds the turn direction for the L, U, U3 and spiral branches. Other
		/// non-spiral types leave it at true and never apply it.
		/// </summary>
		private bool m_bStartIsTurnLeft = true;
		private bool m_bEndIsTurnLeft = true;
		/// <summary>
		/// Stairway width belongs to U type stairs only.
		/// </summary>
		private float m_fStartStairwayWidth = 1.8f;
		private float m_fEndStairwayWidth = 1.8f;

		/// <summary>
		/// Second platform step and count are read only for U3 type stairs. The count starts at 1
		/// rather than 0.
		/// </summary>
		private int m_StartSecondPlatformStep = 0;
		private int m_EndSecondPlatformStep = 0;
		private int m_StartSecondPlatformStepNum = 1;
		private int m_EndSecondPlatformStepNum = 1;

		/// <summary>
		/// Radius, total angle, step angle and step length of spiral stairs, used only in the
		/// spiral branches.
		/// </summary>
		private float m_fStartRadius = 0.05f;
		private float m_fEndRadius = 0.05f;
		private float m_StartTotalAngle = 350;
		private float m_EndTotalAngle = 350;
		private float m_StartStepAngle = 25;
		private float m_EndStepAngle = 25;
		private float m_fStartSpiStepLength = 0.6f;
		private float m_fEndSpiStepLength = 0.6f;

		public override void OnInstantiate(object obj, params object[] args)
		{
			m_StairBase = obj as StairBase;
			if (null != m_StairBase)
			{
				m_StairType = m_StairBase.GetStairType();
				m_StartSize = m_StairBase.GetSize();
				m_fStartAngle = m_StairBase.GetAngle();
				// Any type other than the two spiral kinds takes the StairDefaultBase path. A new
				// spiral kind must therefore be added to this test and to the same test in the
				// other four methods.
				if (m_StairType != StairType.SteleSpiStair && m_StairType != StairType.CavitySpiStair)
				{
					var stair = m_StairBase as StairDefaultBase;
					m_fStartTotalPath = stair.GetTotalPath();
					m_bStartIsHollow = stair.GetIsHollow();
					m_fStartStepLength = stair.GetStepLength();
					m_fStartStepWidth = stair.GetStepWidth();
					m_StartPlatformStep = stair.GetPlatformStep();
					m_StartPlatformStepNum = stair.GetPlatformStepNum();
					// At most one of the L, U or U3 branches runs. Any other default type records
					// only the shared parameters above.
					if (m_StairType == StairType.LTypeStair)
					{
						m_bStartIsTurnLeft = (m_StairBase as LTypeStair).GetIsTurnLeft();
					}
					else if (m_StairType == StairType.UTypeStair)
					{
						var stairU = m_StairBase as UTypeStair;
						m_bStartIsTurnLeft = stairU.GetIsTurnLeft();
						m_fStartStairwayWidth = stairU.GetStairwayWidth();
					}
					else if (m_StairType == StairType.U3TypeStair)
					{
						var stairU3 = m_StairBase as U3TypeStair;
						m_bStartIsTurnLeft = stairU3.GetIsTurnLeft();
						m_StartSecondPlatformStep = stairU3.GetSecondPlatformStep();
						m_StartSecondPlatformStepNum = stairU3.GetSecondPlatformStepNum();
					}
				}
				else
				{
					// Spiral stairs store their turn direction in the same field the L, U and U3
					// branches use.
					var stair = m_StairBase as StairSpiralBase;
					m_fStartRadius = stair.GetRadius();
					m_StartTotalAngle = stair.GetTotalAngle();
					m_StartStepAngle = stair.GetStepAngle();
					m_fStartSpiStepLength = stair.GetSpiStepLength();
					m_bStartIsTurnLeft = stair.GetIsTurnLeft();
				}
			}
		}

		public override void OnEnd()
		{
			if (null != m_StairBase)
			{
				m_EndSize = m_StairBase.GetSize();
				m_fEndAngle = m_StairBase.GetAngle();
				// Uses the same branches as OnInstantiate, so every end field pairs with its start
				// field.
				if (m_StairType != StairType.SteleSpiStair && m_StairType != StairType.CavitySpiStair)
				{
					var stair = m_StairBase as StairDefaultBase;
					m_fEndTotalPath = stair.GetTotalPath();
					m_bEndIsHollow = stair.GetIsHollow();
					m_fEndStepLength = stair.GetStepLength();
					m_fEndStepWidth = stair.GetStepWidth();
					m_EndPlatformStep = stair.GetPlatformStep();
					m_EndPlatformStepNum = stair.GetPlatformStepNum();
					if (m_StairType == StairType.LTypeStair)
					{
						m_bEndIsTurnLeft = (m_StairBase as LTypeStair).GetIsTurnLeft();
					}
					else if (m_StairType == StairType.UTypeStair)
					{
						var stairU = m_StairBase as UTypeStair;
						m_bEndIsTurnLeft = stairU.GetIsTurnLeft();
						m_fEndStairwayWidth = stairU.GetStairwayWidth();
					}
					else if (m_StairType == StairType.U3TypeStair)
					{
						var stairU3 = m_StairBase as U3TypeStair;
						m_bEndIsTurnLeft = stairU3.GetIsTurnLeft();
						m_EndSecondPlatformStep = stairU3.GetSecondPlatformStep();
						m_EndSecondPlatformStepNum = stairU3.GetSecondPlatformStepNum();
					}
				}
				else
				{
					var stair = m_StairBase as StairSpiralBase;
					m_fEndRadius= stair.GetRadius();
					m_EndTotalAngle = stair.GetTotalAngle();
					m_EndStepAngle = stair.GetStepAngle();
					m_fEndSpiStepLength = stair.GetSpiStepLength();
					m_bEndIsTurnLeft = stair.GetIsTurnLeft();
				}
			}
		}

		public override bool Execute()
		{
			if (null != m_StairBase)
			{
				// pd starts true if the size or angle moved. Each later || short-circuits once a
				// difference is found, so the remaining getters are skipped.
				bool pd = !CGMath.IsZeroVector2(m_StairBase.GetSize() - m_StartSize) || !CGMath.IsZeroFloat(m_StairBase.GetAngle() - m_fStartAngle);
				if (m_StairType != StairType.SteleSpiStair && m_StairType != StairType.CavitySpiStair)
				{
					var stair = m_StairBase as StairDefaultBase;
					// Floats are compared by passing their difference to IsZeroFloat, and integers
					// and booleans by !=. For example, a platform step of 3 at the start and 4 now
					// makes pd true even when the size and angle are untouched.
					pd = pd || !CGMath.IsZeroFloat(stair.GetTotalPath() - m_fStartTotalPath) || stair.GetIsHollow() != m_bStartIsHollow ||
						!CGMath.IsZeroFloat(stair.GetStepLength() - m_fStartStepLength) || !CGMath.IsZeroFloat(stair.GetStepWidth() - m_fStartStepWidth) ||
						stair.GetPlatformStep() != m_StartPlatformStep || stair.GetPlatformStepNum() != m_StartPlatformStepNum;
					if (m_StairType == StairType.LTypeStair)
					{
						// The negated equality is true when the turn direction flipped.
						pd = pd || !((m_StairBase as LTypeStair).GetIsTurnLeft() == m_bStartIsTurnLeft);
					}
					else if (m_StairType == StairType.UTypeStair)
					{
						var stairU = m_StairBase as UTypeStair;
						pd = pd || stairU.GetIsTurnLeft() != m_bStartIsTurnLeft || !CGMath.IsZeroFloat(stairU.GetStairwayWidth() - m_fStartStairwayWidth);
					}
					else if (m_StairType == StairType.U3TypeStair)
					{
						var stairU3 = m_StairBase as U3TypeStair;
						pd = pd || stairU3.GetIsTurnLeft() != m_bStartIsTurnLeft || stairU3.GetSecondPlatformStep() != m_StartSecondPlatformStep ||
							stairU3.GetSecondPlatformStepNum() != m_StartSecondPlatformStepNum;
					}
				}
				else
				{
					var stair = m_StairBase as StairSpiralBase;
					// Spiral stairs compare radius, total angle, step angle, step length and turn
					// direction in place of the default parameters.
					pd = pd || !CGMath.IsZeroFloat(stair.GetRadius() - m_fStartRadius) || !CGMath.IsZeroFloat(stair.GetTotalAngle() - m_StartTotalAngle) ||
						!CGMath.IsZeroFloat(stair.GetStepAngle() - m_StartStepAngle) || !CGMath.IsZeroFloat(stair.GetSpiStepLength() - m_fStartSpiStepLength) ||
						stair.GetIsTurnLeft() != m_bStartIsTurnLeft;
				}
				// True means at least one snapshot field differs from the live stair.
				return pd;
			}
			return false;
		}

		public override void Undo()
		{
			if (null != m_StairBase)
			{
				// Restores size and angle first, then the kind-specific parameters in the order
				// they were read.
				m_StairBase.SetSize(m_StartSize);
				m_StairBase.SetAngle(m_fStartAngle);
				if (m_StairType != StairType.SteleSpiStair && m_StairType != StairType.CavitySpiStair)
				{
					var stair = m_StairBase as StairDefaultBase;
					stair.SetTotalPath(m_fStartTotalPath);
					stair.SetIshollow(m_bStartIsHollow);
					stair.SetStepLength(m_fStartStepLength);
					stair.SetStepWidth(m_fStartStepWidth);
					stair.SetPlatformStep(m_StartPlatformStep);
					stair.SetPlatformStepNum(m_StartPlatformStepNum);
					if (m_StairType == StairType.LTypeStair)
					{
						(m_StairBase as LTypeStair).SetIsTurnLeft(m_bStartIsTurnLeft);
					}
					else if (m_StairType == StairType.UTypeStair)
					{
						var stairU = m_StairBase as UTypeStair;
						stairU.SetIsTurnLeft(m_bStartIsTurnLeft);
						stairU.SetStairwayWidth(m_fStartStairwayWidth);
					}
					else if (m_StairType == StairType.U3TypeStair)
					{
						var stairU3 = m_StairBase as U3TypeStair;
						stairU3.SetIsTurnLeft(m_bStartIsTurnLeft);
						stairU3.SetSecondPlatformStep(m_StartSecondPlatformStep);
						stairU3.SetSecondPlatformStepNum(m_StartSecondPlatformStepNum);
					}
				}
				else
				{
					var stair = m_StairBase as StairSpiralBase;
					stair.SetRadius(m_fStartRadius);
					stair.SetTotalAngle(m_StartTotalAngle);
					stair.SetStepAngle(m_StartStepAngle);
					stair.SetSpiStepLength(m_fStartSpiStepLength);
					stair.SetIsTurnLeft(m_bStartIsTurnLeft);
				}
			}
		}

		public override void Redo()
		{
			if (null != m_StairBase)
			{
				// Applies the end snapshot in the same order that Undo applies the start snapshot.
				m_StairBase.SetSize(m_EndSize);
				m_StairBase.SetAngle(m_fEndAngle);
				if (m_StairType != StairType.SteleSpiStair && m_StairType != StairType.CavitySpiStair)
				{
					var stair = m_StairBase as StairDefaultBase;
					stair.SetTotalPath(m_fEndTotalPath);
					stair.SetIshollow(m_bEndIsHollow);
					stair.SetStepLength(m_fEndStepLength);
					stair.SetStepWidth(m_fEndStepWidth);
					stair.SetPlatformStep(m_EndPlatformStep);
					stair.SetPlatformStepNum(m_EndPlatformStepNum);
					if (m_StairType == StairType.LTypeStair)
					{
						(m_StairBase as LTypeStair).SetIsTurnLeft(m_bEndIsTurnLeft);
					}
					else if (m_StairType == StairType.UTypeStair)
					{
						var stairU = m_StairBase as UTypeStair;
						stairU.SetIsTurnLeft(m_bEndIsTurnLeft);
						stairU.SetStairwayWidth(m_fEndStairwayWidth);
					}
					else if (m_StairType == StairType.U3TypeStair)
					{
						var stairU3 = m_StairBase as U3TypeStair;
						stairU3.SetIsTurnLeft(m_bEndIsTurnLeft);
						stairU3.SetSecondPlatformStep(m_EndSecondPlatformStep);
						stairU3.SetSecondPlatformStepNum(m_EndSecondPlatformStepNum);
					}
				}
				else
				{
					var stair = m_StairBase as StairSpiralBase;
					stair.SetRadius(m_fEndRadius);
					stair.SetTotalAngle(m_EndTotalAngle);
					stair.SetStepAngle(m_EndStepAngle);
					stair.SetSpiStepLength(m_fEndSpiStepLength);
					stair.SetIsTurnLeft(m_bEndIsTurnLeft);
				}
			}
		}
	}
}
