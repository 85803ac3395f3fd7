using System;
using System.Diagnostics;
using System.Threading;
using Xunit;

namespace Velbebex.Devices.Tests
{
    /// <summary>
    /// The ps4000 and ps3000 stand-ins have no unit: an open ends with the device closed, so the
    /// device enumeration can go on to the next family.
    /// </summary>
    public class NoUnitTests
    {
        [Fact]
        public void Open_WithNoUnitConnected_LeavesTheDeviceClosed()
        {
            var ps4000 = new PS4000();
            var result4000 = ps4000.BeginOpen();
            WaitFor(() => result4000.IsCompleted);
            ps4000.EndOpen(result4000);
            Assert.Equal(DeviceStates.Closed, ps4000.State);

            var ps3000 = new PS3000();
            var result3000 = ps3000.BeginOpen();
            WaitFor(() => result3000.IsCompleted);
            ps3000.EndOpen(result3000);
            Assert.Equal(DeviceStates.Closed, ps3000.State);
        }

        private static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < 10000, "timed out");
                Thread.Sleep(20);
            }
        }
    }
}
