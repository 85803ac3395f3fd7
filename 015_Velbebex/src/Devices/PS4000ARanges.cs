/*
 * Converts between ChannelRange values and symmetric RangeD measurement ranges using a table
 * indexed by the enum value, smallest first. ToRange reads the table or, past its end, takes the
 * bounds from the range's ToMinMaxTuple. ToChannelRange needs an exact match, while
 * ToEnclosingChannelRange takes the first entry whose Includes accepts the range. Both reverse
 * lookups throw ArgumentException when nothing fits.
 */
#region Using Directives

using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Common.DalDefinitions;
using System;

#endregion

namespace Velbebex.Devices
{
    /// <summary>
    /// Conversions between device channel ranges and measurement ranges.
    /// </summary>
    internal static class PS4000ARanges
    {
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

        public static BrivaVik.Ranges.RangeD ToRange(ChannelRange range)
        {
            // Negative values throw; indexes 0 to 12 come from the table, so for example value 8
            // gives ±5.
            int index = (int)range;
            if (index < 0)
                throw new ArgumentOutOfRangeException("range");

            if (index < ranges.Length)
                return ranges[index];

            // Larger indexes, such as the vibration sensor ones PS4000AChannel makes by adding 18,
            // get their bounds from ToMinMaxTuple on the ChannelRange.
            var minMax = range.ToMinMaxTuple();
            return new BrivaVik.Ranges.RangeD(minMax.Item1, minMax.Item2);
        }

        /// <summary>
        /// Gets the channel range matching the given range exactly.
        /// </summary>
        public static ChannelRange ToChannelRange(BrivaVik.Ranges.RangeD range)
        {
            // Only the 13 table entries are searched, so ranges built for indexes past the table
            // are never matched here.
            for (int i = 0; i < ranges.Length; i++)
                if (ranges[i] == range)
                    return (ChannelRange)i;

            throw new ArgumentException("Voltage range does not exist: " + range.ToString(), "range");
        }

        /// <summary>
        /// Gets the smallest channel range that includes the given range.
        /// </summary>
        public static ChannelRange ToEnclosingChannelRange(BrivaVik.Ranges.RangeD range)
        {
            // Scanning smallest first means the first accepted entry is the narrowest one that
            // encloses the range.
            for (int i = 0; i < ranges.Length; i++)
                if (ranges[i].Includes(range))
                    return (ChannelRange)i;

            throw new ArgumentException("Voltage range does not exist: " + range.ToString(), "range");
        }
    }
}
