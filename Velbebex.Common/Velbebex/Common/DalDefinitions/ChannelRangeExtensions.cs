using System;

namespace Velbebex.Common.DalDefinitions
{
    public static class ChannelRangeExtensions
    {
        private static readonly double[] fullScale = { 0.01, 0.02, 0.05, 0.1, 0.2, 0.5, 1, 2, 5, 10, 20, 50, 100 };

        // Distance between a standard range and the matching vibration sensor range (PS4000AChannel).
        private const int VibrationSensorRangeOffset = 18;

        /// <summary>
        /// The (minimum, maximum) volts of a range: the native ranges, the vibration sensor ranges
        /// (a native range moved up by 18) and the probe ranges whose span the name gives.
        /// </summary>
        public static Tuple<double, double> ToMinMaxTuple(this ChannelRange range)
        {
            int index = (int)range;
            if (index >= 0 && index < fullScale.Length)
                return Tuple.Create(-fullScale[index], fullScale[index]);

            if (index - VibrationSensorRangeOffset >= 0 && index - VibrationSensorRangeOffset < fullScale.Length)
                return ToMinMaxTuple((ChannelRange)(index - VibrationSensorRangeOffset));

            switch (range)
            {
                case ChannelRange.R_40_0_volts: return Tuple.Create(-40d, 40d);
                case ChannelRange.R_80_0_volts: return Tuple.Create(-80d, 80d);
            }

            throw new ArgumentOutOfRangeException(nameof(range), range, "The span of this probe range is not known.");
        }
    }
}
