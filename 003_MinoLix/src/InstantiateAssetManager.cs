/*
 * Spreads queued resource callbacks over frames. Callers wrap a resource, user data and a callback
 * in an InstantiateItem and pass it to AddItem, which starts the Run coroutine unless the queue is
 * already being drained. Run executes the items in order and yields a frame once the time budget
 * is spent, and Finish empties the queue.
 */
using MinoLix.DatabaseTableObj;
using MinoLix.Game;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace MinoLix
{
    public class InstantiateItem
    {

        protected Resource m_res;
        protected object m_userData;
        protected InstantiateAssetManager.OnInstantiate m_action;
        public InstantiateItem(Resource res, object userData, InstantiateAssetManager.OnInstantiate action)
        {
            m_res = res;
            m_userData = userData;
            m_action = action;
        }

        public void Execute()
        {
            m_action(m_res, m_userData);
        }
    }

    public class InstantiateAssetManager : TSingletonComponent<InstantiateAssetManager>
    {
        public float LimitTimeMilliSecond = 30;
        private Stopwatch m_watch = new Stopwatch();

        
        private readonly Queue<InstantiateItem> m_Queue = new Queue<InstantiateItem>();
        private bool m_bInRunning = false;
        protected override void Init()
        {
        }

        protected override void PostInit()
        {
        }

        protected override void Finish()
        {
            m_Queue.Clear();
        }

        public delegate void OnInstantiate(Resource res, object userData);

        /// <summary>
        /// Items added while Run is active join the same pass, so only one coroutine drains the
        /// queue at a time.
        /// </summary>
        public void AddItem(InstantiateItem item)
        {
            m_Queue.Enqueue(item);

            if (!m_bInRunning)
            {
                m_bInRunning = true;
                StartCoroutine(Run());
            }
        }

        private IEnumerator Run()
        {
            m_watch.Reset();
            m_watch.Start();
            // The budget is checked after each item, so at least one item runs per frame and a
            // slow item always finishes. With the default 30 ms and items that take 12 ms each,
            // the elapsed time reaches 12, then 24, then 36 > 30, so three items run before the
            // yield.
            while (m_Queue.Count > 0)
            {
                InstantiateItem item = m_Queue.Dequeue();
                try
                {
                    item.Execute();
                }
                catch (System.Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }

                if (m_watch.ElapsedMilliseconds > LimitTimeMilliSecond)
                {
                    yield return 0;
                    m_watch.Reset();
                    m_watch.Start();
                }
            }
            m_bInRunning = false;
        }
    }
}
