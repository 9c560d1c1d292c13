/*
 * Holds the scene references to the camera rigs, the sun and the auxiliary cameras, and wraps four
 * rig objects in controller instances once the singleton initializes. The serialized GameObject
 * fields must be assigned before PostInit runs, because each controller is built from one of them.
 * Other code then reaches the cameras through this single instance.
 */
using UnityEngine;
using MinoLix.CameraMgr;
using MinoLix.Network;
using MinoLix.Core;

namespace MinoLix.Game
{
    /// <summary>
    /// 此类必须确保在最先执行
    /// </summary>
    [ScriptOrder( -50 )]
    public class GlobalObjectHelper : TSingletonComponent<GlobalObjectHelper>
    {
        #region Camera
        [SerializeField]
        public GameObject m_TopViewCamera = null;

        [SerializeField]
        public GameObject m_OverlookCamera = null;

        [SerializeField]
        public GameObject m_RoamCamera = null;

        [SerializeField]
        public GameObject m_2DCamera = null;

        [SerializeField]
        public GameObject m_Sun = null;

        /// <summary>
        /// These controller fields stay null until PostInit has run, so reading them any earlier
        /// gives null.
        /// </summary>
        public TopViewCamera m_TopViewCamerCtrl;
        public OverlookCamera m_OverlookCameraCtrl;
        public RoamCamera m_RoamCameraCtrl;
        public TwoDCamera m_TwoDCameraCtrl;

        [SerializeField]
        private Camera m_MapCamera;
        public Camera MapCamera { get { return m_MapCamera; } }

        [SerializeField]
        public Camera m_HouseTopCamera;
        public Camera HouseTopCamera { get { return m_HouseTopCamera; } }

        [SerializeField]
        private Camera m_screenTexCamera;
        public Camera ScreenTexCamera { get { return m_screenTexCamera; } }

        [SerializeField]
        private Camera m_visualShotCamera;
        public Camera VisualShotCamera { get { return m_visualShotCamera; } }
        #endregion Camera

        #region Override Method
        /// <summary>
        /// Pairs each rig GameObject with its CameraState so that every controller knows which mode
        /// it serves. A rig reference left unassigned is handed to its controller as null.
        /// </summary>
        protected override void PostInit()
        {
            m_TopViewCamerCtrl = new TopViewCamera( m_TopViewCamera, CameraState.TOPVIEW_CAMERA );
            m_OverlookCameraCtrl = new OverlookCamera( m_OverlookCamera, CameraState.OVERLOOK_CAMERA );
            m_RoamCameraCtrl = new RoamCamera( m_RoamCamera, CameraState.ROAM_CAMERA );
            m_TwoDCameraCtrl = new TwoDCamera( m_2DCamera, CameraState.TWO_D_CAMERA );
        }
        #endregion Override Method
    }
}
