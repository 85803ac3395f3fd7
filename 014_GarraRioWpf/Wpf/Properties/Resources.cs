/*
 * Gives the options panels and deep measure's views their localized texts. Each property is named
 * after its key and reads that key through the static Localizer.Text, unlike Strings, which
 * resolves a Localizer instance from the container.
 */
using Velbebex.MVVM.Resources;

namespace GarraRio.Wpf.Properties
{
    /// <summary>
    /// The program's texts that the options panels name (their keys among the localizer's strings).
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The key is the property name through nameof, so a rename changes the lookup.
        /// </summary>
        public static string InstrumentsOptionsPanelTitle => Localizer.Text(nameof(InstrumentsOptionsPanelTitle));

        public static string MaskOptionsPanelTitle => Localizer.Text(nameof(MaskOptionsPanelTitle));

        public static string DeepMeasure_Title => Localizer.Text(nameof(DeepMeasure_Title));

        public static string DeepMeasure_BetweenTimeRulers => Localizer.Text(nameof(DeepMeasure_BetweenTimeRulers));

        // The columns of deep measure's table of cycles.

        public static string DeepMeasure_Cycle => Localizer.Text(nameof(DeepMeasure_Cycle));

        /// <summary>
        /// The table's start-time column; the keys after it, from Measurement_CycleTime on, name
        /// its measurement columns.
        /// </summary>
        public static string DeepMeasure_StartTime => Localizer.Text(nameof(DeepMeasure_StartTime));

        public static string Measurement_CycleTime => Localizer.Text(nameof(Measurement_CycleTime));

        public static string Measurement_Frequency => Localizer.Text(nameof(Measurement_Frequency));

        public static string Measurement_HighPulseWidth => Localizer.Text(nameof(Measurement_HighPulseWidth));

        public static string Measurement_LowPulseWidth => Localizer.Text(nameof(Measurement_LowPulseWidth));

        public static string Measurement_DutyCycle => Localizer.Text(nameof(Measurement_DutyCycle));

        public static string Measurement_RiseTime => Localizer.Text(nameof(Measurement_RiseTime));

        public static string Measurement_FallTime => Localizer.Text(nameof(Measurement_FallTime));

        /// <summary>
        /// The same key as Strings.Measurement_Maximum, read through a different path.
        /// </summary>
        public static string Measurement_Maximum => Localizer.Text(nameof(Measurement_Maximum));

        /// <summary>
        /// The same key as Strings.Measurement_Minimum, read through a different path.
        /// </summary>
        public static string Measurement_Minimum => Localizer.Text(nameof(Measurement_Minimum));

        public static string Measurement_PeakToPeak => Localizer.Text(nameof(Measurement_PeakToPeak));

        public static string Measurement_DcAverage => Localizer.Text(nameof(Measurement_DcAverage));
    }
}
