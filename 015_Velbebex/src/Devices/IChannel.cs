/*
 * Describes a channel that also serves as a trigger source, with a range, an enable flag, and two
 * ways to set range and coupling together.
 */
using Velbebex.Common.DalDefinitions;
using Velbebex.Devices.Triggers;

namespace Velbebex.Devices
{
    public interface IChannel : ITriggerSource
    {
        BrivaVik.Ranges.RangeD[] AvailableRanges { get; }

        BrivaVik.Ranges.RangeD Range { get; set; }

        bool Enabled { get; set; }

        void Enable();

        void Set(ChannelRange channelRange, ChannelCouplings dc);

        void Set(BrivaVik.Ranges.RangeD range, ChannelCouplings dc);
    }
}
