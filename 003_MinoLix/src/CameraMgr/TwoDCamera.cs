/*
 * Moves a 2D-mode camera along its own forward and right axes, stepping m_MoveSpeed units per
 * second scaled by Time.deltaTime. Up, down and any other state are ignored. ResteMoveSpeed sets
 * the speed back to 0.5.
 */
using MinoLix.Game;
using UnityEngine;

namespace MinoLix.CameraMgr
{
    /// <summary>
    /// 二维模式控制器
    /// </summary>
    public class TwoDCamera : CameraController
    {
        /// <summary>
        /// At 60 fps one move call steps about 0.5 / 60 ≈ 0.008 units.
        /// </summary>
        private float m_MoveSpeed = 0.5f;

        public TwoDCamera(GameObject obj, CameraState state) : base(obj, state) { }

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
                    // WalkUpward, WalkDownward and any unlisted state leave the camera where it
                    // is.
                    default:
                        break;
                }
            }
            else
            {
                Debug.Log("当前像机为空");
            }
        }

        /// <summary>
        /// 重置速度，为了进入编辑模式前，将速度手动调慢一倍，
        /// 进入后再进行恢复
        /// </summary>
        public void ResteMoveSpeed()
        {
            m_MoveSpeed = 0.5f;
        }
    }
}
