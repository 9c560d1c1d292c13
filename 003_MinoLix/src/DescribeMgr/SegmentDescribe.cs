/*
 * Draws a dimension for a 2D segment: a line offset from the segment with tick marks, plus a UI
 * panel that shows the segment length or an input field to edit it. Reset computes the offset end
 * points and the ColorSegment2D list that callers fetch through GetColorSegment2D. OnShow places
 * the panel at the midpoint of the offset line in screen space. BeginEdit and EndEdit swap the
 * text for the input field, and m_bInEdit routes later text updates to whichever one is active.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using MinoLix.OM;
using MinoLix.Core;
using MinoLix.UIMgr;
using MinoLix.Draw2D;
using MinoLix.Game;

namespace MinoLix.DescribeMgr
{
    public class SegmentDescribe
    {
        protected string strResourcesPath = "Prefab/UI/";
        protected GameObject m_goObj;
        protected GameObject m_Panel;
        protected Text m_Text;
        protected InputField m_InputField;
        protected Vector2 m_vStart = Vector2.zero;
        protected Vector2 m_vEnd = Vector2.zero;
        protected float m_fDis = 0.3f;
        protected float m_fSide = 0.07f;
        protected float m_fSin = Mathf.Sin(Mathf.PI / 4.0f);
        protected float m_fCos = Mathf.Cos(Mathf.PI / 4.0f);
        protected float m_fExtDis = 0.0f;
        protected const float m_fRotAngle = 45.0f;
        protected Segment m_segment;
        protected List<ColorSegment2D> colorSegs = new List<ColorSegment2D>();
        protected DelMeterToScreen m_dlgFunc;
        protected bool m_bInEdit = false;

        private Color m_NormalColor = Color.cyan;
        private bool m_bShowSide = true;

        /// <summary>
        /// The UI is built only when a segment is given. It is laid out through OnRefresh and then
        /// left hidden until OnShow. OnDestroy checks m_goObj because a null segment leaves it
        /// unset.
        /// </summary>
        public SegmentDescribe(LogicObject obj, Segment seg, Color col, float distance = 0.3f, DelMeterToScreen fucMeterToSceen = null)
        {
            m_segment = seg;
            m_dlgFunc = fucMeterToSceen;
            m_fDis = distance;
            m_NormalColor = col;

            if (null != m_segment)
            {
                m_goObj = GameObject.Instantiate(Resources.Load(strResourcesPath + "SegmentDescribe", typeof(GameObject))) as GameObject;
                Transform panelTrans = m_goObj.gameObject.transform.Find("Panel");
                m_Panel = panelTrans.gameObject;
                m_Text = m_Panel.GetComponentInChildren<Text>();
                m_InputField = m_Panel.GetComponentInChildren<InputField>();
                OnRefresh();
                m_goObj.gameObject.SetActive(true);
                OnHide();
            }
        }
        public void OnShow(bool bShow)
        {
            if (bShow)
                OnShow();
            else
                OnHide();
        }
        public Segment GetSegment()
        {
            return m_segment;
        }
        public List<ColorSegment2D> GetColorSegment2D()
        {
            return colorSegs;
        }

        /// <summary>
        /// Without a delegate, this falls back to the 2D view: it flips Y, scales by pixels per
        /// metre and adds the pixel origin. For example, (2, 1) at 50 px/m with origin (100, 400)
        /// gives (100, -50) + (100, 400) = (200, 350).
        /// </summary>
        protected Vector2 MeterToScreen(Vector2 ptInOpLayer)
        {
            if (m_dlgFunc != null)
                return m_dlgFunc.Invoke(ptInOpLayer);

            Draw2DModel pController = TSingleton<UIController>.Instance().GetView<Draw2DView>().GetModel().Cast<Draw2DModel>();
            ptInOpLayer.y = -ptInOpLayer.y;

            ptInOpLayer *= pController.GetPixelPerMeter();

            return ptInOpLayer + pController.GetPixelOrigin();
        }
        public void SetExtDis(float fDis)
        {
            m_fExtDis = fDis;
            OnRefresh();
        }
        /// <summary>
        /// Moves both end points along the negated normal by m_fDis + m_fExtDis. For example, with
        /// normal (0,-1) and distance 0.3, the segment (0,0)-(4,0) becomes (0,0.3)-(4,0.3). vOutRot
        /// is that direction rotated 45° counter-clockwise, and it is used for the slanted end
        /// ticks.
        /// </summary>
        public virtual void Reset(Vector2 vStart, Vector2 vEnd)
        {
            Vector2 vNor = m_segment.GetNormal() * -1;
            Vector2 vOut = vNor * (m_fDis + m_fExtDis);

            Vector2 vOutRot = new Vector2(vNor.x * m_fCos - vNor.y * m_fSin, vNor.x * m_fSin + vNor.y * m_fCos);

            m_vStart = vStart + vOut;
            m_vEnd = vEnd + vOut;

            string szTxt = (Vector2.Distance(vStart, vEnd) * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
            if (!m_bInEdit)
                m_Text.text = szTxt;
            else
                m_InputField.text = szTxt;

            // The end ticks run along the offset direction, m_fSide to each side of each end
            // point.
            vOut = vNor * m_fSide;

            colorSegs.Clear();
            colorSegs.Add(new ColorSegment2D(new Segment2D(m_vStart, m_vEnd), m_NormalColor));
            colorSegs.Add(new ColorSegment2D(new Segment2D(m_vStart + vOut, m_vStart - vOut), m_NormalColor));
            colorSegs.Add(new ColorSegment2D(new Segment2D(m_vEnd + vOut, m_vEnd - vOut), m_NormalColor));
            if (m_bShowSide)
            {
                vOut = vOutRot * m_fSide;
                colorSegs.Add(new ColorSegment2D(new Segment2D(m_vStart + vOut, m_vStart - vOut), m_NormalColor));
                colorSegs.Add(new ColorSegment2D(new Segment2D(m_vEnd + vOut, m_vEnd - vOut), m_NormalColor));
            }
        }
        /// <summary>
        /// Vector2.Angle is unsigned (0 to 180), so the quadrant sets the sign. For example, (1,1)
        /// gives -45, (-1,1) gives 45, (-1,-1) gives -45 and (1,-1) gives 45. The rotation is reset
        /// to identity first so that angles do not add up across calls.
        /// </summary>
        protected void RotatePanel(Vector2 vDir)
        {
            float angle = Vector2.Angle(vDir, Vector2.right);
            if (vDir.y > 0)
            {
                if (vDir.x >= 0)
                    angle = -angle;
                else
                    angle = 180 - angle;
            }
            else
            {
                if (vDir.x < 0)
                    angle = -(180 - angle);
            }

            m_Panel.transform.localRotation = Quaternion.identity;
            m_Panel.transform.Rotate(Vector3.forward, angle);
        }

        /// <summary>
        /// The starting text is measured from the offset end points, which have the same length as
        /// the segment. The end-edit handler is attached here, and EndEdit clears it again by
        /// passing null.
        /// </summary>
        public void BeginEdit(UIEventListener.InputOnEndEdit delOnEndEdit)
        {
            m_Panel.GetComponent<Image>().color = Color.gray;
            m_Text.gameObject.SetActive(false);

            string szTxt = (Vector2.Distance(m_vStart, m_vEnd) * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
            m_InputField.gameObject.SetActive(true);
            m_InputField.text = szTxt;
            m_bInEdit = true;

            UIEventListener.AddInputOnEndEdit(m_InputField.gameObject, delOnEndEdit);
        }
        public void EndEdit()
        {
            m_Panel.GetComponent<Image>().color = Color.white;
            UIEventListener.AddInputOnEndEdit(m_InputField.gameObject, null);
            m_Text.gameObject.SetActive(true);
            m_InputField.gameObject.SetActive(false);
            m_bInEdit = false;
        }

        public virtual void OnDestroy()
        {
            if(null != m_goObj)
                GameObject.DestroyImmediate(m_goObj);
        }
        public virtual void OnRefresh()
        {
            Reset(m_segment.GetStart().GetVector(), m_segment.GetEnd().GetVector());
        }
        /// <summary>
        /// localPosition is relative to the root object, so the root's world X and Y are subtracted
        /// from the screen point.
        /// </summary>
        public virtual void OnShow()
        {
            Vector2 vPos = (m_vStart + m_vEnd) / 2;
            // 显示到合适的位置
            m_Panel.transform.localPosition = MeterToScreen(vPos) - new Vector2(m_goObj.transform.position.x, m_goObj.transform.position.y);
            m_Panel.SetActive(true);
            if (m_bInEdit)
                m_InputField.gameObject.SetActive(true);
        }
        public virtual void OnHide()
        {
            m_Panel.SetActive(false);
            m_InputField.gameObject.SetActive(false);
        }
        public virtual void OnRefreshText()
        {
            string szTxt = (Vector2.Distance(m_vStart, m_vEnd) * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
            if (!m_bInEdit)
                m_Text.text = szTxt;
            else
                m_InputField.text = szTxt;
        }
        /// <summary>
        /// Only the next Reset or OnRefresh drops the slanted ticks. Segments that were already
        /// built stay as they are.
        /// </summary>
        public void HideSide()
        {
            m_bShowSide = false;
        }
    }
}
