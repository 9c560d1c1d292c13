using UnityEngine;

namespace MinoLix.Network
{
    /// <summary>
    /// Yielded in a coroutine, it waits until the network operation has finished, whether it
    /// succeeded or failed; a missing operation doesn't wait.
    /// </summary>
    public class AsyncNetOp : CustomYieldInstruction
    {
        private NetOperationBase m_Operation;

        public AsyncNetOp(NetOperationBase operation)
        {
            m_Operation = operation;
        }

        public override bool keepWaiting
        {
            get { return m_Operation != null && !m_Operation.IsFinished(); }
        }
    }
}
