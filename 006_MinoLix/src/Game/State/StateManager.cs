/*
 * Singleton state machine holding one current BaseState and one cached instance per state type,
 * created on first request. GotoState switches at once, while GotoStateAsync only records a target
 * that ProcessStateChange applies later, on SystemManager's Update. Both paths exit the old state,
 * notify the game loop, then enter the new one with the old state as its predecessor. Input,
 * render and tick calls are forwarded to the current state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.Game.State
{
    public sealed class StateManager : Core.TSingleton<StateManager>, IEventProcessor
    {
        /// <summary>
        /// Keyed by exact runtime type, so a subclass and its base are separate entries; filled by
        /// the BaseState constructor.
        /// </summary>
        Dictionary<Type, BaseState> m_States = new Dictionary<Type, BaseState>();
        BaseState m_CurrentState = null;
        /// <summary>
        /// Target of a pending GotoStateAsync; while non-null, GotoState is refused.
        /// </summary>
        BaseState m_NewAsyncState = null;
        object m_AsyncUserData = null;
        BaseGameLoop m_GameLoop = null;

        public void SetGameLoop(BaseGameLoop loop)
        {
            this.m_GameLoop = loop;
        }

        public BaseState GetCurState()
        {
            return m_CurrentState;
        }

        public BaseState GetPreState()
        {
            if (m_CurrentState != null)
            {
                return m_CurrentState.GetPreState();
            }

            return null;
        }

        public bool RegisterState(BaseState State)
        {
            // Rejects null and a second instance of a type already registered, so the first
            // constructed instance of each type stays in use.
            if (State == null ||
                m_States.ContainsKey(State.GetType()))
            {
                return false;
            }

            m_States.Add(State.GetType(), State);
            return true;
        }

        private BaseState TryCreateState(Type StateType)
        {
            // Passing false limits Activator to a public parameterless constructor; a state
            // without one makes this throw. A type not derived from BaseState yields null here.
            var obj = Activator.CreateInstance(StateType, false);
            return obj as BaseState;
        }

        private BaseState GetState(Type StateType)
        {
            BaseState state = null;
            m_States.TryGetValue(StateType, out state);
            if (state == null)
            {
                // Constructing the state runs the BaseState constructor, which registers it, so
                // later lookups return this same instance.
                state = TryCreateState(StateType);
            }

            return state;
        }

        public bool GotoState(Type StateType, object UserData = null)
        {
            // A queued async change takes priority: immediate switches are refused until
            // ProcessStateChange has applied it.
            if (m_NewAsyncState != null)
            {
                return false;
            }

            BaseState NewState = GetState(StateType);
            // Returns false for a type that yields no state or for the state already current,
            // leaving the current state untouched.
            if (NewState == null ||
                NewState == m_CurrentState)
            {
                return false;
            }

            // With no current state yet, Exit is skipped and the new state gets a null
            // predecessor.
            if (m_CurrentState != null)
            {
                m_CurrentState.Exit(NewState);
            }
            if (m_GameLoop != null)
                m_GameLoop.OnStateChanging(m_CurrentState, NewState);

            var temp = m_CurrentState;
            m_CurrentState = NewState;
            m_CurrentState.Enter(temp, UserData);
            return true;
        }

        /// <summary>
        /// Does not check for an earlier pending request, so a later call replaces the earlier
        /// target and its user data.
        /// </summary>
        public bool GotoStateAsync(Type StateType, object UserData = null)
        {
            BaseState NewState = GetState(StateType);
            if (NewState == null ||
                NewState == m_CurrentState)
            {
                return false;
            }

            m_NewAsyncState = NewState;
            m_AsyncUserData = UserData;
            return true;
        }

        /// <summary>
        /// Returns true only on the call that applies a pending switch; SystemManager then skips
        /// the rest of that frame's update.
        /// </summary>
        public bool ProcessStateChange()
        {
            if (m_NewAsyncState != null)
            {
                if (m_CurrentState != null)
                {
                    m_CurrentState.Exit(m_NewAsyncState);
                }
                if (m_GameLoop != null)
                    m_GameLoop.OnStateChanging(m_CurrentState, m_NewAsyncState);

                var temp = m_CurrentState;
                m_CurrentState = m_NewAsyncState;
                // Cleared before Enter so the entered state can itself call GotoState or queue
                // another async switch.
                m_NewAsyncState = null;
                m_CurrentState.Enter(temp, m_AsyncUserData);
                // Dropped after Enter so the manager keeps no reference to it.
                m_AsyncUserData = null;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each input hook returns false when no state is current, otherwise whatever the current
        /// state returns.
        /// </summary>
        public bool OnLButtonDown(UnityEngine.Vector3 pos)
        {
            return m_CurrentState != null && m_CurrentState.OnLButtonDown(pos);
        }

        public bool OnLButtonUp(UnityEngine.Vector3 pos)
        {
            return m_CurrentState != null && m_CurrentState.OnLButtonUp(pos);
        }
        public bool OnRButtonDown(UnityEngine.Vector3 pos)
        {
            return m_CurrentState != null && m_CurrentState.OnRButtonDown(pos);
        }
        public bool OnRButtonUp(UnityEngine.Vector3 pos)
        {
            return m_CurrentState != null && m_CurrentState.OnRButtonUp(pos);
        }

        public bool OnMButtonDown(UnityEngine.Vector3 pos)
        {
            return m_CurrentState != null && m_CurrentState.OnMButtonDown(pos);
        }

        public bool OnMButtonUp(UnityEngine.Vector3 pos)
        {
            return m_CurrentState != null && m_CurrentState.OnMButtonUp(pos);
        }
        public bool OnMouseMove(UnityEngine.Vector3 pos, PressedKey ePressedKey)
        {
            return m_CurrentState != null && m_CurrentState.OnMouseMove(pos, ePressedKey);
        }
        public bool OnMouseScroll(float delta)
        {
            return m_CurrentState != null && m_CurrentState.OnMouseScroll(delta);
        }

        public bool OnKeyDown(KeyCode key, PressedKey KeyStat)
        {
            return m_CurrentState != null && m_CurrentState.OnKeyDown(key, KeyStat);
        }

        public bool OnKeyUp(KeyCode key, PressedKey KeyStat)
        {
            return m_CurrentState != null && m_CurrentState.OnKeyUp(key, KeyStat);
        }

        public bool OnKeyHold(KeyCode key, PressedKey KeyStat)
        {
            return m_CurrentState != null && m_CurrentState.OnKeyHold(key, KeyStat);
        }

        public void OnRender()
        {
            if (m_CurrentState != null)
            {
                m_CurrentState.OnRender();
            }
        }
        public void Tick(float deltaTime)
        {
            if (m_CurrentState != null)
            {
                m_CurrentState.Tick(deltaTime);
            }
        }

        public void OnRenderUI()
        {
        }
    }
}
