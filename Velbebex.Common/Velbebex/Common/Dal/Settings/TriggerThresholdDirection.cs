namespace Velbebex.Common.Dal.Settings
{
    /// <summary>
    /// Trigger slope; short like the native direction argument (029 TriggerDirections1).
    /// </summary>
    public enum TriggerThresholdDirection : short
    {
        Rising = 0,
        Falling = 1
    }
}
