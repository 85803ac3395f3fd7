namespace Velbebex.Measurements.Helpers
{
    /// <summary>
    /// How the measurements' lozenges show their values: compact (the value alone), detailed (the value and its
    /// statistics) or extended (a wide row).
    /// </summary>
    public enum ValueLozengeStyle
    {
        Compact,
        Detailed,
        Extended
    }
}
