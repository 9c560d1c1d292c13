/*
 * Base class for operation modes. Every input handler returns true, so a mode that overrides none
 * of them consumes all input the manager forwards, while Enter, Exit, OnRender and Tick do
 * nothing. The class also keeps a list of observers, which Notify calls with the mode as sender.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PritaDex.Utility;

namespace MinoLix.OM
{
    public class OperationMode : IEventProcessor, IObserved
    {
        private List<IObserver> m_Observers = new List<IObserver>();


        private Game.State.BaseState m_Parent = null;
        /// <summary>
        /// OperationManager.Goto assigns this before calling Enter.
        /// </summary>
        public Game.State.BaseState Parent
        {
            get
            {
                return m_Parent;
            }
            set
            {
                m_Parent = value;
            }
        }

        #region "进入与退出函数"
        internal virtual void Enter() { }
        internal virtual void Exit() { }
        #endregion

        #region IInputHandle implementements
        public virtual bool OnKeyDown(KeyCode key, PressedKey eKeyStat) { return true; }
        public virtual bool OnKeyHold(KeyCode key, PressedKey eKeyStat) { return true; }
        public virtual bool OnKeyUp(KeyCode key, PressedKey eKeyStat) { return true; }
        public virtual bool OnLButtonDown(Vector3 pos) { return true; }
        public virtual bool OnLButtonUp(Vector3 pos) { return true; }
        public virtual bool OnMButtonDown(Vector3 pos) { return true; }
        public virtual bool OnMButtonUp(Vector3 pos) { return true; }
        public virtual bool OnMouseMove(Vector3 pos, PressedKey ePressedKey) { return true; }
        public virtual bool OnMouseScroll(float delta) { return true; }
        public virtual bool OnRButtonDown(Vector3 pos) { return true; }
        public virtual bool OnRButtonUp(Vector3 pos) { return true; }
        public virtual void OnRender() { }
        public virtual void Tick(float deltaTime) { }
        #endregion

        #region "IObserved implementions"
        public void AddObserver(IObserver observer)
        {
            // Null observers are ignored here and in RemoveObserver.
            if (null != observer)
            {
                StaticFuncs.ListAddUnique(ref m_Observers, observer);
            }
        }

        public void Notify(ObservedEvent e)
        {
            // Iterates over a copy, so an observer may add or remove observers, itself included,
            // from OnNotify without disturbing this loop; observers added during a notification
            // first hear the next one.
            List<IObserver> observers = new List<IObserver>(m_Observers);
            for (int i = 0; i < observers.Count; ++i)
            {
                if (null != observers[i])
                {
                    observers[i].OnNotify(this, e);
                }
            }
        }

        public void RemoveObserver(IObserver observer)
        {
            if (null != observer)
            {
                m_Observers.Remove(observer);
            }
        }

        /// <summary>
        /// Not virtual, so derived modes cannot override it.
        /// </summary>
        public void OnRenderUI()
        {
        }
        #endregion
    }
}
