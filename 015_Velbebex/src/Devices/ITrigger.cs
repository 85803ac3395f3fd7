/*
 * Trigger settings: a readable and writable source, plus write-only direction, level and
 * auto-trigger values.
 */
using Velbebex.Devices.Triggers;
using Settings = Velbebex.Common.Dal.Settings;

namespace Velbebex.Devices
{
    public interface ITrigger
    {
        ITriggerSource Source { get; set; }

        Settings.TriggerThresholdDirection Mode { set; }

        double Value { set; }

        double AutoTrigger { set; }
    }
}
