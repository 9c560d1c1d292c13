/*
 * Hollow spiral stair type that fixes its plan size, radius and spiral step length in the
 * constructor and supplies its own plan textures. Loading and saving are left to the spiral base
 * class, and the stair's base geometry is rebuilt after a successful load.
 */
using MinoLix.Core;
using MinoLix.Game.HouseManager;
using MinoLix.Game.selroRex;
using MinoLix.Game.WinDoor;
using MinoLix.UIMgr;
using System.Xml;
using UnityEngine;

namespace MinoLix.Game.Stair
{
	/// <summary>
	/// 中空的，中轴立柱没有扶手
	/// </summary>
	public class CavitySpiStair : StairSpiralBase
	{
		public CavitySpiStair(Floor floor)
			: base( floor)
		{
			m_bStele = false;
			m_StairType = StairType.CavitySpiStair;
			// 3.8 by 3.8 in plan and floor height tall; radius and step length are assigned before
			// InitStepNumber and InitStepHeight run.
			m_vSize = new Vector3(3.8f, 3.8f, floor.GetHeight());
			m_fRadius = 1;
			m_fSpiStepLength = 0.9f;
			InitStepNumber();
			InitStepHeight();
		}
		
		public override Texture2D GetNormalImage()
		{
			return DefaultProperty.NORMAL_CAVITYSPISTAIR_TEXTURE;
		}

		public override Texture2D GetHoverImage()
		{
			return DefaultProperty.HOVER_CAVITYSPISTAIR_TEXTURE;
		}

		public override Texture2D GetErrorImage()
		{
			return DefaultProperty.ERROR_CAVITYSPISTAIR_TEXTURE;
		}

		public override Texture2D GetVirtualImage()
		{
			return DefaultProperty.VIRTUAL_CAVITYSPISTAIR_TEXTURE;
		}

		public override bool SerializeIn(XmlDocument doc, XmlNode parent)
		{
			if (!base.SerializeIn(doc, parent))
				return false;
			// Geometry is rebuilt only after the base class has read every field; a failed base
			// read returns false with nothing rebuilt.
			UpdateStairBaseInfo(false);
			return true;
		}

		public override void SerializeOut(XmlDocument doc, XmlNode parent)
		{
			base.SerializeOut(doc, parent);
		}
	}
}
