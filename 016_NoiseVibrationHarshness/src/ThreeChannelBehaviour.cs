using MelnoZa.Common.Interfaces;

/// <summary>
///     Behaviour that is used when not loading from a file: the Z axis is validated
///     and the device does not revert to four channel mode
/// </summary>
internal class ThreeChannelBehaviour : ILessThan3ChannelBehaviour
{
    /// <summary>
    /// The Z axis is validated when data is not loaded from a file.
    /// </summary>
    public bool ValidateZAxis => true;

    /// <summary>
    /// The device stays in its current channel mode.
    /// </summary>
    public bool RevertToFourChannelDevice => false;
}
