/*
 * Holds the image path and texture chosen for import, whether the house should be created
 * automatically, and a pixels-per-meter scale that stays at 100 until SetPixelPerMeter changes it.
 */
using MinoLix.Game.State;
using MinoLix.UIMgr;
using UnityEngine;

namespace MinoLix.ImportImage
{
    public class ImportImageModel : UIModel
    {
        private string m_strTempImgPath = "";
        private Texture2D m_RawTexture;
        private float m_fPixelPerMeter = 100;
        public bool IsAutoCreateHouse { get; set; }
        /// <summary>
        /// Stores both values as given; the area-select view passes its cropped texture here.
        /// </summary>
        public void SetTexture(string strPath, Texture2D tex)
        {
            m_strTempImgPath = strPath;
            m_RawTexture = tex;
        }
        public void SetPixelPerMeter(float fPixelPerMeter)
        {
            m_fPixelPerMeter = fPixelPerMeter;
        }
        public Texture2D GetTexture()
        {
            return m_RawTexture;
        }
        public string GetTempImagePath()
        {
            return m_strTempImgPath;
        }
        public float GetPixelPerMeter()
        {
            return m_fPixelPerMeter;
        }
    }
}
