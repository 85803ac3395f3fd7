namespace CylinderBalance
{
    /// <summary>
    /// Identifies the named input signals.
    /// </summary>
    public enum InputSignal
    {
        /// <summary>
        /// Names the input signals the wizard can take.
        /// </summary>
        BatteryVoltage,
        BatteryAcRipple,
        CrankSensor
    }
}
