using System;
using System.Collections.Generic;

namespace MinoLix.ThreadMgr
{
    /// <summary>
    /// 多线程管理器
    /// </summary>
    [Obsolete("")]
    public class ThreadsMgr
    {
        /// <summary>
        /// 创建一个线程并且启动
        /// </summary>
        /// <param name="ThreadType">线程类型</param>
        /// <param name="bStart">是否启动线程</param>
        /// <returns>线程任务的唯一标识GUID</returns>
        public Guid CreateThread(Type ThreadType,bool bStart)
        {
            //-创建目标线程
            AThread objectThread = System.Activator.CreateInstance(ThreadType, false) as AThread;
            if (objectThread != null)
            {
                //注入线程
                objectThread.InjectThread();
                //注册线程
                m_mapThread.Add(objectThread.GetGuid(), objectThread);
                //是否启动线程
                if (bStart)
                {
                    objectThread.Start();
                }

                //返回值线程guid
                return objectThread.GetGuid();
            }

            //失败返回值Guid为空
            return Guid.Empty;
        }

        /// <summary>
        /// 停止线程
        /// </summary>
        /// <param name="guid">唯一标识</param>
        public void StopThread(Guid guid)
        {

        }

        /// <summary>
        /// 暂停线程
        /// </summary>
        /// <param name="guid">唯一标识</param>
        public void PauseThread(Guid guid)
        {

        }

        /// <summary>
        /// 恢复线程
        /// </summary>
        /// <param name="guid">唯一标识</param>
        public void ResumeThread(Guid guid)
        {

        }

        /// <summary>
        /// 停止所有的线程
        /// </summary>
        public void StopAllThreads(bool bWait , int nMilliSecondsTimeout=10000)
        {
            //停止线程
            foreach (KeyValuePair<Guid, AThread> tKeyValue in m_mapThread)
            {
                // Stops threads one after another. With bWait set, the total wait can reach the
                // timeout times the number of threads.
                tKeyValue.Value.Stop(bWait,nMilliSecondsTimeout);
            }
        }

        /// <summary>
        /// 线程容器
        /// </summary>
        Dictionary<Guid, AThread> m_mapThread = new Dictionary<Guid, AThread>();

    }
}
