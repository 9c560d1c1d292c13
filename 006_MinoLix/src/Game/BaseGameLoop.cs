/*
 * Abstract MonoBehaviour whose virtual hooks, from Init through OnExit, do nothing by default;
 * ResetIgnoredUIs defaults to null, CheckMultiInstance defaults to true, and only code within the
 * assembly sets systemRoot.
 */
using MinoLix.Game.State;
using System;
using UnityEngine;

namespace MinoLix.Game
{
    public abstract class BaseGameLoop : MonoBehaviour
    {
        public SystemManager systemRoot { get; internal set; }
       
        public virtual void Init() { }
        public virtual void PostInit() { }
        public virtual void Tick(float deltaTime) { }
        public virtual void OnExit() { }
        public virtual void OnStateChanging(BaseState oldState, BaseState newState) { }
        public virtual Type[] ResetIgnoredUIs() { return null; }
        public virtual bool CheckMultiInstance() { return true; }
    }
}
