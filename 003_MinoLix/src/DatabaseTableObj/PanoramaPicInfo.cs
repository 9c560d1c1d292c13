/*
 * Holds one panorama picture row for table "MyPanoramaPic": properties over private fields, an
 * InitDic that writes ten columns, and GetThumbnailPath, which derives a sized thumbnail name from
 * Img. IsExists is kept on the object but never written to the dictionary.
 */
using System.Collections.Generic;
using System.IO;
using System;
using LitJson;

namespace MinoLix.DatabaseTableObj
{
    public class PanoramaPicInfo : TableBase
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

        public string Show_url
        {
            get { return m_Show_url; }
            set { m_Show_url = value; }
        }

        public string Qrcode
        {
            get { return m_Qrcode; }
            set { m_Qrcode = value; }
        }

        public string Resolution
        {
            get { return m_Resolution; }
            set { m_Resolution = value; }
        }

        /// <summary>
        /// Show_url and Qrcode are read through their backing fields, which hold the same values as
        /// the properties. Entries are added without clearing m_Dic, so a second call on the same
        /// object throws on "Guid".
        /// </summary>
        public override Dictionary<string, object> InitDic()
        {
            m_Dic.Add("Guid", Guid);
            m_Dic.Add("Home_Guid", Home_Guid);
            m_Dic.Add("State", State);
            m_Dic.Add("Add_Time", Add_Time);
            m_Dic.Add("Mdy_Time", Mdy_Time);
            m_Dic.Add("Img", Img);
            m_Dic.Add("Show_url", m_Show_url);
            m_Dic.Add("Qrcode", m_Qrcode);
            m_Dic.Add("File", File);
            m_Dic.Add("Resolution", Resolution);
            return m_Dic;
        }

        public override string GetTableName()
        {
            return "MyPanoramaPic";
        }


        /// <summary>
        /// Inserts "_{length}x{width}" before the extension of Img: for Img "pics/room.jpg" with
        /// the defaults the result is "pics/room_100x80.jpg". Returns null when Img is null or
        /// empty.
        /// </summary>
        public string GetThumbnailPath(int length=100,int width=80)
        {
            if (string.IsNullOrEmpty(m_Img))
            {
                return null;
            }

            // If either size is zero or negative, both fall back to the defaults, so (0, 50) gives
            // "_100x80", not "_100x50".
            if(length<=0 || width<=0)
            {
                length = 100;
                width = 80;
            }
            
            string path = m_Img;                      

            // Img is expected to contain a '.'. The split uses the last one, so ext keeps its dot;
            // with no dot, index is -1 and Substring throws.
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

        private string m_Show_url;

        private string m_Qrcode;        

        private bool m_IsExists;
    }
}
