// Engine stand-in: runs coroutines (yield null, WaitForSeconds, WaitForEndOfFrame, nested, async waits).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Coroutines
    {
        static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_Owner = owner, m_Root = routine };
            co.m_Stack.Push(routine);
            s_Running.Add(co);
            Step(co, false);
            return co;
        }

        internal static void Stop(Coroutine co)
        {
            co.m_Done = true;
            s_Running.Remove(co);
        }

        // Stops the owner's coroutines: all of them, or the one started with that enumerator.
        internal static void StopMatching(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in s_Running.ToArray())
            {
                if (co.m_Owner == (object)owner && (routine == null || co.m_Root == routine))
                    Stop(co);
            }
        }

        internal static void Clear()
        {
            foreach (Coroutine co in s_Running.ToArray())
                co.m_Done = true;
            s_Running.Clear();
        }

        // Runs the coroutine until it yields something to wait for, or ends.
        static void Step(Coroutine co, bool atEnd)
        {
            co.m_StepFrame = Time.frameCount;
            co.m_StepAtEnd = atEnd;
            co.m_Wait = null;
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop(co);
                    return;
                }
                if (co.m_Done)
                    return;
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0)
                    {
                        Stop(co);
                        ResumeWaiters(co, atEnd);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is Coroutine other)
                {
                    if (other.m_Done)
                        continue;
                    co.m_Wait = other;
                    return;
                }
                if (y is WaitForSeconds w)
                {
                    co.m_Until = Time.s_Time + w.m_Seconds;
                    co.m_Wait = w;
                    return;
                }
                if (y is WaitForEndOfFrame || y is AsyncOperation)
                {
                    co.m_Wait = y;
                    return;
                }
                if (y is IEnumerator nested)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                // Any yielded value not matched above just waits for the next frame's main pass;
                // the engine instead resumes after a WaitForFixedUpdate once the next physics step
                // has run.
                return;
            }
        }

        // A coroutine waiting on one that has just ended goes on at once, as in the engine.
        static void ResumeWaiters(Coroutine done, bool atEnd)
        {
            foreach (Coroutine co in s_Running.ToArray())
            {
                if (co.m_Wait == done && !co.m_Done)
                    Step(co, atEnd);
            }
        }

        // One pass: the main pass after Update, or the end-of-frame pass for WaitForEndOfFrame.
        internal static void Run(bool endOfFrame)
        {
            foreach (Coroutine co in s_Running.ToArray())
            {
                if (co.m_Done)
                    continue;
                if (Object.IsNull(co.m_Owner))
                {
                    Stop(co);
                    continue;
                }
                if (Ready(co, endOfFrame))
                    Step(co, endOfFrame);
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            bool earlier = co.m_StepFrame < Time.frameCount;
            if (co.m_Wait is WaitForEndOfFrame)
                return endOfFrame && (earlier || !co.m_StepAtEnd);
            if (endOfFrame)
                return false;
            if (co.m_Wait is Coroutine other)
                return other.m_Done;
            if (co.m_Wait is WaitForSeconds)
                return earlier && Time.s_Time >= co.m_Until - 1e-6;
            if (co.m_Wait is AsyncOperation op)
                return earlier && op.isDone;
            return earlier;
        }
    }
}
