/*
 * Holds descriptive metadata for one house: its type, area, room counts, location, identifiers,
 * authors, times, save path and 2D wall colour. Copy transfers these fields one by one, and both
 * the copy constructor and callers use it. IsNew and IsValid derive their answers from the file
 * GUID and from the four location/name fields.
 */
using MinoLix.Core;
using MinoLix.Core.Xml;
using MinoLix.UI;
using UnityEngine;

namespace MinoLix.Game.HouseManager
{
    public struct OutDoorData
    {
        public OutDoorType Type { set; get; }
    }
    
    public class HouseInfo
    {
        public float m_fArea = 0;
        
        public HouseType m_eHouseType = HouseType.e_2DType;

        public int m_nRoomCount = 1;
        public int m_nHallCount = 0;         //厅
        public int m_nBathRoomCount = 0;     //卫
        public OutDoorData m_OutDoorData;
        
        public string m_strVersion = "2.0";
        public string Company = "";
        public string m_strName = "未命名";
        public string m_strDesc = "";
        public string m_strProvince = "";
        public string m_strProvinceId = "";
        public string m_strCity = "";
        public string m_strCityId = "";
        public string m_strCityArea = "";
        public string m_strCityAreaId = "";
        public string m_strCommunity = "";
        public string m_strLoupan = "";

        public string m_strFileGuid = "";
        public string FileVersion = "2.0";
        public string m_strHouseGuid = "";
        public string m_strFromGuid = "";
        public string m_strFileAuthor = "";
        public string m_strHouseAuthor = "";
        public string m_strCreateTime = "";
        public string m_strModifyTime = "";
        public string m_strSavePath = "";

        /// <summary>
        /// The default 2D wall colour is fully opaque and has equal red, green and blue channels,
        /// so it is a neutral grey.
        /// </summary>
        public Color32 m_cWall2DColor = new Color32(0xbc, 0xbc, 0xbc, 0xff);
        public string m_strInitHouseGuid = "";
        public string m_strInitPlanGuid = "";

        public HouseInfo()
        {

        }

        /// <summary>
        /// Builds the new instance entirely through Copy, so a field added to the class is only
        /// carried over if Copy assigns it.
        /// </summary>
        public HouseInfo(HouseInfo copy)
        {
            Copy(copy);
        }
        
        public void Copy(HouseInfo copy)
        {
            m_eHouseType = copy.m_eHouseType;
            m_fArea = copy.m_fArea;
            m_nRoomCount = copy.m_nRoomCount;
            m_nHallCount = copy.m_nHallCount;
            m_nBathRoomCount = copy.m_nBathRoomCount;
            
            m_strVersion = copy.m_strVersion;
            Company = copy.Company;
            m_strName = copy.m_strName;
            m_strDesc = copy.m_strDesc;
            m_strCity = copy.m_strCity;
            m_strCommunity = copy.m_strCommunity;
            m_strCityArea = copy.m_strCityArea;
            m_strProvince = copy.m_strProvince;
            m_strProvinceId = copy.m_strProvinceId;
            m_strCityId = copy.m_strCityId;
            m_strCityAreaId = copy.m_strCityAreaId;
            m_strLoupan = copy.m_strLoupan;

            m_strFileGuid = copy.m_strFileGuid;
            m_strHouseGuid = copy.m_strHouseGuid;
            m_strFromGuid = copy.m_strFromGuid;
            m_strFileAuthor = copy.m_strFileAuthor;
            m_strHouseAuthor = copy.m_strHouseAuthor;
            m_strCreateTime = copy.m_strCreateTime;
            m_strModifyTime = copy.m_strModifyTime;
            m_strSavePath = copy.m_strSavePath;
            
            m_cWall2DColor = copy.m_cWall2DColor;
            m_strInitHouseGuid = copy.m_strInitHouseGuid;
            m_strInitPlanGuid = copy.m_strInitPlanGuid;
            
            FileVersion = copy.FileVersion;
        }
        
        /// <summary>
        /// A freshly constructed instance counts as new until m_strFileGuid is given a non-empty
        /// value.
        /// </summary>
        public bool IsNew()
        {
            if (string.IsNullOrEmpty(m_strFileGuid))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The name has a non-empty default. Because of that, a fresh instance fails this check
        /// only until community, province and city are filled in. Ids, area and descriptions are
        /// not checked.
        /// </summary>
        public bool IsValid()
        {
            if (string.IsNullOrEmpty(m_strName) || string.IsNullOrEmpty(m_strCommunity) || string.IsNullOrEmpty(m_strProvince) || string.IsNullOrEmpty(m_strCity))
            {
                return false;
            }
            return true;
        }

    }

}
