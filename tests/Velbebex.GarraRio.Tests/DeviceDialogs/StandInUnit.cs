using System;
using System.Diagnostics;
using System.Threading;
using Velbebex.Devices;
using Xunit;

namespace Velbebex.GarraRio.Tests.DeviceDialogs
{
    /// <summary>
    /// Opens the scope stand-in's unit through 015's device class, as the model's tests do (the program itself
    /// accepts no driver that fails its signature check).
    /// </summary>
    internal static class StandInUnit
    {
        public static PS4000A Open()
        {
            var device = new PS4000A();
            var result = device.BeginOpen();
            var watch = Stopwatch.StartNew();
            while (!result.IsCompleted && watch.Elapsed < TimeSpan.FromSeconds(20))
                Thread.Sleep(20);
            device.EndOpen(result);
            Assert.Equal(DeviceStates.Open, device.State);
            return device;
        }
    }
}
