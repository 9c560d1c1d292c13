/*
 * Holds at most one active operation mode for a game state and routes input, rendering and ticks
 * to it. Goto exits the old mode before entering the new one, and sets the owning state as the new
 * mode's Parent before Enter, so Enter can already read it. Every input handler returns false when
 * no mode is active, and otherwise returns the mode's own result.
 */
using MinoLix.Game.State;
using UnityEngine;

namespace MinoLix.OM
{
    public class OperationManager : IEventProcessor
    {
        private OperationMode m_CurrentMode = null;
        private BaseState m_State = null;

        public OperationManager(BaseState state)
        {
            m_State = state;
        }

        /// <summary>
        /// The forwarding methods read this accessor rather than the field.
        /// </summary>
        protected OperationMode CurrentMode { get { return m_CurrentMode; } }

        #region "State相关函数"

        public void Goto(OperationMode mode)
        {
            // Passing the mode that is already active exits it and enters it again; passing null
            // just leaves no mode active.
            if (m_CurrentMode != null)
            {
                m_CurrentMode.Exit();
                m_CurrentMode = null;
            }
            if (mode != null)
            {
                mode.Parent = m_State;
                // The mode becomes current before Enter runs, so anything forwarded during Enter
                // already reaches it.
                m_CurrentMode = mode;
                mode.Enter();
            }
        }

        #endregion

        #region IInputHandle implementements
        public bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            return CurrentMode != null && CurrentMode.OnKeyDown(key, eKeyStat);
        }

        public bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
        {
            return CurrentMode != null && CurrentMode.OnKeyHold(key, eKeyStat);
        }

        public bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            return CurrentMode != null && CurrentMode.OnKeyUp(key, eKeyStat);
        }

        public bool OnLButtonDown(Vector3 pos)
        {
            return CurrentMode != null && CurrentMode.OnLButtonDown(pos);
        }

        public bool OnLButtonUp(Vector3 pos)
        {
            return CurrentMode != null && CurrentMode.OnLButtonUp(pos);
        }

        public bool OnMButtonDown(Vector3 pos)
        {
            return CurrentMode != null && CurrentMode.OnMButtonDown(pos);
        }

        public bool OnMButtonUp(Vector3 pos)
        {
            return CurrentMode != null && CurrentMode.OnMButtonUp(pos);
        }

        public bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            return CurrentMode != null && CurrentMode.OnMouseMove(pos, ePressedKey);
        }

        public bool OnMouseScroll(float delta)
        {
            return CurrentMode != null && CurrentMode.OnMouseScroll(delta);
        }

        public bool OnRButtonDown(Vector3 pos)
        {
            return CurrentMode != null && CurrentMode.OnRButtonDown(pos);
        }

        public bool OnRButtonUp(Vector3 pos)
        {
            return CurrentMode != null && CurrentMode.OnRButtonUp(pos);
        }

        public void OnRender()
        {
            if (CurrentMode != null)
            {
                CurrentMode.OnRender();
            }
        }
        /// <summary>
        /// Not forwarded to the mode; nothing is drawn here.
        /// </summary>
        public void OnRenderUI()
        {
        }
        public void Tick(float deltaTime)
        {
            if (CurrentMode != null)
            {
                CurrentMode.Tick(deltaTime);
            }
        }
        #endregion
    }
}
