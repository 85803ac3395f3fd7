using System;
using BrivaVik.Ranges;

namespace Velbebex.Common.DalDefinitions
{
    /// <summary>
    /// Converts between driver range indices and ranges in volts.
    /// </summary>
    public static class ChannelRangeConverter
    {
        private static readonly ChannelRange[] nativeRanges =
        {
            ChannelRange.Range_10MV, ChannelRange.Range_20MV, ChannelRange.Range_50MV, ChannelRange.Range_100MV,
            ChannelRange.Range_200MV, ChannelRange.Range_500MV, ChannelRange.Range_1V, ChannelRange.Range_2V,
            ChannelRange.Range_5V, ChannelRange.Range_10V, ChannelRange.Range_20V, ChannelRange.Range_50V,
            ChannelRange.Range_100V
        };

        public static RangeD ToRange(ChannelRange range)
        {
            var minMax = range.ToMinMaxTuple();
            return new RangeD(minMax.Item1, minMax.Item2);
        }

        /// <summary>
        /// The smallest native range that holds the given volts.
        /// </summary>
        public static ChannelRange FromRange(RangeD range)
        {
            foreach (var nativeRange in nativeRanges)
                if (ToRange(nativeRange).Includes(range))
                    return nativeRange;

            throw new ArgumentOutOfRangeException(nameof(range), range, "No input range holds this range.");
        }

        /// <summary>
        /// The smallest native range that holds a probe's range, already converted back to volts
        /// at the scope input.
        /// </summary>
        public static ChannelRange FromProbeRange(RangeD range)
        {
            return FromRange(range);
        }
    }
}
