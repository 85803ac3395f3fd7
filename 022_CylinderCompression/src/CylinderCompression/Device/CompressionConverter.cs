using Velbebex.Common;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Common.DalDefinitions;
using Velbebex.Devices;
using Velbebex.Devices.Triggers;
using NorleFen.DalDefinitions;

using BrivaVik.Signals;
using BrivaVik.Ranges;

namespace CylinderCompression.Device
{
    public class CompressionConverter
    {
        /// <summary>
        /// At 10000 samples per second, 15000 samples give a capture window of 1.5 seconds.
        /// </summary>
        const int k_constMin_Count = 15000;             // (total range = min_count * 1/rate)
        const int k_constMin_Rate = 10000;              // (Hz)

        private readonly IConverter mConverter;

        #region Constructor
        public CompressionConverter(IConverter converter)
        {
            this.mConverter = converter;
        }
        #endregion

        public bool HasDevice
        {
            get { return this.mConverter != null; }
        }

        #region Public Members
        public ITimeBase TimeBase
        {
            // Throws when no converter was given; check HasDevice first.
            get => this.mConverter.TimeBase;
        }

        public void Stop()
        {
            this.mConverter?.Stop();
        }

        public void Start()
        {
            //******** set up channels

            this.mConverter.DisableAllChannels();

            // channel A = signal triggering channel and the source of waveform channel A on signal analyser.
            // DC coupled: CompressionMonitor and the analyser judge the battery's own level (8 V, 11 V,
            // 5 V), which AC coupling would take away.
            this.mConverter.Channel[0].Set(new RangeD(-20, 20), ChannelCouplings.DC);
            this.mConverter.Channel[0].Enable();

            // channel B = signal on waveform channel B and when triggering
            var chanStatus = this.mConverter.GetChannelProbeStatuses()?[1];
            // Channel B range depends on the probe: 40 V for one probe type and 80 V for the
            // other, and only when that probe is connected and powered; otherwise it uses the plus
            // or minus 20 V range of channel A.
            var is24voltSensor = chanStatus?.ProbeName == VelbebexConnectProbe.CSP_P001A;
            var cs5Status = chanStatus?.ProbeName == VelbebexConnectProbe.CS_P002A;

            if ((is24voltSensor || cs5Status) &&
                chanStatus.IsConnected && chanStatus.IsPowered)
                this.mConverter.Channel[1].Set(is24voltSensor ? ChannelRange.R_40_0_volts : ChannelRange.R_80_0_volts,
                    ChannelCouplings.ACCoupling);
            else
                this.mConverter.Channel[1].Set(new RangeD(-20, 20), ChannelCouplings.ACCoupling);
            this.mConverter.Channel[1].Enable();

            this.mConverter.CaptureMode = CaptureModes.Block;

            //  capture window length on signal analyser
            this.mConverter.TimeBase.Count = k_constMin_Count;
            //  sampling rate on the signal analyser
            this.mConverter.TimeBase.Rate = k_constMin_Rate;

            //*** Setup Trigger
            this.mConverter.Trigger.Source = new NoTrigger();

            // A failed start is logged and retried once after a stop; a second failure reaches the
            // caller.
            try
            {
                this.mConverter.Start();
            }
            catch (System.Exception ex)
            {
                Tracer.WriteException(System.Diagnostics.TraceLevel.Error, "Exception", ex, true);
                this.mConverter.Stop();
                this.mConverter.Start();
            }
        }

        public Signal[] GetData() =>
            this.mConverter.GetData();
        #endregion
    }
}
