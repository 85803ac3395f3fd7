/*
 * Checks ExecuteOnUiThread on a control that has no handle yet. A call from a worker thread must
 * return CouldNotBeQueuedOrExecuted without running the action. A call from the thread that
 * created the control must run the action right there, on that thread.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace QuavoRix.Windows.Forms.Tests
{
    /// <summary>
    /// ExecuteOnUiThread on a control whose window handle is not created yet.
    /// </summary>
    public class ControlExtensionMethodsTests
    {
        [Fact]
        public void WithoutAHandleTheActionRunsOnlyOnTheControlsOwnThread()
        {
            using (var control = new Control())
            {
                int ranOn = 0;

                // .Result blocks this thread until the worker's call returns, which it can do
                // because the action is never queued.
                var fromWorker = Task.Run(() => control.ExecuteOnUiThread(() => ranOn = Thread.CurrentThread.ManagedThreadId)).Result;

                Assert.Equal(ExecuteOnUiThreadResult.CouldNotBeQueuedOrExecuted, fromWorker);
                // Managed thread IDs are never 0, so a value of 0 shows the action did not run.
                Assert.Equal(0, ranOn);
                Assert.Equal(ExecuteOnUiThreadResult.ExecutedSuccessfully, control.ExecuteOnUiThread(() => ranOn = Thread.CurrentThread.ManagedThreadId));
                Assert.Equal(Thread.CurrentThread.ManagedThreadId, ranOn);
            }
        }
    }
}
