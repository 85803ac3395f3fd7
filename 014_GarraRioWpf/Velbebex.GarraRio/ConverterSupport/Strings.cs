using Velbebex.MVVM.Resources;

namespace ConverterSupport
{
    /// <summary>
    /// Texts of the views' helpers (messages of the errors they report).
    /// </summary>
    internal static class Strings
    {
        public static string BindingCloningNotImplementedFor => Localizer.Text(nameof(BindingCloningNotImplementedFor));

        public static string PV_PopupWindowManager_IsNotOfType => Localizer.Text(nameof(PV_PopupWindowManager_IsNotOfType));
    }

    /// <summary>
    /// Compares lengths of the layout, allowing for the rounding of floating-point sums.
    /// </summary>
    internal static class FloatingPointComparer
    {
        /// <summary>
        /// True when <paramref name="value"/> is below zero (NaN is not).
        /// </summary>
        public static bool IsNegative(double value) => value < 0;

        /// <summary>
        /// True when <paramref name="a"/> is greater than <paramref name="b"/> by more than rounding.
        /// </summary>
        public static bool IsGreaterThanApproximately(double a, double b) => a > b && !AreClose(a, b);

        private static bool AreClose(double a, double b)
        {
            if (a == b)
            {
                return true;
            }

            double epsilon = (System.Math.Abs(a) + System.Math.Abs(b) + 10.0) * 2.220446049250313E-16;
            double delta = a - b;
            return -epsilon < delta && epsilon > delta;
        }
    }
}

namespace Velbebex.Resources
{
    using Velbebex.MVVM.Resources;

    /// <summary>
    /// Texts that the views show.
    /// </summary>
    public static class Strings
    {
        public static string Support_Unavailable => Localizer.Text(nameof(Support_Unavailable));
    }

    /// <summary>
    /// Texts that the device's views show.
    /// </summary>
    public static class strings
    {
        public static string Missing => Localizer.Text(nameof(Missing));
    }

    /// <summary>
    /// Keys of the texts of the mask editor's buttons.
    /// </summary>
    public static class VelbebexResources
    {
        public const string NameMaskApplyButtonText = "NameMaskApplyButtonText";

        public const string NameMaskCloseButtonText = "NameMaskCloseButtonText";
    }
}

namespace GarraRio
{
    using Velbebex.MVVM.Resources;

    /// <summary>
    /// Texts of the viewports' headers.
    /// </summary>
    public static class ViewportPopupStrings
    {
        public static string replaymanager => Localizer.Text(nameof(replaymanager));
    }
}
