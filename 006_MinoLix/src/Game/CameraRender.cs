/*
 * Unity calls OnPostRender on this camera component after the camera renders, and it wraps state,
 * UI and optional extra drawing between GLDraw.PreGLDraw and PostGLDraw. An exception from any
 * renderer is logged and skips the renderers after it, but the finally block still runs
 * PostGLDraw.
 */
using MinoLix.Core;
using MinoLix.Game.State;
using MinoLix.UIMgr;
using System;
using UnityEngine;

namespace MinoLix.Game
{
    public class CameraRender : MonoBehaviour
    {
        public static bool isRender3D { get; set; } = true;
        public static OnExtraRender extraRender { get; set; } = null;

        void OnPostRender()
        {
            GLDraw.PreGLDraw();
            try
            {
                TSingleton<StateManager>.Instance().OnRender();
                TSingleton<UIController>.Instance().OnRender();
                extraRender?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message + "\n" + e.StackTrace);
            }
            finally
            {
                GLDraw.PostGLDraw(isRender3D);
            }
        }
    }
}
