/*
 * Draws one read-only length label for a segment in meters. Init instantiates the label prefab
 * under a canvas and caches its text and line image. SetVector stores the endpoints and calls
 * Refresh, which writes the formatted length, stretches the line to the segment's screen length,
 * and places and rotates the panel the same way the editable length view does. OnDestory removes
 * the instantiated panel.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Core;
using MinoLix.UIMgr;

using MinoLix.Tool;

using UnityEngine.SceneManagement;
using MinoLix.Network;
using MinoLix.HUD;
using MinoLix.Game;

namespace MinoLix.Draw2D
{
    public class LengthLabel
    {
        private GameObject m_Panel;
        private Text m_Label;
        private Image m_LineImg;
        private RectTransform m_LineRectTransform;

        private DelMeterToScreen m_delMeterToScreen;

        private Vector2 m_vStart = Vector2.zero;
        private Vector2 m_vEnd = Vector2.zero;

        private float m_fDistance = 30.0f;

        /// <summary>
        /// fDis is the screen offset of the panel from the segment midpoint, and it stays fixed for
        /// the label's lifetime.
        /// </summary>
        public LengthLabel(float fDis)
        {
            this.m_fDistance = fDis;
        }

        /// <summary>
        /// Only instantiates when no panel exists yet, so repeated Init calls keep the first panel
        /// and delegate. The prefab needs children named LabelBackImg (with a Text below it) and
        /// LineImg.
        /// </summary>
        public void Init(string resPath, Transform canvas, DelMeterToScreen delMeterToScreen)
        {
            if (null == m_Panel)
            {
                var go = Resources.Load<GameObject>(resPath);
                m_Panel = GameObject.Instantiate(go);

                if (null != m_Panel)
                {
                    this.m_Label = m_Panel.transform.Find("LabelBackImg").GetComponentInChildren<Text>();
                    this.m_LineImg = m_Panel.transform.Find("LineImg").GetComponent<Image>(); ;
                    this.m_LineRectTransform = m_LineImg.GetComponent<RectTransform>();
                    m_Panel.transform.SetParent(canvas);
                    m_Panel.transform.localScale = Vector3.one;

                    m_delMeterToScreen = delMeterToScreen;
                }

            }
        }


        public void SetVector(Vector2 vStart, Vector2 vEnd)
        {
            m_vStart = vStart;
            m_vEnd = vEnd;

            Refresh();
        }

        /// <summary>
        /// 刷新
        /// </summary>
        /// <returns></returns>
        public void Refresh()
        {
            // If Init supplied no delegate, the converter is taken from the LengthLabelView held
            // by UIController. If that one is also missing, nothing is updated.
            if (null == m_delMeterToScreen)
            {
                m_delMeterToScreen = TSingleton<UIController>.Instance().GetView<LengthLabelView>().MeterToScreen;

                if (null == m_delMeterToScreen)
                {
                    return;
                }
            }

            // 长度文字
            float fMeterDis = Vector2.Distance(m_vStart, m_vEnd);
            m_Label.text = (fMeterDis * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS) + DefaultProperty.UNIT; ;//刷新长度

            Vector2 vStart = m_delMeterToScreen(m_vStart);
            Vector2 vEnd = m_delMeterToScreen(m_vEnd);

            // 部分线图片
            float fDistance = Vector2.Distance(vStart, vEnd);
            if (null != m_LineRectTransform)
            {
                m_LineRectTransform.sizeDelta = new Vector2(fDistance, m_LineRectTransform.sizeDelta.y);
            }


            // 部分面板
            var nor = CGMath.VectorNormal(vEnd - vStart);

            var middle = (vStart + vEnd) * 0.5f;         //中点

            // The offset is computed relative to the parent's world position: the midpoint plus
            // m_fDistance along the normal.
            var pos = m_Panel.transform.parent.position;
            this.m_Panel.transform.localPosition = middle - new Vector2(pos.x, pos.y) + nor * this.m_fDistance;

            Vector2 vDelta = (m_vEnd - m_vStart).normalized;
            Vector2 vResult = Vector2.right;


            // Uses the same folding as the editable view, mapping the unsigned angle into -90..90
            // degrees. Identity is restored before Rotate so the angle is absolute.
            float fAngle = Vector2.Angle(vDelta, vResult);


            if (vDelta.y > 0)
            {

                if (vDelta.x > 0)
                {
                    fAngle = -fAngle;
                }
                else
                {
                    fAngle = 180 - fAngle;
                }

            }
            else
            {
                if (vDelta.x < 0)
                {
                    fAngle = -(180 - fAngle);
                }
            }

            this.m_Panel.transform.localRotation = Quaternion.identity;
            this.m_Panel.transform.Rotate(Vector3.forward, fAngle);
        }

        public void OnDestory()
        {
            if (null != this.m_Panel)
            {
                GameObject.Destroy(this.m_Panel);
            }
        }


    }

}
