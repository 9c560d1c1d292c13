using System.Collections.Generic;
using MinoLix.UIMgr;

namespace MinoLix.HUD
{
    /// <summary>
    /// Messages waiting for the HUD. Any thread may post; the view takes them on its next refresh.
    /// </summary>
    public class HUDModel : UIModel
    {
        /// <summary>
        /// Seconds a logged message stays on screen.
        /// </summary>
        public const float MESSAGE_HOLD_TIME = 3.0f;

        public class HUDMessage
        {
            public string Text;
            public MessageColor Color;
            public float HoldTime;

            public HUDMessage(string text, MessageColor color, float holdTime)
            {
                Text = text;
                Color = color;
                HoldTime = holdTime;
            }
        }

        private List<HUDMessage> m_lstMessages = new List<HUDMessage>();
        private HUDMessage m_ResLoadingMsg;
        private HUDMessage m_ResStatisticalMsg;

        public void AddMessage(string strMsg, MessageColor color)
        {
            lock (m_lstMessages)
            {
                m_lstMessages.Add(new HUDMessage(strMsg, color, MESSAGE_HOLD_TIME));
            }
            PostChanged();
        }

        /// <summary>
        /// Replaces the resource loading line.
        /// </summary>
        public void SetResLoadingMsg(string strMsg, MessageColor color, float holdTime)
        {
            lock (m_lstMessages)
            {
                m_ResLoadingMsg = new HUDMessage(strMsg, color, holdTime);
            }
            PostChanged();
        }

        /// <summary>
        /// Replaces the resource statistics line.
        /// </summary>
        public void SetResStatisticalMsg(string strMsg, MessageColor color, float holdTime)
        {
            lock (m_lstMessages)
            {
                m_ResStatisticalMsg = new HUDMessage(strMsg, color, holdTime);
            }
            PostChanged();
        }

        /// <summary>
        /// Hands over what was posted since the last call; a line not set again comes back null.
        /// </summary>
        public List<HUDMessage> TakeMessages(out HUDMessage resLoading, out HUDMessage resStatistical)
        {
            lock (m_lstMessages)
            {
                List<HUDMessage> ret = new List<HUDMessage>(m_lstMessages);
                m_lstMessages.Clear();
                resLoading = m_ResLoadingMsg;
                resStatistical = m_ResStatisticalMsg;
                m_ResLoadingMsg = null;
                m_ResStatisticalMsg = null;
                return ret;
            }
        }
    }
}
