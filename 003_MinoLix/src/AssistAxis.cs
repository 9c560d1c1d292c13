/*
 * Drives an edit gizmo for one MovableObject, either a ring that turns it about the vertical axis
 * or an arrow that raises and lowers it. InitAxis stores the object and mode, and UpdateAxis sizes
 * the ring around the object's footprint or puts the arrow above it, facing away from the camera.
 * Unity's mouse callbacks run each drag. OnMouseDown picks the handle by raycast and begins an
 * action on the 3D action manager. OnMouseDrag applies the change each frame, with height kept
 * inside the floor. OnMouseUp resets state and raises a flag that IsAssistAxisReleased hands out
 * once.
 */
using MinoLix.Core;
using MinoLix.UIMgr;
using UnityEngine;
using MinoLix.Edit3D;
using MinoLix.CameraMgr;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.HSAction;
using UnityEngine.UI;

namespace MinoLix
{
    public class AssistAxis : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_AxisArrow;
        [SerializeField]
        private GameObject m_AxisCircle;

		/// <summary>
		/// Set by InitAxis; UpdateAxis does nothing while it is null, and the mouse callbacks
		/// expect it to be set.
		/// </summary>
		private MovableObject m_Obj3D;

        private enum AssistHoverType
        {
            None = 0,
            Rotate = 1,
            Move = 2,
        }

        /// <summary>
        /// Set by OnMouseDown, read by OnMouseDrag through IsRotateEnable and IsMoveEnable, and put
        /// back to None by OnMouseUp.
        /// </summary>
        private AssistHoverType m_eHoverAxis = AssistHoverType.None;

        // 鼠标拖拽释放
        private bool m_bReleaseDrag = false;

        /// <summary>
        /// Vector from the ring centre to where the press met the ring's horizontal plane; each
        /// drag frame measures its rotation from this vector.
        /// </summary>
        private Vector3 m_rotStartPoint = Vector3.zero;

        private Transform m_DescribePanel;                      // 一组旋转提示
        private Text m_DescribeText;
        /// <summary>
        /// Static, so every AssistAxis shares one text object, created on the first press by
        /// Load3DText.
        /// </summary>
        private static GameObject m_RotText3D;
        /// <summary>
        /// Snapped angle in degrees, shown in the text and passed to the ring shader; zeroed on
        /// press and on release.
        /// </summary>
        private float m_cirRotote = 0.0f;
        private MeshRenderer m_circleMeshRenderer;
        /// <summary>
        /// True for ring mode and false for arrow mode. It decides which branch UpdateAxis,
        /// OnMouseDrag and OnMouseUp take.
        /// </summary>
        private bool m_bCircle = false;
        private Plane m_cirPlane;

        private const float m_DefaultArrowUpDistance = 0.5f;  // 默认箭头与模型的距离
        private const float m_fBlankLeaving = 0.05f;                   // 圆环的边距

        // 获取轴线状态
        public bool IsAssistAxisReleased()
        {
            // Reading clears the flag, so each release is reported to only one caller.
            bool state = m_bReleaseDrag;
            m_bReleaseDrag = false;
            return state;
        }

        public void InitAxis(MovableObject ownerObj, bool isCircle)
        {
            m_bCircle = isCircle;
            m_Obj3D = ownerObj;
            // The ring renderer is needed by RefreshRotText, OnMouseUp and OnHide, so InitAxis
            // must run before any mouse event.
            m_circleMeshRenderer = m_AxisCircle.GetComponent<MeshRenderer>();
            UpdateAxis();
        }

        public void UpdateAxis()
        {
            if (m_Obj3D != null)
            {
                Vector3 objExtents = m_Obj3D.GetSpawnInfo().GetSize();
                Vector3 scaleValue = m_Obj3D.GetScale();
                if (m_bCircle)
                {
                    // 圆锥计算
                    float width = objExtents.x * scaleValue.x * 0.5f;
                    float height = objExtents.z * scaleValue.z * 0.5f;
                    // The ring is scaled to twice the footprint's half-diagonal plus the margin.
                    // For a 2 by 1 footprint at scale 1: width 1, height 0.5, sqrt(1.25) ≈ 1.118,
                    // plus 0.05, times 2 ≈ 2.336.
                    float value = (Mathf.Sqrt(Mathf.Pow(width, 2) + Mathf.Pow(height, 2)) + m_fBlankLeaving) * 2;
                    m_AxisCircle.transform.localScale = new Vector3(value, 1.0f, value);
                }
                else
                {
                    Vector3 position = m_Obj3D.GetPosition();
                    float objHeight = objExtents.y * scaleValue.y;
                    // Example: object y 0, size y 2, scale y 1 gives an arrow at 2 + 0.5 = 2.5.
                    float axisYValue = position.y + objHeight + m_DefaultArrowUpDistance;
                    m_AxisArrow.transform.position = new Vector3(position.x, axisYValue, position.z);
                    Vector3 cameraViewDir = TSingleton<CameraManager>.Instance().GetCamera().transform.forward;
                    // The camera's forward is flattened onto the ground and reversed. When the
                    // camera looks straight down this is zero, so the check below keeps the
                    // arrow's previous rotation.
                    Vector3 lookVector = new Vector3(-cameraViewDir.x, 0, -cameraViewDir.z).normalized;
                    // 设定他的朝向为相机当前视角朝向的反方向
                    if (!CGMath.IsZeroVector(lookVector, 0.0001f))
                    {
                        Quaternion quater = Quaternion.LookRotation(lookVector, Vector3.up);
                        m_AxisArrow.transform.rotation = quater;
                    }
                }
            }
        }

        public bool IsHoverOnRotateCircle(Ray ray)
        {
            // Only the nearest collider is tested, so a handle hidden behind another object is not
            // found. Handles are recognised by their object name.
            if (Physics.Raycast(ray, out RaycastHit hit, 10000f, HitCheck.DefaultCheckedLayers))
            {
                if ("AssistCircle" == hit.transform.name)
                {
                    return true;
                }
            }

            return false;
        }
        public bool IsHoverOnMoveArrow(Ray ray)
        {
            if (Physics.Raycast(ray, out RaycastHit hit, 10000f, HitCheck.DefaultCheckedLayers))
            {
                if ("AssistArrow" == hit.transform.name)
                {
                    return true;
                }
            }

            return false;
        }

        void OnMouseDown()
        {
            Ray ray = TSingleton<CameraManager>.Instance().GetCamera().ScreenPointToRay(Input.mousePosition);
            if (IsHoverOnRotateCircle(ray))
            {
                m_eHoverAxis = AssistHoverType.Rotate;
                // Keeping the object's rotation at press time lets each drag frame apply a fresh
                // delta to it instead of adding deltas on top of each other.
                m_rotStartPoint = GetCircleAndMouseIntersection() - m_AxisCircle.transform.position;
                m_rotateInitQua = m_Obj3D.GetRotation();
            }
            else if (IsHoverOnMoveArrow(ray))
            {
                m_eHoverAxis = AssistHoverType.Move;
            }

            // 旋转提示
            if (null == m_RotText3D)
            {
				// Created once and reused; later presses only look up its panel and text again.
				m_RotText3D = Load3DText();
            }
            m_cirRotote = 0.0f;
            m_DescribePanel = m_RotText3D.transform.Find("Panel");
            m_DescribeText = m_DescribePanel.Find("Text").GetComponent<Text>();
            // The angle text is shown only in ring mode.
            if (m_bCircle)
            {
                RefreshRotText();
                m_RotText3D.SetActive(true);
            }
            else if (m_RotText3D.activeSelf)
            {
                m_RotText3D.SetActive(false);
            }
            // Must come after the handle is chosen. A press on neither handle leaves the type
            // None, so no action begins.
            AddAction();
        }

        private void RefreshRotText()
        {
            Vector3 mousePos = Input.mousePosition;
            // Puts the text 40 pixels right of and 30 pixels below the cursor.
            Vector3 deltaInScreen = new Vector3(40.0f, -30.0f);
            m_DescribePanel.transform.position = mousePos + deltaInScreen;
            string str = "已旋转 " + m_cirRotote.ToString("f0") + " 度";
            m_DescribeText.text = str;
            // Writes the angle to the "_Angle" property of the ring's second material, so the ring
            // renderer needs at least two materials.
            m_circleMeshRenderer.materials[1].SetFloat("_Angle", m_cirRotote);
        }

        void OnMouseUp()
        {
            // Relies on OnMouseDown having created the shared text.
            m_RotText3D.SetActive(false);
            m_cirRotote = 0.0f;
            m_eHoverAxis = AssistHoverType.None;
            m_bReleaseDrag = true;
            if (m_bCircle)
            {
                m_circleMeshRenderer.materials[1].SetFloat("_Angle", 0f);
            }
            else
            {
                // In arrow mode the move action is ended, with the editor view's UpdateUndoRedo
                // passed to End.
                ActionManager.Get(ActionType.AMT_3D).End(TSingleton<UIController>.Instance().GetView<Edit3DView>().UpdateUndoRedo);
            }
        }

        /// <summary>
        /// Rotation from the press vector to the current drag vector. AdjustRotCircle snaps it in
        /// place, and it is then applied as delta * initial rotation.
        /// </summary>
        private Quaternion m_rotateDeltaQua;
        private Quaternion m_rotateInitQua;

        void OnMouseDrag()
        {
            Vector3 delta = Vector3.zero;
            if (IsRotateEnable())
            {
                Vector3 curPoint = GetCircleAndMouseIntersection() - m_AxisCircle.transform.position;
                // Both vectors lie in a horizontal plane, so the rotation turns about the vertical
                // axis.
                m_rotateDeltaQua = Quaternion.FromToRotation(m_rotStartPoint, curPoint);
            }
            else if (IsMoveEnable())
            {
                float fSign = 0;
                float deltaX = UnityEngine.Input.GetAxis("Mouse X");
                float deltaY = UnityEngine.Input.GetAxis("Mouse Y");

                // getY reports whether world up looks mostly horizontal (1) or vertical (2) on
                // screen, and which way it points. The mouse axis along that direction moves the
                // object 0.25 per unit. Example: up points up the screen, so getY returns 2 with
                // fSign +1, and Mouse Y of 2 raises the object 0.5. A result of 0 leaves delta
                // zero.
                int nSelfDir = getY(m_Obj3D.GetTransform(), out fSign, false);
                if (nSelfDir == 1)
                {
                    delta = new Vector3(0, deltaX * 0.25f * fSign, 0);
                }
                else if (nSelfDir == 2)
                {
                    delta = new Vector3(0, deltaY * 0.25f * fSign, 0);
                }
            }

            // Runs in both modes. The height is clamped between the floor's start height and that
            // plus the floor's height, using the owning floor or, failing that, the house's
            // current floor.
            var newPos = m_Obj3D.GetPosition() + delta;
            var floor = m_Obj3D.GetTopOwner() as Floor;
            if (floor == null)
            {
                floor = TSingleton<House>.Instance().GetCurrentFloor();
            }
            var min = floor.GetStartHeight();
            var max = floor.GetStartHeight() + floor.GetHeight();
            newPos.y = Mathf.Clamp(newPos.y, min, max);
            m_Obj3D.SetPosition(newPos);
            if (m_bCircle)
            {
                AdjustRotCircle(m_Obj3D, ref m_rotateDeltaQua, 5);
                m_Obj3D.SetRotation(m_rotateDeltaQua * m_rotateInitQua);
                RefreshRotText();
            }
        }

        // 计算圆盘和鼠标在平面上的交点
        private Vector3 GetCircleAndMouseIntersection()
        {
            Ray ray = TSingleton<CameraManager>.Instance().GetCamera().ScreenPointToRay(Input.mousePosition);
            // The plane is horizontal through the ring centre. If the ray misses it, Vector3.zero
            // is returned.
            m_cirPlane.SetNormalAndPosition(Vector3.up, m_AxisCircle.transform.position);
            float enter;
            Vector3 intersection = Vector3.zero;
            if (m_cirPlane.Raycast(ray, out enter))
            {
                intersection = ray.GetPoint(enter);
            }
            return intersection;
        }

        // 吸附操作
        private void AdjustRotCircle(MovableObject obj, ref Quaternion quaDelta, int range)
        {
            Vector3 eulerAngle = quaDelta.eulerAngles;
            // Only the yaw is snapped, to multiples of 45 degrees within a 5-degree window on
            // either side.
            m_cirRotote = CaculateAdjustValue(eulerAngle.y, 45, 5, 5);
            quaDelta.eulerAngles = new Vector3(eulerAngle.x, m_cirRotote, eulerAngle.z);
        }

        private float CaculateAdjustValue(float angle, int range, float forwoardAdsorb, float backAdsorb)
        {
            // Examples: 47 % 45 = 2 ≤ 5 gives 45; 42 leaves 3 to the next step, which is ≤ 5, so
            // it gives 45; 359 gives 44, 1 away, so it becomes 360; 30 stays 30.
            float value = angle % range;
            if (value <= backAdsorb)
            {
                angle -= value;
            }
            else if (range - value <= forwoardAdsorb)
            {
                angle += range - value;
            }
            return angle;
        }

        public bool IsRotateEnable()
        {
            return m_eHoverAxis == AssistHoverType.Rotate;
        }

        public bool IsMoveEnable()
        {
            return m_eHoverAxis == AssistHoverType.Move;
        }

        /// <summary>
        /// Projects the object's position and position + up to the screen. It returns 0 when they
        /// coincide, 1 when the screen x difference is at least the y difference (ties go to 1),
        /// and 2 otherwise. fSign is +1 when up points right or up on screen.
        /// </summary>
        private int getY(Transform thisTrans, out float fSign, bool isSelf)
        {
            Vector3 thisWorldUp = isSelf ? thisTrans.up : Vector3.up;     // 自身的up或世界坐标系的up
            var cam = TSingleton<CameraManager>.Instance().GetCamera();
            Vector3 startPoint = cam.WorldToScreenPoint(thisTrans.position);
            Vector3 endPoint = cam.WorldToScreenPoint(thisTrans.position + thisWorldUp);
            float deltaX = Mathf.Abs(startPoint.x - endPoint.x);
            float deltaY = Mathf.Abs(startPoint.y - endPoint.y);
            if (CGMath.IsZeroFloat(deltaX, 0.001f) && CGMath.IsZeroFloat(deltaY, 0.001f))
            {
                fSign = 0.0f;
                return 0;
            }
            if (deltaX >= deltaY)
            {
                fSign = -Mathf.Sign(startPoint.x - endPoint.x);
                return 1;
            }
            else
            {
                fSign = -Mathf.Sign(startPoint.y - endPoint.y);
                return 2;
            }
        }

        private void AddAction()
        {
            ActionManager am = ActionManager.Get(ActionType.AMT_3D);
            // An action begins only for Rotate or Move; None falls through the switch.
            switch (m_eHoverAxis)
            {
                case AssistHoverType.Rotate:
                    am.Begin<Spawn3DRotateAction>(m_Obj3D);
                    break;
                case AssistHoverType.Move:
                    am.Begin<Spawn3DMoveAction>(m_Obj3D);
                    break;
            }
        }

        private GameObject Load3DText()
        {
            GameObject desText = GameObject.Instantiate(Resources.Load<GameObject>("Prefab/UI/AssistAxisDescribe"));
            desText.transform.localScale = new Vector3(0.03f, 0.03f, 0.03f);
            desText.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
            // Starts hidden; only a ring-mode press shows it.
            desText.SetActive(false);
            return desText;
        }

        // 关闭的时候重置
        public void OnHide()
        {
            // Only ring mode touched the shader angle and the text, so nothing is reset in arrow
            // mode.
            if (m_RotText3D != null && m_bCircle)
            {
                // 恢复
                m_circleMeshRenderer.materials[1].SetFloat("_Angle", 0.0f);
                m_RotText3D.SetActive(false);
            }
        }
    }
}
