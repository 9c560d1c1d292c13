/*
 * Tracks progress for downloads keyed by a guid string, with all state shared under one lock.
 * Registering a guid stores progress 0 and registers a per-guid DownloadProgressEvent with
 * EventDispatcher, with OnFinishDownload as its listener. SetResDowloadProgress updates the value
 * and notifies the progress callbacks. FinishDownload sets the success flag and dispatches that
 * event, and the listener deletes both the progress entry and the event. Progress and completion
 * reports for an unregistered guid do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MinoLix.Core;
using MinoLix.Game.Event;

namespace MinoLix.DownloadMgr
{
    public class DownloadProgressEvent : EventBase
    {
        public string guid;
        public bool IsSuccess;
    }

    public class DownloadProgressManager : TSingleton<DownloadProgressManager>
    {
        /// <summary>
        /// C# lock is reentrant, so OnFinishDownload can hold it while RemoveDownloadResource takes
        /// it again on the same thread.
        /// </summary>
        private object m_objSync = new object();
        //下载进度容器
        private Dictionary<string, float> m_dicDownload = new Dictionary<string, float>();
        //进度回调
        private List<Action<string, int>> m_actProgressChanges = new List<Action<string, int>>();
        //完成下载监听容器
        private Dictionary<string, DownloadProgressEvent> m_dicFinishEvent = new Dictionary<string, DownloadProgressEvent>();
        /// <summary>
        /// 注册下载进度的回调函数
        /// </summary>
        public void RegisterOnProgressChange(Action<string,int> act)
        {
            lock (m_objSync)
            {
                // Duplicate delegates (same target and method) are ignored, so a callback fires at
                // most once per update.
                if (!m_actProgressChanges.Contains(act))
                {
                    m_actProgressChanges.Add(act);
                }
            }
                
        }
        /// <summary>
        /// 删除下载进度的回调函数
        /// </summary>
        public void RemoveOnProgressChange(Action<string, int> act)
        {
            lock (m_objSync)
            {
                if (m_actProgressChanges.Contains(act))
                {
                    m_actProgressChanges.Remove(act);
                }
            }
        }

        /// <summary>
        /// 回收一个guid的下载数据
        /// </summary>
        private void RemoveDownloadResource(string guid)
        {
            lock (m_objSync)
            {
                if (m_dicDownload.ContainsKey(guid))
                {
                    m_dicDownload.Remove(guid);
                }
            }
        }

        /// <summary>
        /// 注册GUID资源的下载
        /// </summary>
        public void RegisterGuidResDownload(string guid)
        {
            lock (m_objSync)
            {
                if (!m_dicDownload.ContainsKey(guid))
                {
                    // A repeated registration is ignored, so each guid has exactly one progress
                    // entry and one finish event.
                    m_dicDownload.Add(guid, 0.0f);

                    DownloadProgressEvent ev = new DownloadProgressEvent();
                    ev.guid = guid;

                    m_dicFinishEvent.Add(guid, ev);
                    EventDispatcher.Instance().RegistEventListener(ev, OnFinishDownload);
                }
            }
        }
        /// <summary>
        /// 返回下载的资源的下载进度
        /// </summary>
        public float GetResDowloadProgress(string guid)
        {
            lock (m_objSync)
            {
                float fProgress = 0.0f;
                if (m_dicDownload.TryGetValue(guid, out fProgress))
                {
                    return fProgress;
                }
                else
                {
                    // -1 separates an unknown guid from one registered with progress 0.
                    return -1.0f;
                }
            }
        }
        /// <summary>
        /// 设置下载资源的下载进度
        /// </summary>
        public void SetResDowloadProgress(string guid, float progress)
        {
            Action<string, int>[] acts = null;
            lock (m_objSync)
            {
                if (m_dicDownload.ContainsKey(guid))
                {
                    m_dicDownload[guid] = progress;
                    // Callbacks are copied under the lock and invoked after it is released, so a
                    // callback can register or remove callbacks without altering the list being
                    // iterated. Callbacks receive the progress truncated to an int, so 42.9 is
                    // reported as 42.
                    acts = m_actProgressChanges.ToArray();
                }
            }
            if (acts != null)
            {
                foreach (Action<string, int> act in acts)
                {
                    act(guid, (int)progress);
                }
            }
        }

        public void FinishDownload(string guid,bool bSuccess)
        {
            lock (m_objSync)
            {
                if (m_dicFinishEvent.ContainsKey(guid))
                {
                    m_dicFinishEvent[guid].IsSuccess = bSuccess;
                    EventDispatcher.Instance().DispatchEvent<DownloadProgressEvent>(m_dicFinishEvent[guid]);
                }
            }
        }
        private void OnFinishDownload(EventBase ins)
        {
            lock (m_objSync)
            {
                DownloadProgressEvent recvEvent = ins as DownloadProgressEvent;
                //删除下载记录
                RemoveDownloadResource(recvEvent.guid);
                m_dicFinishEvent.Remove(recvEvent.guid);
            }
        }
    }

}
