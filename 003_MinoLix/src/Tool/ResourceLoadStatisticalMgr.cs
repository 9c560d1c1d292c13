using System;
using MinoLix.Core;

namespace MinoLix.Tool
{
    /// <summary>
    /// The one load count of the scene being loaded, and the views' callbacks on it.
    /// </summary>
    public class ResourceLoadStatisticalMgr : TSingleton<ResourceLoadStatisticalMgr>
    {
        private ResourceLoadStatistical m_ResStatistical = new ResourceLoadStatistical();

        public ResourceLoadStatistical ResStatistical
        {
            get { return m_ResStatistical; }
        }

        public void SetInitAction(Action onInit)
        {
            m_ResStatistical.InitUICallBack = onInit;
        }

        public void SetFinishAction(Action onFinish)
        {
            m_ResStatistical.FinishCallBack = onFinish;
        }

        public void ClearStatisticalData()
        {
            m_ResStatistical.Clear();
        }
    }
}
