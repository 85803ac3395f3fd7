namespace Velbebex.ViewModels.Measurements
{
    /// <summary>
    /// How a measurement's lozenge stands against its failure limits.
    /// </summary>
    public enum MeasurementLozengeStyle
    {
        Normal,
        AboveUpperLimit,
        BelowLowerLimit
    }
}
