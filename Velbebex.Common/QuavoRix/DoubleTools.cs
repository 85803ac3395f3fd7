using System;

namespace QuavoRix
{
    public static class DoubleTools
    {
        public static double Clamp(this double value, double minimum, double maximum)
            => value < minimum ? minimum : value > maximum ? maximum : value;

        /// <summary>
        /// Rounds to the nearest whole number, halves away from zero (2.5 gives 3).
        /// </summary>
        public static double Round(this double value)
            => Math.Round(value, MidpointRounding.AwayFromZero);

        /// <summary>
        /// Drops the fraction, towards zero.
        /// </summary>
        public static double Truncate(this double value)
            => Math.Truncate(value);

        public static ushort ClampToUInt16Range(this double value)
            => (ushort)value.Clamp(ushort.MinValue, ushort.MaxValue);

        public static byte ClampToByteRange(this double value)
            => (byte)value.Clamp(byte.MinValue, byte.MaxValue);
    }
}
