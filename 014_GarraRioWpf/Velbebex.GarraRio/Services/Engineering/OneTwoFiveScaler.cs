using System;

namespace Velbebex.Services.Engineering
{
    /// <summary>
    /// Numbers the zoom and scale controls share.
    /// </summary>
    public static class MajorConstants
    {
        public const double ValueOne = 1.0;
    }

    /// <summary>
    /// The 1-2-5 sequence of zoom and scale steps (1, 2, 5, 10, 20, 50 ...), counted from 1.
    /// </summary>
    public static class OneTwoFiveScaler
    {
        /// <summary>
        /// The place in the sequence of the step at or just below <paramref name="value"/>: 1 gives 0,
        /// 2 gives 1, 5 gives 2, 10 gives 3, 7 gives 2; values up to 1 give 0.
        /// </summary>
        public static double ScaleValueToIndex(double value)
        {
            if (!(value > MajorConstants.ValueOne))
            {
                return 0;
            }

            // A small allowance keeps the steps themselves (e.g. 1000) from falling below their place.
            double decades = Math.Floor(Math.Log10(value) + 1e-9);
            double mantissa = value / Math.Pow(10, decades);
            int inDecade = mantissa >= 5 - 1e-9 ? 2 : mantissa >= 2 - 1e-9 ? 1 : 0;
            return decades * 3 + inDecade;
        }
    }
}
