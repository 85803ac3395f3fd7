using Velbebex.Common.Dal.Settings;
using Velbebex.GarraRio.FileHandling;

namespace Velbebex.GarraRio.Reactive
{
    /// <summary>
    /// The trigger of a capture. A triggered buffer holds as many samples before the trigger as after it.
    /// </summary>
    public sealed partial class TriggerSettings
    {
        /// <summary>The name of the channel that triggers; null for none (the capture starts at once).</summary>
        public string Source { get; set; }

        public TriggerThresholdDirection Direction { get; set; } = TriggerThresholdDirection.Rising;

        /// <summary>The level in the source channel's probe unit.</summary>
        public double Level { get; set; }

        /// <summary>Seconds to wait for the trigger before the capture starts without it.</summary>
        public double AutoTrigger { get; set; } = 1;

        internal void Write(FileSettings settings)
        {
            settings.Set("Trigger.Source", Source ?? string.Empty);
            settings.Set("Trigger.Direction", Direction);
            settings.Set("Trigger.Level", Level);
            settings.Set("Trigger.AutoTrigger", AutoTrigger);
            settings.Set("Trigger.Mode", Mode);
            settings.Set("Trigger.Type", Type);
            settings.Set("Trigger.TriggerSource", TriggerSource ?? string.Empty);
            settings.Set("Trigger.ThresholdDirection", ThresholdDirection);
        }

        internal void Read(FileSettings settings)
        {
            var source = settings.GetString("Trigger.Source", Source);
            Source = string.IsNullOrEmpty(source) ? null : source;
            Direction = settings.GetEnum("Trigger.Direction", Direction);
            Level = settings.GetDouble("Trigger.Level", Level);
            AutoTrigger = settings.GetDouble("Trigger.AutoTrigger", AutoTrigger);
            Mode = settings.GetEnum("Trigger.Mode", Mode);
            Type = settings.GetEnum("Trigger.Type", Type);
            var chosen = settings.GetString("Trigger.TriggerSource", TriggerSource);
            TriggerSource = string.IsNullOrEmpty(chosen) ? null : chosen;
            ThresholdDirection = settings.GetEnum("Trigger.ThresholdDirection", ThresholdDirection);
        }
    }
}
