namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    /// <summary>
    /// The Protocol Baud Rate
    /// </summary>
    public interface IProtocolBaudRate
    {
        /// <summary>
        /// The index of the baud rate channel
        /// </summary>
        int BaudRateChannelIndex { get; }

        /// <summary>
        /// The speed of the baud rate signal or NaN if not applicable
        /// </summary>
        float Speed { get; }

        /// <summary>
        /// Whether the baud rate is fixed
        /// </summary>
        bool IsFixedBaudRate { get; }
    }
}
