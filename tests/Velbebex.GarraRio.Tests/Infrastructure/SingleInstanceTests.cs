using System.Threading;
using Velbebex.Interop.Common.SingleApplicationInstanceHandling;
using Xunit;

namespace Velbebex.GarraRio.Tests.Infrastructure
{
    /// <summary>
    /// Program.Main's single instance: the first launch starts, a second one hands its file to the
    /// first (which App.HandleSecondInstance opens) and ends.
    /// </summary>
    public class SingleInstanceTests
    {
        [Fact]
        public void ASecondLaunchHandsItsFileToTheFirst()
        {
            using (var first = new SingleApplicationInstanceHandler())
            {
                string[] received = null;
                var handedOver = new ManualResetEventSlim();
                first.NewInstanceStarted += (sender, e) =>
                {
                    received = e.Args;
                    handedOver.Set();
                };
                Assert.False(first.HasExistingInstance());
                Assert.True(first.Start(new string[0]));

                var second = new SingleApplicationInstanceHandler();
                Assert.True(second.HasExistingInstance());
                Assert.False(second.Start(new[] { "/captures/engine run.pssx" }));

                Assert.True(handedOver.Wait(5000));
                Assert.Equal(new[] { "/captures/engine run.pssx" }, received);
            }

            // Once the first has ended, a launch runs by itself.
            using (var later = new SingleApplicationInstanceHandler())
            {
                Assert.False(later.HasExistingInstance());
                Assert.True(later.Start(new string[0]));
            }
        }
    }
}
