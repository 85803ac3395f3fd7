using System;
using System.Globalization;
using Velbebex.Common.Types.Engineering;

namespace Velbebex.Services.Converters
{
    /// <summary>
    /// The zoom slider: its position is the zoom factor's place in the 1-2-5 sequence (1 at 0, 2 at 1,
    /// 5 at 2, 10 at 3 ...).
    /// </summary>
    public static class ZoomSliderConverter
    {
        private static readonly double[] Mantissas = { 1, 2, 5 };

        /// <summary>
        /// The slider position of <paramref name="zoom"/>; null without a zoom.
        /// </summary>
        public static object ConvertUp(EngineeringNumber zoom) => zoom == null ? (object)null : Engineering.OneTwoFiveScaler.ScaleValueToIndex(zoom.Value);

        /// <summary>
        /// The zoom factor at slider position <paramref name="position"/> (a position between two steps takes the lower).
        /// </summary>
        public static object ConvertBack(double position)
        {
            int index = Math.Max(0, (int)Math.Floor(position));
            return Mantissas[index % 3] * Math.Pow(10, index / 3);
        }
    }

    /// <summary>
    /// Lengths of the viewport grid between its proportions (0 to 1) and the screen.
    /// </summary>
    public static class ViewportSizeConverter
    {
        /// <summary>
        /// <paramref name="value"/> on a scale of <paramref name="from"/> as a value on a scale of <paramref name="to"/>.
        /// </summary>
        public static double Map(double from, double to, double value) => value / from * to;

        /// <summary>
        /// A length of <paramref name="value"/> in a container of <paramref name="size"/> as a
        /// proportion, kept within <paramref name="range"/>.
        /// </summary>
        public static double Map(double size, (double Min, double Max) range, double value) =>
            Math.Max(range.Min, Math.Min(range.Max, value / size));
    }

    /// <summary>
    /// A channel's resolution enhancement as the channel options show it.
    /// </summary>
    public static class ChannelResEnhancementConverter
    {
        /// <summary>
        /// The bits gained, e.g. "+1.5 bits"; empty when the enhancement adds none.
        /// </summary>
        public static string Convert(double effectiveBits, double enhancedBits) =>
            enhancedBits > effectiveBits ? string.Format(CultureInfo.CurrentCulture, "+{0} bits", enhancedBits - effectiveBits) : string.Empty;
    }

    /// <summary>
    /// A channel's resolution in bits as the channel options show it.
    /// </summary>
    public static class ChannelResolutionConverter
    {
        /// <summary>
        /// <paramref name="bitsFormat"/> (e.g. "{0} bits") with the enhanced bits when the enhancement is
        /// on (<paramref name="enhanced"/>), else the effective bits.
        /// </summary>
        public static string Convert(bool enhanced, double effectiveBits, double enhancedBits, string bitsFormat) =>
            string.Format(CultureInfo.CurrentCulture, bitsFormat, enhanced ? enhancedBits : effectiveBits);
    }
}
