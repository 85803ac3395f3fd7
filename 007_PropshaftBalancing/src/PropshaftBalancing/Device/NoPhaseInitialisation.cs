/*
 * Configures a capture device for balancing in continuous streaming mode at 62,500 samples per
 * second with 262,144 samples per block. That is about 4.19 s of data per block (262144 / 62500).
 * No trigger is used. After all channels are disabled, only the PS4000 and PS4000A families get
 * their vibration channel ('V') and sensor channel ('S') enabled. Any other converter keeps every
 * channel disabled.
 */
using Velbebex;
using Velbebex.Common.DalDefinitions;
using Velbebex.Devices;
using BrivaVik.Ranges;

using MelnoZa.Common;
using MelnoZa.Common.Security;
using NorleFen.DalDefinitions;

namespace PropshaftBalancing.Device {
    public static class NoPhaseInitialisation {
        public const int SampleRate = 62500;
        public const int NumSamples = 262144; //(1<<18)

        public static void SetupDevice(IConverter converter) {
            if (converter == null)
                return;

            try {
                converter.DisableAllChannels();
                if (converter is PS4000)
                    ConfigurePS4000(converter as PS4000);
                else if (converter is PS4000A)
                    ConfigurePS4000A(converter as PS4000A);

                // The time base is first moved to its top rate with a 1000-sample count, and only
                // then set to the final rate and count.
                converter.CaptureMode = CaptureModes.Streaming;
                converter.TimeBase.Rate = converter.TimeBase.RateLimits.High;
                converter.TimeBase.Count = 1000;
                converter.TimeBase.Rate = (double)SampleRate;
                converter.TimeBase.Count = (long)NumSamples;

                converter.Trigger.Source = new NoTrigger();

            } catch (ConverterNotFoundException) {
                converter.Close();
            } catch (ConverterDisconnectedException) {
                converter.Close();
            }
        }

        private static void ConfigurePS4000(PS4000 converter) {
            var configuration = new ChannelConfiguration<ChannelConfigurationBehaviour>(new ChannelConfigurationBehaviour(FeaturesLookup.GetInstance().GetFeature("BalancingChannelSetup"), converter));

            var vibration = configuration.GetChannel('V') as PS4000.PS4000Channel;
            var optical = configuration.GetChannel('S') as PS4000.PS4000Channel;
            // The built-in probe lookup may return null, and that case then decides the range.
            vibration.Probe = vibration.GetBuiltInProbe("VibrationSensor");
            // If we do not have a vibration probe configured, then sensitivity needs to be reduced 
            if (vibration.Probe == null)
                vibration.Set(new RangeD(-1, 1), ChannelCouplings.DC);

            optical.Probe = optical.GetBuiltInProbe("OpticalSensor");
            // If we do not have an optical probe configured, then sensitivity needs to be increased 
            optical.Set(optical.Probe == null ? new RangeD(-20, 20) : new RangeD(-5, 5), ChannelCouplings.AC);

            vibration.Enable();
            optical.Enable();
        }

        private static void ConfigurePS4000A(PS4000A converter) {
            ChannelConfiguration<ChannelConfigurationBehaviour> channelSetup = new ChannelConfiguration<ChannelConfigurationBehaviour>(new ChannelConfigurationBehaviour(FeaturesLookup.GetInstance().GetFeature("BalancingChannelSetup"), converter));
            var vibration = channelSetup.GetChannel('V') as PS4000AChannel;
            var optical = channelSetup.GetChannel('S') as PS4000AChannel;
            
            // Get potentially connected optical probe.
            var deviceProbe = converter.GetChannelProbeStatuses()?[channelSetup.GetChannelIndex('S')];

            vibration.Set(new RangeD(-1, 1), ChannelCouplings.DC);
            
            // All four conditions must hold: a status exists, the probe name matches PRV_Strain,
            // and the probe is connected and powered.
            bool opticalProbeConnected = deviceProbe != null && deviceProbe.ProbeName == VelbebexConnectProbe.PRV_Strain && deviceProbe.IsConnected && deviceProbe.IsPowered;
            if (opticalProbeConnected) {
                optical.Set(VelbebexConnectRanges.PRV_Strain, ChannelCouplings.AC);
            } else {
                optical.Set(new RangeD(-20, 20), ChannelCouplings.AC);
            }
            
            vibration.Enable();
            optical.Enable();
        }
    }
}
