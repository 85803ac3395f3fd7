using MelnoZa.Common.Interfaces;

/// <summary>
///     Behaviour that is used when using a file OR if there is a user signal that we are not in
///     3-channel mode
/// </summary>
internal class FourChannelBehaviour : ILessThan3ChannelBehaviour
{
    /// <summary>
    /// No Z-axis validation is done in this mode.
    /// </summary>
    public bool ValidateZAxis => false;

    /// <summary>
    /// The device reverts to four channel mode.
    /// </summary>
    public bool RevertToFourChannelDevice => true;
}
