/*
 * Holds one rendered-picture row for table "MyRenderPic", shaped like the panorama row minus
 * Show_url and Qrcode. Eight columns go into m_Dic, IsExists stays off it, and GetThumbnailPath
 * derives a sized thumbnail name from Img.
 */
using System.Collections.Generic;
using System.IO;
using System;
using LitJson;

namespace MinoLix.DatabaseTableObj
{
    public class RenderPicInfo : TableBase
    {
        public string Guid
        {
            get { return m_Guid; }
            set { m_Guid = value; }
        }

        public string Home_Guid
        {
            get { return m_HomeGuid; }
            set { m_HomeGuid = value; }
        }

        public int State
        {
            get { return m_State; }
            set { m_State = value; }
        }

        public string Add_Time
        {
            get { return m_AddTime; }
            set { m_AddTime = value; }
        }

        public string Mdy_Time
        {
            get { return m_MdyTime; }
            set { m_MdyTime = value; }
        }

        public string Img
        {
            get { return m_Img; }
            set { m_Img = value; }
        }

        public string File
        {
            get { return m_File; }
            set { m_File = value; }
        }


        public bool IsExists
        {
            get { return m_IsExists; }
            set { m_IsExists = value; }
        }

        public string Resolution
        {
            get { return m_Resolution; }
            set { m_Resolution = value; }
        }

        /// <summary>
        /// Adds onto m_Dic without clearing it, so a second call on the same object throws on the
        /// repeated "Guid" key.
        /// </summary>
        public override Dictionary<string, object> InitDic()
        {
            m_Dic.Add("Guid", Guid);
            m_Dic.Add("Home_Guid", Home_Guid);
            m_Dic.Add("State", State);
            m_Dic.Add("Add_Time", Add_Time);
            m_Dic.Add("Mdy_Time", Mdy_Time);
            m_Dic.Add("Img", Img);
            m_Dic.Add("File", File);
            m_Dic.Add("Resolution", Resolution);
            return m_Dic;
        }

        public override string GetTableName()
        {
            return "MyRenderPic";
        }


        /// <summary>
        /// For Img "renders/a.png" and sizes (200, 150) the result is "renders/a_200x150.png". An
        /// empty Img gives null, and a non-positive size resets both sizes to 100x80.
        /// </summary>
        public string GetThumbnailPath(int length = 100, int width = 80)
        {
            if (string.IsNullOrEmpty(m_Img))
            {
                return null;
            }

            if (length <= 0 || width <= 0)
            {
                length = 100;
                width = 80;
            }

            string path = m_Img;

            // The last '.' marks the extension; an Img without one makes index -1 and Substring
            // throw.
            int index = path.LastIndexOf('.');
            string reserver = path.Substring(0, index);
            string ext = path.Substring(index);
            return reserver + string.Format("_{0}x{1}", length, width) + ext;
        }


        private string m_Guid;
        private string m_HomeGuid;
        private int m_State;
        private string m_AddTime;
        private string m_MdyTime;
        private string m_Img;
        private string m_File;
        private string m_Resolution;

        private bool m_IsExists;
    }
}
