namespace NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Axes
{
    /// <summary>
    /// The direction of a particular an axis.
    /// </summary>
    public enum Axis { X, Y, Z }
}
