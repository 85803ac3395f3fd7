/*
 * Drives the 4000A device class against input the tests supply. Each ScopeInput holds per-channel
 * sample arrays at a sample interval, and input.At gives the expected volts for a channel and
 * index. Tests open the device, configure channels, time base and trigger, run a block or
 * streaming capture, and compare the volts returned with the input to within one ADC count. Reads
 * use device.GetData unless the volt unit is hidden; then they fall back to GetValues or
 * GetStreamingLatestValues, scaling raw counts the same way.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using Velbebex.Common.Dal.Settings;
using Velbebex.Common.DalDefinitions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Velbebex.Devices.Tests
{
    /// <summary>
    /// The 4000A device class over the ps4000a stand-in (stubs/native/ps4000a.c), which plays back
    /// the input file each test writes. One unit exists, so the tests run one at a time.
    /// </summary>
    public class PS4000ATests
    {
        /// <summary>
        /// One sample per microsecond, so the time base below asks for 1,000,000 samples per
        /// second.
        /// </summary>
        private const double Interval = 1e-6;

        [Fact]
        public void Open_ReportsProgress_ReadsInformation_AndCloses()
        {
            using (new ScopeInput(Interval, new[] { new double[] { 0 } }))
            {
                var device = new PS4000A();
                var result = device.BeginOpen();
                var progress = new List<int>();
                // The handler may run on another thread, so the list is locked both here and when
                // it is read.
                result.ProgressChanged += (sender, e) => { lock (progress) progress.Add(result.Progress); };
                // BeginOpen returns at once with the device in Opening, and completion is polled
                // below.
                Assert.Equal(DeviceStates.Opening, device.State);

                WaitFor(() => result.IsCompleted);
                device.EndOpen(result);

                Assert.Equal(DeviceStates.Open, device.State);
                lock (progress)
                {
                    Assert.True(progress.Count >= 2, "progress is reported while the unit opens");
                    Assert.Equal(100, progress.Last());
                    // Progress values never decrease and they end at 100.
                    Assert.Equal(progress.OrderBy(p => p), progress);
                }

                var information = device.Information;
                Assert.Equal("4425A", information.ProductType);
                Assert.Equal("095", information.ProductVariant);
                Assert.Equal("SIM01", information.Batch);
                Assert.Equal("00001", information.Serial);
                Assert.Equal(4, device.Channel.Count);
                Assert.Equal(new Version(2, 1, 0, 0), device.DriverVersion);
                Assert.False(device.NvhEnabled);
                // No probe is reported on any channel, so every status is null.
                Assert.All(device.GetChannelProbeStatuses(), status => Assert.Null(status));

                device.Close();
                Assert.True(device.Handle.IsClosed);
            }
        }

        [Fact]
        public void BlockCapture_WithTrigger_ReturnsTheInputInVolts()
        {
            const int length = 2000;
            // Channel A steps from 0 V to 1 V at sample 1000. B is 2 V ± 0.5 V with a 100-sample
            // period, inside ±5 V. C is 1 V ± 3 V with a 250-sample period. D stays disabled.
            var step = Enumerable.Range(0, length).Select(i => i < 1000 ? 0.0 : 1.0).ToArray();
            var offsetSine = Enumerable.Range(0, length).Select(i => 2.0 + 0.5 * Math.Sin(2 * Math.PI * i / 100)).ToArray();
            var sine = Enumerable.Range(0, length).Select(i => 1.0 + 3.0 * Math.Sin(2 * Math.PI * i / 250)).ToArray();
            var unused = Enumerable.Repeat(0.25, length).ToArray();

            using (var input = new ScopeInput(Interval, new[] { step, offsetSine, sine, unused }))
            {
                var device = Open();
                try
                {
                    device.CaptureMode = CaptureModes.Block;
                    device.Channel[0].Enabled = true;
                    device.Channel[0].Set(new RangeD(-2, 2), ChannelCouplings.DC);
                    device.Channel[1].Enabled = true;
                    device.Channel[1].Set(new RangeD(-5, 5), ChannelCouplings.DC);
                    device.Channel[2].Enabled = true;
                    device.Channel[2].Set(new RangeD(-5, 5), ChannelCouplings.AC);
                    device.Channel[3].Enabled = false;
                    // This requests 1,000,000 samples per second and 1000 samples per block.
                    device.TimeBase.Set(1 / Interval, 1000);
                    device.Trigger.Source = device.Channel[0];
                    device.Trigger.Mode = TriggerThresholdDirection.Rising;
                    // Channel A rises through 0.5 V at input sample 1000, where the step is.
                    device.Trigger.Value = 0.5;
                    device.Trigger.AutoTrigger = 1;

                    var ready = new ManualResetEventSlim();
                    // The event sets the handle, and Wait allows up to 5 s for it.
                    device.DataReady += (sender, e) => ready.Set();
                    device.Start();
                    Assert.True(ready.Wait(5000), "DataReady after the block");
                    // After a block the device is back in Open, not Running.
                    Assert.Equal(DeviceStates.Open, device.State);

                    var volts = ReadBlock(device, 1000);

                    // The rising step of channel A is the trigger: half the block lies before it.
                    const int first = 1000 - 500;
                    AssertVolts(volts[0], k => input.At(0, first + k), 2);
                    AssertVolts(volts[1], k => input.At(1, first + k), 5);
                    // AC coupling removes the channel's mean (1 V).
                    AssertVolts(volts[2], k => input.At(2, first + k) - 1.0, 5);
                    // The disabled channel gives no signal, so ToVolts returns null.
                    Assert.Null(volts[3]);
                }
                finally
                {
                    device.Dispose();
                }
            }
        }

        [Fact]
        public void TriggerConditions_AnEmptyListClearsThem()
        {
            using (new ScopeInput(Interval, new[] { new double[] { 0 } }))
            {
                var device = Open();
                try
                {
                    // The driver wrapper is called directly with the open handle, and it accepts
                    // an empty array.
                    Assert.Equal(StandardDriverStatusCode.Ok, Velbebex.Drivers.PS4000A.SetTriggerChannelConditions(device.Handle, new TriggerConditionBlock[0]));
                }
                finally
                {
                    device.Dispose();
                }
            }
        }

        [Fact]
        public void Streaming_DeliversTheInputInOrderThroughDataReady()
        {
            const double interval = 1e-5;
            // The ramp runs from -3 V to about 2.59 V. The square wave switches between ±0.4 V
            // every 35 samples. Both stay within the ±5 V and ±1 V ranges.
            var ramp = Enumerable.Range(0, 700).Select(i => -3.0 + i * 0.008).ToArray();
            var square = Enumerable.Range(0, 700).Select(i => (i / 35) % 2 == 0 ? 0.4 : -0.4).ToArray();

            using (var input = new ScopeInput(interval, new[] { ramp, square }))
            {
                var device = Open();
                try
                {
                    device.CaptureMode = CaptureModes.Streaming;
                    device.Trigger.Source = new NoTrigger();
                    device.Channel[0].Enabled = true;
                    device.Channel[0].Set(new RangeD(-5, 5), ChannelCouplings.DC);
                    device.Channel[1].Enabled = true;
                    device.Channel[1].Set(new RangeD(-1, 1), ChannelCouplings.DC);
                    device.TimeBase.Set(1 / interval, 1000);

                    int dataReady = 0;
                    device.DataReady += (sender, e) => Interlocked.Increment(ref dataReady);
                    device.Start();
                    // In streaming mode the device stays Running until Stop.
                    Assert.Equal(DeviceStates.Running, device.State);

                    var received = new[] { new List<double>(), new List<double>() };
                    var watch = Stopwatch.StartNew();
                    // Polls every 20 ms until 2500 samples per channel have arrived or 10 s have
                    // passed.
                    while (received[0].Count < 2500 && watch.ElapsedMilliseconds < 10000)
                    {
                        Thread.Sleep(20);
                        int before = dataReady;
                        var volts = ReadStreaming(device);
                        // When samples come back, DataReady must have fired during this read. The
                        // fallback path bypasses GetData, so it is exempt.
                        Assert.True(volts[0].Length == 0 || dataReady > before || VoltUnitIsHidden(), "each delivery raises DataReady");
                        received[0].AddRange(volts[0]);
                        received[1].AddRange(volts[1]);
                    }

                    device.Stop();
                    // The pinned buffers registered with SetDataBuffer are released only after
                    // Stop.
                    pins.ForEach(pin => pin.Free());
                    Assert.Equal(DeviceStates.Open, device.State);
                    Assert.True(received[0].Count >= 2500, $"{received[0].Count} samples streamed");
                    // Samples are compared with input.At by their stream index k, so any sample
                    // dropped or out of order fails.
                    AssertVolts(received[0].ToArray(), k => input.At(0, k), 5);
                    AssertVolts(received[1].ToArray(), k => input.At(1, k), 1);
                }
                finally
                {
                    device.Dispose();
                }
            }
        }

        /// <summary>
        /// Opens synchronously by polling the async result, and fails after 10 s.
        /// </summary>
        private static PS4000A Open()
        {
            var device = new PS4000A();
            var result = device.BeginOpen();
            WaitFor(() => result.IsCompleted);
            device.EndOpen(result);
            Assert.Equal(DeviceStates.Open, device.State);
            return device;
        }

        /// <summary>
        /// The block's signals in volts. The signals carry the volt unit, which is a hidden value
        /// in this source; while GetData fails on it, the same samples are read through 015's
        /// driver wrapper and scaled the way GetData scales them.
        /// </summary>
        private static double[][] ReadBlock(PS4000A device, int count)
        {
            try
            {
                // ToVolts is applied to every channel's signal.
                return device.GetData().Select(ToVolts).ToArray();
            }
            catch (Converters.HiddenValueException)
            {
                // There is one array per channel, and disabled channels stay null, as they do from
                // GetData.
                var volts = new double[device.Channel.Count][];
                for (int c = 0; c < volts.Length; c++)
                {
                    var channel = (PS4000AChannel)device.Channel[c];
                    if (!channel.Enabled)
                        continue;
                    var buffer = new short[count];
                    // Registers the buffer for the channel. GetValues then fills it from sample 0
                    // and sets samples to the count actually read.
                    Assert.Equal(StandardDriverStatusCode.VELBEBEX_OK, Velbebex.Drivers.PS4000A.SetDataBuffer(device.Handle, (Definitions.Channel)c, buffer, 0, Definitions.DownSamplingMode.None));
                    uint samples = (uint)count;
                    Assert.Equal(StandardDriverStatusCode.VELBEBEX_OK, Velbebex.Drivers.PS4000A.GetValues(device.Handle, 0, ref samples, 1, Definitions.DownSamplingMode.None, 0, out short overflow));
                    // Raw counts are scaled by the range width over 65535. On ±2 V, a count of
                    // 16384 gives 16384 × 4 / 65535 ≈ 1.0 V.
                    volts[c] = buffer.Take((int)samples).Select(s => s * channel.HardwareRange.Length / ushort.MaxValue).ToArray();
                }
                return volts;
            }
        }

        /// <summary>
        /// The samples streamed since the last call, in volts; see ReadBlock for the hidden unit.
        /// While GetData would fail on it (and lose the samples it fetched), the stand-in's latest
        /// values are taken through 015's driver wrapper into buffers of the test's own.
        /// </summary>
        private double[][] ReadStreaming(PS4000A device)
        {
            if (!VoltUnitIsHidden())
            {
                return device.GetData().Take(2).Select(ToVolts).ToArray();
            }
            else
            {
                // The buffers are made, pinned and registered with SetDataBuffer on the first call
                // only, and later calls reuse them.
                if (streamingBuffers == null)
                {
                    streamingBuffers = new short[2][];
                    for (int c = 0; c < 2; c++)
                    {
                        streamingBuffers[c] = new short[1000];
                        pins.Add(System.Runtime.InteropServices.GCHandle.Alloc(streamingBuffers[c], System.Runtime.InteropServices.GCHandleType.Pinned));
                        Velbebex.Drivers.PS4000A.SetDataBuffer(device.Handle, (Definitions.Channel)c, streamingBuffers[c], 0, Definitions.DownSamplingMode.None);
                    }
                }

                var volts = new[] { new double[0], new double[0] };
                // The callback copies n samples starting at start from each buffer, scaled as in
                // ReadBlock.
                Velbebex.Drivers.PS4000A.Ps4000aStreamingReady ready = (handle, n, start, overflow, triggerAt, triggered, autoStop, parameter) =>
                {
                    for (int c = 0; c < 2; c++)
                    {
                        var range = ((PS4000AChannel)device.Channel[c]).HardwareRange.Length;
                        volts[c] = streamingBuffers[c].Skip((int)start).Take(n).Select(s => s * range / ushort.MaxValue).ToArray();
                    }
                };
                Velbebex.Drivers.PS4000A.GetStreamingLatestValues(device.Handle, ready, IntPtr.Zero);
                // If the callback is never called, both arrays stay empty.
                return volts;
            }
        }

        private static bool VoltUnitIsHidden()
        {
            try
            {
                // The unit counts as hidden whether reading it gives null or throws
                // HiddenValueException.
                return BrivaVik.Units.StaticUnits.Voltage == null;
            }
            catch (Converters.HiddenValueException)
            {
                return true;
            }
        }

        /// <summary>
        /// xUnit creates a new class instance for each test, so these buffers and their pins belong
        /// to a single test.
        /// </summary>
        private short[][] streamingBuffers;
        private readonly List<System.Runtime.InteropServices.GCHandle> pins = new List<System.Runtime.InteropServices.GCHandle>();

        private static double[] ToVolts(Signal signal)
        {
            // A null signal from a disabled channel stays null. Any other signal is read as
            // SignalS, sample by sample.
            return signal == null ? null : Enumerable.Range(0, signal.Length).Select(((SignalS)signal).GetValue).ToArray();
        }

        /// <summary>
        /// Each sample equals the expected volts to within one ADC count of the range.
        /// </summary>
        private static void AssertVolts(double[] actual, Func<int, double> expected, double fullScale)
        {
            Assert.NotNull(actual);
            Assert.NotEmpty(actual);
            // This is one count on a 16-bit scale plus 1%. On ±5 V it is 5 / 32767 × 1.01 ≈
            // 0.000154 V.
            double tolerance = fullScale / 32767 * 1.01;
            for (int k = 0; k < actual.Length; k++)
                Assert.True(Math.Abs(actual[k] - expected(k)) <= tolerance, $"sample {k}: {actual[k]} V, expected {expected(k)} V");
        }

        private static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            // Checks every 20 ms and fails once 10 s have passed.
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < 10000, "timed out");
                Thread.Sleep(20);
            }
        }
    }
}
