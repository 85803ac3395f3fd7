namespace Velbebex.Measurements.ExtensionMethods
{
    /// <summary>
    /// The program's strings for a measurement.
    /// </summary>
    public static class MeasurementTypeExtensions
    {
        /// <summary>The key of the measurement's name among the program's strings.</summary>
        public static string ToNameResourceId(this MeasurementType type) => "Measurement_" + type;
    }
}
