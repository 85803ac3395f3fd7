using System;
using System.Collections.Generic;
using System.Linq;
using BrivaVik.Ranges;
using NorleFen.Triggers;
using Velbebex.Common.Dal.Settings;
using Velbebex.GarraRio.Reactive.Channels;

namespace Velbebex.GarraRio.Reactive
{
    /// <summary>
    /// The trigger options: mode and type, the chosen source, the pre-trigger part, the advanced types'
    /// second threshold, hysteresis and times, and the digital and logic triggers' conditions.
    /// <see cref="Apply"/> gives the device what its trigger takes: a source, an edge and a level.
    /// </summary>
    public sealed partial class TriggerSettings
    {
        /// <summary>The digital inputs a digital trigger looks at (D0 to D15).</summary>
        public const int DigitalPins = 16;

        public TriggerMode Mode { get; set; } = TriggerMode.Auto;

        public TriggerType Type { get; set; } = TriggerType.SimpleEdge;

        /// <summary>The channel chosen to trigger on; kept while the mode is None.</summary>
        public string TriggerSource { get; set; }

        public ReactiveTriggerThresholdDirection ThresholdDirection { get; set; } = ReactiveTriggerThresholdDirection.Rising;

        /// <summary>Percent of a buffer before the trigger. The device classes put the trigger at half the buffer.</summary>
        public double PreTrigger { get; set; } = 50;

        /// <summary>The second threshold of the window types, in the source's unit.</summary>
        public double Level2 { get; set; }

        /// <summary>Hysteresis in percent of the source's range.</summary>
        public double Hysteresis { get; set; } = 1.5;

        /// <summary>Seconds from the trigger to the capture's time zero.</summary>
        public double Delay { get; set; }

        /// <summary>The pulse width, interval or dropout time of the advanced types, in seconds.</summary>
        public double Time1 { get; set; } = 1e-3;

        /// <summary>The upper time of a range of times.</summary>
        public double Time2 { get; set; } = 2e-3;

        /// <summary>The condition of each digital input in a digital trigger.</summary>
        public DigitalTriggerCondition[] DigitalConditions { get; } = Enumerable.Repeat(DigitalTriggerCondition.DontCare, DigitalPins).ToArray();

        /// <summary>The sources (by a channel's name) of a logic trigger; a source not listed is not looked at.</summary>
        public IDictionary<string, LogicTriggerSource> LogicSources { get; } = new Dictionary<string, LogicTriggerSource>();

        public LogicTriggerGate LogicGate { get; set; }

        /// <summary>
        /// Sets the level, refused as 015's channel refuses a threshold (<see cref="Velbebex.Devices.PS4000AChannel.UpperThreshold"/>):
        /// a level outside the source channel's range throws.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">The level is outside -Range to +Range.</exception>
        public void SetLevel(double level, ChannelSettings source)
        {
            if (source != null && new RangeD(-source.Range, source.Range).Excludes(level))
                throw new ArgumentOutOfRangeException(nameof(level), level, "The level is outside the range of channel " + source.Name + ".");
            Level = level;
        }

        /// <summary>
        /// Gives the device's trigger its settings: the chosen source, with the rising or falling edge of the
        /// direction. The device classes trigger on a level's edge alone, so in mode None, and for the types
        /// other than the edge types, the device has no source.
        /// </summary>
        public void Apply()
        {
            var edge = Type == TriggerType.SimpleEdge || Type == TriggerType.AdvancedEdge;
            Source = Mode == TriggerMode.None || !edge ? null : TriggerSource;
            Direction = ThresholdDirection == ReactiveTriggerThresholdDirection.Falling ? TriggerThresholdDirection.Falling : TriggerThresholdDirection.Rising;
        }
    }

    /// <summary>
    /// A source of a logic trigger: the state it must be in, judged against one threshold or a window of two,
    /// with hysteresis.
    /// </summary>
    public sealed class LogicTriggerSource
    {
        public LogicTriggerCondition Condition { get; set; } = LogicTriggerCondition.High;

        public LogicTriggerThresholdMode ThresholdMode { get; set; }

        /// <summary>The threshold, or the window's upper edge, in the source's unit.</summary>
        public double Threshold1 { get; set; }

        /// <summary>The window's lower edge.</summary>
        public double Threshold2 { get; set; }

        /// <summary>Hysteresis in percent of the source's range.</summary>
        public double Hysteresis { get; set; } = 1.5;
    }
}
