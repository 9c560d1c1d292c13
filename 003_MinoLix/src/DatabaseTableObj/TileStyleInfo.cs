/*
 * Holds a tile style with catalogue fields and a serialized Ext string, and turns Ext into a
 * TileData object only when it is first asked for. IsAvailable checks that this object exists and
 * has a material. Copy duplicates the fields along with a copy of the TileData. Unlike the other
 * rows it is not a TableBase and has no dictionary.
 */
using MinoLix.TileSpace;
using System;

namespace MinoLix.DatabaseTableObj
{
    /// <summary>
    /// 平铺相关信息
    /// </summary>
    public class TileStyleInfo
    {
        public string Guid
        {
            set; get;
        }

        public string Title
        {
            set; get;
        }

        public string BrandId
        {
            set; get;
        }

        public string StyleId
        {
            set; get;
        }

        public string TileType
        {
            set; get;
        }

        public string ImgUrl
        {
            set; get;
        }

        public string ImgPath
        {
            set; get;
        }


        public float Width
        {
            set; get;
        }

        public float Height
        {
            set; get;
        }

        public string Ext //序集化后的字符串
        {
            set
            {
                m_ext = value;
            }
            get
            {
                return m_ext;
            }
        }

        /// <summary>
        /// Deserializes m_ext on first read. A failure is logged as a warning and leaves the cache
        /// null, so each later read tries again. Once built, the object is kept even if Ext
        /// changes; only this setter replaces it.
        /// </summary>
        public TileData TileData //实体
        {
            get
            {
                if(m_TileData == null)
                {
                    try
                    {                        
                        m_TileData = TileData.DeSerialize(m_ext);
                    }catch(Exception e)
                    {
                        UnityEngine.Debug.LogWarning(e.Message);
                        m_TileData = null;
                    }
                }
                return m_TileData;
            }
            set
            {
                m_TileData = value;
            }
        }

        /// <summary>
        /// 平铺信息是否完整（可用）
        /// </summary>
        public bool IsAvailable()
        {
            // A missing or unparsable Ext yields null here, and so false.
            if(TileData == null)
            {
                return false;
            }

            if(!TileData.MatData.HasMat)
            {
                return false;
            }

            return true;
        }

        public TileStyleInfo Copy()
        {
            TileStyleInfo tileStyleInfo = new TileStyleInfo();
            tileStyleInfo.Guid = Guid;
            tileStyleInfo.Title = Title;
            tileStyleInfo.BrandId = BrandId;
            tileStyleInfo.StyleId = StyleId;
            tileStyleInfo.TileType = TileType;
            tileStyleInfo.ImgUrl = ImgUrl;
            tileStyleInfo.ImgPath = ImgPath;
            tileStyleInfo.Width = Width;
            tileStyleInfo.Height = Height;
            tileStyleInfo.Ext = Ext;
            // Reading TileData here may deserialize Ext on the source. When it is still null, the
            // copy gets none and will try to parse its own copied Ext on first read.
            if (TileData != null)
            {
                tileStyleInfo.TileData = TileData.Copy();
            }
            return tileStyleInfo;
        }

        private string m_ext = "";
        private TileData m_TileData = null;
    }
}
