using System;

namespace Velbebex.Services.Engineering
{
    /// <summary>
    /// The constants the graph views start from.
    /// </summary>
    public static class MajorConstants
    {
        /// <summary>One: no zoom, a scale of one device pixel a unit.</summary>
        public const double ValueOne = 1.0;
    }

    /// <summary>
    /// The 1-2-5 series (1, 2, 5, 10, 20, 50 ...) as an even scale for sliders: each step of the series is one
    /// index, 1 at index 0; values between steps lie between their indices in proportion.
    /// </summary>
    public static class OneTwoFiveScaler
    {
        private static readonly double[] Steps = { 1, 2, 5, 10 };

        /// <summary>The index of a value of at least 1: 1 gives 0, 2 gives 1, 5 gives 2, 10 gives 3, 3.5 gives 1.5.</summary>
        public static double ScaleValueToIndex(double value)
        {
            var decade = Math.Floor(Math.Log10(value) + 1e-12);
            var mantissa = value / Math.Pow(10, decade);
            var step = mantissa < 2 ? 0 : mantissa < 5 ? 1 : 2;
            return 3 * decade + step + (mantissa - Steps[step]) / (Steps[step + 1] - Steps[step]);
        }

        /// <summary>The value of an index: the inverse of <see cref="ScaleValueToIndex"/>.</summary>
        public static double ScaleIndexToValue(double index)
        {
            var whole = Math.Floor(index);
            var decade = Math.Floor(whole / 3);
            var step = (int)(whole - 3 * decade);
            return (Steps[step] + (index - whole) * (Steps[step + 1] - Steps[step])) * Math.Pow(10, decade);
        }
    }
}
