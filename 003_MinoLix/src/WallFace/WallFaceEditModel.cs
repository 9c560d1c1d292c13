/*
 * Keeps the view state for editing a wall face: which drag line and drag point the pointer is
 * over, the canvas center, and a zoom factor. GetPixelPerMeter multiplies the base pixels per
 * meter by that zoom factor, and SetScalePixel changes the factor by adding a delta to it.
 */
using UnityEngine;
using MinoLix.UIMgr;
using MinoLix.Game;
using MinoLix.OM;

namespace MinoLix.WallFace
{
    public class WallFaceEditModel:UIModel
    {
        private const float MIN_PIXEL_SCALE = 0.1f;
        public WallFaceAreaDragLine HoveredDragLine { get; set; }
        public OperationVertex HoveredDragPoint { get; set; }
        public Vector2 CanvasCenter { get; set; }
        private float m_fPixelPerMeter = DefaultProperty.PIXEL_PER_METER;
        private float m_fPixelScale = 1.0f;

        public float fAreaCornerRadius = 0.035f;

        public void ClearHoverData()
        {
            HoveredDragLine = null;
            HoveredDragPoint = null;
        }

        /// <summary>
        /// fScale is a delta added to the current factor, not a new absolute value. For example,
        /// 1.0 plus -0.5 gives 0.5, which is kept. A negative result is ignored, and so is one that
        /// CGMath.IsZeroFloat treats as zero within MIN_PIXEL_SCALE, so the factor never collapses.
        /// </summary>
        public void SetScalePixel(float fScale)
        {
            float newScale = m_fPixelScale + fScale;
            if(CGMath.IsZeroFloat(newScale, MIN_PIXEL_SCALE) || newScale < 0.0f)
            {
                return;
            }
            m_fPixelScale = newScale;
        }

        public float GetPixelPerMeter()
        {
            return m_fPixelPerMeter * m_fPixelScale;
        }

        public float GetPixelScale()
        {
            return m_fPixelScale;
        }

    }
}
