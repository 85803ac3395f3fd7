using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace Velbebex.Helpers.Dialogs
{
    /// <summary>
    /// The device selection's texts (x:Static in its XAML), from the program's strings.
    /// </summary>
    public static class DeviceLocalisations
    {
        public static string Open => Get("OK");

        public static string Cancel => Get("Cancel");

        public static string Refresh => Get("Refresh");

        /// <summary>Shown while no unit is found.</summary>
        public static string NoDevicesFound => Get("DeviceSelection_NoDevicesFound");

        private static string Get(string key) => VelbebexIoC.Default.Resolve<Localizer>().GetString(key);
    }
}
