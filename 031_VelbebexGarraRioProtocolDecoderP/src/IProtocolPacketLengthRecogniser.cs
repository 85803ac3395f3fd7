namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    #region Protocol Packet Length Recognition

    /// <summary>
    /// Data structure for Protocol Packet Length Recognition
    /// </summary>
    public interface IProtocolPacketLengthRecogniser
    {
        /// <summary>The number of bits to recognise the length in</summary>
        int BitCount { get; }

        /// <summary>The settings label to show this definition in or empty</summary>
        string ShowInAdvancedSettings { get; }
    }
    #endregion
}
