/*
 * Abstract base wrapping one camera GameObject. The constructor stores the object and registers
 * the instance with the CameraManager singleton under its CameraState, which is how a subclass
 * becomes reachable by SwitchCamera. The enable, position, rotation and SSAO helpers all reach the
 * Camera component through GetCamera or CameraObj. When the object is gone they do nothing or
 * return Vector3.zero. The movement methods are empty hooks that subclasses override.
 */
using UnityEngine;

namespace MinoLix.CameraMgr
{
    public abstract class CameraController
    {
        public CameraController(GameObject obj, CameraState state)
        {
            this.CameraObj = obj;
            // The registration result is ignored. If another controller already holds this state,
            // this one is still built but the manager never returns it.
            Core.TSingleton<CameraManager>.Instance().RegistCameraCtrl(state, this);
        }

        protected GameObject CameraObj { get; set; }

        public void CameraEnabled(bool isEnabled)
        {
            this.CameraObj.SetActive(isEnabled);
            // Both the GameObject and its Camera component are toggled, but IsEnabled reads only
            // activeSelf.
            this.CameraObj.GetComponent<Camera>().enabled = isEnabled;
        }

        public bool IsEnabled()
        {
            return CameraObj.activeSelf;
        }

        public Camera GetCamera()
        {
            // Unity's overloaded bool test is also false for a destroyed object, so a destroyed
            // camera gives null here.
            if (!this.CameraObj)
            {
                return null;
            }
            return this.CameraObj.GetComponent<Camera>();
        }

        public virtual void CameraPositionMove(Vector3 deltaPos, Space space) { }

        public virtual void CameraPositionMove(CameraMoveState moveState) { }

        public virtual void CameraRotate(Vector3 deltaPos, Vector3 lookAtPos) { }

        public virtual void CameraRotation(Vector3 deltaPos) { }

        public virtual void CameraJump() { }

        public virtual void SetPosition(Vector3 vLocation)
        {
            Camera cam = GetCamera();
            if (cam!=null)
            {
                cam.transform.localPosition = vLocation;
            }
        }

        public virtual Vector3 GetPosition()
        {
            Camera cam = GetCamera();
            if(cam != null)
            {
                return cam.transform.localPosition;
            }

            // Zero is also a real local position, so a caller cannot tell a missing camera from
            // one sitting at its parent's origin.
            return Vector3.zero;
        }

        public virtual void SetEulerRotation(Vector3 vEulerAngles)
        {
            Camera cam = GetCamera();
            if(cam != null)
            {
                vEulerAngles.z = 0;             // 默认设置相机绕z轴转动角度为0
                cam.transform.localEulerAngles = vEulerAngles;
            }
        }

        public virtual Vector3 GetEulerRotation()
        {
            Camera cam = GetCamera();
            if(cam != null)
            {
                return cam.transform.localEulerAngles;
            }

            return Vector3.zero;
        }

        public virtual void ActiveSSAOEffect(bool bActive)
        {
            UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion ssao = (CameraObj == null) ? null : CameraObj.GetComponent<UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion>();

            if (ssao != null)
            {
                ssao.enabled = bActive;
            }
        }
    }
}
