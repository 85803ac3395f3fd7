using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace GarraRio.Wpf.MoreTools
{
    /// <summary>
    /// The texts the views read by key (x:Static in their XAML: the More Tools' help views, the main window, the
    /// rulers' panel, the AWG and masks toolbars, the maths channel editor), from the program's strings.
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

        public static string MainWindow_ExitFullscreen => Get(nameof(MainWindow_ExitFullscreen));

        public static string Rulers_AddTimeRulers => Get(nameof(Rulers_AddTimeRulers));

        public static string Rulers_AddPhaseRulers => Get(nameof(Rulers_AddPhaseRulers));

        public static string Rulers_AddSignalRulers => Get(nameof(Rulers_AddSignalRulers));

        public static string Rulers_ClearRulers => Get(nameof(Rulers_ClearRulers));

        public static string Button_Apply => Get(nameof(Button_Apply));

        public static string Button_Undo => Get(nameof(Button_Undo));

        public static string Button_Redo => Get(nameof(Button_Redo));

        public static string Button_Export => Get(nameof(Button_Export));

        public static string Button_Import => Get(nameof(Button_Import));

        public static string Button_Clear => Get(nameof(Button_Clear));

        public static string Button_Finish => Get(nameof(Button_Finish));

        public static string Button_Cancel => Get(nameof(Button_Cancel));

        public static string MathsChannel_Details => Get(nameof(MathsChannel_Details));

        public static string MathsChannel_Formula => Get(nameof(MathsChannel_Formula));

        public static string MathsChannel_Range => Get(nameof(MathsChannel_Range));

        private static string Get(string key) => VelbebexIoC.Default.Resolve<Localizer>().GetString(key);
    }
}
