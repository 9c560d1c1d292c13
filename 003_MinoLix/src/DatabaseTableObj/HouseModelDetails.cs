/*
 * Holds one house model detail record; InitDic clears the inherited m_Dic and fills it with every
 * property except Id.
 */
using System.Collections.Generic;

namespace MinoLix.DatabaseTableObj
{
    public class HouseModelDetails : TableBase
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public string Guid { get; set; }

        public string ImgPath { get; set; }

        public string LoupanName { get; set; }

        public string City { get; set; }

        public float Area { get; set; }

        public int RoomCount { get; set; }

        public int CreateTime { get; set; }

        public int UpdateTime { get; set; }

        public string FileUrl { get; set; }

        public string FilePath { get; set; }

        public override Dictionary<string, object> InitDic()
        {
            // Clearing first lets the dictionary be refilled on each call without Add throwing on
            // keys left from the last one.
            m_Dic.Clear();
            m_Dic.Add("Title", Title);
            m_Dic.Add("Guid", Guid);
            m_Dic.Add("ImgPath", ImgPath);
            m_Dic.Add("LoupanName", LoupanName);
            m_Dic.Add("City", City);
            m_Dic.Add("Area", Area);
            // Area goes in boxed as float and RoomCount as int, so readers of the dictionary get
            // those runtime types.
            m_Dic.Add("RoomCount", RoomCount);
            m_Dic.Add("CreateTime", CreateTime);
            m_Dic.Add("UpdateTime", UpdateTime);
            m_Dic.Add("FileUrl", FileUrl);
            m_Dic.Add("FilePath", FilePath);
            return m_Dic;
        }
    }
}
