/*
 * Holds the drop-ceiling editor's view transform and its hover and selection state for rooms,
 * walls, windoors, lines, curves, vertices and ceilings. Zoom is a scale on a base
 * pixels-per-metre value, and grid spacing derives from it. Within this model only ScalePixel and
 * SetCenter call PostChanged, so every other setter stores its value without a change notice.
 * Hover and selection live in separate slots that ClearHover and ClearSelected reset
 * independently.
 */
using System.Collections.Generic;
using UnityEngine;
using PritaDex.Utility;
using LitJson;

namespace MinoLix.DropCeilings
{
    public class DropCeilingEditModel : MinoLix.UIMgr.UIModel
    {
        #region 平台成员变量
        private Vector2 m_vCenter = Vector2.zero;
        private float m_fMeterPerGrid = 0.5f;   // 一个网格多少米
        private float m_fPixelPerMeter = MinoLix.Game.DefaultProperty.PIXEL_PER_METER; // zoom为1是多少像素代表一米
        private float m_fPixelScale = 1f;
        /// <summary>
        /// Grid size in pixels is base pixels per metre × zoom × 0.5 m per grid, so raising the
        /// zoom to 2 makes one grid as wide as one base metre in pixels.
        /// </summary>
        public float GetPixelPerGrid()
        {
            return m_fPixelPerMeter * m_fPixelScale * m_fMeterPerGrid;
        }
        public Vector2 GetPixelOrigin()
        {
            return m_vCenter;
        }
        public int EditRoomIndex { get; set; } = -1;

        #endregion
        /// <summary>
        /// Same product without the grid factor; at zoom 1 it equals the base PIXEL_PER_METER
        /// value.
        /// </summary>
        public float GetPixelPerMeter()
        {
            return m_fPixelPerMeter * m_fPixelScale;
        }
        const float MIN_PIXEL_SCALE = 0.1f;
        public float GetPixelScale()
        {
            return m_fPixelScale;
        }
        /// <summary>
        /// Adds fScale to the current zoom rather than multiplying it. A result that
        /// CGMath.IsZeroFloat treats as zero at tolerance MIN_PIXEL_SCALE, or any negative result,
        /// is dropped without a change notice. From 1, a step of -0.5 gives 0.5 and is kept, while
        /// -1.5 gives -0.5 and is rejected.
        /// </summary>
        public void ScalePixel(float fScale)
        {
            float fNewPixelScale = m_fPixelScale + fScale;
            if (CGMath.IsZeroFloat(fNewPixelScale, MIN_PIXEL_SCALE))
            {
                return;
            }
            if (fNewPixelScale < 0)
            {
                return;
            }
            m_fPixelScale = fNewPixelScale;
            PostChanged();
        }
        public bool IsAttachLamp { get; set; } = false;
        public void SetCenter(Vector2 vCenter)
        {
            m_vCenter = vCenter;
            PostChanged();
        }
        private MinoLix.Game.HouseManager.Room m_ClickRoom = null;
        public void SetClickRoom(MinoLix.Game.HouseManager.Room room)
        {
            m_ClickRoom = room;
        }
        public MinoLix.Game.HouseManager.Room GetClickRoom()
        {
            return m_ClickRoom;
        }
        private MinoLix.Game.HouseManager.Room m_HoverRoom = null;
        public void SetHoverRoom(MinoLix.Game.HouseManager.Room room)
        {
            m_HoverRoom = room;
        }
        private MinoLix.Game.HouseManager.Room m_OpeRoom = null;
        public MinoLix.Game.HouseManager.Room GetCurOpeRoom()
        {
            return m_OpeRoom;
        }
        public void SetCurOpeRoom(MinoLix.Game.HouseManager.Room room)
        {
            m_OpeRoom = room;
        }
        public MinoLix.Game.HouseManager.Room GetHoverRoom()
        {
            return m_HoverRoom;
        }
        /// <summary>
        /// The draw lists are kept by reference, so later changes to the caller's list show up
        /// here, and their getters return null until set or after ClearSelected.
        /// </summary>
        private List<MinoLix.Game.WinDoor.WinDoorBase> m_SelectWindoors = null;
        public List<MinoLix.Game.WinDoor.WinDoorBase> GetDrawWindoors()
        {
            return m_SelectWindoors;
        }
        public void SetDrawWindoors(List<MinoLix.Game.WinDoor.WinDoorBase> windoors)
        {
            m_SelectWindoors = windoors;
        }
        private List<MinoLix.Game.HouseManager.Wall> m_SelectWalls = null;
        public List<MinoLix.Game.HouseManager.Wall> GetDrawWalls()
        {
            return m_SelectWalls;
        }
        public void SetDrawWalls(List<MinoLix.Game.HouseManager.Wall> walls)
        {
            m_SelectWalls = walls;
        }
        private List<MinoLix.Game.HouseManager.Room> m_SelectRooms = null;
        public void SetDrawRooms(List<MinoLix.Game.HouseManager.Room> rooms)
        {
            m_SelectRooms = rooms;
        }
        public List<MinoLix.Game.HouseManager.Room> GetDrawRooms()
        {
            return m_SelectRooms;
        }
        private MinoLix.Game.HouseManager.Line m_SelectLine = null;
        private MinoLix.Game.HouseManager.Line m_HoverLine = null;
        private MinoLix.OM.Curver m_Curver = null;
        private MinoLix.OM.Curver m_SelectedCurver = null;
        private DropCeiling m_ClickDropCeil = null;
        private DropCeiling m_HoverDropCeil = null;
        private MinoLix.OM.OperationVertex m_HoverPoint = null;
        private MinoLix.OM.OperationVertex m_SelectedPoint = null;

        public void SetSelectedPoint(MinoLix.OM.OperationVertex vertex)
        {
            m_SelectedPoint = vertex;
        }
        public MinoLix.OM.OperationVertex GetSelectedPoint()
        {
            return m_SelectedPoint;
        }
        /// <summary>
        /// Clears the selected vertex unless it is the very object being hovered; the casts to
        /// object force a reference comparison, bypassing any == overload on OperationVertex.
        /// </summary>
        public void ResetSelectedPoint()
        {
            if (m_SelectedPoint != null)
            {
                if ((object)m_HoverPoint != (object)m_SelectedPoint)
                {
                    m_SelectedPoint = null;
                }
            }
        }
        public void SetHoverPoint(MinoLix.OM.OperationVertex vertex)
        {
            m_HoverPoint = vertex;
        }
        public MinoLix.OM.OperationVertex GetHoverPoint()
        {
            return m_HoverPoint;
        }

        public void SetHoverLine(MinoLix.Game.HouseManager.Line line)
        {
            m_HoverLine = line;
        }

        public MinoLix.Game.HouseManager.Line GetHoverLine()
        {
            return m_HoverLine;
        }
        /// <summary>
        /// Copies the given lines into the model's own list instead of keeping the caller's; the
        /// getter hands out that live list, and a null argument throws after the list has already
        /// been cleared.
        /// </summary>
        public void SetHoverCurverLine(List<MinoLix.Game.HouseManager.Line> lines)
        {
            m_HoverCurverLines.Clear();
            m_HoverCurverLines.AddRange(lines);
        }
        private List<MinoLix.Game.HouseManager.Line> m_HoverCurverLines = new List<MinoLix.Game.HouseManager.Line>();
        public List<MinoLix.Game.HouseManager.Line> GetHoverCurverLine()
        {
            return m_HoverCurverLines;
        }
        public void SetCurver(MinoLix.OM.Curver curver)
        {
            m_Curver = curver;
        }
        /// <summary>
        /// Returns the hovered curve set by SetCurver; ClearHover does not reset it.
        /// </summary>
        public MinoLix.OM.Curver GetHoveCurver()
        {
            return m_Curver;
        }
        public void SetSelectedCurver(MinoLix.OM.Curver curver)
        {
            m_SelectedCurver = curver;
        }
        public MinoLix.OM.Curver GetSelectedCurver()
        {
            return m_SelectedCurver;
        }
        public void SetSelectedLine(MinoLix.Game.HouseManager.Line line)
        {
            m_SelectLine = line;
        }
        public MinoLix.Game.HouseManager.Line GetSelectedLine()
        {
            return m_SelectLine;
        }

        public void SetSelectedDropCeil(DropCeiling dropCeil)
        {
            m_ClickDropCeil = dropCeil;
        }
        public DropCeiling GetSelectedDropCeil()
        {
            return m_ClickDropCeil;
        }
        public DropCeiling GetHoverDropCeil()
        {
            return m_HoverDropCeil;
        }
        public void SetHoverDropCeil(DropCeiling dropCeil)
        {
            m_HoverDropCeil = dropCeil;
        }
        /// <summary>
        /// Negative values are clamped to 0, so -3 is stored as 0.
        /// </summary>
        public int RestoreIndex
        {
            get
            {
                return m_nRestoreIndex;
            }
            set
            {
                if (value < 0)
                {
                    value = 0;
                }
                m_nRestoreIndex = value;
            }
        }
        private int m_nRestoreIndex = 0;
        /// <summary>
        /// Resets the hovered ceiling, line, curve lines, vertex and room; the hovered curve in
        /// m_Curver is left as is.
        /// </summary>
        public void ClearHover()
        {
            m_HoverDropCeil = null;
            m_HoverLine = null;
            m_HoverCurverLines.Clear();
            m_HoverPoint = null;
            m_HoverRoom = null;
        }
        /// <summary>
        /// Resets the selected vertex, line and draw lists but leaves the clicked room, operated
        /// room, selected curve and selected ceiling untouched.
        /// </summary>
        public void ClearSelected()
        {
            m_SelectedPoint = null;
            m_SelectLine = null;
            m_SelectRooms = null;
            m_SelectWalls = null;
            m_SelectWindoors = null;
        }
    }
}
