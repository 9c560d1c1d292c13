/*
 * Tracks download speed for assets being fetched, plus the overall download speed. AddAsset
 * registers a per-guid speed listener, and OneAssetLoad marks that asset finished. After Init,
 * SecondTick runs on every HttpSpeedWrapper update. Each tick samples the overall speed and starts
 * a coroutine for every finished entry that unregisters its listener and removes it after five
 * seconds. The list is accessed only under its own lock.
 */
using System.Collections;
using System.Collections.Generic;
using MinoLix.Core;
using MinoLix.HUD;
using MinoLix.Network;
using UnityEngine;
using MinoLix.Tool;

namespace MinoLix.Game
{
    public class SpawnsLoadProgress : TSingleton<SpawnsLoadProgress>
    {
        /// <summary>
        /// Result is 0 while loading, 1 on success and -1 on failure. UpdateData treats any nonzero
        /// value as finished.
        /// </summary>
        class Info
        {
            string m_guid = string.Empty;
            int m_result = 0;

            public string Guid
            {
                get
                {
                    return m_guid;
                }

                // Setting a non-empty guid also registers its speed listener, so adding an entry
                // starts speed tracking.
                set
                {
                    m_guid = value;
                    if (string.IsNullOrEmpty(m_guid) == false)
                    {
                        HttpSpeedWrapper.Instance().RegistSubHttpListen(m_guid);
                    }
                }
            }

            public int Result
            {
                get
                {
                    return m_result;
                }

                set
                {
                    m_result = value;
                }
            }
        }

        List<Info> m_lstInfos = new List<Info>();

        double m_downLoadSpeed;

        /// <summary>
        /// Only the first matching entry is updated, and an unknown guid is ignored.
        /// </summary>
        public void OneAssetLoad(string guid, bool isSuccess)
        {
            lock(m_lstInfos)
            {
                for(int i = 0; i < m_lstInfos.Count; i++)
                {
                    if(m_lstInfos[i].Guid == guid)
                    {
                        m_lstInfos[i].Result = (isSuccess ? 1 : -1);
                        return;
                    }
                }
            }            
        }

        public void AddAsset(string guid)
        {
            lock(m_lstInfos)
            {
                m_lstInfos.Add(new Info() { Guid = guid });
            }          
        }

        public void ShowResInitDownInfo()
        {
            TSingleton<UIHelper>.Instance().LogResLoadingMsg(GetSpeedStringOnInit(), 2.0f, MessageColor.Black);
        }

        public string GetSpeedString(string guid)
        {
            return HttpSpeedWrapper.Instance().GetSubHttpSpeed(guid, HttpSpeedWrapper.HttpDUType.Download) + " KiB/s";
        }

        public string GetSpeedStringOnInit()
        {
            // Stays blank until a positive speed has been sampled. Convert.ToInt32 rounds to the
            // nearest integer.
            if(m_downLoadSpeed <= 0)
            {
                return "";
            }
            return "    " + System.Convert.ToInt32(m_downLoadSpeed) + "KiB/s";
        }

        public void Init()
        {            
            // Clears the entries without unregistering their listeners.
            m_lstInfos.Clear();
            HttpSpeedWrapper.Instance().RegistUpdate(SecondTick);
        }

        public void SecondTick()
        {
            UpdateData();
        }

        void UpdateData()
        {
            lock(m_lstInfos)
            {
                m_downLoadSpeed = HttpSpeedWrapper.Instance().GetSubHttpSpeed();

                for (int i = 0; i < m_lstInfos.Count; i++)
                {
                    Info info = m_lstInfos[i];
                    if (info.Result != 0)
                    {
                        // Runs on every tick for each finished entry still in the list.
                        TSingletonComponent<SystemManager>.Instance().StartCoroutine(UnRegistSpeed(info.Guid));
                    }
                }
            }           
        }

        /// <summary>
        /// 5s后注销掉 显示5s 速度信息
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public IEnumerator UnRegistSpeed(string guid)
        {
            yield return new WaitForSeconds(5);
            HttpSpeedWrapper.Instance().UnRegistSubHttpListen(guid);
            lock(m_lstInfos)
            {
                for (int i = 0; i < m_lstInfos.Count; i++)
                {
                    if (guid == m_lstInfos[i].Guid)
                    {
                        m_lstInfos.RemoveAt(i);
                        // Leaving the iterator here releases the lock, and only the first matching
                        // entry is removed.
                        yield break;
                    }
                }
            }            
        }
    }
}
