/*
 * Shows an editable length readout for one segment whose endpoints are in meters. Refresh converts
 * the endpoints to screen space through the delegate given to Init, stretches the line image to
 * the segment's screen length, and places and rotates the panel beside the midpoint. The UI layer
 * feeds key events in through OnKeyDown and OnKeyUp: a key other than Enter clears the buffer and
 * starts edit mode, key ups build m_strValue, and Enter validates the number and passes the length
 * in meters to the DelSetLength delegate. Without that delegate the view never enters edit mode.
 */
using System;
using System.Collections.Generic;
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
    public class LengthInputView : ViewPresenter
    {
        // -- SerializeField 

        [SerializeField]
        protected GameObject m_Panel;
        [SerializeField]
        protected InputField m_InputField;

        [SerializeField]
        protected Image m_LineImg;


        protected string m_strValue = string.Empty;

        protected Vector2 m_vStart = Vector2.zero;
        protected Vector2 m_vEnd = Vector2.zero;
        protected float m_fMaxLimit = 20;
        /// <summary>
        /// Accepted input range in meters. The converted value must be strictly above m_fMinLimit
        /// and at most m_fMaxLimit.
        /// </summary>
        protected float m_fMinLimit = 0.12f;//单位：m

        float m_fDistance = 30.0f;

        protected DelMeterToScreen m_delMeterToScreen;

        protected DelSetLength m_delSetLength;

        protected bool m_bEdit = false;



        protected override void OnShow()
        {
            base.OnShow();

            Refresh();

        }

        public void Init(DelMeterToScreen delMeterToScreen, DelSetLength delSetLength)
        {
            m_delMeterToScreen = delMeterToScreen;

            m_delSetLength = delSetLength;
        }


        /// <summary>
        /// Stores the meter endpoints and redraws at once. fDis falls back to 30 when omitted, so a
        /// caller that wants another offset has to pass it on every call.
        /// </summary>
        public void SetVector(Vector2 vStart, Vector2 vEnd, float fDis = 30.0f)
        {
            m_vStart = vStart;
            m_vEnd = vEnd;
            m_fDistance = fDis;

            Refresh();
        }

        /// <summary>
        /// 刷新长度
        /// </summary>
        /// <returns></returns>
        public void Refresh()
        {
            if (null == m_delMeterToScreen)
            {
                return;
            }

            // Outside edit mode the text is rebuilt from the meter distance scaled by UNIT_RATIO.
            // This also leaves m_strValue holding the formatted number without its unit, and that
            // is what Enter parses if nothing was typed.
            if (!m_bEdit)
            {
                float fLen = Vector2.Distance(m_vStart, m_vEnd);
                m_strValue = (fLen * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);//刷新长度

                m_InputField.text = m_strValue + DefaultProperty.UNIT;
            }

            Vector2 vStart = m_delMeterToScreen(m_vStart);
            Vector2 vEnd = m_delMeterToScreen(m_vEnd);

            // 部分线图片
            float fDistance = Vector2.Distance(vStart, vEnd);

            RectTransform rt = m_LineImg.GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(fDistance, rt.sizeDelta.y);

            // 部分面板
            var nor = CGMath.VectorNormal(vEnd - vStart);

            var middle = (vStart + vEnd) * 0.5f;         //中点

            // The position is relative to this view's world position: the midpoint, pushed
            // m_fDistance along the CGMath.VectorNormal of the screen segment.
            this.m_Panel.transform.localPosition = middle - new Vector2(this.transform.position.x, this.transform.position.y) + nor * this.m_fDistance;

            // The angle comes from the meter-space direction. Vector2.Angle is unsigned (0..180),
            // and the branches fold it into -90..90. For example, (1,1) gives 45 then -45, (-1,1)
            // gives 135 then 45, (-1,-1) gives 135 then -45, and (1,-1) keeps 45.
            Vector2 vDelta = (m_vEnd - m_vStart).normalized;
            Vector2 vResult = Vector2.right;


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

            // Resetting to identity first makes Rotate apply an absolute angle instead of adding
            // to the previous rotation.
            this.m_Panel.transform.localRotation = Quaternion.identity;
            this.m_Panel.transform.Rotate(Vector3.forward, fAngle);

        }

        /// <summary>
        /// Parses m_strValue in display units and divides it by UNIT_RATIO to get meters. An
        /// out-of-range number logs a message and returns false, and unparsable text such as an
        /// empty buffer returns false without a message. With these limits, 0.12 m is rejected and
        /// 20 m is accepted.
        /// </summary>
        protected bool IsStrValueAvailable(out float length)
        {


            if (float.TryParse(m_strValue, out length))
            {
                if (length / DefaultProperty.UNIT_RATIO > m_fMinLimit && length / DefaultProperty.UNIT_RATIO <= m_fMaxLimit)
                {
                    length /= DefaultProperty.UNIT_RATIO;
                    return true;
                }
                else
                {
                    var msgstr = string.Format("输入超出限制");
                    UIHelper.Instance().LogMessage(msgstr, MessageColor.Black);

                }

            }

            return false;
        }

        /// <summary>
        /// Clearing the buffer makes the first typed digit replace the shown length. Blue text
        /// marks edit mode.
        /// </summary>
        protected void StartEdit()
        {
            m_strValue = string.Empty;

            m_InputField.textComponent.color = Color.blue;

            m_bEdit = true;
        }

        public void EndEdit()
        {
            m_InputField.textComponent.color = Color.black;

            m_bEdit = false;
        }

        protected override void OnHide()
        {
            base.OnHide();

            EndEdit();
        }
        /// <summary>
        /// Any key except Enter starts editing once, if a length setter was supplied; the key's
        /// character is handled later in OnKeyUp. The key is always reported as consumed.
        /// </summary>
        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {


            if (KeyCode.Return != key && KeyCode.KeypadEnter != key)//回车
            {
                if (null != this.m_delSetLength && !m_bEdit)
                {
                    StartEdit();
                }
            }

            return true;
        }

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            // A valid value goes to the setter in meters. Edit mode then ends, and Refresh
            // rewrites the text from the current endpoints, so rejected input disappears from the
            // field.
            if (KeyCode.Return == key || KeyCode.KeypadEnter == key)//回车
            {
                float fLength = 0;
                if (IsStrValueAvailable(out fLength))
                {
                    if (null != this.m_delSetLength)
                    {
                        m_delSetLength(fLength);
                    }
                }
                EndEdit();

                Refresh();

                return true;
            }
            else
            {
                if (null != this.m_delSetLength &&  SetStrValueByKey(key))
                {
                    if (!string.IsNullOrEmpty(m_strValue))
                    {
                        m_InputField.text = m_strValue + DefaultProperty.UNIT;
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Maps one key to a change of m_strValue and returns whether the key was recognized.
        /// Main-row and keypad digits are treated alike. Backspace drops the last character and
        /// always counts as handled.
        /// </summary>
        protected bool SetStrValueByKey(KeyCode key)
        {
            string strValue = null;

            if (key == KeyCode.Alpha1 || key == KeyCode.Keypad1)
            {
                strValue = "1";
            }
            else if (key == KeyCode.Alpha2 || key == KeyCode.Keypad2)
            {
                strValue = "2";
            }
            else if (key == KeyCode.Alpha3 || key == KeyCode.Keypad3)
            {
                strValue = "3";
            }
            else if (key == KeyCode.Alpha4 || key == KeyCode.Keypad4)
            {
                strValue = "4";
            }
            else if (key == KeyCode.Alpha5 || key == KeyCode.Keypad5)
            {
                strValue = "5";
            }
            else if (key == KeyCode.Alpha6 || key == KeyCode.Keypad6)
            {
                strValue = "6";
            }
            else if (key == KeyCode.Alpha7 || key == KeyCode.Keypad7)
            {
                strValue = "7";
            }
            else if (key == KeyCode.Alpha8 || key == KeyCode.Keypad8)
            {
                strValue = "8";
            }
            else if (key == KeyCode.Alpha9 || key == KeyCode.Keypad9)
            {
                strValue = "9";
            }
            else if (key == KeyCode.Alpha0 || key == KeyCode.Keypad0)
            {
                strValue = "0";
            }
            else if (key == KeyCode.Period || key == KeyCode.KeypadPeriod)// .小数点
            {
                // A point is added only if none is present, and on an empty buffer it becomes
                // "0.". A second point leaves strValue null, so the key is reported as unhandled.
                if (m_strValue.IndexOf(".") == -1)
                {
                    if (m_strValue.Length > 0)
                    {
                        strValue = ".";
                    }
                    else
                    {
                        strValue += "0.";
                    }
                }
            }
            else if (key == KeyCode.Backspace )//退格键
            {
                if (m_strValue.Length > 0)
                {
                    m_strValue = m_strValue.Remove(m_strValue.Length - 1, 1);
                }
                return true;
            }


            if (null != strValue)
            {
                // A lone "0" is replaced rather than extended, so "0" then 5 gives "5", while "0"
                // then a point gives "0.".
                if (string.IsNullOrEmpty(m_strValue) || (m_strValue.Length == 1 && m_strValue[0] == '0' && strValue != "."))
                {
                    m_strValue = strValue;
                }
                else
                {
                    m_strValue += strValue;
                }
                return true;
            }

            return false;
        }

    }

}
