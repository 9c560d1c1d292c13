/*
 * Cube builder whose size, wall thickness and hollow and tessellated flags travel to native code
 * as one struct.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace alteNex.selroRex
{
	[System.Serializable]
	public class CubeBuilder : Builder
	{
		[System.Serializable]
		public struct AttributeData
		{
			public Vector3 Size;
			public float WallThickness;

			/// <summary>
			/// I1 makes each bool take one byte in the marshalled layout instead of the default
			/// four.
			/// </summary>
			[MarshalAs(UnmanagedType.I1)]
			public bool Hollow;

			[MarshalAs(UnmanagedType.I1)]
			public bool Tessellated;
		}

		[SerializeField]
		AttributeData m_Attribute;

		public CubeBuilder() : base(BuilderType.Cube) { }

		public override bool ApplyData(System.IntPtr modelData, System.IntPtr brushData)
		{
			return ApplyData(modelData, brushData, m_Attribute);
		}

		public override void InitData(System.IntPtr modelData)
		{
			this.InitData(modelData, ref m_Attribute);
		}
	}
}
