/*
 * Fetches the floor tile colour style list and feeds each entry of the reply's data object into
 * FloorTileEditModel through AddStyleData. On a non-zero error code it stores the server message
 * and shows a failure message to the user.
 */
using MinoLix.FloorTile;
using MinoLix.Network;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using MinoLix.HUD;
using MinoLix.Tool;
using System.Linq;
using MinoLix.Core;

namespace MinoLix.Impl
{
    public class DownloadTileStyleList : BaseEmUploader
    {
        FloorTileEditModel m_model;
        /// <summary>
        /// Connection, write and read timeouts are all 50000.
        /// </summary>
        public DownloadTileStyleList(string url, FloorTileEditModel model)
            : base(url, 50000)
        {
            SetWriteTimeout(50000);
            SetReadTimeout(50000);
            m_model = model;
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            JsonData _jd = JsonMapper.ToObject(strRecieve);
            if (_jd["errorcode"].ToString() == "0")
            {
                JsonData data = _jd["data"];
                // Keys and values are copied into two lists and paired by index, so key i goes to
                // the model with value i.
                List<string> keys = data.Inst_Object.Keys.ToList();
                List<JsonData> values = data.Inst_Object.Values.ToList();
                for (int i = 0; i < keys.Count; i++)
                {
                    string key = keys[i];
                    string value = values[i].ToString();
                    m_model.AddStyleData(key, value);
                }
                return UploadState.SUCCESS;
            }
            else
            {
                m_strError = _jd["msg"].ToString();
                TSingleton<UIHelper>.Instance().LogMessage("色系数据下载失败，请重新进入地板工具。", MessageColor.Black);
                return UploadState.FAIL_RECIEVE;
            }
        }
    }
}
