/*
 * Singleton registry that maps each CameraState to at most one CameraController and records which
 * state is current. Controllers add themselves through RegistCameraCtrl. SwitchCamera then enables
 * the chosen controller and disables the rest, and Current and GetCamera read that choice back.
 * The roam FOV methods turn a given angle into the roam camera's vertical fieldOfView and store
 * the given angle in RoamCameraFov.
 */
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Core;
using MinoLix.Tool;

namespace MinoLix.CameraMgr
{
    public class CameraManager : TSingleton<CameraManager>
    {
        private Dictionary<CameraState, CameraController> m_Ctrl
            = new Dictionary<CameraState, CameraController>();

        private CameraState m_eCurrentCamera = CameraState.None;

        public CameraController Current { get { return GetCtrl(m_eCurrentCamera); } }

        public float RoamCameraFov { get; set; }

        public CameraState GetCurrentCameraState()
        {
            return m_eCurrentCamera;
        }

        public bool RegistCameraCtrl(CameraState state, CameraController ctrl)
        {
            // The first registration for a state wins. A duplicate or null controller is rejected
            // with false and never overwrites the existing one.
            if (ctrl == null || m_Ctrl.ContainsKey(state))
            {
                return false;
            }

            m_Ctrl.Add(state, ctrl);
            return true;
        }

        public CameraController GetCtrl(CameraState state)
        {
            CameraController cc = null;
            // TryGetValue leaves cc null for an unregistered state, so Current stays null until
            // SwitchCamera selects a registered state.
            m_Ctrl.TryGetValue(state, out cc);
            return cc;
        }

        public Camera GetCamera()
        {
            CameraController cc = GetCtrl(m_eCurrentCamera);
            if (cc != null)
            {
                return cc.GetCamera();
            }
            return null;
        }

        public void OpenRoamCameraBlurEdge(bool isOpen)
        {
            BlurEffect be = GetCtrl(CameraState.Roam).GetCamera().gameObject.GetComponent<BlurEffect>();
            if (be != null)
            {
                be.enabled = isOpen;
            }
        }

        public void SetRoamCameraFOV(float fov, int width,int height)
        {
            var cam = GetCtrl(CameraState.Roam).GetCamera();
            if(cam != null)
            {
                // Computes the vertical angle as 2·atan(tan(fov/2)/aspect). For fov 90 at
                // 1920×1080, tan 45° = 1, and 1 divided by 1.778 gives 0.5625. The atan of that is
                // 29.36°, so fieldOfView becomes about 58.7.
                float fHorizontalFovInRadians = 2.0F * Mathf.Atan (Mathf.Tan (fov * Mathf.Deg2Rad * 0.5f) / ((float)width / (float)height));

                float fVerticalFov = fHorizontalFovInRadians * Mathf.Rad2Deg;
                cam.fieldOfView = fVerticalFov;
                RoamCameraFov = fov;
            }
        }

        public void UpdateRoamCameraFOV(float fov)
        {
            var cam = GetCtrl(CameraState.Roam).GetCamera();
            if(cam != null)
            {
                // Same conversion, but it uses the camera's own aspect instead of a passed width
                // and height.
                float fHorizontalFovInRadians = 2.0F * Mathf.Atan (Mathf.Tan(fov * Mathf.Deg2Rad * 0.5f) / cam.aspect);
                float fVerticalFov = fHorizontalFovInRadians * Mathf.Rad2Deg;
                cam.fieldOfView = fVerticalFov;
                RoamCameraFov = fov;
            }
        }

        /// <summary>
        /// 切换摄像机视角
        /// </summary>
        /// <param name="camState"></param>
        public void SwitchCamera(CameraState camState)
        {
            // If camState has no controller, every camera is disabled and m_eCurrentCamera keeps
            // its old value.
            foreach (var key in m_Ctrl.Keys)
            {
                CameraController cc = null;
                if (key == camState)
                {
                    m_Ctrl.TryGetValue(camState, out cc);
                    cc.CameraEnabled(true);
                    m_eCurrentCamera = camState;
                }
                else
                {
                    m_Ctrl.TryGetValue(key, out cc);
                    cc.CameraEnabled(false);
                }
            }

        }
    }
}
