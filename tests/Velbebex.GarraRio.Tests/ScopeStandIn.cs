using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Velbebex.Common.Dal.Settings;
using Velbebex.Devices;
using Velbebex.Devices.Tests;
using Xunit;

namespace Velbebex.GarraRio.Tests
{
    /// <summary>
    /// The scope stand-in (stubs/native/ps4000a.c) playing back two channels: A a square wave between 0 and
    /// 1 V, B a sine of 0.4 V, both 200 samples a period, a sample a microsecond. The unit is opened through
    /// 015's device class, as 015's tests open it, and handed to the model (DeviceController.Connect).
    /// </summary>
    internal sealed class ScopeStandIn : IDisposable
    {
        public const double Interval = 1e-6;
        private const int Period = 200;

        private readonly ScopeInput _input;

        public ScopeStandIn()
        {
            var square = Enumerable.Range(0, 2000).Select(i => i % Period < Period / 2 ? 0.0 : 1.0).ToArray();
            var sine = Enumerable.Range(0, 2000).Select(i => 0.4 * Math.Sin(2 * Math.PI * i / Period)).ToArray();
            _input = new ScopeInput(Interval, new[] { square, sine });

            Device = OpenUnit();
        }

        /// <summary>
        /// Opens the stand-in's unit through 015's device class, on the input set now.
        /// </summary>
        public static PS4000A OpenUnit()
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

        public PS4000A Device { get; }

        /// <summary>
        /// The input of a channel k samples after a rising edge of A (the trigger), in volts.
        /// </summary>
        public double AfterRisingEdge(int channel, int k)
        {
            return _input.At(channel, Period / 2 + k);
        }

        /// <summary>
        /// Sets the model up for the input: A at ±2 V, B through a x10 probe at ±50 V, 1 MS/s, 1000 samples,
        /// triggered on A rising through 0.5 V.
        /// </summary>
        public static void SetUp(ScopeModel model)
        {
            model.Channels[0].Enabled = true;
            model.Channels[0].Range = 2;
            model.Channels[1].Enabled = true;
            model.Channels[1].Range = 50;
            model.Channels[1].ProbeName = "x10";
            model.Channels[1].ProbeScaling = 10;
            model.Timebase.SampleRate = 1 / Interval;
            model.Timebase.SampleCount = 1000;
            model.Trigger.Source = "A";
            model.Trigger.Direction = TriggerThresholdDirection.Rising;
            model.Trigger.Level = 0.5;
        }

        public void Dispose()
        {
            Device.Dispose();
            _input.Dispose();
        }
    }
}
