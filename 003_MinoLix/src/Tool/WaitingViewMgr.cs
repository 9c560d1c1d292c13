/*
 * Counts overlapping waits so the HUD waiting panel stays shown until every PushWaitingStack has a
 * matching PopWaitingStack. Each change to the count re-applies the panel state through
 * StateCheck.
 */
using MinoLix.Core;
using MinoLix.HUD;
using MinoLix.UIMgr;

namespace MinoLix.Tool
{
    public class WaitingViewMgr : TSingleton<WaitingViewMgr>
    {
        private int m_waitCount = 0;

        public void PushWaitingStack()
        {
            ++m_waitCount;
            StateCheck();
        }

        public void PopWaitingStack()
        {
            --m_waitCount;
            StateCheck();
        }

        public void ForceStop()
        {
            m_waitCount = 0;
            StateCheck();
        }

        private void StateCheck()
        {
            // An extra pop takes the count below zero. Resetting it to 0 here means the next push
            // shows the panel again rather than merely cancelling that deficit.
            if(m_waitCount <= 0)
            {
                SetActive(false);
                m_waitCount = 0;
            }
            else
            {
                SetActive(true);
            }
        }

        private void SetActive(bool bActive)
        {
            var HUDView = TSingleton<UIController>.Instance().GetView<HUDView>();
            if (bActive)
            {
                HUDView.ShowWaitingPanel(true);
            }
            else
            {
                HUDView.ShowWaitingPanel(false);
            }
        }



    }
}
