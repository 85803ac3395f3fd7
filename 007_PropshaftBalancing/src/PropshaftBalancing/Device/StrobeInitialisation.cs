/*
 * Prepares a PS4000 or PS4000A converter for balancing: one block capture of 250,006 samples at
 * 1.25 million samples per second, about 0.2 s. The capture is either triggered on a rising edge
 * of the strobe channel or started at once. The two public entry points differ only in that flag.
 * The private SetupDevice disables all channels, and a model-specific helper configures the
 * vibration, encoder and strobe channels and reports the trigger threshold. SetupDevice then sets
 * capture mode, timebase and trigger. The timebase helpers change only rate and sample count, for
 * a short or a doubled capture.
 */
using System.Linq;
using Velbebex.Common.Dal.Settings;
using Velbebex.Devices;
using Velbebex;
using Velbebex.Devices.Triggers;

namespace PropshaftBalancing.Device
{
    /// <summary>
    /// Helper class to setup the Velbebex device on loading a balancing wizard
    /// </summary>
    public static class StrobeInitialisation
    {
        /// <summary>
        /// Setup the device such that an optical switch triggers the capture of
        /// 250,006 samples from the signal
        /// </summary>
        /// <param name="converter">IConverter instance that represents the Velbebex device to use</param>
        public static void SetupDevice(Velbebex.Devices.IConverter converter)
        {
            SetupDevice(converter, true);
        }

        /// <summary>
        /// Setup the device such that an immediate capture of 250,006 samples is made
        /// </summary>
        /// <param name="converter">IConverter instance that represents the Velbebex device to use</param>
        public static void SetupDeviceNoTrigger(Velbebex.Devices.IConverter converter)
        {
            SetupDevice(converter, false);
        }

        /// <summary>
        /// Sets the block mode timebase for the device
        /// </summary>
        /// <param name="converter">The Velbebex device to set</param>
        internal static void ApplyShortTimeBase(IConverter converter)
        {
            // 250,006 samples at 1.25e6 samples per second is about 0.2 s of signal.
            converter.TimeBase.Rate = 1.25E+06;
            converter.TimeBase.Count = 250006;
        }

        /// <summary>
        /// Sets the block mode timebase for the device
        /// </summary>
        /// <param name="converter">The Velbebex device to set</param>
        internal static void ApplyLongTimeBase(IConverter converter)
        {
            // Same rate with twice the samples, about 0.4 s.
            converter.TimeBase.Rate = 1.25E+06;
            converter.TimeBase.Count = 500012;
        }

        private static void SetupDevice(Velbebex.Devices.IConverter converter, bool triggerSource)
        {
            // A null converter leaves nothing to set up, so the method returns without doing
            // anything.
            if (converter == null)
            {
                return;
            }

            try
            {
                // Starts with all channels off, so only the channels the helper enables take part
                // in the capture.
                converter.DisableAllChannels();
                IChannel triggerChannel = null;
                double triggerValue = 0;

                // Any other converter type gets no channel setup, a null trigger channel and a
                // threshold of 0.
                if (converter is PS4000)
                {
                    triggerChannel = SetupChannelsForPS4000(converter as PS4000, out triggerValue);
                }
                else if (converter is PS4000A)
                {
                    triggerChannel = SetupChannelsForPS4000A(converter as PS4000A, out triggerValue);
                }

                // The timebase is applied after the helpers enable their channels, which their
                // comments name as a prerequisite.
                converter.CaptureMode = CaptureModes.Block;

                converter.TimeBase.Rate = 1.25E+06;
                converter.TimeBase.Count = 250006;

                // The strobe channel returned by the helper is the trigger source only when
                // triggerSource is true; otherwise NoTrigger starts the capture immediately.
                converter.Trigger.Source = triggerSource ? (ITriggerSource)triggerChannel : new NoTrigger();
                converter.Trigger.Value = triggerValue;
                converter.Trigger.AutoTrigger = 1;
                converter.Trigger.Mode = TriggerThresholdDirection.Rising;
            }
            catch (Velbebex.ConverterNotFoundException)
            {
                // If the device is missing or disconnects during setup, the converter is closed
                // and no exception reaches the caller.
                converter.Close();
            }
            catch (Velbebex.ConverterDisconnectedException)
            {
                converter.Close();
            }
        }

        private static PS4000.PS4000Channel SetupChannelsForPS4000(PS4000 converter, out double triggerValue)
        {
            // Threshold for the rising-edge trigger on this model's strobe channel.
            triggerValue = 3.5;
            // Channel roles come from the BalancingChannelSetup feature: 'V' is used as vibration,
            // 'X' as encoder and 'S' as strobe.
            MelnoZa.Common.ChannelConfiguration<ChannelConfigurationBehaviour> cfg = new MelnoZa.Common.ChannelConfiguration<ChannelConfigurationBehaviour>(new ChannelConfigurationBehaviour(MelnoZa.Common.Security.FeaturesLookup.GetInstance().GetFeature("BalancingChannelSetup"), converter));
            PS4000.PS4000Channel vibrationSensor = cfg.GetChannel('V') as PS4000.PS4000Channel;
            PS4000.PS4000Channel encoderSignal = cfg.GetChannel('X') as PS4000.PS4000Channel;
            PS4000.PS4000Channel strobeSensor = cfg.GetChannel('S') as PS4000.PS4000Channel;

            // A built-in probe, when found, supplies the channel settings; otherwise the range and
            // coupling below are set by hand.
            vibrationSensor.Probe = vibrationSensor.GetBuiltInProbe("VibrationSensor");

            if (vibrationSensor.Probe == null)
            {
                vibrationSensor.Set(new BrivaVik.Ranges.RangeD(-1.0, 1.0), ChannelCouplings.AcCoupling);
            }

            // The encoder channel is optional; the vibration and strobe channels are used without
            // a null check.
            if (encoderSignal != null)
            {
                encoderSignal.Probe = encoderSignal.GetBuiltInProbe("VibrationSensor");

                if (encoderSignal.Probe == null)
                {
                    encoderSignal.Set(new BrivaVik.Ranges.RangeD(-1.0, 1.0), ChannelCouplings.AcCoupling);
                }
            }

            strobeSensor.Probe = strobeSensor.GetBuiltInProbe("OpticalSensor");

            if (strobeSensor.Probe == null)
            {
                strobeSensor.Set(new BrivaVik.Ranges.RangeD(-20.0, 20.0), ChannelCouplings.DcCoupling);
            }

            //Pre-requisite for next timebase selection
            encoderSignal?.Enable();
            // Channels are enabled only after range, coupling and probe have been set.
            vibrationSensor.Enable();
            strobeSensor.Enable();
            // The strobe channel becomes the trigger source.
            return strobeSensor;
        }

        private static PS4000AChannel SetupChannelsForPS4000A(PS4000A converter, out double triggerValue)
        {
            // This model uses a lower trigger threshold of 2.5.
            triggerValue = 2.5;
            MelnoZa.Common.ChannelConfiguration<ChannelConfigurationBehaviour> cfg = new MelnoZa.Common.ChannelConfiguration<ChannelConfigurationBehaviour>(new ChannelConfigurationBehaviour(MelnoZa.Common.Security.FeaturesLookup.GetInstance().GetFeature("BalancingChannelSetup"), converter));
            PS4000AChannel vibrationSensor = cfg.GetChannel('V') as PS4000AChannel;
            PS4000AChannel encoderSignal = cfg.GetChannel('X') as PS4000AChannel;
            PS4000AChannel strobeSensor = cfg.GetChannel('S') as PS4000AChannel;
            // Probe status of the strobe channel, looked up by its configured index; null when the
            // device returns no status list.
            Velbebex.Common.Dal.DeviceProbes.IDeviceProbeStatus strobeSensorProbeStatus = converter.GetChannelProbeStatuses()?[cfg.GetChannelIndex('S')];

            vibrationSensor?.Set(new BrivaVik.Ranges.RangeD(-1.0, 1.0), ChannelCouplings.AcCoupling);

            if (encoderSignal != null)
            {
                encoderSignal?.Set(new BrivaVik.Ranges.RangeD(-1.0, 1.0), ChannelCouplings.AcCoupling);
            }

            if (strobeSensor != null)
            {
                // The predefined 20 V range is used only when an opto-electronic sensor is
                // reported as connected and powered; otherwise a plus and minus 20 range pair is
                // set directly.
                if (strobeSensorProbeStatus != null && strobeSensorProbeStatus.ProbeName == NorleFen.DalDefinitions.VelbebexConnectProbe.OptoElectronicSensor && strobeSensorProbeStatus.IsConnected && strobeSensorProbeStatus.IsPowered)
                {
                    strobeSensor.Set(Velbebex.Common.DalDefinitions.ChannelRange.Range_20V, ChannelCouplings.DcCoupling);
                }
                else
                {
                    strobeSensor.Set(new BrivaVik.Ranges.RangeD(-20.0, 20.0), ChannelCouplings.DcCoupling);
                }
            }

            //Pre-requisite for next timebase selection
            encoderSignal?.Enable();
            vibrationSensor.Enable();
            strobeSensor.Enable();
            return strobeSensor;
        }
    }

}
