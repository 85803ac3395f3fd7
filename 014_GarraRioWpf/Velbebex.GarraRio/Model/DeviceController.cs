using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using BrivaVik.Ranges;
using Velbebex.Common.DalDefinitions;
using Velbebex.Devices;
using Velbebex.GarraRio.CircularDataBuffer;
using Velbebex.GarraRio.Reactive.Enums;
using Velbebex.GarraRio.Reactive.SaveLoad.Interfaces;
using Velbebex.GarraRio.Reactive.SaveProcess;
using Driver = Velbebex.Drivers.PS4000A;

namespace Velbebex.GarraRio
{
    /// <summary>
    /// Runs the scope: captures on the device handed to it into the <see cref="ScopeModel"/>, and the loading
    /// and saving of files (<see cref="Reactive"/>).
    /// </summary>
    /// <remarks>
    /// A device reaches the model opened through 015's device classes and handed to <see cref="Connect"/>; the
    /// controller finds units itself only past the driver's signature check (<see cref="ListenForDevices"/>).
    /// A timebase that streams (<see cref="Reactive.TimebaseSettings.IsStreaming"/>) captures in 015's streaming
    /// mode, any other in its block mode. Samples are read through 015's ps4000a driver bindings and scaled in
    /// plain volts, since the device class's GetData labels them with the volt unit, a value this source does not
    /// include.
    /// </remarks>
    public sealed partial class DeviceController : IPrepareSaveAndSendToServer
    {
        public DeviceController()
        {
            ScopeModel = new ScopeModel(this);
            Reactive = new SaveAndUploadProcess(this);
        }

        public ScopeModel ScopeModel { get; }

        public SaveAndUploadProcess Reactive { get; }

        /// <summary>The capture the scope holds: made on the device or loaded from a file.</summary>
        public IWaveformItem LoadedWaveform => ScopeModel.Waveform;

        /// <summary>The open device; null when there is none.</summary>
        public PS4000A Device { get; private set; }

        /// <summary>
        /// True when the open device has digital inputs, whose ports and groups the properties sheet then offers.
        /// 015's PS4000A, the device the controller opens, has none: the model's digital settings
        /// (<see cref="ScopeModel.Digital"/>) reach no device.
        /// </summary>
        public bool HasDigitalInputs => false;

        /// <summary>
        /// Sets the timebase's sample rate and count within the limits of the device, when one is there (its
        /// fastest rate and its memory for the channels it has on).
        /// </summary>
        public void UpdateTimebase() =>
            ScopeModel.Timebase.Update(Device?.TimeBase.RateLimits.High ?? double.MaxValue, Device?.TimeBase.CountLimits.High ?? long.MaxValue);

        /// <summary>
        /// Takes an open device for the captures; the caller keeps it and closes it.
        /// </summary>
        public void Connect(PS4000A device)
        {
            Device = device;
            ScopeModel.State = DeviceInstanceState.Opened;
        }

        public void Disconnect()
        {
            Device = null;
            ScopeModel.State = DeviceInstanceState.None;
        }

        /// <summary>
        /// Captures one buffer with the scope's settings and adds it to the capture the scope shows.
        /// </summary>
        /// <param name="timeout">How long to wait for the device to finish the buffer.</param>
        public WaveformBuffer Capture(TimeSpan timeout)
        {
            var device = Device ?? throw new InvalidOperationException("No scope device is connected.");
            ScopeModel.State = DeviceInstanceState.Running;
            try
            {
                Configure(device);
                using (var ready = new ManualResetEventSlim())
                {
                    EventHandler onReady = (sender, e) => ready.Set();
                    device.DataReady += onReady;
                    try
                    {
                        device.Start();
                        if (device.CaptureMode == CaptureModes.Block && !ready.Wait(timeout))
                        {
                            device.Stop();
                            throw new TimeoutException("The scope gave no data within " + timeout.TotalSeconds + " s.");
                        }
                    }
                    finally
                    {
                        device.DataReady -= onReady;
                    }
                }

                var buffer = ReadBlock(device, timeout);
                ScopeModel.AddBuffer(buffer);
                ScopeModel.State = DeviceInstanceState.Opened;
                return buffer;
            }
            catch
            {
                ScopeModel.State = DeviceInstanceState.Error;
                throw;
            }
        }

        private void Configure(PS4000A device)
        {
            device.CaptureMode = ScopeModel.Timebase.IsStreaming ? CaptureModes.Streaming : CaptureModes.Block;
            var channels = ScopeModel.Channels.Take(device.Channel.Count).ToList();
            for (var c = 0; c < channels.Count; c++)
            {
                var settings = channels[c];
                device.Channel[c].Enabled = settings.Enabled;
                if (settings.Enabled)
                {
                    var volts = settings.RangeInVolts;
                    device.Channel[c].Set(new RangeD(-volts, volts), settings.Coupling);
                }
            }

            var timebase = ScopeModel.Timebase;
            device.TimeBase.Set(timebase.SampleRate, timebase.SampleCount);

            var trigger = ScopeModel.Trigger;
            var source = channels.FindIndex(channel => channel.Name == trigger.Source);
            if (source < 0)
            {
                device.Trigger.Source = new NoTrigger();
            }
            else
            {
                device.Trigger.Source = device.Channel[source];
                device.Trigger.Mode = trigger.Direction;
                device.Trigger.Value = channels[source].ToVolts(trigger.Level);
                device.Trigger.AutoTrigger = trigger.AutoTrigger;
            }
        }

        /// <summary>
        /// Reads the finished block, or the stream as it comes, of every channel that is on, in its probe's unit.
        /// </summary>
        private WaveformBuffer ReadBlock(PS4000A device, TimeSpan timeout)
        {
            var count = (int)device.TimeBase.Count;
            var enabled = Enumerable.Range(0, device.Channel.Count).Where(c => device.Channel[c].Enabled).ToList();
            var counts = enabled.Select(c => new short[count]).ToList();
            var pins = counts.Select(buffer => GCHandle.Alloc(buffer, GCHandleType.Pinned)).ToList();
            uint read = (uint)count;
            try
            {
                for (var i = 0; i < enabled.Count; i++)
                    Check(device, Driver.SetDataBuffer(device.Handle, (Definitions.Channel)enabled[i], counts[i], 0, Definitions.DownSamplingMode.None));
                if (device.CaptureMode == CaptureModes.Streaming)
                    read = Stream(device, read, timeout);
                else
                    Check(device, Driver.GetValues(device.Handle, 0, ref read, 1, Definitions.DownSamplingMode.None, 0, out short overflow));
            }
            finally
            {
                pins.ForEach(pin => pin.Free());
            }

            var channels = new List<ChannelSamples>();
            for (var i = 0; i < enabled.Count; i++)
            {
                var settings = ScopeModel.Channels[enabled[i]];
                // As 015's GetData scales a block: the hardware range's span over the 16-bit count span.
                var perCount = ((PS4000AChannel)device.Channel[enabled[i]]).HardwareRange.Length / ushort.MaxValue;
                var volts = counts[i].Take((int)read).Select(value => value * perCount).ToArray();
                channels.Add(new ChannelSamples(settings.Name, settings.ProbeUnit, settings.Process(volts, 1 / device.TimeBase.Rate)));
            }

            // A triggered block holds as many samples before the trigger as 015's timebase asks of the driver; a stream
            // starts at time zero.
            var triggerIndex = device.Trigger.Source is NoTrigger || device.CaptureMode == CaptureModes.Streaming ? 0 : (int)Math.Round(count / 2d);
            return new WaveformBuffer(1 / device.TimeBase.Rate, triggerIndex, channels);
        }

        /// <summary>
        /// Takes the values the streaming device has sampled into the buffers set, as 015's streaming read does,
        /// until <paramref name="count"/> have come; then stops the device.
        /// </summary>
        /// <returns>The values read.</returns>
        private static uint Stream(PS4000A device, uint count, TimeSpan timeout)
        {
            uint read = 0;
            Driver.Ps4000aStreamingReady onValues = (handle, values, start, overflow, triggerAt, triggered, autoStop, parameter) => read += (uint)values;
            var end = DateTime.UtcNow + timeout;
            try
            {
                while (read < count)
                {
                    if (DateTime.UtcNow > end)
                        throw new TimeoutException("The scope streamed " + read + " of " + count + " samples within " + timeout.TotalSeconds + " s.");
                    Thread.Sleep(10);
                    Check(device, Driver.GetStreamingLatestValues(device.Handle, onValues, IntPtr.Zero));
                }
            }
            finally
            {
                device.Stop();
            }

            return read;
        }

        private static void Check(PS4000A device, StandardDriverStatusCode status)
        {
            if (device.CheckDriverStatus(status) != StandardDriverStatusCode.VELBEBEX_OK)
                throw new ConverterDriverErrorException(status.ToString());
        }
    }
}
