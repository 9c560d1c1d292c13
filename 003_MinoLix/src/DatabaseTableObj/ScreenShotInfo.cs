/*
 * Maps a screenshot to table "ScreenShot" with just a Guid and a File column, written into m_Dic
 * by InitDic, which adds without clearing and so expects an empty dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.DatabaseTableObj
{
    public class ScreenShotInfo : TableBase
    {
        public string Guid
        {
            get { return m_Guid; }
            set { m_Guid = value; }
        }

        public string File
        {
            get { return m_File; }
            set { m_File = value; }
        }

        public override Dictionary<string, object> InitDic()
        {
            m_Dic.Add("Guid", Guid);
            m_Dic.Add("File", File);
            return m_Dic;
        }

        public override string GetTableName()
        {
            return "ScreenShot";
        }

        private string m_Guid;
        private string m_File;
    }
}
