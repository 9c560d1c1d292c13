/*
 * Gives panels a do-nothing implementation of the UI event interface, so a subclass overrides only
 * the input, render and tick callbacks it needs. Every input handler returns false, which a
 * dispatcher that stops at the first true result reads as "not consumed" and passes the event on.
 */
using UnityEngine;
using MinoLix.UIMgr;
namespace MinoLix{
    /// <summary>
    /// Attached to a GameObject; as an IEventProcessor it can take part in any dispatch loop that
    /// walks processors and checks the boolean result.
    /// </summary>
    public class BasePanel : MonoBehaviour,IEventProcessor
    {
        /// <summary>
        /// Overrides should return true only when they handle the key, because a true result stops
        /// further handlers from seeing the event.
        /// </summary>
        public virtual bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            return false;
        }
        public virtual bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
        {
            return false;
        }
        public virtual bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            return false;
        }
        public virtual bool OnLButtonDown(Vector3 pos)
        {
            return false;
        }
        public virtual bool OnLButtonUp(Vector3 pos)
        {
            return false;
        }
        public virtual bool OnMButtonDown(Vector3 pos)
        {
            return false;
        }
        public virtual bool OnMButtonUp(Vector3 pos)
        {
            return false;
        }
        public virtual bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            return false;
        }
        public virtual bool OnMouseScroll(float delta)
        {
            return false;
        }
        public virtual bool OnRButtonDown(Vector3 pos)
        {
            return false;
        }
        public virtual bool OnRButtonUp(Vector3 pos)
        {
            return false;
        }
        /// <summary>
        /// OnRender, Tick and OnRenderUI return nothing, so these hooks cannot stop other
        /// processors from running.
        /// </summary>
        public virtual void OnRender()
        {
           
        }
        public virtual void Tick(float deltaTime)
        {
            
        }
        public virtual void OnRenderUI()
        {

        }
    }
}
