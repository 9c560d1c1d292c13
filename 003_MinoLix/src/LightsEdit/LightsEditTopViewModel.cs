/*
 * Holds the zoom and pan state for a top-down light editing view: a center point, grid size in
 * meters, base pixels per meter and a scale factor. Each accepted scale or center change calls
 * PostChanged.
 */
using UnityEngine;
using MinoLix.Game;
using MinoLix.UIMgr;
using MinoLix.Utility;

namespace MinoLix.LightsEdit
{
	class LightsEditTopViewModel : UIModel
	{
		Vector2 m_vCenter = Vector2.zero;
		float m_fMeterPerGrid = 0.5f;
		float m_fPixelPerMeter = DefaultProperty.PIXEL_PER_METER;
		float m_fPixelScale = 1.0f;

		int m_EditRoomIndex = -1;
		const float MIN_PIXEL_SCALE = 0.1f;

		#region Getter/Setter
		/// <summary>
		/// Grid cells are half a meter by default, so at scale 1.0 a cell spans half of
		/// PIXEL_PER_METER pixels.
		/// </summary>
		public float GetPixelPerGrid() { return m_fPixelPerMeter * m_fPixelScale * m_fMeterPerGrid; }
		public Vector2 GetPixelOrigin() { return m_vCenter; }

		public int EditRoomIndex { get { return m_EditRoomIndex; } set { m_EditRoomIndex = value; } }

		public float GetPixelPerMeter() { return m_fPixelPerMeter * m_fPixelScale; }
		public float GetPixelScale() { return m_fPixelScale; }
		#endregion

		#region Public Method
		/// <summary>
		/// The argument is a delta added to the current scale. A result that is negative or zero
		/// under the MIN_PIXEL_SCALE tolerance is rejected, which leaves the scale unchanged and
		/// posts nothing.
		/// </summary>
		public void ScalePixel(float fScale) {
			float fTargetScale = m_fPixelScale + fScale;
			if(CGMath.IsZeroFloat(fTargetScale, MIN_PIXEL_SCALE) || fTargetScale < 0.0f) {
				return;
			}
			m_fPixelScale = fTargetScale;

			PostChanged();
		}

		public void SetCenter(Vector2 vCenter) {
			m_vCenter = vCenter;

			PostChanged();
		}
		#endregion
	}
}
