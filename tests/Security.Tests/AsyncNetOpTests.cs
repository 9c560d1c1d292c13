/*
 * Checks that an AsyncNetOp wait stays true while its operation runs and turns false once the
 * operation ends, either by its own finish or by ForceFinish with a reason.
 */
using MinoLix.Network;
using Xunit;

namespace Security.Tests
{
    public class AsyncNetOpTests
    {
        /// <summary>
        /// An operation that starts on ExecuteAsync and ends only when Done is called, so the test
        /// decides when it finishes.
        /// </summary>
        private class Operation : NetOperationBase
        {
            public override void Execute()
            {
            }

            public override void ExecuteAsync(OnEndAsyncOperation callback)
            {
                Start(callback);
            }

            public void Done()
            {
                Finish();
            }
        }

        [Fact]
        public void WaitEndsWhenTheOperationFinishesOrFails()
        {
            var ok = new Operation();
            ok.ExecuteAsync(null);
            var wait = new AsyncNetOp(ok);
            Assert.True(wait.keepWaiting);
            ok.Done();
            Assert.False(wait.keepWaiting);

            var failed = new Operation();
            failed.ExecuteAsync(null);
            wait = new AsyncNetOp(failed);
            Assert.True(wait.keepWaiting);
            failed.ForceFinish("timeout");
            Assert.False(wait.keepWaiting);
        }
    }
}
