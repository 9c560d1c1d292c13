/*
 * Base for game states, each of which registers itself with the StateManager singleton when
 * constructed. StateManager calls Enter and Exit around transitions and forwards input, render and
 * tick calls to the current state. Every input hook returns false by default, so subclasses
 * override only the ones they need.
 */
using MinoLix;
using UnityEngine;

namespace MinoLix.Game.State
{
    public class BaseState : IEventProcessor
    {
        /// <summary>
        /// Counts Enter calls on this instance and is never reset, not even on Exit.
        /// </summary>
        private int m_nEnterTime;
        public BaseState()
        {
            Core.TSingleton<StateManager>.Instance().RegisterState(this);
        }

        protected BaseState m_PreState;
        public BaseState GetPreState()
        {
            return m_PreState;
        }

        public bool IsFirstIn()
        {
            // True before any Enter and after the first one (count 0 or 1); false from the second
            // Enter on, when the count reaches 2.
            return m_nEnterTime < 2;
        }

        public virtual void Enter(BaseState PreState, object UserData)
        {
            m_PreState = PreState;
            ++m_nEnterTime;
        }
        public virtual void Exit(BaseState NextState) { }

        public virtual bool OnLButtonDown(Vector3 pos) { return false; }
        public virtual bool OnLButtonUp(Vector3 pos) { return false; }
        public virtual bool OnRButtonDown(Vector3 pos) { return false; }
        public virtual bool OnRButtonUp(Vector3 pos) { return false; }
        public virtual bool OnMButtonDown(Vector3 pos) { return false; }
        public virtual bool OnMButtonUp(Vector3 pos) { return false; }
        public virtual bool OnMouseMove(Vector3 pos, PressedKey ePressedKey) { return false; }
        public virtual bool OnKeyDown(KeyCode key, PressedKey eKeyStat) { return false; }
        public virtual bool OnKeyUp(KeyCode key, PressedKey eKeyStat) { return false; }
        public virtual bool OnKeyHold(KeyCode key, PressedKey eKeyStat) { return false; }
        public virtual bool OnMouseScroll(float delta) { return false; }
        public virtual void OnRender() { }
        public virtual void Tick(float deltaTime) { }
        public void OnRenderUI()
        {
        }
    }
}
