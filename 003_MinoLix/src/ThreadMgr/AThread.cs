/*
 * Base for a polling worker thread, identified by a Guid created in the constructor. InjectThread
 * creates the Thread on Run and names it; it must come before Start, Pause and Resume, which all
 * use that thread. Run calls Execute every 10 ms until Stop sets m_bQuit, then signals m_Event,
 * which Stop can wait on up to a timeout.
 */
using System;

using System.Threading;

namespace MinoLix.ThreadMgr
{
    #region 线程的抽象定义

    /// <summary>
    /// 抽象线程类型
    /// </summary>
    [Obsolete("")]
    public abstract class AThread
    {
        public AThread()
        {
            this.m_Guid = Guid.NewGuid();
        }

        #region 外部接口
        /// <summary>
        /// 获取线程的Guid
        /// </summary>
        /// <returns>线程唯一标识</returns>
        public Guid GetGuid()
        {
            return this.m_Guid;
        }

        /// <summary>
        /// 注入线程
        /// </summary>
        public void InjectThread()
        {
            // 构建并注入线程
            this.m_thread = new Thread(this.Run);
            // ManagedThreadId is assigned when the Thread object is created, so the id and the
            // name are known before Start.
            m_nThreadId = m_thread.ManagedThreadId;
            // 获取并分配名称
            this.m_thread.Name = this.GetType().ToString() + m_nThreadId;
        }

        /// <summary>
        /// 启动线程
        /// </summary>
        public void Start()
        {
            this.m_thread.Start();
        }

        /// <summary>
        /// 停止线程
        /// </summary>
        public void Stop(bool bWait,int nMilliSecondsTimeout=10000)
        {
            
            m_bQuit = true;
            if (bWait)
            {
                // Returns once Run signals or the timeout passes, whichever comes first; with the
                // default timeout, that is at most 10 seconds.
                m_Event.WaitOne(nMilliSecondsTimeout);
            }
        }

        /// <summary>
        /// 暂停线程
        /// </summary>
        public void Pause()
        {
            this.m_thread.Suspend();
        }

        /// <summary>
        /// 恢复线程
        /// </summary>
        public void Resume()
        {
            this.m_thread.Resume();
        }

        /// <summary>
        /// 线程运行
        /// </summary>
        public void Run()
        {
            while (!m_bQuit)
            {
                Execute();
                // Stop takes effect only between iterations, after the current Execute returns.
                Thread.Sleep(10);
            }

            //线程结束命令
            m_Event.Set();
        }
        #endregion

        #region 虚拟成员
        /// <summary>
        /// 线程运行执行体
        /// </summary>
        public abstract void Execute();
        #endregion

        #region 线程成员变量
        /// <summary>
        /// 线程的同步标识
        /// </summary>
        protected AutoResetEvent m_Event = new AutoResetEvent(false);// 线程的事件定义
        //线程对象
        protected Thread m_thread;

        //线程结束
        protected bool m_bQuit = false;
        //线程的唯一标识
        protected Guid m_Guid;

        //线程的句柄
        protected int m_nThreadId = -1;
        #endregion
    }
    #endregion
}
