using System.Windows;

namespace Velbebex.Services.Definitions
{
    /// <summary>
    /// The program's margins, in device-independent pixels.
    /// </summary>
    internal static class Margins
    {
        public const int NormalMargin = 3;
        public const int LargeMargin = 6;
        public const int ExtraLargeMargin = 9;
        public static readonly Thickness ExpanderMargin = new Thickness(3);
    }

    /// <summary>
    /// The sizes of the themed icons.
    /// </summary>
    internal static class AppColours
    {
        public static readonly Size IconSize = new Size(24, 24);
    }
}
