/*
 * Keeps one on-screen assist axis for whichever movable object is bound to it. Init must run
 * first: it instantiates the axis prefab hidden and picks up its circle and arrow AssistAxis
 * children. ShowAssistAxis binds an object, aligns the axis root to that object's rotation and
 * position, and shows the axis. While an object is bound, Tick makes the axis follow it on each
 * call, and HideAssisAxis hides the axis and unbinds the object.
 */
using MinoLix;
using MinoLix.Core;
using UnityEngine;

namespace MinoLix.Game
{
    public class MoveObjAxisManager : TSingleton<MoveObjAxisManager>
    {
        private GameObject m_goAxis = null;
        private Transform m_AxisTrans = null;
        private MovableObject m_curObj = null;
        private AssistAxis m_circleAxis = null;
        private AssistAxis m_arrowAxis = null;

        /// <summary>
        /// A null argument never matches, and nothing counts as bound after HideAssisAxis clears
        /// the object.
        /// </summary>
        public bool HasBind(MovableObject obj)
        {
            if (m_curObj != null && m_curObj == obj)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false only when instantiation yields null; the axis starts hidden, so nothing
        /// shows until an object is bound.
        /// </summary>
        public bool Init()
        {
            m_goAxis = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefab/Models/AssistAxis"));
            if (m_goAxis == null)
            {
                return false;
            }
            m_AxisTrans = m_goAxis.transform;
            m_goAxis.SetActive(false);
            // 初始化轴的组件
            Transform trans1 = m_goAxis.transform.Find("AssistCircle");
            Transform trans2 = m_goAxis.transform.Find("AssistArrow");

            m_circleAxis = trans1.GetComponent<AssistAxis>();
            m_arrowAxis = trans2.GetComponent<AssistAxis>();
            return true;
        }

        /// <summary>
        /// True when either the circle part or the arrow part reports its drag released.
        /// </summary>
        public bool IsReleaseDragAssistAxis()
        {
            return m_circleAxis.IsAssistAxisReleased() || m_arrowAxis.IsAssistAxisReleased();
        }

        public void ShowAssistAxis(MovableObject obj)
        {
            m_curObj = obj;
            SetAxisActive(true);
        }

        /// <summary>
        /// The root rotation is set only here, when showing; after that, Tick turns only the circle
        /// part.
        /// </summary>
        private void SetAxisActive(bool bActive)
        {
            if (bActive)
            {
                m_AxisTrans.rotation = m_curObj.GetRotation();
                m_AxisTrans.position = m_curObj.GetPosition();
                m_circleAxis.InitAxis(m_curObj, true);
                m_arrowAxis.InitAxis(m_curObj, false);
            }

            m_goAxis.SetActive(bActive);
        }

        private void UpdateAssisAxisPos()
        {
            m_AxisTrans.position = m_curObj.GetPosition();
        }
        private void UpdateAssisAxisScale()
        {
            m_circleAxis.UpdateAxis();
            m_arrowAxis.UpdateAxis();
        }
        private void UpdateAssisAxisRotation()
        {
            m_circleAxis.transform.rotation = m_curObj.GetRotation();
        }

        public void HideAssisAxis()
        {
            SetAxisActive(false);
            m_circleAxis.OnHide();
            m_curObj = null;
        }

        /// <summary>
        /// Does nothing while no object is bound, so it can be called every frame.
        /// </summary>
        public void Tick()
        {
            if (m_curObj != null)
            {
                UpdateAssisAxisRotation();
                UpdateAssisAxisScale();
                UpdateAssisAxisPos();
            }
        }
    }
}
