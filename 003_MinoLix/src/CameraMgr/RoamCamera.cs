/*
 * First-person walking camera whose object must be a child of a CharacterController, which carries
 * it through the scene. Rotation adds to stored yaw and pitch values, ignores small deltas and
 * eases the camera toward the result. Movement builds a velocity from the camera's facing while
 * grounded, adds gravity on every call and passes that call's displacement to
 * CharacterController.Move. CameraJump sets a vertical speed and a request flag that the next move
 * call consumes. The position and height helpers convert between floor heights and the
 * controller's capsule.
 */
using MinoLix.Game;
using UnityEngine;

namespace MinoLix.CameraMgr
{
    /// <summary>
    /// 漫游相机
    /// </summary>
    public class RoamCamera : CameraController
    {
        /// <summary>
        /// Accumulated pitch and yaw in degrees. SetEulerRotation resyncs them so rotation
        /// continues from any angle that was set directly.
        /// </summary>
        private float m_camXRot = 0f;
        private float m_camYRot = 0f;

        public CharacterController  Character { get; set; }


        public float m_MoveSpeed = 2f;
        private float m_RotationSpeed = 0.01f;
        public float m_jumpSpeed = 1.2f;
        /// <summary>
        /// Downward acceleration taken off vertical velocity on every move call, for example 20 ×
        /// 0.02 = 0.4 per call at 50 fps.
        /// </summary>
        private float gravity = 20.0f;

        private Vector3 moveDirection = Vector3.zero;
        /// <summary>
        /// Set by CameraJump and cleared by the next CameraPositionMove, whether or not that call
        /// is grounded.
        /// </summary>
        private bool m_jumpRequested = false;


        public RoamCamera(GameObject obj, CameraState state) : base(obj, state)
        {
            // The constructor throws when the parent has no CharacterController, because movement
            // and every height helper use it.
            Character = CameraObj.transform.parent.GetComponent<CharacterController>();
            if (null == Character)
            {
                throw new System.Exception("[RoamCamera] roam camera must be attached with a CharacterController");
            }
        }

        /// <summary>
        /// 视角在当前位置下旋转
        /// </summary>
        /// <param name="deltaPos"></param>
        public override void CameraRotation(Vector3 deltaPos)
        {
            if (CameraObj != null)
            {
                // Dead zones: horizontal deltas of 2 or less and vertical deltas of 3 or less
                // leave the stored angles unchanged.
                if (Mathf.Abs(deltaPos.x) > 2f)
                {
                    m_camYRot += deltaPos.x * (m_RotationSpeed * DefaultProperty.ROMA_ROTATE_SPEED);
                    m_camYRot = CGMath.ClampAngle(m_camYRot, -360, 360);
                }

                if (Mathf.Abs(deltaPos.y) > 3f)
                {
                    // Pitch moves against the vertical input and is limited to -85..85, so the
                    // view cannot flip over the poles.
                    m_camXRot -= deltaPos.y * (m_RotationSpeed * DefaultProperty.ROMA_ROTATE_SPEED);
                    m_camXRot = CGMath.ClampAngle(m_camXRot, -85, 85f);
                }

                Vector3 euler = new Vector3(m_camXRot, m_camYRot, 0);

                // m_RotationSpeed × 50 gives 0.5, so each call covers half the remaining turn
                // toward the target and the camera eases in over several calls.
                CameraObj.transform.localRotation = Quaternion.Lerp(CameraObj.transform.rotation, Quaternion.Euler(euler), m_RotationSpeed * 50);
            }
            else
            {
                Debug.Log("当前像机为空");
            }
        }

        /// <summary>
        /// 像机移动，更改position
        /// </summary>
        /// <param name="moveState"> 移动方向指示 </param>
        public override void CameraPositionMove(CameraMoveState moveState)
        {
            if (CameraObj != null)
            {
                if (Character != null)
                {
                    // Direction is recomputed only on the ground. In the air the previous velocity
                    // is kept apart from gravity, so moves cannot steer mid-jump.
                    if (Character.isGrounded)
                    {
                        switch (moveState)
                        {
                            case CameraMoveState.WalkForward:
                                moveDirection = new Vector3(0, 0, 1);
                                // The local unit axis is turned into world space by the camera's
                                // rotation and then scaled to m_MoveSpeed.
                                moveDirection = CameraObj.transform.TransformDirection(moveDirection);
                                moveDirection *= m_MoveSpeed;
                                break;
                            case CameraMoveState.WalkBackward:
                                moveDirection = new Vector3(0f, 0f, -1f);
                                moveDirection = CameraObj.transform.TransformDirection(moveDirection);
                                moveDirection *= m_MoveSpeed;
                                break;
                            case CameraMoveState.WalkRightward:
                                moveDirection = new Vector3(1f, 0f, 0f);
                                moveDirection = CameraObj.transform.TransformDirection(moveDirection);
                                moveDirection *= m_MoveSpeed;
                                break;
                            case CameraMoveState.WalkLeftward:
                                moveDirection = new Vector3(-1f, 0f, 0f);
                                moveDirection = CameraObj.transform.TransformDirection(moveDirection);
                                moveDirection *= m_MoveSpeed;
                                break;
                            default:
                                break;
                        }
                        // The switch above replaced moveDirection and so lost the y that
                        // CameraJump set; the flag restores the jump speed here.
                        if (m_jumpRequested)
                        {
                            moveDirection.y = m_jumpSpeed;
                        }
                    }
                    m_jumpRequested = false;
                    // Gravity accumulates on y on every call, and Move receives velocity ×
                    // deltaTime as the displacement for this call.
                    moveDirection.y -= gravity * Time.deltaTime;
                    Character.Move(moveDirection * Time.deltaTime);
                }
            }
            else
            {
                Debug.LogWarning("[RoamCamera.CameraPositionMove] Current camera is null.");
            }

        }

        public override void CameraJump()
        {
            moveDirection.y = m_jumpSpeed;
            m_jumpRequested = true;
        }

        public override void SetPosition(Vector3 vLocation)
        {
            // Raises the controller so the bottom of its capsule sits skinWidth above vLocation.
            // Example: height 1.8, center.y 0.9 and skin 0.08 place the transform at vLocation.y +
            // 0.08.
            vLocation.y += Character.height * 0.5f - Character.center.y + Character.skinWidth;
            Character.transform.position = vLocation;
        }

        public void SetCameraHeight(float fHeight)
        {
            // Turns a requested height into the camera's local y by removing half the capsule
            // height and skinWidth; GetCameraHeight adds them back. Example: height 1.8, skin 0.08
            // and fHeight 1.6 give local y 0.62, and reading it back returns 1.6.
            fHeight -= Character.height * 0.5f + Character.skinWidth;
            CameraObj.transform.localPosition = new Vector3(CameraObj.transform.localPosition.x, fHeight, CameraObj.transform.localPosition.z);
        }

        public float GetCameraHeight()
        {
            return CameraObj.transform.localPosition.y + Character.height * 0.5f + Character.skinWidth;
        }

        public override void SetEulerRotation(Vector3 vEulerAngles)
        {
            base.SetEulerRotation(vEulerAngles);
            m_camXRot = vEulerAngles.x;
            m_camYRot = vEulerAngles.y;
        }

        public CharacterController GetCharacterController()
        {
            // Looks the component up on the parent again instead of returning the Character
            // property.
            return CameraObj.transform.parent.GetComponent<CharacterController>();
        }
    }
}
