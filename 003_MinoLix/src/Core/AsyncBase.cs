using UnityEngine;

namespace MinoLix.Core
{
    /// <summary>
    /// Work spread over frames: yielded, it waits until the work sets m_isFinished.
    /// </summary>
    public class AsyncBase : CustomYieldInstruction
    {
        protected bool m_isFinished;

        public override bool keepWaiting
        {
            get { return !m_isFinished; }
        }
    }
}
