using System;
using System.Collections.Generic;
using System.Reflection;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Oem;

namespace Velbebex.Services.Helpers
{
    /// <summary>
    /// The colours offered for a waveform or channel.
    /// </summary>
    public static class ColorsHelper
    {
        /// <summary>
        /// The general palette.
        /// </summary>
        public static IEnumerable<Color> CreateColorButtons()
        {
            yield return Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF);
            yield return Color.FromArgb(0xFF, 0x80, 0x80, 0x80);
            yield return Color.FromArgb(0xFF, 0xFF, 0x80, 0x00);
            yield return Color.FromArgb(0xFF, 0x00, 0x80, 0x80);
            yield return Color.FromArgb(0xFF, 0x80, 0x40, 0x00);
            yield return Color.FromArgb(0xFF, 0x40, 0x00, 0x80);
        }

        /// <summary>
        /// The channels' colours, A to H.
        /// </summary>
        public static IEnumerable<Color> CreateChannelColorButtons()
        {
            yield return Color.FromArgb(0xFF, 0x00, 0x00, 0xFF);
            yield return Color.FromArgb(0xFF, 0xFF, 0x00, 0x00);
            yield return Color.FromArgb(0xFF, 0x00, 0x80, 0x00);
            yield return Color.FromArgb(0xFF, 0xFF, 0xD7, 0x00);
            yield return Color.FromArgb(0xFF, 0x80, 0x00, 0x80);
            yield return Color.FromArgb(0xFF, 0x80, 0x80, 0x80);
            yield return Color.FromArgb(0xFF, 0x00, 0xBF, 0xFF);
            yield return Color.FromArgb(0xFF, 0xFF, 0x69, 0xB4);
        }
    }

    /// <summary>
    /// Scroll offsets that bring an item into a scrolled list's view.
    /// </summary>
    public static class CommonUiHelper
    {
        /// <summary>
        /// The offset that centres the span from <paramref name="top"/> to <paramref name="bottom"/> (a
        /// span taller than the view starts at its top), kept within the content of height
        /// <paramref name="contentHeight"/>.
        /// </summary>
        public static double GetYOffsetScrollValueBetweenWidgets(double top, double bottom, double viewportHeight, double contentHeight) =>
            Centre(top, bottom, viewportHeight, contentHeight - viewportHeight);

        /// <summary>
        /// The offset that centres a button from <paramref name="top"/> to <paramref name="bottom"/>,
        /// kept within 0 and <paramref name="scrollableHeight"/>.
        /// </summary>
        public static double GetYOffsetScrollValueOfButton(double top, double bottom, double viewportHeight, double scrollableHeight) =>
            Centre(top, bottom, viewportHeight, scrollableHeight);

        private static double Centre(double top, double bottom, double viewportHeight, double maximum)
        {
            double span = bottom - top;
            double offset = span >= viewportHeight ? top : top - (viewportHeight - span) / 2;
            return Math.Max(0, Math.Min(offset, Math.Max(0, maximum)));
        }
    }

    /// <summary>
    /// What the splash screen shows.
    /// </summary>
    public static class SplashScreenHelper
    {
        public static bool ShowVersion => true;

        /// <summary>
        /// The program's version, e.g. "1.2.3".
        /// </summary>
        public static string VersionNumber => (Assembly.GetEntryAssembly() ?? typeof(SplashScreenHelper).Assembly).GetName().Version.ToString(3);
    }

    /// <summary>
    /// Sample counts as the toolbars show them.
    /// </summary>
    public static class SamplesHelper
    {
        private static readonly string[] Prefixes = { string.Empty, "k", "M", "G" };

        /// <summary>
        /// <paramref name="count"/> samples with the engineering prefix of index <paramref name="prefixIndex"/>
        /// (0 none, 1 k, 2 M, 3 G), e.g. 100 and 2 give "100 MS".
        /// </summary>
        public static string GetSamplesString(int count, int prefixIndex) =>
            prefixIndex >= 0 && prefixIndex < Prefixes.Length ? $"{count} {Prefixes[prefixIndex]}S" : count + " S";
    }

    /// <summary>
    /// Whether the guided tests are offered (the edition's "GuidedTests" feature).
    /// </summary>
    public static class GuidedTestsFeatureHelper
    {
        public static bool ToolboxEnabled => AppFeatures.FeatureSupported("GuidedTests", false);
    }
}
