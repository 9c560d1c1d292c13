/*
 * Measures upload and download rates by adding byte counts as they arrive and turning them into
 * bytes per second on Tick. A call to Tick recomputes the rates only after at least 1000 ms, then
 * resets the totals, updates every registered per-guid entry over the same interval and runs the
 * registered callbacks. Per-guid entries must be registered with RegistSubHttpListen before
 * UpdateHttpSpeedSubInfo counts anything for them. The public getters return KB/s rounded to two
 * decimals.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using MinoLix.Core;
using Object = System.Object;

namespace MinoLix.Network
{
    public class HttpSpeedWrapper : TSingleton<HttpSpeedWrapper>
    {
        public enum HttpDUType
        {
            Upload,
            Download
        }

        private TickCallBack m_TickCallBack = null;

        public delegate void TickCallBack();
        public void Tick()
        {

            // The max-per-transfer figure is reset only when a full-second update recomputes it.
            var nowTime = DateTime.Now;

            // For example, if 1500 ms pass with 3,000,000 bytes downloaded, m_downloadSpeed
            // becomes 2,000,000 B/s and DownLoadSpeed reads 1953.13.
            long talSecond = (long)Math.Round((nowTime - m_oldTime).TotalMilliseconds);
            // A call made less than 1000 ms after the last update does nothing, so the totals keep
            // growing until the next full interval.
            if (talSecond >= 1000)
            {
                m_downloadSpeed = (double)m_DownLoadSize /talSecond* 1000;
                m_DownLoadSize = 0;
                m_uploadSpeed = (double)m_UpLoadSize / talSecond * 1000;
                m_UpLoadSize = 0;

                // 清空状态
                SubHttpSpeed.ResetState();
                
                lock (m_dicSubSpeed)
                {
                    // Every registered entry is divided by the same elapsed time as the totals.
                    for (int i = 0; i < m_dicSubSpeed.Count; i++)
                    {
                        var v  = m_dicSubSpeed.Values.ElementAt(i);
                        if (null != v)
                            v.Update(talSecond);
                    }
                }
                
                m_oldTime = nowTime;
                // The callbacks run once per recompute, not on every Tick call.
                if(null != m_TickCallBack)
                    m_TickCallBack();
            }
        }

        public double DownLoadSpeed
        {
            get
            {
                return Math.Round(m_downloadSpeed / 1024, 2);
            }
        }

        public double UploadSpeed
        {
            get
            {
                return Math.Round(m_uploadSpeed / 1024, 2);
            }
        }

        private DateTime m_oldTime = DateTime.Now;
        private double m_downloadSpeed = 0;
        private double m_uploadSpeed = 0;
        private Object syncObj = new Object();
        private long m_DownLoadSize;
        private long m_UpLoadSize;

        private Dictionary<string, SubHttpSpeed> m_dicSubSpeed = new Dictionary<string, SubHttpSpeed>();

        class SubHttpSpeed
        {
            /// <summary>
            /// A value of -1 means no entry has been updated since the last reset. Each update
            /// keeps the largest download rate seen in that pass.
            /// </summary>
            public static double s_GlobalSubSpeedOfDown = -1;//保存最大的一条下载速度
            public string m_guid;
            public static void ResetState()
            {
                // 清空状态
                s_GlobalSubSpeedOfDown = -1;
            }
            public void Update(long talSec)
            {
                m_downloadSpeed = (double)m_DownLoadSize / talSec * 1000;
                m_DownLoadSize = 0;
                m_uploadSpeed = (double)m_UpLoadSize / talSec * 1000;
                m_UpLoadSize = 0;
                if (-1 == s_GlobalSubSpeedOfDown || s_GlobalSubSpeedOfDown < m_downloadSpeed)
                    s_GlobalSubSpeedOfDown = m_downloadSpeed;
            }
            public double m_downloadSpeed = 0;
            public double m_uploadSpeed = 0;

            public long m_DownLoadSize;
            public long m_UpLoadSize;
        }

        // 总速度计算
        // 加法
        public void AddHttpSpeedInfo(long size, HttpDUType type)
        {
            lock (syncObj)
            {
                if (HttpDUType.Download == type)
                    m_DownLoadSize+=size;
                else
                    m_UpLoadSize+=size;
            }
        }

        /// <summary>
        /// A guid that is not registered is ignored, so its bytes are counted only in the totals
        /// added through AddHttpSpeedInfo.
        /// </summary>
        public void UpdateHttpSpeedSubInfo(string guid, long size, HttpDUType type)
        {
            lock(m_dicSubSpeed)
            {
                if (m_dicSubSpeed.ContainsKey(guid))
                {
                    var v = m_dicSubSpeed[guid];
                    if (HttpDUType.Download == type)
                        v.m_DownLoadSize += size;
                    else
                        v.m_UpLoadSize += size;
                }
            }
        }

        public double GetSubHttpSpeed(string guid, HttpDUType type)
        {
            lock (m_dicSubSpeed)
            {
                if (m_dicSubSpeed.ContainsKey(guid))
                {
                    if (type == HttpDUType.Download)
                        return Math.Round(m_dicSubSpeed[guid].m_downloadSpeed / 1024, 2);
                    return Math.Round(m_dicSubSpeed[guid].m_uploadSpeed / 1024, 2);
                }
                    
                // An unknown guid reads as 0.
                return 0;
            }

        }

        //只返回下载
        public double GetSubHttpSpeed()
        {
            // This reads the largest per-entry download rate from the most recent update, in KB/s.
            return Math.Round(SubHttpSpeed.s_GlobalSubSpeedOfDown / 1024, 2);
        }

        /// <summary>
        /// The += operator chains callbacks, so registering the same one twice makes it run twice.
        /// </summary>
        public void RegistUpdate(TickCallBack callBack)
        {
            m_TickCallBack += callBack;
        }

        public void UnRegistSubHttpListen(string guid)
        {
            lock(m_dicSubSpeed)
            {
                if (m_dicSubSpeed.ContainsKey(guid))
                    m_dicSubSpeed.Remove(guid);
            }

        }
        /// <summary>
        /// Registering a guid that is already present leaves its existing counters unchanged.
        /// </summary>
        public void RegistSubHttpListen(string guid)
        {
            lock(m_dicSubSpeed)
            {
                if (!m_dicSubSpeed.ContainsKey(guid))
                    m_dicSubSpeed.Add(guid, new SubHttpSpeed());
            }
            
        }

        public void ClearAllSub()
        {
            lock (m_dicSubSpeed)
            {
                m_dicSubSpeed.Clear();
            }

        }

    }
}
