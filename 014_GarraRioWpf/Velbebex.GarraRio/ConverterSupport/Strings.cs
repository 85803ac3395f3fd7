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

namespace ConverterSupport
{
    using Velbebex.MVVM.IoC;

    /// <summary>
    /// The container in the call form some views write.
    /// </summary>
    internal static class Ioc
    {
        /// <summary>
        /// The one instance registered for <typeparamref name="T"/>.
        /// </summary>
        public static T GetSingleton<T>() => VelbebexIoC.Default.Resolve<T>();
    }
}

namespace Velbebex.MVVM.IoC
{
    /// <summary>
    /// The names some views resolve services under (a name falls back to the service's registration).
    /// </summary>
    public static class Interfaces
    {
        public const string Synchronization = "Synchronizer";
    }

    /// <summary>
    /// The name of the program's own registrations (e.g. its popup service).
    /// </summary>
    public static class ApplicationId
    {
        public const string GarraRio = "GarraRio";
    }
}

namespace Velbebex.Services
{
    using Velbebex.MVVM.Resources;

    /// <summary>
    /// Texts of the main window's confirmations.
    /// </summary>
    public static class Labels
    {
        public static string OpenFileWhilstDeviceBusyTitle => Localizer.Text(nameof(OpenFileWhilstDeviceBusyTitle));

        public static string OpenFileWhilstDeviceBusyWarning => Localizer.Text(nameof(OpenFileWhilstDeviceBusyWarning));

        public static string NewDeviceWhilstDeviceBusyTitle => Localizer.Text(nameof(NewDeviceWhilstDeviceBusyTitle));

        public static string NewDeviceWhilstDeviceBusyWarning => Localizer.Text(nameof(NewDeviceWhilstDeviceBusyWarning));
    }
}
