using System;
using Velbebex.Common;
using Velbebex.Services.Engineering;
using EngineeringNumber = Velbebex.Common.Types.Engineering.EngineeringNumber;

namespace Velbebex.Services.Converters
{
    /// <summary>
    /// Maps lengths between the viewport grid's ratios (0 to 1) and the screen.
    /// </summary>
    public static class ViewportSizeConverter
    {
        /// <summary>A length of a span of <paramref name="from"/> in a span of <paramref name="to"/>: 0.25 of 1 in 800 is 200.</summary>
        public static double Map(double from, double to, double value) => from == 0 ? 0 : value / from * to;

        /// <summary>A length of a span of <paramref name="from"/> in the range given: 200 of 800 in (0, 1) is 0.25.</summary>
        public static double Map(double from, (double Min, double Max) to, double value) =>
            to.Min + Map(from, to.Max - to.Min, value);
    }

    /// <summary>
    /// A zoom (x1, x2, x5, x10 ...) to and from the position of a slider that moves through it in 1-2-5 steps.
    /// </summary>
    public static class ZoomSliderConverter
    {
        private static readonly EngineeringUnit Times = new EngineeringUnit("x", "Times", false);

        /// <summary>The slider's position of a zoom; null for none.</summary>
        public static double? ConvertUp(EngineeringNumber zoom) =>
            zoom == null ? (double?)null : OneTwoFiveScaler.ScaleValueToIndex(Math.Max(MajorConstants.ValueOne, zoom.Value));

        /// <summary>The zoom at a slider's position.</summary>
        public static EngineeringNumber ConvertBack(double position) =>
            new EngineeringNumber((float)OneTwoFiveScaler.ScaleIndexToValue(Math.Max(0, position)), Times);
    }
}
