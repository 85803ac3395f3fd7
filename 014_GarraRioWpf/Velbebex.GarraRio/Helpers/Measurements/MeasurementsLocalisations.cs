using Velbebex.ViewModels.Measurements;

namespace Velbebex.Helpers.Measurements
{
    /// <summary>
    /// The image and title keys of a measurement lozenge's style (<see cref="MeasurementLozengeStyle"/>), for the
    /// lozenges' converters; a value that is no style is taken as <see cref="MeasurementLozengeStyle.Normal"/>.
    /// </summary>
    public static class MeasurementsLocalisations
    {
        public static string LozengeStyleToImageIdConverter(object value)
        {
            switch (value as MeasurementLozengeStyle? ?? MeasurementLozengeStyle.Normal)
            {
                case MeasurementLozengeStyle.AboveUpperLimit:
                    return "MeasurementAboveUpperLimitIcon";
                case MeasurementLozengeStyle.BelowLowerLimit:
                    return "MeasurementBelowLowerLimitIcon";
                default:
                    return "MeasurementIcon";
            }
        }

        public static string LozengeStyleToTitleIdConverter(object value)
        {
            switch (value as MeasurementLozengeStyle? ?? MeasurementLozengeStyle.Normal)
            {
                case MeasurementLozengeStyle.AboveUpperLimit:
                    return "Measurements_AboveUpperLimit";
                case MeasurementLozengeStyle.BelowLowerLimit:
                    return "Measurements_BelowLowerLimit";
                default:
                    return "Measurements_WithinLimits";
            }
        }
    }
}
