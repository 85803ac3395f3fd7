/*
 * Finds channels by the class of their Y-axis units, so two unit instances of the same class count
 * as equal whatever they hold. Inactive channels and channels without Y units are skipped.
 */
using System;
using System.Collections.Generic;
using Velbebex.Automotive.DSP;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph
{
    public static class FftLineGraphChannelCollectionExtensionMethods
    {
        public static FftLineGraphChannel FirstOrDefaultActiveChannelUsingYUnits(this IEnumerable<FftLineGraphChannel> channels, UnitBase units)
        {
            // Calling GetType on a null units argument throws NullReferenceException.
            return channels.FirstOrDefaultActiveChannelUsingYUnits(units.GetType());
        }

        public static FftLineGraphChannel FirstOrDefaultActiveChannelUsingYUnits(this IEnumerable<FftLineGraphChannel> channels, Type units)
        {
            foreach (FftLineGraphChannel channel in channels)
            {
                if (!channel.Active)
                    continue;

                // Compares exact runtime types, so units of a subclass of the requested type do
                // not match. The first match in enumeration order wins, and null is returned when
                // nothing matches.
                if (channel.YAxisUnits is not null && channel.YAxisUnits.GetType() == units)
                    return channel;
            }

            return null;
        }

        public static bool ActiveChannelExistsUsingYUnits(this IEnumerable<FftLineGraphChannel> channels, Type units)
        {
            return channels.FirstOrDefaultActiveChannelUsingYUnits(units) is not null;
        }

        public static bool ActiveChannelExistsUsingYUnits(this IEnumerable<FftLineGraphChannel> channels, UnitBase units)
        {
            return channels.ActiveChannelExistsUsingYUnits(units.GetType());
        }
    }
}
