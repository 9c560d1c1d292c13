/*
 * Holds the view state of a 2D light-editing grid: a pan centre, a zoom factor applied to a
 * pixels-per-meter base and a fixed meters-per-grid size, plus the room index being edited and the
 * last clicked room. Only SetCenter and a successful ScalePixel call PostChanged; the room setters
 * store their value without any change notification.
 */
using MinoLix.Core;
using MinoLix.UIMgr;

using UnityEngine;
using MinoLix.Game;
using MinoLix.Game.HouseManager;

//设置灯光工作室
namespace MinoLix.Lights2DEditor
{
    internal class LightsEditor2DModel : UIModel
    {
        private const float         MIN_PIXEL_SCALE = 0.1f;

        private Vector2             m_vCenter = Vector2.zero;
        /// <summary>
        /// Grid cell size in meters; with a scale of 1.0 each cell is half of PIXEL_PER_METER
        /// pixels wide.
        /// </summary>
        private float               m_fMeterPerGrid = 0.5f;
        private float               m_fPixelPerMeter = DefaultProperty.PIXEL_PER_METER;
        private float               m_fPixelScale = 1.0f;
        private int                 m_EditRoomIndex = -1;
        private Room m_ClickRoom = null;

        public float GetPixelPerGrid()
        {
            // Multiplies the base pixels per meter, the zoom and the meters per grid, so with a
            // scale of 2.0 one cell spans exactly PIXEL_PER_METER pixels.
            return m_fPixelPerMeter*m_fPixelScale* m_fMeterPerGrid;
        }
        public Vector2 GetPixelOrigin()
        {
            return m_vCenter;
        }

        public int  EditRoomIndex
        {
            get
            {
                return m_EditRoomIndex;
            }
            set
            {
                m_EditRoomIndex = value;
            }
        }

        public float GetPixelPerMeter()
        {
            return m_fPixelPerMeter * m_fPixelScale;
        }

        public float GetPixelScale()
        {
            return m_fPixelScale;
        }
        public void ScalePixel(float fScale)
        {
            // fScale is a delta added to the current zoom, e.g. 1.0 plus -0.5 gives 0.5.
            float newScale = m_fPixelScale + fScale;
            // A zoom that is negative, or that CGMath.IsZeroFloat treats as zero with
            // MIN_PIXEL_SCALE as its tolerance, is rejected, and nothing is posted.
            if (CGMath.IsZeroFloat(newScale, MIN_PIXEL_SCALE) || newScale < 0f)
            {
                return;
            }

            m_fPixelScale = newScale;
            PostChanged();
        }

        public void SetCenter(Vector2 vCenter)
        {
            m_vCenter = vCenter;
            PostChanged();
        }

        public void SetClickRoom(Room room)
        {
            m_ClickRoom = room;
        }

        public Room GetClickRoom()
        {
            return m_ClickRoom;
        }
    }
}
