/*
 * Keeps a timed list of messages on screen. ApplyModelChanged drains new messages from the
 * HUDModel and stamps each with an expiry time. Tick drops expired ones every frame, and Refresh
 * rewrites the Text fields from what is still shown. General messages accumulate in m_lstShown,
 * while the loading and statistics lines each hold only their latest message. OnKeyDown handles
 * the console toggle and Enter and passes every other key to the base view.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MinoLix.Core;
using MinoLix.Game;
using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MinoLix.HUD
{
    /// <summary>
    /// Heads-up display (prefab HUDCanvas): the logged messages, each for its hold time, the
    /// resource loading and statistics lines, and the busy panel. It is the topmost view, the
    /// input layer PL_Console: BackQuote or F1 opens and closes its command line, and Enter runs
    /// the line as a console command.
    /// </summary>
    public class HUDView : ViewPresenter
    {
        [SerializeField]
        private Text m_txtMessage;
        [SerializeField]
        private GameObject m_ResMessagePanel;
        [SerializeField]
        private Text m_txtResLoading;
        [SerializeField]
        private Text m_txtResStatistical;
        [SerializeField]
        private GameObject m_WaitingPanel;
        [SerializeField]
        private InputField m_CommandLine;

        /// <summary>
        /// Pairs a model message with the Time.time at which it stops being shown.
        /// </summary>
        private class ShownMessage
        {
            public HUDModel.HUDMessage Message;
            public float EndTime;
        }

        private List<ShownMessage> m_lstShown = new List<ShownMessage>();
        /// <summary>
        /// A newer loading or statistics message replaces the current one rather than queuing
        /// behind it.
        /// </summary>
        private ShownMessage m_ResLoading;
        private ShownMessage m_ResStatistical;

        public void ShowResMessage(bool bShow)
        {
            m_ResMessagePanel.SetActive(bShow);
        }

        public void ShowWaitingPanel(bool bShow)
        {
            m_WaitingPanel.SetActive(bShow);
        }

        public override void ApplyModelChanged()
        {
            HUDModel model = m_Model as HUDModel;
            if (model == null)
            {
                return;
            }
            HUDModel.HUDMessage resLoading;
            HUDModel.HUDMessage resStatistical;
            // TakeMessages returns the general messages and fills the two special lines through
            // out parameters. A null out value leaves the current line in place.
            foreach (HUDModel.HUDMessage msg in model.TakeMessages(out resLoading, out resStatistical))
            {
                m_lstShown.Add(Shown(msg));
            }
            if (resLoading != null)
            {
                m_ResLoading = Shown(resLoading);
            }
            if (resStatistical != null)
            {
                m_ResStatistical = Shown(resStatistical);
            }
            Refresh();
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            float now = Time.time;
            // For example, a message added at Time.time 10 with HoldTime 3 ends at 13 and goes at
            // the first Tick at or after 13. The displays are rebuilt only when something expired.
            int removed = m_lstShown.RemoveAll((ShownMessage m) => m.EndTime <= now);
            if (m_ResLoading != null && m_ResLoading.EndTime <= now)
            {
                m_ResLoading = null;
                removed++;
            }
            if (m_ResStatistical != null && m_ResStatistical.EndTime <= now)
            {
                m_ResStatistical = null;
                removed++;
            }
            if (removed > 0)
            {
                Refresh();
            }
        }

        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            if (KeyCode.BackQuote == key || KeyCode.F1 == key)
            {
                // The toggle goes by the field's current state and clears its text, so reopening
                // starts with an empty line.
                bool bOpen = !m_CommandLine.gameObject.activeSelf;
                m_CommandLine.text = "";
                m_CommandLine.gameObject.SetActive(bOpen);
                // Focus goes to the field on open so typing lands in it, and is cleared on close.
                EventSystem.current.SetSelectedGameObject(bOpen ? m_CommandLine.gameObject : null);
                return true;
            }
            if ((KeyCode.Return == key || KeyCode.KeypadEnter == key) && m_CommandLine.gameObject.activeSelf)
            {
                // Spaces separate arguments and repeated spaces are dropped, so "  load   map1 "
                // gives ["load", "map1"]. An empty line passes an empty array.
                string[] args = m_CommandLine.text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                m_CommandLine.text = "";
                TSingleton<ConsoleHelper>.Instance().ExecuteCommand(args);
                return true;
            }
            // Other keys, and Enter while the line is closed, go to the base view.
            return base.OnKeyDown(key, eKeyStat);
        }

        private static ShownMessage Shown(HUDModel.HUDMessage msg)
        {
            return new ShownMessage { Message = msg, EndTime = Time.time + msg.HoldTime };
        }

        private void Refresh()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < m_lstShown.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append('\n');
                }
                sb.Append(m_lstShown[i].Message.Text);
            }
            m_txtMessage.text = sb.ToString();
            if (m_lstShown.Count > 0)
            {
                // The whole block takes the colour of the newest message. With no messages the
                // text becomes empty and keeps its last colour.
                m_txtMessage.color = ToColor(m_lstShown[m_lstShown.Count - 1].Message.Color);
            }
            SetLine(m_txtResLoading, m_ResLoading);
            SetLine(m_txtResStatistical, m_ResStatistical);
        }

        private static void SetLine(Text txt, ShownMessage line)
        {
            // An empty slot blanks the line but leaves its colour as it was.
            txt.text = line == null ? "" : line.Message.Text;
            if (line != null)
            {
                txt.color = ToColor(line.Message.Color);
            }
        }

        private static Color ToColor(MessageColor color)
        {
            // Every MessageColor value, listed or not, maps to black.
            switch (color)
            {
                case MessageColor.Black:
                default:
                    return Color.black;
            }
        }
    }
}
