/*
 * Caps how many coroutines run at once: Run starts a routine through the caller's start delegate
 * while a slot is free and otherwise queues it with that delegate. Each started routine is
 * wrapped, and the wrapper's finally block frees the slot and starts the oldest waiting entry.
 * Reset raises a generation counter, so wrappers started earlier stop touching the count and
 * queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.Core
{
    /// <summary>
    /// Runs at most a given number of coroutines at once; the others wait their turn in order.
    /// </summary>
    public class CoroutineQueue
    {
        private int m_nMaxRunning;
        private int m_nRunning;
        /// <summary>
        /// Each wrapper captures this value at start, and its finally block acts only while the
        /// value is unchanged.
        /// </summary>
        private int m_nGeneration;
        private Queue<KeyValuePair<IEnumerator, Func<IEnumerator, Coroutine>>> m_Waiting = new Queue<KeyValuePair<IEnumerator, Func<IEnumerator, Coroutine>>>();

        public CoroutineQueue(int maxRunning)
        {
            // Clamped so a value of 0 or -3 becomes 1, and Run can always start at least one
            // routine.
            m_nMaxRunning = Math.Max(maxRunning, 1);
        }

        public void Run(IEnumerator routine, Func<IEnumerator, Coroutine> start)
        {
            if (m_nRunning < m_nMaxRunning)
            {
                m_nRunning++;
                // The wrapper, not the raw routine, goes to start, and it captures the current
                // generation.
                start(Wrap(routine, start, m_nGeneration));
            }
            else
            {
                m_Waiting.Enqueue(new KeyValuePair<IEnumerator, Func<IEnumerator, Coroutine>>(routine, start));
            }
        }

        /// <summary>
        /// Drops the waiting coroutines; the running ones go on but no longer count.
        /// </summary>
        public void Reset()
        {
            m_Waiting.Clear();
            m_nRunning = 0;
            m_nGeneration++;
        }

        private IEnumerator Wrap(IEnumerator routine, Func<IEnumerator, Coroutine> start, int generation)
        {
            try
            {
                while (routine.MoveNext())
                {
                    yield return routine.Current;
                }
            }
            finally
            {
                // With a cap of 2, two routines running and then a Reset, the count is 0 and the
                // generation is 1. The old wrappers, holding 0, skip the decrement; without this
                // check the count would drop to -1.
                if (generation == m_nGeneration)
                {
                    m_nRunning--;
                    if (m_Waiting.Count > 0)
                    {
                        KeyValuePair<IEnumerator, Func<IEnumerator, Coroutine>> next = m_Waiting.Dequeue();
                        // Run checks the cap again, and because a slot was just freed, the
                        // dequeued routine starts at once.
                        Run(next.Key, next.Value);
                    }
                }
            }
        }
    }
}
