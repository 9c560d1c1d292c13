/*
 * Holds the view and interaction state for floor tile editing. That state is a view center, a zoom
 * factor that scales a base meters-to-pixels ratio, the vertex, line, area and floor-hole items
 * under the pointer, and the selected area, right-selected area and room. It also keeps two
 * id-to-name tables, one for brands and one for styles. Callers write hover and selection through
 * the properties and reset them with ClearHover or ClearAll. Only SetCenter posts a change
 * notification; every other setter just stores its value.
 */
using MinoLix.Core;
using MinoLix.FloorTile;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.OM;
using MinoLix.TileSpace;
using MinoLix.UIMgr;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace MinoLix.FloorTile
{
    public class FloorTileEditModel : UIModel
    {
        /// <summary>
        /// Tolerance passed to CGMath.IsZeroFloat in ScalePixel; a new scale that this check treats
        /// as zero is refused, as is any negative scale.
        /// </summary>
        private const float MIN_PIXEL_SCALE = 0.1f;

        #region fields

        private Vector2 m_vCenter = Vector2.zero;
        /// <summary>
        /// Base meter-to-pixel ratio; the effective ratio is this times m_fPixelScale, as
        /// GetPixelPerMeter computes.
        /// </summary>
        private float m_fPixelPerMeter = DefaultProperty.PIXEL_PER_METER;
        private float m_fPixelScale = 1f;
        /// <summary>
        /// Brand id to display name. Ids are unique keys but names may repeat, which matters for
        /// the reverse lookup in GetBrandId.
        /// </summary>
        private Dictionary<string, string> m_dicBrand = new Dictionary<string, string>();
        private Dictionary<string, string> m_dicStyle = new Dictionary<string, string>();
        private OperationVertex m_HoverPoint;
        private OperationVertex m_HoverAreaLinePoint;
        private Line m_HoverAreaLine;
        private Area m_HoverArea;
        private Area m_SelectedArea;
        private Area m_RightSelectedArea;
        private Room m_SelectedRoom;

        #endregion fields

        #region Property
        public FloorHoleArea HoverFloorHoleArea { get; set; }
        public CppSegmentLine HoverFloorHoleAreaDragLine { get; set; }
        public CPPOPERATIONLAYER.CppOperationVertex HoveFloorHoleAreaDragVertex { get; set; }
        public Room SelectedRoom
        {
            get
            {
                return m_SelectedRoom;
            }

            set
            {
                m_SelectedRoom = value;
            }
        }
        public OperationVertex HoverPoint
        {
            get
            {
                return m_HoverPoint;
            }

            set
            {
                m_HoverPoint = value;
            }
        }

        public OperationVertex HoverAreaLinePoint
        {
            get
            {
                return m_HoverAreaLinePoint;
            }

            set
            {
                m_HoverAreaLinePoint = value;
            }
        }

        public Line HoverAreaLine
        {
            get
            {
                return m_HoverAreaLine;
            }

            set
            {
                m_HoverAreaLine = value;
            }
        }

        public Area HoverArea
        {
            get
            {
                return m_HoverArea;
            }

            set
            {
                m_HoverArea = value;
            }
        }

        public Area SelectedArea
        {
            get
            {
                return m_SelectedArea;
            }

            set
            {
                m_SelectedArea = value;
            }
        }

        public Area RightSelectedArea
        {
            get
            {
                return m_RightSelectedArea;
            }

            set
            {
                m_RightSelectedArea = value;
            }
        }
        #endregion Property

        #region Methods

        public void SetCenter(Vector2 vCenter)
        {
            m_vCenter = vCenter;
            PostChanged();
        }

        /// <summary>
        /// Adds fScale to the current factor rather than multiplying: 1.0 with fScale -0.5 gives
        /// 0.5, so GetPixelPerMeter halves. A result that is negative, or that CGMath.IsZeroFloat
        /// judges zero within MIN_PIXEL_SCALE, leaves the factor unchanged. Unlike SetCenter, no
        /// change is posted.
        /// </summary>
        public void ScalePixel(float fScale)
        {
            float fNewPSc = m_fPixelScale + fScale;
            if (CGMath.IsZeroFloat(fNewPSc, MIN_PIXEL_SCALE) || fNewPSc < 0f)
            {
                return;
            }
            m_fPixelScale = fNewPSc;
        }

        public float GetPixelPerMeter()
        {
            return m_fPixelPerMeter * m_fPixelScale;
        }

        public float GetPixelScale()
        {
            return m_fPixelScale;
        }

        public Vector2 GetCenter()
        {
            return m_vCenter;
        }

        /// <summary>
        /// Resets only the hover state and keeps the selected area, right-selected area and room;
        /// ClearAll resets those as well.
        /// </summary>
        public void ClearHover()
        {
            m_HoverPoint = null;
            m_HoverArea = null;
            m_HoverAreaLine = null;
            m_HoverAreaLinePoint = null;
            HoverFloorHoleArea = null;
            HoverFloorHoleAreaDragLine = null;
            HoveFloorHoleAreaDragVertex = null;
        }
        public void ClearAll()
        {
            m_HoverPoint = null;
            m_HoverArea = null;
            m_HoverAreaLine = null;
            m_HoverAreaLinePoint = null;
            HoverFloorHoleArea = null;
            HoverFloorHoleAreaDragLine = null;
            HoveFloorHoleAreaDragVertex = null;
            m_SelectedArea = null;
            m_RightSelectedArea = null;
            m_SelectedRoom = null;
        }

        /// <summary>
        /// Inserts or overwrites, so a repeated id keeps the last name given.
        /// </summary>
        public void AddBrandData(string id, string name)
        {
            if (m_dicBrand.ContainsKey(id))
            {
                m_dicBrand[id] = name;
                return;
            }

            m_dicBrand.Add(id, name);
        }

        public List<string> GetBrandList()
        {
            // Names come back in the dictionary's enumeration order, unsorted, with duplicates
            // kept.
            return m_dicBrand.Values.ToList<string>();
        }

        /// <summary>
        /// Reverse lookup by display name using a linear scan. It returns the first id whose name
        /// matches exactly (case-sensitive), or an empty string if none does. When two ids share a
        /// name, the one returned depends on enumeration order.
        /// </summary>
        public string GetBrandId(string value)
        {
            string id = "";

            foreach (KeyValuePair<string, string> item in m_dicBrand)
            {
                if (item.Value.Equals(value))
                {
                    id = item.Key;
                    break;
                }
            }

            return id;
        }

        /// <summary>
        /// Same upsert rule as AddBrandData, applied to the style table; GetStyleList and
        /// GetStyleId mirror the brand methods.
        /// </summary>
        public void AddStyleData(string id, string name)
        {
            if (m_dicStyle.ContainsKey(id))
            {
                m_dicStyle[id] = name;
                return;
            }

            m_dicStyle.Add(id, name);
        }

        public List<string> GetStyleList()
        {
            return m_dicStyle.Values.ToList<string>();
        }

        public string GetStyleId(string value)
        {
            string id = "";

            foreach (KeyValuePair<string, string> item in m_dicStyle)
            {
                if (item.Value.Equals(value))
                {
                    id = item.Key;
                    break;
                }
            }

            return id;
        }
        #endregion Methods
    }

    /// <summary>
    /// Data holder that pairs a tile's data with its material data and a list of material ids; it
    /// has no behaviour of its own.
    /// </summary>
    public class TileStyleSettingData
    {
        public TileData TileData;
        public MatData MatData;
        public List<string> LstMatId;
    }
}
