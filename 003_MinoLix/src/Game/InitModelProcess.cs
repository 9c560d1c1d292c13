/*
 * Keeps pending, succeeded and failed load tasks as three guid lists on one shared singleton.
 * Callers register a guid with AddOneLoadTask and report it with OneTaskFinish, which records the
 * result and drops the guid from the pending list. When GetGuidCount reaches zero, nothing is
 * pending. Call Init before a new batch so counts from the previous batch are gone.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MinoLix.Core;
using MinoLix.Network;
using MinoLix.Game;
using MinoLix.Game.WinDoor;
using MinoLix.Game.HouseManager;

namespace MinoLix.Game
{
    //保证大家都完成了后才能进入

    public class InitModelProcess : TSingleton<InitModelProcess>
    {
        //加载列表
        List<string> m_lstGuid = new List<string>();

        //成功
        List<string> m_lstSuccess = new List<string>();

        //失败
        List<string> m_lstUnSuccess = new List<string>();

        public System.Action TaskFailedCallBack;

        public void AddOneLoadTask(string guid)
        {
            // Empty or null guids are never counted. A guid added twice stays pending until it has
            // been reported twice.
            if (!string.IsNullOrEmpty(guid))
                m_lstGuid.Add(guid);
        }

        public void OneTaskFinish(string guid, bool isSuccess)
        {
            if(isSuccess)
            {
                m_lstSuccess.Add(guid);
            }
            else
            {
                m_lstUnSuccess.Add(guid);
                // The callback fires before the guid leaves the pending list, so a handler that
                // reads GetGuidCount still counts this task.
                TaskFailedCallBack?.Invoke();
            }
            // A guid that was never added is still counted as a success or a failure.
            if(m_lstGuid.Contains(guid))
            {
                m_lstGuid.Remove(guid);
            }
        }

        public void Init()
        {
            m_lstGuid.Clear();
            m_lstSuccess.Clear();
            m_lstUnSuccess.Clear();
        }

        public int GetUnSuccessCount()
        {
            return m_lstUnSuccess.Count;
        }

        public int GetSuccessCount()
        {
            return m_lstSuccess.Count;
        }

        public int GetGuidCount()
        {
            return m_lstGuid.Count;
        }
    }
}
