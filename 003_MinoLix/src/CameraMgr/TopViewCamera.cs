/*
 * Top-view camera that zooms by changing its orthographic size and pans in its own up/right plane.
 * The forward and backward states zoom in and out by fixed steps. Every other state applies the
 * pan distance stored earlier through SetMoveDistance. GetOrthographicCoefficient reports the zoom
 * as a ratio to the size the camera had when the controller was built.
 */
using MinoLix.Game;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MinoLix.CameraMgr
{
    /// <summary>
    /// 顶视图控制
    /// </summary>
    public class TopViewCamera : CameraController
    {
        private float m_fMinSize = 2f;
        private float m_fDeltaSize = 0.5f;
        private Vector2 m_vMotion = Vector2.zero;
        public float m_fInitOrthographicSize = 5f;//初始正交投影大小

        public TopViewCamera(GameObject obj, CameraState state) : base(obj, state) {
            // Replaces the default of 5 with the camera's actual starting size, so obj must carry
            // a Camera component.
            m_fInitOrthographicSize = obj.GetComponent<Camera>().orthographicSize;
        }

        /// <summary>
        /// 顶视角移动控制（改变UI位置）
        /// Part1.仅限鼠标向上（远处）滚动，系数增大，changed时相应减小
        /// Part2.其他所有鼠标情况，主相机移动，UI随相机位移
        /// </summary>
        /// <param name="moveState"></param>
        public override void CameraPositionMove(CameraMoveState moveState)
        {
            if (CameraObj != null)
            {
                switch (moveState)
                {
                    case CameraMoveState.WalkForward:
                        // Zooming in is allowed while the size is above about 2, so the last step
                        // can go below that. Example: 2.0 becomes 1.5, and further zoom-in calls
                        // then do nothing.
                        if (this.GetCamera().orthographicSize > m_fMinSize - 0.001f)
                        {
                            this.GetCamera().orthographicSize -= m_fDeltaSize;
                            break;
                        }
                        break;
                    case CameraMoveState.WalkBackward:
                        // This method sets no upper limit when zooming out.
                        this.GetCamera().orthographicSize += m_fDeltaSize;
                        break;
                    default:
                        // Any other state pans the local position by the last SetMoveDistance
                        // value along the camera's up and right axes.
                        Vector3 pos = CameraObj.transform.localPosition;
                        pos = pos + CameraObj.transform.up * m_vMotion.y;
                        pos = pos + CameraObj.transform.right * m_vMotion.x;
                        CameraObj.transform.localPosition = pos;
                        break;
                }

            }
            else
            {
                Debug.Log("当前像机为空");
            }
        }

        public void SetMoveDistance(Vector2 vDist)
        {
            m_vMotion = vDist;
        }
        public float GetOrthographicCoefficient()
        {
            // Example: an initial size of 5 and a current size of 10 give a ratio of 2.
            return this.GetCamera().orthographicSize / m_fInitOrthographicSize;
        }
    }
}
