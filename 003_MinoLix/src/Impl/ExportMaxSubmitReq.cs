/*
 * Submits an export task with the fields InitValues posts: home guid, area name, save days, model
 * count, area and a light flag. The scene file is attached to the same request. On a zero error
 * code, AnalyseResult keeps the server's task guid in TaskGuid; otherwise the server message goes
 * to ErrorWebMsg. Both properties stay null until a reply is parsed.
 */
using MinoLix.Core;
using MinoLix.Core.IO;
using MinoLix.Network;
using UnityEngine;
using LitJson;
using MinoLix.Tool;
using MinoLix.Utility;
using MinoLix.Manager.ConfigMgr;


namespace MinoLix.Impl
{
    class ExportMaxSubmitReq : BaseEmUploader
    {
        private string m_homeGuid = string.Empty;
        private string m_SceneFile = string.Empty;


        private int m_SaveTime;
        private int m_ModelCount;
        private float m_ExportArea;
        private string m_AreaName;
        private bool m_bExportLight;
        protected string m_nErrorcode = "";

        /// <summary>
        /// The base timeout is 5000; sceneFile is the path of the file attached in InitValues.
        /// </summary>
        public ExportMaxSubmitReq(string url,string homeGuid, int saveTime, int ModelCount, float ExportArea,string AreaName,string sceneFile,bool ExportLight)
            : base( url , 5000 )
        {
            m_homeGuid = homeGuid;
            m_SaveTime = saveTime;
            m_SceneFile = sceneFile;
            m_ModelCount = ModelCount;
            m_ExportArea = ExportArea;
            m_AreaName = AreaName;
            m_bExportLight = ExportLight;
        }

        public string ErrorWebMsg
        {
            get;
            private set;
        }

        public string TaskGuid
        {
            get;
            private set;
        }

        public override void InitValues()
        {
            base.InitValues();
            AddValue("home_guid", new DataVariant(m_homeGuid), true);
            AddValue("space", new DataVariant(m_AreaName), true);
            AddValue("save_day", new DataVariant(m_SaveTime), true);
            AddValue("res_cnt", new DataVariant(m_ModelCount), true);
            AddValue("area", new DataVariant(m_ExportArea), true);
            if (m_bExportLight)
            {
                // The boolean is sent as 1 or 0.
                AddValue("light", new DataVariant(1), true);
            }
            else
            {
                AddValue("light", new DataVariant(0), true);
            }
            // The scene file goes under the form field name "file" as application/octet-stream.
            AddFile(m_SceneFile, "file", false ,"application/octet-stream");

        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            JsonData _jd = JsonMapper.ToObject(strRecieve);
            // The error code is kept as text and compared with "0".
            m_nErrorcode = _jd["errorcode"].ToString();
            if (m_nErrorcode == "0")
            {
                Debug.Log("[ExportMaxSubmitReq]   " + _jd["msg"].ToString());
                // The task id is read from data.guid.
                TaskGuid = _jd["data"]["guid"].ToString();
                return UploadState.SUCCESS;
            }
            else
            {
                ErrorWebMsg = _jd["msg"].ToString();
                Debug.LogWarning("[ExportMaxSubmitReq] 导出Max任务提交失败！ errorcode:" + _jd["errorcode"].ToString() + "msg:" + ErrorWebMsg);
                return UploadState.FAIL_RECIEVE;
            }

        }
    }
}
