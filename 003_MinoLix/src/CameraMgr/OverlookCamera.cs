/*
 * Bird's-eye controller that orbits, turns in place and moves the camera object held by its base
 * CameraController. Orbiting pivots around a given point: yaw turns about world up and pitch about
 * the camera's current right axis. Turning in place edits the Euler angles exposed by the base
 * class. Drag panning translates against the pointer delta, while directional moves step along the
 * camera's own axes by a frame-time-scaled distance.
 */
using UnityEngine;
using MinoLix.Game;

namespace MinoLix.CameraMgr
{
    /// <summary>
    /// 鸟瞰视角控制器
    /// </summary>
    public class OverlookCamera : CameraController
    {
        private bool m_bLockVertical = false;
        public bool IsLockVertical
        {
            get { return m_bLockVertical; }
            set { m_bLockVertical = value; }
        }

        public OverlookCamera(GameObject obj, CameraState state) : base(obj, state) { }

        /// <summary>
        /// World units per second for directional moves; each call multiplies it by Time.deltaTime.
        /// </summary>
        private float m_MoveSpeed = 20f;
        private float m_fRotateSpeed = 0.01f;

        /// <summary>
        /// 鸟瞰视角围绕一点旋转
        /// </summary>
        /// <param name="deltaPos">旋转偏移量</param>
        /// <param name="lookAtPos">旋转注视点位置</param>
        public override void CameraRotate(Vector3 deltaPos, Vector3 lookAtPos)
        {
            if (CameraObj != null)
            {
                // Each axis is applied only when its delta is non-zero, so a purely horizontal
                // drag causes no pitch.
                float fDeltaX = Mathf.Abs(deltaPos.x);
                float fDeltaY = Mathf.Abs(deltaPos.y);
                // 鼠标旋转操作控制,a、d键控制左右旋转，鼠标滚轮控制上下旋转
                if (fDeltaX > 0.0f)
                {
                    // Horizontal delta orbits about world up by 0.01 × OVERLOOK_ROTATE_SPEED ×
                    // deltaPos.x degrees. With x = 10, the angle is 0.1 times that speed constant.
                    CameraObj.transform.RotateAround(lookAtPos, Vector3.up, m_fRotateSpeed * DefaultProperty.OVERLOOK_ROTATE_SPEED * deltaPos.x);
                }

                if (fDeltaY > 0.0f)
                {
                    // The right axis is read after the yaw step above, so the pitch follows the
                    // camera's new heading. The angle is negated relative to deltaPos.y.
                    Matrix4x4 mat = CameraObj.transform.localToWorldMatrix;
                    Vector3 vRight = mat.MultiplyVector(Vector3.right);
                    CameraObj.transform.RotateAround(lookAtPos, vRight, -m_fRotateSpeed * DefaultProperty.OVERLOOK_ROTATE_SPEED * deltaPos.y);
                }
            }
            else
            {
                Debug.Log("当前像机为空");
            }

        }

        /// <summary>
        /// 俯视视角在当前位置下旋转
        /// </summary>
        /// <param name="deltaPos"></param>
        public override void CameraRotation(Vector3 deltaPos)
        {
            // Raw deltas are scaled by 0.1 before use, so a 50-unit horizontal drag adds 5 degrees
            // of yaw. Vertical input lowers pitch (x), horizontal input raises yaw (y), and both
            // inputs and results pass through CGMath.ClampAngle.
            Vector3 euler = GetEulerRotation();

            // 学习IEngine，调整旋转速度和偏移量吻合度
            deltaPos = deltaPos * 0.1f;

            deltaPos.x = CGMath.ClampAngle(deltaPos.x, -360f, 360f);
            deltaPos.y = CGMath.ClampAngle(deltaPos.y, -90f, 90f);

            euler.x -= deltaPos.y;
            euler.y += deltaPos.x;

            euler.x = CGMath.ClampAngle(euler.x, -360, 360f);
            euler.y = CGMath.ClampAngle(euler.y, -360, 360f);

            SetEulerRotation(euler);
        }

        /// <summary>
        /// 像机视角移动
        /// </summary>
        public override void CameraPositionMove(Vector3 deltaPos, Space space)
        {
            // Translates opposite to the delta, so the view follows the drag. The space argument
            // chooses between world and local axes.
            if (CameraObj != null)
            {
                // 学习IEngine，调整熟读和偏移量吻合度
                CameraObj.transform.Translate(-deltaPos, space);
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
                switch (moveState)
                {
                    case CameraMoveState.WalkForward:
                        // Adds m_MoveSpeed × deltaTime along the camera's facing, about 0.33 units
                        // per call at 60 fps. The other cases use the same step along the right
                        // and up axes or their negatives.
                        CameraObj.transform.localPosition = CameraObj.transform.localPosition + CameraObj.transform.forward * m_MoveSpeed * Time.deltaTime;
                        break;
                    case CameraMoveState.WalkBackward:
                        CameraObj.transform.localPosition = CameraObj.transform.localPosition + CameraObj.transform.forward * m_MoveSpeed * Time.deltaTime * -1;
                        break;
                    case CameraMoveState.WalkRightward:
                        CameraObj.transform.localPosition = CameraObj.transform.localPosition + CameraObj.transform.right * m_MoveSpeed * Time.deltaTime;
                        break;
                    case CameraMoveState.WalkLeftward:
                        CameraObj.transform.localPosition = CameraObj.transform.localPosition + CameraObj.transform.right * m_MoveSpeed * Time.deltaTime * -1;
                        break;
                    case CameraMoveState.WalkDownward:
                        CameraObj.transform.localPosition = CameraObj.transform.localPosition + CameraObj.transform.up * m_MoveSpeed * Time.deltaTime * -1;
                        break;
                    case CameraMoveState.WalkUpward:
                        CameraObj.transform.localPosition = CameraObj.transform.localPosition + CameraObj.transform.up * m_MoveSpeed * Time.deltaTime;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                Debug.Log("当前像机为空");
            }
        }
    }
}
