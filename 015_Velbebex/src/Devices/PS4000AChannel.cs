/*
 * Wraps one channel of a device driven through the PS4000A driver calls. It keeps range, coupling,
 * enable flag, probe and trigger thresholds in fields and pushes them to the device through
 * SetChannel. Assigning Enabled, or changing HardwareRange (which Range goes through) or the
 * coupling in Set(RangeD, ...), writes to the device. Thresholds, Set(ChannelRange, ...) and probe
 * swaps only change fields. Ranges are converted through PS4000ARanges, and with a probe attached
 * the reported range is the probe's Convert of the hardware range. Thresholds are scaled into
 * 16-bit driver counts against the current range's upper bound.
 */
#region Using Directives

using Velbebex.Common.DalDefinitions;
using Velbebex.Devices.Triggers;
using Velbebex.Drivers;
using System;
using Settings = Velbebex.Common.Dal.Settings;
using Definitions = Velbebex.Common.DalDefinitions.Definitions;

#endregion

namespace Velbebex.Devices
{
    /// <summary>
    /// Class encapsulating a channel of the PS4000.  
    /// </summary>
    public sealed class PS4000AChannel : IChannel, ITriggerSource, IProbeSource
    {
        /// <summary>
        /// Driver threshold counts are clamped to ±32764 by thresholdRange in GetDriverThreshold,
        /// just inside the Int16 limit of ±32767.
        /// </summary>
        const int THRESHOLD_MAX = 32764;
        const int THRESHOLD_MIN = -32764;
        const ChannelRange DEFAULT_PS4000A_CHANNEL_RANGE = ChannelRange.HR_0V05;
        public const ChannelRange PS4000A_DEFAULT_RANGE = ChannelRange.HR_100V;
        public const bool PS4000A_DEFAULT_DC_COUPLED = false;

        // Distance between a standard range and the matching vibration sensor range.
        private const int VIBRATION_SENSOR_RANGE_OFFSET = 18;

        private static readonly BrivaVik.Ranges.RangeI thresholdRange = new BrivaVik.Ranges.RangeI(
                                                        THRESHOLD_MIN,
                                                        THRESHOLD_MAX);

        /// <summary>
        /// Entry i is the range for ChannelRange value i, smallest first. It holds the same entries
        /// as PS4000ARanges.ranges, and the two must stay in step: HardwareRange matches against
        /// this table while its getter reads the other.
        /// </summary>
        private static readonly BrivaVik.Ranges.RangeD[] ranges =
        {
                new BrivaVik.Ranges.RangeD( -0.01, 0.01 ),
                new BrivaVik.Ranges.RangeD( -0.02, 0.02 ),
                new BrivaVik.Ranges.RangeD( -0.05, 0.05 ),
                new BrivaVik.Ranges.RangeD( -0.1, 0.1 ),
                new BrivaVik.Ranges.RangeD( -0.2, 0.2 ),
                new BrivaVik.Ranges.RangeD( -0.5, 0.5 ),
                new BrivaVik.Ranges.RangeD( -1, 1 ),
                new BrivaVik.Ranges.RangeD( -2, 2 ),
                new BrivaVik.Ranges.RangeD( -5, 5 ),
                new BrivaVik.Ranges.RangeD( -10, 10 ),
                new BrivaVik.Ranges.RangeD( -20, 20 ),
                new BrivaVik.Ranges.RangeD( -50, 50 ),
                new BrivaVik.Ranges.RangeD( -100, 100 )
        };

        #region Fields
        /// <summary>
        /// Parent PS4000 device.  
        /// Note that the index parameter is the enum of the channel.
        /// </summary>
        internal readonly IConverter Device;

        /// <summary>
        /// Zero-based index of the channel.
        /// </summary>
        internal readonly int Index;

        /// <summary>
        /// Name of the channel.  Set only in constructor.
        /// </summary>
        internal readonly string name;
        // Copy of set of range of measurement as supported on device.
        private readonly BrivaVik.Ranges.RangeD[] availableRanges;

        // Channel enabled state.
        internal bool enabled;

        // Probe attached.
        internal IProbe probe;

        // Channel AC or DC coupled.
        internal bool dcCoupled;

        // Channel range applied to the device.
        internal ChannelRange deviceChannelRange;

        /// <summary>
        /// Trigger edge read through Direction; only Rising and Falling are mapped there, and any
        /// other value throws ConverterException when Direction is read.
        /// </summary>
        internal Settings.TriggerThresholdDirection triggerThresholdDirection;

        /// <summary>
        /// Threshold values are in the units of Range, that is after any probe conversion, and are
        /// turned into driver counts by GetDriverThreshold only when read.
        /// </summary>
        private double upperThreshold;
        private double lowerThreshold;
        private double threshold;
        /// <summary>
        /// Passed unchanged as the analogue offset in every SetChannel call, whether the channel is
        /// enabled or not.
        /// </summary>
        private float analogueOffset;

        #endregion

        #region Properties

        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Gets the set of available ranges of measurement for this channel.
        /// </summary>
        public BrivaVik.Ranges.RangeD[] AvailableRanges
        { get { return availableRanges; } }

        /// <summary>
        /// Gets the state of the channel.
        /// Set true to enable the channel, set false to disable the channel.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return enabled;
            }
            // Sends the channel settings on every assignment, even when the value is unchanged, so
            // Enable and Disable also resend the current configuration.
            set
            {
                enabled = value;
                SetChannel();
            }
        }
        /// <summary>
        /// Gets or sets the transformed range of measurement for this channel.
        /// 
        /// Available for viewing when an IProbe has been associated with this channel, 
        /// otherwise, it is identical to the referenced Range.
        /// 
        /// Always returns the cached setting do not use this to determine what set of ranges are available.
        /// </summary>
        public BrivaVik.Ranges.RangeD Range
        {
            get
            {
                // With a probe the range is reported in probe units; for example, a probe whose
                // Convert scales by ten would turn a hardware ±5 into ±50.
                if (probe != null)
                {
                    return probe.Convert(HardwareRange);
                }
                else
                {
                    return HardwareRange;
                }
            }

            set
            {
                // The requested range becomes a ChannelRange (the enclosing entry without a probe,
                // an exact match after InvConvert with one), then a table range, then goes through
                // HardwareRange, so a result at index 0 or 1 still throws there.
                HardwareRange = PS4000ARanges.ToRange(ConvertToDeviceChannelRange(value));
            }
        }

        public BrivaVik.Ranges.RangeD HardwareRange
        {
            get { return PS4000ARanges.ToRange(deviceChannelRange); }
            set
            {
                // The search starts at index 2, so ±0.01 and ±0.02 are never accepted and end in
                // the ArgumentOutOfRangeException below.
                for (int i = 2; i < ranges.Length; i++)
                    if (ranges[i] == value)
                    {
                        // An unchanged index returns without a driver call; a new one is stored
                        // and sent.
                        if ((int)deviceChannelRange != i)
                        {
                            deviceChannelRange = (ChannelRange)i;
                            SetChannel();
                        }
                        return;
                    }

                throw new ArgumentOutOfRangeException("value", "HardwareRange range not available");
            }
        }

        internal Definitions.ThresholdDirection Direction
        {
            get
            {
                switch (triggerThresholdDirection)
                {
                    case Settings.TriggerThresholdDirection.Rising: return Definitions.ThresholdDirection.Rising;
                    case Settings.TriggerThresholdDirection.Falling: return Definitions.ThresholdDirection.Falling;
                    default: throw new ConverterException(string.Format("Unknown mode: {0} ({1})", triggerThresholdDirection, (int)triggerThresholdDirection));
                }
            }
        }

        public double UpperThreshold
        {
            get { return upperThreshold; }
            set
            {
                // Checked against Range, the probe-converted range, so the limit moves when the
                // probe or hardware range changes; thresholds already stored are not rechecked
                // then. Only the field is set; nothing is sent to the device.
                if (Range.Excludes(value))
                    throw new ArgumentOutOfRangeException("value");
                if (upperThreshold != value)
                    upperThreshold = value;
            }
        }

        public double LowerThreshold
        {
            get { return lowerThreshold; }
            set
            {
                if (Range.Excludes(value))
                    throw new ArgumentOutOfRangeException("value");
                if (lowerThreshold != value)
                    lowerThreshold = value;
            }
        }

        /// <summary>
        /// Example: range ±5 and upper threshold 2.5 give 2.5 / 5 * 32767 = 16383.5, which
        /// Math.Round rounds to even as 16384; a threshold of 5 gives 32767 and is clamped to
        /// 32764.
        /// </summary>
        internal Int16 driverUpperThreshold { get { return GetDriverThreshold(UpperThreshold); } }
        internal Int16 driverLowerThreshold { get { return GetDriverThreshold(LowerThreshold); } }
        /// <summary>
        /// The Int16 count is reinterpreted as UInt16, so a negative count such as -100 becomes
        /// 65436.
        /// </summary>
        internal UInt16 driverThreshold { get { return (UInt16)GetDriverThreshold(threshold); } }

        /// <summary>
        /// The names PS4000A reads. Its trigger properties pass (UpperThresholdCounts,
        /// UpperHysteresis, autoTrigger + 1000) where PS4000 passes (upper threshold, lower
        /// threshold, hysteresis + 1000), so they are the same three driver values.
        /// </summary>
        internal int ChannelIndex { get { return Index; } }
        internal ChannelRange DriverRange { get { return deviceChannelRange; } }
        internal bool AC { get { return !dcCoupled; } }
        internal Int16 UpperThresholdCounts { get { return driverUpperThreshold; } }
        internal Int16 UpperHysteresis { get { return driverLowerThreshold; } }
        internal UInt16 autoTrigger { get { return driverThreshold; } }

        #endregion
        #region Constructors

        /// <summary>
        /// Starts disabled at HR_20V and sends nothing to the device; availableRanges refers to the
        /// shared static table, not a copy of it.
        /// </summary>
        public PS4000AChannel(IConverter device, int index, string name, float analogueOffset)
        {
            this.Device = device;
            this.Index = index;
            this.name = name;
            this.analogueOffset = analogueOffset;
            this.availableRanges = ranges;
            this.deviceChannelRange = ChannelRange.HR_20V;
            this.enabled = false;
        }

        #endregion

        #region Public Methods

        public void Set(BrivaVik.Ranges.RangeD range, ChannelCouplings coupling)
        {
            // The range is applied first, so if it throws the coupling is left as it was; changing
            // both can cause two SetChannel calls.
            HardwareRange = PS4000ARanges.ToRange(ConvertToDeviceChannelRange(range));
            bool newDcCoupled = (coupling == ChannelCouplings.DC);
            if (dcCoupled != newDcCoupled)
            {
                dcCoupled = newDcCoupled;
                SetChannel();
            }
        }

        public void Enable()
        {
            Enabled = true;
        }

        /// <summary>
        /// Stores range and coupling without checking the range or calling the driver; they reach
        /// the device on the next Enabled assignment, range change or coupling change through the
        /// other Set.
        /// </summary>
        public void Set(ChannelRange channelRange, ChannelCouplings coupling)
        {
            deviceChannelRange = channelRange;
            dcCoupled = (coupling == ChannelCouplings.DC);
        }

        public void Disable()
        {
            Enabled = false;
        }

        #endregion

        #region IProbeSource Members

        public IProbe Probe
        {
            get { return probe; }

            // The range index is moved by VIBRATION_SENSOR_RANGE_OFFSET whenever a vibration
            // sensor is swapped for any other probe or none, and back. Nothing is sent to the
            // device here.
            set
            {
                var oldProbe = probe;

                if (probe != value)
                {
                    probe = value;
                    // A probe counts as a vibration sensor only if it is a PS4000 channel probe
                    // whose Type is VibrationSensor; assigning the probe already held changes
                    // nothing.
                    bool wasSensor = (oldProbe is PS4000.PS4000Channel.TPS4000ChannelProbe) && (((PS4000.PS4000Channel.TPS4000ChannelProbe)oldProbe).Type == PS4000.PS4000Channel.PS4000Probes.VibrationSensor);
                    bool isSensor = (probe is PS4000.PS4000Channel.TPS4000ChannelProbe) && (((PS4000.PS4000Channel.TPS4000ChannelProbe)probe).Type == PS4000.PS4000Channel.PS4000Probes.VibrationSensor);

                    if (isSensor && !wasSensor)
                    {
                        // Example: index 9 becomes 27 when a sensor is attached, and removing the
                        // sensor turns 27 back into 9; indexes past the table are resolved by
                        // PS4000ARanges.ToRange through ToMinMaxTuple.
                        deviceChannelRange = (ChannelRange)((int)deviceChannelRange + VIBRATION_SENSOR_RANGE_OFFSET);
                    }
                    else if (wasSensor && !isSensor)
                    {
                        deviceChannelRange = (ChannelRange)((int)deviceChannelRange - VIBRATION_SENSOR_RANGE_OFFSET);
                    }
                }
            }
        }

        /// <summary>
        /// No built-in probes are offered, so every name gives null.
        /// </summary>
        public IProbe GetBuiltInProbe(string name)
        { return null; }

        #endregion

        #region Private Methods

        private ChannelRange ConvertToDeviceChannelRange(BrivaVik.Ranges.RangeD range)
        {
            // Without a probe the narrowest table entry accepting the range is taken. With one,
            // the range is mapped back through InvConvert and must then match an entry exactly, or
            // ToChannelRange throws ArgumentException.
            if (probe == null)
            {
                return PS4000ARanges.ToEnclosingChannelRange(range);
            }
            else
            {
                return PS4000ARanges.ToChannelRange(probe.InvConvert(range));
            }
        }

        private Int16 GetDriverThreshold(double source)
        {
            // Divides by the probe-converted Range.High, so the threshold and the range must be in
            // the same units.
            return (Int16)thresholdRange.Limit((int)Math.Round(source / Range.High * Int16.MaxValue));
        }

        private void SetChannel()
        {
            // If the parent device does not implement IDriverStatusChecker, the method returns and
            // nothing reaches the driver.
            if (!(Device is IDriverStatusChecker d))
                return;

            // An enabled channel sends its coupling (DC as 1, AC as 0, per ChannelCouplings),
            // stored range and offset. A disabled one sends AC and HR_100V while the stored
            // settings are kept for the next enable. The status returned by CheckDriverStatus is
            // discarded.
            if (enabled)
                d.CheckDriverStatus(
                    Velbebex.Drivers.PS4000A.SetChannel(
                        Device.Handle,
                        (Definitions.Channel)Index,
                        (BOOL)true,
                        (Int16)(dcCoupled ? ChannelCouplings.DC : ChannelCouplings.AC),
                        deviceChannelRange,
                        analogueOffset));
            else
                d.CheckDriverStatus(
                    Velbebex.Drivers.PS4000A.SetChannel(
                        Device.Handle,
                        (Definitions.Channel)Index,
                        (BOOL)false,
                        (Int16)ChannelCouplings.AC,
                        ChannelRange.HR_100V,
                        analogueOffset));
        }
        #endregion

        /// <summary>
        /// Low and High pairs with consecutive values from 13 to 30.
        /// </summary>
        internal enum PS4000AChannelConfiguration
        {
            VS_10_100ms_16ms_Low = 13,
            VS_10_100ms_16ms_High = 14,
            VS_10_100ms_32ms_Low = 15,
            VS_10_100ms_32ms_High = 16,
            VS_10_100ms_64ms_Low = 17,
            VS_10_100ms_64ms_High = 18,
            VS_10_100ms_128ms_Low = 19,
            VS_10_100ms_128ms_High = 20,
            VS_10_100ms_256ms_Low = 21,
            VS_10_100ms_256ms_High = 22,
            VS_10_100ms_512ms_Low = 23,
            VS_10_100ms_512ms_High = 24,
            VS_10_100ms_1000ms_Low = 25,
            VS_10_100ms_1000ms_High = 26,
            VS_10_100ms_1006ms_Low = 27,
            VS_10_100ms_1006ms_High = 28,
            VS_10_100ms_1012ms_Low = 29,
            VS_10_100ms_1012ms_High = 30
        }
    }
}
