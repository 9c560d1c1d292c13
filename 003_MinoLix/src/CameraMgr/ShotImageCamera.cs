/*
 * MonoBehaviour that moves its own transform for the environment screenshot camera, with orbit,
 * pan and directional moves like those of the camera controllers. Every step uses the fixed factor
 * m_delTimeReplace instead of Time.deltaTime, so each call moves the same amount at any frame
 * rate.
 */
using MinoLix.Game;
using UnityEngine;

namespace MinoLix.CameraMgr
{
    /// <summary>
    /// 环境截图相机类
    /// </summary>
    public class ShotImageCamera : MonoBehaviour
    {
        private float m_delTimeReplace = 0.01f;
        private const float m_RotateSpeed = 30.0f;

        public void Rotate(Vector3 deltaPos, Vector3 lookAtPos)
        {
            float fDeltaX = Mathf.Abs(deltaPos.x);
            float fDeltaY = Mathf.Abs(deltaPos.y);
            // 鼠标旋转操作控制,a、d键控制左右旋转，鼠标滚轮控制上下旋转
            if (fDeltaX > 0.0f)
            {
                // The orbit angle in degrees is 0.01 × 30 × delta, so a horizontal delta of 10
                // turns 3 degrees about world up. A vertical delta pitches the camera about its
                // current right axis.
                transform.RotateAround(lookAtPos, Vector3.up, m_delTimeReplace * m_RotateSpeed * deltaPos.x);
            }
            if (fDeltaY > 0.0f)
            {
                Matrix4x4 mat = transform.localToWorldMatrix;
                Vector3 vRight = mat.MultiplyVector(Vector3.right);
                transform.RotateAround(lookAtPos, vRight, -m_delTimeReplace * m_RotateSpeed * deltaPos.y);
            }
        }

        public void Move(Vector3 deltaPos, Space space)
        {
            // Translates opposite to the delta, so the view follows the drag.
            transform.Translate(-deltaPos, space);
        }

        public void CameraPositionMove(CameraMoveState moveState,float MoveSpeed = 1f)
        {
            switch (moveState)
            {
                case CameraMoveState.WalkForward:
                    // Each call steps 0.01 × MoveSpeed along the camera's own axis, which is 0.01
                    // units at the default speed of 1.
                    transform.localPosition += transform.forward * m_delTimeReplace * MoveSpeed;
                    break;
                case CameraMoveState.WalkBackward:
                    transform.localPosition += transform.forward * m_delTimeReplace * -1 * MoveSpeed;
                    break;
                case CameraMoveState.WalkRightward:
                    transform.localPosition += transform.right * m_delTimeReplace * MoveSpeed;
                    break;
                case CameraMoveState.WalkLeftward:
                    transform.localPosition += transform.right * m_delTimeReplace * -1 * MoveSpeed;
                    break;
                case CameraMoveState.WalkDownward:
                    transform.localPosition += transform.up * m_delTimeReplace * -1 * MoveSpeed;
                    break;
                case CameraMoveState.WalkUpward:
                    transform.localPosition += transform.up * m_delTimeReplace * MoveSpeed;
                    break;
                default:
                    break;
            }
        }
    }
}
