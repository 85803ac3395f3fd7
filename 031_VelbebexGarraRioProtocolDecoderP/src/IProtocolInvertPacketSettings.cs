namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    #region Protocol Packet Inversion
    /// <summary>
    /// Data structure for Protocol Packet Inversion
    /// </summary>
    public interface IProtocolInvertPacketSettings
    {
        /// <summary>
        /// Whether invert is allowed for the packets
        /// </summary>
        bool Invert { get; }
        /// <summary>
        /// Settings group to show this setting with
        /// </summary>
        string ShowInAdvancedSettings { get; }
    }
    #endregion
}
