namespace Velbebex.Common.Dal.Settings
{
    /// <summary>
    /// Threshold mode of a trigger channel (029 ThresholdModes).
    /// </summary>
    public enum TriggerThresholdMode
    {
        Level = 0,
        Window = 1
    }
}
