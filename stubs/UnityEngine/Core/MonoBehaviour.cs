// Engine stand-in: UnityEngine.MonoBehaviour, the base of scripts (coroutines, Invoke).
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
                throw new ArgumentNullException(nameof(routine));
            if (m_Destroyed || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_Owner == this)
                Coroutines.Stop(routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Coroutines.StopMatching(this, routine);
        }

        // As in the engine, only coroutines started by name stop by name; the program starts none so.
        public void StopCoroutine(string methodName)
        {
        }

        public void StopAllCoroutines()
        {
            Coroutines.StopMatching(this, null);
        }

        public void Invoke(string methodName, float time)
        {
            Invokes.Add(this, methodName, time);
        }

        /// <summary>
        /// Only the cancel-everything form is here; the engine also cancels by method name and has
        /// InvokeRepeating.
        /// </summary>
        public void CancelInvoke()
        {
            Invokes.Cancel(this);
        }
    }
}
