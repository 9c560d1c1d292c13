/*
 * Holds one goods item record; InitDic clears the inherited m_Dic, adds every property except Id
 * and IsExists, and returns it.
 */
using System.Collections.Generic;

namespace MinoLix.DatabaseTableObj
{
    public class GoodsItem : TableBase
    {
        public int Id { get; set; }

        public string CategoryId { get; set; }

        public string CategoryPath { get; set; }

        public string Name { get; set; }

        public string ImgUrl { get; set; }

        public string LocalPath { get; set; }

        public string GoodsGuid { get; set; }

        public string ResGuid { get; set; }

        public float X { get; set; }

        public float Y { get; set; }

        public float Z { get; set; }

        public int Position { get; set; }

        public string Description { get; set; }

        public int UpdateTime { get; set; }

        public int CreateTime { get; set; }

        public bool IsExists { get; set; }

        public override Dictionary<string, object> InitDic()
        {
            // Clearing first keeps repeated calls from throwing, since Dictionary.Add rejects a
            // key that is already present.
            m_Dic.Clear();
            m_Dic.Add("CategoryId", CategoryId);
            m_Dic.Add("CategoryPath", CategoryPath);
            m_Dic.Add("Name", Name);
            m_Dic.Add("ImgUrl", ImgUrl);
            m_Dic.Add("LocalPath", LocalPath);
            m_Dic.Add("GoodsGuid", GoodsGuid);
            m_Dic.Add("ResGuid", ResGuid);
            // X, Y and Z are boxed as float and Position and the times as int, so code reading the
            // dictionary receives those runtime types.
            m_Dic.Add("X", X);
            m_Dic.Add("Y", Y);
            m_Dic.Add("Z", Z);
            m_Dic.Add("Position", Position);
            m_Dic.Add("Description", Description);
            m_Dic.Add("UpdateTime", UpdateTime);
            m_Dic.Add("CreateTime", CreateTime);
            return m_Dic;
        }
    }
}
