/*
 * Configures the converter held by a CaptureControl from a DeviceSetupRequest. SetupDevice stops
 * capture, disables every channel and records the requested channel indexes as the vibration
 * channels. It then sets up each active channel as either an RPM channel or a vibration channel,
 * removes triggering, applies the capture mode, sets the sample rate and then the sample count,
 * and restarts capture. Both kinds of channel first try SetupForIntelligentProbe, which takes a
 * fixed range from a recognised, connected and correctly powered probe; otherwise the requested
 * range is used. If the converter is lost during setup it is closed and cleared, while other
 * exceptions, including DeviceSetupException, reach the caller.
 */
namespace NoiseVibrationHarshness.DeviceConfig
{
    using System;
    using System.Diagnostics;
    using NoiseVibrationHarshness.CaptureController;
    using Velbebex;
    using Velbebex.Common;
    using Velbebex.Common.Dal;
    using Velbebex.Common.Dal.DeviceProbes;
    using Velbebex.Common.DalDefinitions;
    using Velbebex.Devices;
    using static Velbebex.Devices.PS4000;
    using BrivaVik.Ranges;

    /// <summary>
    /// Responsible to drive the device (converter) for required settings.
    /// Uses the configured device parameters and configures the converter accordingly.
    /// </summary>
    public static class DeviceController
    {
        /// <summary>
        /// Configures the converter using the given setup request.
        /// </summary>
        /// <param name="captureControl">The capture control.</param>
        /// <param name="request">The request.</param>
        internal static void SetupDevice(CaptureControl captureControl, DeviceSetupRequest request)
        {
            // Stop waits in SetMode until the capture thread has handled the request, so the
            // converter is not capturing while it is reconfigured.
            captureControl.Stop();
            Tracer.WriteLine(TraceLevel.Info, $"{nameof(DeviceController)}.{nameof(SetupDevice)}(): converter={captureControl.Converter}");

            // With no converter there is nothing to configure, and capture is left stopped.
            if (captureControl.Converter == null)
            {
                return;
            }

            try
            {
                captureControl.Converter.DisableAllChannels();
                // GetActiveChannels lists the ChannelId of every request, whatever its Active
                // flag. An empty list returns here with all channels disabled and capture still
                // stopped.
                int[] channelNumbers = request.GetActiveChannels;
                if (channelNumbers.Length == 0)
                {
                    return;
                }

                // The RPM channel index is recorded too, so CaptureControl drops a frame until
                // that channel also has data.
                captureControl.UpdateVibrationChannels(channelNumbers);
                foreach (DeviceSetupRequest.ChannelSetupRequest indvReq in request.ChannelRequest)
                {
                    Tracer.WriteLine(TraceLevel.Info, $"Request:{indvReq}");
                    if (indvReq.Active)
                    {
                        if (indvReq.RPMChannel)
                        {
                            int channelId = indvReq.ChannelId;
                            // The cast gives null when the channel has no probe support, and only
                            // a probe source gets the optical sensor built-in probe.
                            IProbeSource pss = captureControl.Converter.Channel[channelId] as IProbeSource;

                            if (pss != null)
                            {
                                pss.Probe = pss.GetBuiltInProbe(PS4000Channel.PS4000Probes.OpticalSensor.ToString());
                            }

                            var c = captureControl.Converter.Channel[channelId];

                            // A recognised intelligent probe's fixed range takes priority over the
                            // requested range.
                            var shouldSetupForIntelligentProbe = SetupForIntelligentProbe(captureControl, c, channelId);
                            if (!shouldSetupForIntelligentProbe)
                            {
                                // Set runs only when there is no probe source, no probe was found,
                                // or the current range differs from the requested one.
                                if ((pss == null) || (pss.Probe == null)
                                    || (captureControl.Converter.Channel[channelId].Range != indvReq.Range))
                                {
                                    c.Set(indvReq.Range, ChannelCouplings.DC);
                                }
                            }

                            // The channel is enabled whichever way its range was set.
                            c.Enable();
                        }
                        else
                        {
                            SetVibrationChannel(captureControl, indvReq.ChannelId, indvReq.Range, indvReq.CurrentSource);
                        }
                    }
                }

                // Force trigger to none - no need for RPM triggering when collecting vibration...
                captureControl.Converter.Trigger.Source = new NoTrigger();
                captureControl.Converter.CaptureMode = request.CaptureModes;

                // Do Actual time base first
                SetTimeBaseRate(captureControl, request);

                // Setup Time Base Count
                SetTimeBaseCount(captureControl, request);

                // Start blocks until the capture thread switches to Running; if the converter has
                // been cleared by then, the request is dropped.
                captureControl.Start();

                Tracer.WriteLine(TraceLevel.Info, "Device Configuration Complete", true);
            }
            catch (Exception exp)
            {
                // A lost converter is absorbed here. If this happens before Start, capture stays
                // stopped, because Stop ran first.
                if (exp is ConverterNotFoundException || exp is ConverterDisconnectedException)
                {
                    ProcessConverterDisconnected(captureControl);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Sets up a connected intelligent probe.
        /// </summary>
        /// <param name="captureControl">The capture control.</param>
        /// <param name="channel">The channel to configure.</param>
        /// <param name="channelNumber">The channel number to configure.</param>
        /// <returns><c>true</c> if the probe was configured, otherwise <c>false</c>.</returns>
        private static bool SetupForIntelligentProbe(
            CaptureControl captureControl,
            IChannel channel,
            int channelNumber)
        {
            var probeStatuses = captureControl.Converter.GetChannelProbeStatuses();
            // Null statuses give a null status; the list is indexed by channel number.
            IDeviceProbeStatus status = probeStatuses?[channelNumber];

            if (status == null)
            {
                return false;
            }

            // A probe that is not connected, or whose power state does not match its need (for
            // example it needs power but is unpowered), is treated as absent.
            if (!status.IsConnected || status.RequiresPower != status.IsPowered)
            {
                return false;
            }

            if (status.ProbeName != null)
            {
                // Each recognised probe sets its own fixed range with DC coupling, and any other
                // name falls through to return false.
                switch (status.ProbeName.Value)
                {
                    case NorleFen.DalDefinitions.VelbebexConnectProbe.CT_5010:
                        channel.Set(ChannelRange.RPM_CT5010, ChannelCouplings.DC);
                        return true;

                    case NorleFen.DalDefinitions.VelbebexConnectProbe.CT_5011:
                        channel.Set(ChannelRange.RPM_CT5011, ChannelCouplings.DC);
                        return true;

                    case NorleFen.DalDefinitions.VelbebexConnectProbe.CT_5012:
                        channel.Set(ChannelRange.RPM_CT5012, ChannelCouplings.DC);
                        return true;

                    case NorleFen.DalDefinitions.VelbebexConnectProbe.TA194:
                        channel.Set(ChannelRange.TMP_TA194, ChannelCouplings.DC);
                        return true;

                    case NorleFen.DalDefinitions.VelbebexConnectProbe.CT_5013:
                        channel.Set(ChannelRange.RPM_CT5013, ChannelCouplings.DC);
                        return true;
                }
            }

            Tracer.WriteLine(TraceLevel.Info, "Did not SetupIntelligentProbe using default case.");

            return false;
        }

        private static void ProcessConverterDisconnected(CaptureControl captureControl)
        {
            Tracer.WriteLine(TraceLevel.Info, "Converter Disconnected");
            // The converter is closed before it is cleared. The Converter setter then raises
            // DeviceDisconnected on every listener.
            captureControl.Converter.Close();
            captureControl.Converter = null;
        }

        private static void SetTimeBaseRate(CaptureControl captureControl, DeviceSetupRequest deviceSetupRequest)
        {
            int sampleInterval = deviceSetupRequest.SampleInterval;
            Tracer.WriteLine(TraceLevel.Info, "Attempt to set TimeBase Rate " + sampleInterval);

            if (captureControl.Converter == null)
            {
                return;
            }

            // A rate outside RateLimits throws instead of clamping. SetupDevice rethrows it before
            // Start, so capture remains stopped.
            if (!captureControl.Converter.TimeBase.RateLimits.Includes(sampleInterval))
            {
                throw new DeviceSetupException(
                    string.Format(
                        "Device Setup Failed, SampleRate of {0} Count is Outside Limits",
                        sampleInterval));
            }

            captureControl.Converter.TimeBase.Rate = sampleInterval;
            Tracer.WriteLine(TraceLevel.Info, "TimeBase Rate set to " + sampleInterval);
        }

        private static void SetTimeBaseCount(CaptureControl captureControl, DeviceSetupRequest deviceSetupRequest)
        {
            // Force final count of at least 15000.
            int sampleCount = Math.Max(15_000, deviceSetupRequest.SampleInterval);

            Tracer.WriteLine(TraceLevel.Info, "Attempt to set TimeBase Count " + sampleCount);

            if (captureControl.Converter == null)
            {
                return;
            }

            // The count is the larger of 15000 and SampleInterval: 200 gives 15000, and 20000
            // gives 20000. A count outside CountLimits throws rather than being clamped.
            if (captureControl.Converter.TimeBase.CountLimits.Includes(sampleCount))
            {
                captureControl.Converter.TimeBase.Count = sampleCount;
                Tracer.WriteLine(TraceLevel.Info, "TimeBase Count set to " + sampleCount);
            }
            else
            {
                throw new DeviceSetupException(
                    string.Format(
                        "Device Setup Failed, SampleCount of {0} Count is Outside Limits",
                        sampleCount));
            }
        }

        private static void SetVibrationChannel(
            CaptureControl captureControl,
            int channelIndex,
            RangeD chRange,
            bool currentSource)
        {
            Tracer.WriteLine(
                TraceLevel.Info,
                "DualMeasurement::ConfigureDevice::SetVibrationChannel [+A" + channelIndex + "]");

            // Null when the channel cannot take a probe, which forces the plain AC setup below.
            IProbeSource pss = captureControl.Converter.Channel[channelIndex] as IProbeSource;

            if (!SetupForIntelligentProbe(captureControl, captureControl.Converter.Channel[channelIndex], channelIndex))
            {
                // When a current source is wanted, the built-in vibration sensor probe is
                // assigned. If none exists, the channel falls back to a ±1 range with AC coupling.
                if ((pss != null) && currentSource)
                {
                    pss.Probe = pss.GetBuiltInProbe(PS4000Channel.PS4000Probes.VibrationSensor.ToString());
                    if (pss.Probe == null)
                    {
                        captureControl.Converter.Channel[channelIndex].Set(new RangeD(-1, 1), ChannelCouplings.AC);
                    }
                }
                else
                {
                    // Without a current source, any earlier probe is removed so it cannot scale
                    // the channel.
                    if (pss != null)
                    {
                        pss.Probe = null;
                    }

                    captureControl.Converter.Channel[channelIndex].Set(
                        new RangeD(-1, 1),
                        ChannelCouplings.AC);
                }

                // The requested range replaces the ±1 placeholder. It is skipped entirely when an
                // intelligent probe set the range.
                captureControl.Converter.Channel[channelIndex].Range = chRange;
            }

            Tracer.WriteLine(
                TraceLevel.Info,
                "Activated Vibration Channel = " + channelIndex);
            // Enabled on every path, including the intelligent-probe one.
            captureControl.Converter.Channel[channelIndex].Enable();
        }
    }
}
