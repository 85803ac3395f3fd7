using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace GarraRio.Wpf.MoreTools
{
    /// <summary>
    /// The texts the More Tools' help views show (x:Static in their XAML), from the program's strings.
    /// </summary>
    internal static class Strings
    {
        public static string Label_Toolbar => Get(nameof(Label_Toolbar));

        public static string Instructions_SetupSignal_1 => Get(nameof(Instructions_SetupSignal_1));

        public static string Instructions_SetupSignal_2 => Get(nameof(Instructions_SetupSignal_2));

        public static string Instructions_SetupSignal_3 => Get(nameof(Instructions_SetupSignal_3));

        public static string Instructions_SetupSignal_4 => Get(nameof(Instructions_SetupSignal_4));

        public static string Instructions_SetupSignal_5 => Get(nameof(Instructions_SetupSignal_5));

        public static string Instructions_SetupLabels_1 => Get(nameof(Instructions_SetupLabels_1));

        public static string Instructions_SetupLabels_2 => Get(nameof(Instructions_SetupLabels_2));

        public static string Instructions_SetupLabels_3 => Get(nameof(Instructions_SetupLabels_3));

        public static string Instructions_SetupLabels_4 => Get(nameof(Instructions_SetupLabels_4));

        public static string Instructions_SetupLabels_5 => Get(nameof(Instructions_SetupLabels_5));

        public static string Instructions_SetupLabels_6 => Get(nameof(Instructions_SetupLabels_6));

        private static string Get(string key) => VelbebexIoC.Default.Resolve<Localizer>().GetString(key);
    }
}
