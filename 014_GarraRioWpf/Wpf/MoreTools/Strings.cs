/*
 * Gives the More Tools views their localized texts as static properties. Each property is named
 * after its key, and each read resolves the Localizer from the container and asks it for that key.
 * Because x:Static reads a value when the XAML loads, a view shows the text that was current at
 * that moment.
 */
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace GarraRio.Wpf.MoreTools
{
    /// <summary>
    /// The texts the views read by key (x:Static in their XAML: the More Tools' help views, and the buttons, tabs and
    /// choices of the XAML written for this tree), from the program's strings.
    /// </summary>
    internal static class Strings
    {
        /// <summary>
        /// The key is the property's own name through nameof, so renaming the property changes the
        /// key looked up; the two must match the string table exactly.
        /// </summary>
        public static string Label_Toolbar => Get(nameof(Label_Toolbar));

        /// <summary>
        /// The five setup-signal steps are separate keys, numbered 1 to 5; showing a sixth step
        /// needs a new property and a new key.
        /// </summary>
        public static string Instructions_SetupSignal_1 => Get(nameof(Instructions_SetupSignal_1));

        public static string Instructions_SetupSignal_2 => Get(nameof(Instructions_SetupSignal_2));

        public static string Instructions_SetupSignal_3 => Get(nameof(Instructions_SetupSignal_3));

        public static string Instructions_SetupSignal_4 => Get(nameof(Instructions_SetupSignal_4));

        public static string Instructions_SetupSignal_5 => Get(nameof(Instructions_SetupSignal_5));

        /// <summary>
        /// The setup-labels steps run from 1 to 6, each one a separate key.
        /// </summary>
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

        /// <summary>
        /// The Button_ keys are shared by every view that shows that caption.
        /// </summary>
        public static string Button_Apply => Get(nameof(Button_Apply));

        public static string Button_Export => Get(nameof(Button_Export));

        public static string Button_Import => Get(nameof(Button_Import));

        public static string Button_Finish => Get(nameof(Button_Finish));

        public static string Button_Cancel => Get(nameof(Button_Cancel));

        public static string Button_Refresh => Get(nameof(Button_Refresh));

        /// <summary>The device selection's text while no unit is found.</summary>
        public static string DeviceSelection_NoDevicesFound => Get(nameof(DeviceSelection_NoDevicesFound));

        public static string MathsChannel_Details => Get(nameof(MathsChannel_Details));

        public static string MathsChannel_Formula => Get(nameof(MathsChannel_Formula));

        public static string MathsChannel_Range => Get(nameof(MathsChannel_Range));

        public static string Button_Save => Get(nameof(Button_Save));

        public static string Button_Yes => Get(nameof(Button_Yes));

        public static string Button_Send => Get(nameof(Button_Send));

        public static string Button_Allow => Get(nameof(Button_Allow));

        public static string Button_Deny => Get(nameof(Button_Deny));

        public static string Button_Continue => Get(nameof(Button_Continue));

        public static string Button_Edit => Get(nameof(Button_Edit));

        public static string Button_Generate => Get(nameof(Button_Generate));

        public static string Measurements_LogMeasurements => Get(nameof(Measurements_LogMeasurements));

        public static string Measurements_Logging_ChooseFile => Get(nameof(Measurements_Logging_ChooseFile));

        public static string Measurements_Compact => Get(nameof(Measurements_Compact));

        public static string Measurements_Detailed => Get(nameof(Measurements_Detailed));

        public static string Measurements_Large => Get(nameof(Measurements_Large));

        public static string Measurements_ResetStatistics => Get(nameof(Measurements_ResetStatistics));

        /// <summary>
        /// Measurement_Minimum and Measurement_Maximum use the singular prefix; these are the same
        /// keys that Resources reads through Localizer.Text.
        /// </summary>
        public static string Measurement_Minimum => Get(nameof(Measurement_Minimum));

        public static string Measurement_Maximum => Get(nameof(Measurement_Maximum));

        public static string Measurements_StandardDeviation => Get(nameof(Measurements_StandardDeviation));

        public static string Measurements_Count => Get(nameof(Measurements_Count));

        public static string MathsChannels_New => Get(nameof(MathsChannels_New));

        public static string Viewports_AutoArrangeAxes => Get(nameof(Viewports_AutoArrangeAxes));

        public static string Actions_AllowExternalCode => Get(nameof(Actions_AllowExternalCode));

        public static string MathsChannel_AutomaticRange => Get(nameof(MathsChannel_AutomaticRange));

        /// <summary>
        /// Unlike the others, this key has no area prefix.
        /// </summary>
        public static string OK => Get(nameof(OK));

        /// <summary>
        /// Stopping after captures and stopping after seconds are two separate keys for the logging
        /// options.
        /// </summary>
        public static string Measurements_StopAfterCaptures => Get(nameof(Measurements_StopAfterCaptures));

        public static string Measurements_StopAfterSeconds => Get(nameof(Measurements_StopAfterSeconds));

        /// <summary>
        /// The Localizer is resolved on every call and not cached, so the container must have it
        /// registered before any view reads one of these properties.
        /// </summary>
        private static string Get(string key) => VelbebexIoC.Default.Resolve<Localizer>().GetString(key);
    }
}
