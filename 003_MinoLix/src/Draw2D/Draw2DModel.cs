/*
 * Holds the 2D plan view's shared state: hover and selection references, and the mapping between
 * meters and pixels. Pixels per meter is PIXEL_PER_METER times a zoom scale, and the pixel origin
 * is the screen point for meter (0,0). Setters that change this mapping or the view target call
 * PostChanged, while clearing hover or selection does not.
 */
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Core;
using MinoLix.UIMgr;
using MinoLix.Game.HouseManager;
using MinoLix.CPPOPERATIONLAYER;
using MinoLix.Game.WinDoor;

namespace MinoLix.Draw2D
{
    public class Draw2DModel : UIModel
    {
        public Game.HouseManager.Wall HoverWall { get; set; }
        public Game.HouseManager.Wall SelectedWall { get; set; }
        public CppOperationVertex HoverVertex { get; set; }
        public CppOperationVertex SelectedVertex { get; set; }
        public Draggable2DItem HoverDragItem { get; set; }
        public DraggalbeItemCorner HoverWinDoorPoint { get; set; }
        public Draggable2DItem SelectedDragItem { get; set; }
        public Room SelectedRoom { get; set; }
        public DrawLineModelView.DrawLineSchema DragDrawLineModel { get; set; }
        public LogicObject SelectedObj { get; set; }
        public WallHole DragWallHole { get; set; }

        /// <summary>
        /// The pixel origin that MeterToScreen adds after scaling.
        /// </summary>
        private Vector2 m_vCenter;
        private float m_fMeterPerGrid = 0.5f;
        private float m_fPixelPerMeter = Game.DefaultProperty.PIXEL_PER_METER;
        private float m_fPixelScale = 1.0f;
        private const float MIN_PIXEL_SCALE = 0.1f;
        private bool m_bAdjustToCenter = false;

        //hover object
        public LogicObject HoverObj { get; set; }

        public void Init(Vector2 vCenter)
        {
            m_vCenter = vCenter;
            PostChanged();
        }

        /// <summary>
        /// With the default 0.5 meters per grid and a scale of 1, a grid square is half of
        /// PIXEL_PER_METER pixels.
        /// </summary>
        public float GetPixelPerGrid()
        {
            return m_fPixelPerMeter * m_fPixelScale * m_fMeterPerGrid;
        }

        public Vector2 GetPixelOrigin()
        {
            return m_vCenter;
        }

        public float GetPixelPerMeter()
        {
            return m_fPixelPerMeter * m_fPixelScale;
        }

        public float GetPixelScale()
        {
            return m_fPixelScale;
        }

        /// <summary>
        /// Negative values are ignored, but zero is accepted here, unlike in ScalePixel.
        /// </summary>
        public void SetPixelScale(float value)
        {
            if(value < 0)
                return;
            m_fPixelScale = value;
            PostChanged();
        }

        /// <summary>
        /// Adds the delta to the current scale. A result below zero, or one CGMath.IsZeroFloat
        /// reports as zero given MIN_PIXEL_SCALE, leaves the scale unchanged.
        /// </summary>
        public void ScalePixel(float fScale)
        {
            float scale = m_fPixelScale + fScale;
            if(CGMath.IsZeroFloat(scale, MIN_PIXEL_SCALE) || scale < 0)
            {
                return;
            }
            m_fPixelScale = scale;
            PostChanged();
        }

        public void SetCenter(Vector2 vCenter)
        {
            m_vCenter = vCenter;
            PostChanged();
        }

        public void ClearHover()
        {
            HoverObj = null;
            HoverVertex = null;
            HoverWall = null;
            HoverDragItem = null;
            HoverWinDoorPoint = null;
        }

        public void ClearSelected()
        {
            SelectedRoom = null;
            SelectedVertex = null;
            SelectedWall = null;
            SelectedDragItem = null;
            SelectedObj = null;
        }

        public void SetAdjust2Center()
        {
            m_bAdjustToCenter = true;
        }

        /// <summary>
        /// A one-shot flag: reading it resets it, so only the first read after SetAdjust2Center
        /// returns true.
        /// </summary>
        public bool IsAdjust2Center()
        {
            bool ret = m_bAdjustToCenter;
            m_bAdjustToCenter = false;

            return ret;
        }

        Vector2 m_ViewTargetPos;
        public Vector2 ViewTargetPos
        {
            get { return m_ViewTargetPos; }
            // Also sets PositionChanged, which stays true until some caller clears it.
            set
            {
                m_ViewTargetPos = value;
                PositionChanged = true;
                PostChanged();
            }
        }

        public bool PositionChanged { get; set; }

        // The wall thicknesses that the line and rectangle tools offer; the first is the default.
        public List<float> LstWallExtents = new List<float> { Game.DefaultProperty.WALL_THICKNESS };
        /// <summary>
        /// Not range-checked against LstWallExtents.
        /// </summary>
        int m_WallThicknessindex;
        public int WallThicknessIndex
        {
            get { return m_WallThicknessindex;}
            set { m_WallThicknessindex = value;}
        }
    }
}
