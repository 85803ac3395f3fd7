using System.Threading;
using CommunityToolkit.Mvvm.Input;
using Velbebex.Services.RepeatInput;
using Xunit;

namespace Velbebex.GarraRio.Tests.Infrastructure
{
    /// <summary>
    /// The up/down and zoom buttons hand their commands to a RepeatInputService: pressing runs the
    /// command, holding repeats it, releasing stops it.
    /// </summary>
    public class RepeatInputTests
    {
        [Fact]
        public void AHeldButtonRepeatsItsCommandUntilReleased()
        {
            int runs = 0;
            using (var service = new RepeatInputService(new RelayCommand(() => Interlocked.Increment(ref runs))))
            {
                service.Start();
                Assert.Equal(1, Volatile.Read(ref runs));

                Thread.Sleep(RepeatInputService.InitialDelay + RepeatInputService.Interval + RepeatInputService.Interval);
                service.Stop();
                // A repeat already handed to the thread before the release may still run.
                Thread.Sleep(50);
                int held = Volatile.Read(ref runs);
                Assert.True(held >= 2, "held " + held);

                Thread.Sleep(RepeatInputService.Interval + RepeatInputService.Interval);
                Assert.Equal(held, Volatile.Read(ref runs));
            }
        }
    }
}
