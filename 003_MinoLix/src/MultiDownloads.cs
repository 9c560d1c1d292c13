/*
 * A coroutine downloads every resource of one object group and reports the outcome through a
 * callback. First it requests each guid's resource info in order, calling back false and stopping
 * on the first failed request. Only then does it run the downloads one by one, logging failures
 * without stopping. It calls back true only if every download succeeded.
 */
using MinoLix.Core;
using MinoLix.Game.HouseManager;
using MinoLix.Game.Main;
using MinoLix.Game.WinDoor;
using MinoLix.Impl;
using MinoLix.Network;
using MinoLix.Tool;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MultiDownloads
{
    public List<string> m_lstResGuid;
    public string m_objGroupGuid;
    /// <summary>
    /// The value is -1 until the first successful download, so GetPercentage returns -100 before
    /// then.
    /// </summary>
    public float m_downloadPercentage = -1f;
    Action<string, bool> m_onEndDownload;
    public MultiDownloads(string guid, List<string> lstResGuid, Action<string, bool> onEndDownload)
    {
        m_objGroupGuid = guid;
        m_lstResGuid = lstResGuid;
        m_onEndDownload = onEndDownload;
    }
    public IEnumerator BeginMultiDownloads()
    {
        // With an empty guid list both loops are skipped and the callback receives true.
        DownloadRes[] downloadres = new DownloadRes[m_lstResGuid.Count];

        int downloadCnt = m_lstResGuid.Count;

        for (int i = 0; i < m_lstResGuid.Count; i++)
        {
            DownloadResInfo downloadResInfo = DownloadResInfo.PostRequestDownloadResInfo(m_lstResGuid[i]);
            yield return new AsyncNetOp(downloadResInfo);
            if (downloadResInfo.IsUploadSuccess())
            {
                var resInfo = downloadResInfo.GetResource();
                downloadres[i] = DownloadRes.PostDowloadRes(resInfo);
            }
            else
            {
                if(m_onEndDownload!=null)
                m_onEndDownload(m_objGroupGuid,false);
                TSingleton<UIHelper>.Instance().LogMessage("资源信息请求失败！ : " + downloadResInfo.GetErrorMsg());
                yield break;
            }
        }

        for (int i = 0; i < m_lstResGuid.Count; i++)
        {
            yield return new AsyncNetOp(downloadres[i]);
            if (downloadres[i].IsDownloadSuccess())
            {
                // Progress comes from the index, not from the success count. With 4 resources, a
                // successful third download gives 0.75 even if the second one failed.
                m_downloadPercentage = (float)(i + 1) / (float)(m_lstResGuid.Count);

                downloadCnt--;
            }
            else
            {
                TSingleton<UIHelper>.Instance().LogMessage("资源下载失败！ : " + downloadres[i].GetErrorMsg());
            }
        }

        if (m_onEndDownload != null)
            m_onEndDownload(m_objGroupGuid, downloadCnt == 0);
    }

    public float GetPercentage()
    {
        float temp = m_downloadPercentage * 100;
        return temp;
    }
}
