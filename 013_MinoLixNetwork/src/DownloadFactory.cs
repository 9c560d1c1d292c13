/*
 * Manages a set of downloaders keyed by target file path and caps how many run at once.
 * CreateAsyncDownloader builds an instance by reflection and returns the tracked one if the same
 * path is already known; otherwise it either starts the new one or parks it in the waiting list.
 * When a running downloader ends, OnEndAsyncOperation removes it from the downloading list, and
 * Popup moves the oldest waiting one into that list so it can be started. Both lists share
 * m_objSync. The cap starts at 0 until CreateDownloader(int) sets it, and at 0 every new
 * submission is only queued.
 */
using System;
using System.Collections.Generic;

namespace MinoLix.Network
{
    public class DownloadFactory<T> where T : Downloader
    {
        /// <summary>
        /// One lock guards both lists; locks are re-entrant, so IsExist and Popup can take it again
        /// inside callers that already hold it.
        /// </summary>
        protected object m_objSync = new object();
        /// <summary>
        /// Waiting list, served first in, first out by Popup.
        /// </summary>
        protected List<T> m_DownloadList = new List<T>();
        //new downloading queue
        protected List<T> m_DownloadingList = new List<T>();
        //最大数量，如果m_nMaxCount=3，最多会同时下载3个文件
        protected int m_nMaxCount;

        /// <summary>
        /// use CreateAsyncDownloader to create a asynchronous downloader instance.
        /// </summary>
        [Obsolete("CreateDownloader<S> is deprecated, please use CreateAsyncDownloader to submit a download.")]
        public S CreateDownloader<S>(params object[] args) where S : T
        {
            lock (m_objSync)
            {
                // Activator chooses the constructor of S that matches args, so the argument list
                // must fit one of S's constructors.
                T inst = Activator.CreateInstance(typeof(S), args) as T;
                if (inst == null)
                {
                    throw new InvalidOperationException("[CreateDownloader] Attempt to create a downloader with wrong parameters.");
                }
                //already exist
                T exist;
                if (IsExist(inst, out exist))
                {
                    // A match by file path wins: the freshly built instance is dropped and the one
                    // already tracked is returned instead.
                    return exist as S;
                }
                // Only queued here, never started; it runs once OnEndAsyncOperation pops it.
                m_DownloadList.Add(inst as S);
                return inst as S;
            }
        }

        public void Clear()
        {
            lock (m_objSync)
            {
                for (int i = 0; i < m_DownloadList.Count; i++)
                {
                    // Waiting and running downloaders both get ForceFinish("exit") before their
                    // lists are emptied.
                    m_DownloadList[i].ForceFinish("exit");
                }
                m_DownloadList.Clear();

                for (int i = 0; i < m_DownloadingList.Count; i++)
                {
                    m_DownloadingList[i].ForceFinish("exit");
                }
                m_DownloadingList.Clear();
            }
        }

        /// <summary>
        /// Completion callback handed to every ExecuteAsync this class calls, so each finished
        /// download frees its slot and starts at most one waiting downloader.
        /// </summary>
        private void OnEndAsyncOperation(NetOperationBase inst)
        {
            //take this downloader out
            this.RemoveDownloading(inst as T);
            // Example: with a cap of 3, three running and two waiting, one ends; the count drops
            // to 2 < 3, so the oldest waiting one moves to downloading and starts with this same
            // callback, which chains the queue.
            lock (m_objSync)
            {
                //has free count
                if (m_DownloadingList.Count < m_nMaxCount)
                {
                    //pop up from queue
                    T next = Popup();
                    //has next
                    if (next != null)
                    {
                        //means has not reach the maximum count of downloading
                        next.ExecuteAsync(OnEndAsyncOperation);
                    }
                }
            }
        }

        /// <summary>
        /// 创建异步下载，如果同时进行的任务过多会进入等待队列
        /// </summary>
        public S CreateAsyncDownloader<S>(params object[] args) where S : T
        {
            lock (m_objSync)
            {
                //CreateInstance.
                T inst = Activator.CreateInstance(typeof(S), args) as T;
                if (inst == null)
                {
                    throw new InvalidOperationException("[CreateAsyncDownloader] Attempt to create a downloader with wrong parameters.");
                }
                //已经存在
                T exist;
                if (IsExist(inst, out exist))
                {
                    return exist as S;
                }

                //reached the maximum count of downloading
                if (m_DownloadingList.Count == m_nMaxCount)
                {
                    //save it to shift temporarily
                    m_DownloadList.Add(inst);
                }
                else
                {
                    //add to downloading queue
                    m_DownloadingList.Add(inst);
                    //do download
                    inst.ExecuteAsync(OnEndAsyncOperation);
                }

                return inst as S;
            }
        }

        protected bool IsExist(T downloader, out T exist)
        {
            lock (m_objSync)
            {
                exist = null;
                //if downloader.GetFilePath is empty ?
                if (string.IsNullOrEmpty(downloader.GetFilePath()))
                {
                    return false;
                }
                //in the waiting list ?
                exist = m_DownloadList.Find(delegate (T item)
                {
                    //the SAME download target file
                    return item.GetFilePath() == downloader.GetFilePath();
                });
                if (exist == null)
                {
                    //in the downloading list ?
                    exist = m_DownloadingList.Find(delegate (T item)
                    {
                        //the SAME download target file
                        return item.GetFilePath() == downloader.GetFilePath();
                    });
                }
                return exist != null;
            }
        }


        /**
        * 推出一个下载队列的项目
        * */
        private T Popup()
        {
            lock (m_objSync)
            {
                if (m_DownloadList.Count == 0)
                {
                    return null;
                }
                // Takes the head of the waiting list and, under the same lock, places it in
                // downloading so the slot count is already correct when the caller starts it.
                T ret = m_DownloadList[0];
                //shift it for eturning it
                m_DownloadList.RemoveAt(0);
                //queue the downloader to downloading
                m_DownloadingList.Add(ret);
                return ret;
            }
        }

        /**
					* 把下载设定为表示已经成功下载的文件了，可以从下载队列移除
					* */
        protected void RemoveDownloading(T item)
        {
            lock (m_objSync)
            {
                // Does nothing if the item is not in the list.
                m_DownloadingList.Remove(item);
            }
        }

        public void CreateDownloader(int nCount)
        {
            // Sets the concurrent download cap; it does not start any waiting downloaders by
            // itself.
            m_nMaxCount = nCount;
        }
    }
}
