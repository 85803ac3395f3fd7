using System;
using System.Collections.Generic;
using System.Threading;
using BrivaVik.Ranges;
using Velbebex;
using Velbebex.Devices;
using Xunit;

namespace MelnoZa.Tests
{
    /// <summary>
    /// DeviceManager over the ps4000a stand-in, switched on the way MainForm switches it on once a
    /// driver family passes the signature check (which the stand-in never passes, so the test does
    /// it): it opens the unit through 015's PS4000A and passes on the device's events.
    /// </summary>
    public class DeviceManagerTests
    {
        [Fact]
        public void FoundDevice_IsTheDevice_ItsRunningIsPassedOn_AndItsDisconnectionClosesIt()
        {
            var changes = new List<IConverter>();
            var progress = new List<int>();
            var enumerated = new ManualResetEventSlim();
            object running = null;
            DeviceManager.DeviceChanged += (sender, e) => { lock (changes) changes.Add(DeviceManager.Device); };
            DeviceManager.ProgressChanged += (sender, e) => { lock (progress) progress.Add(DeviceManager.Progress); };
            DeviceManager.EnumerationComplete += (sender, e) => enumerated.Set();
            DeviceManager.StateRunning += (sender, e) => running = sender;

            DeviceManager.AllowGarraRio4000A = true;
            DeviceManager.ListenForNewDevices = true;

            Assert.True(enumerated.Wait(10000), "EnumerationComplete");
            var device = Assert.IsType<PS4000A>(DeviceManager.Device);
            Assert.Equal(DeviceStates.Open, device.State);
            lock (changes)
                Assert.Equal(new IConverter[] { device }, changes);
            lock (progress)
                Assert.Contains(progress, p => p > 0 && p < 100);

            device.CaptureMode = CaptureModes.Block;
            device.Channel[0].Enabled = true;
            device.Channel[0].Set(new RangeD(-5, 5), ChannelCouplings.DC);
            device.TimeBase.Set(1e6, 1000);
            var ready = new ManualResetEventSlim();
            device.DataReady += (sender, e) => ready.Set();
            device.Start();
            Assert.True(ready.Wait(5000), "DataReady after the block");
            Assert.Same(device, running);

            // The unit is pulled out: the next call to it finds it gone.
            Environment.SetEnvironmentVariable("VELBEBEX_SCOPE_UNPLUGGED", "1");
            try
            {
                Assert.Throws<ConverterDisconnectedException>(() => device.Ping());
            }
            finally
            {
                Environment.SetEnvironmentVariable("VELBEBEX_SCOPE_UNPLUGGED", null);
            }

            Assert.Null(DeviceManager.Device);
            lock (changes)
                Assert.Equal(new IConverter[] { device, null }, changes);
            Assert.True(device.Handle.IsClosed);
        }
    }
}
