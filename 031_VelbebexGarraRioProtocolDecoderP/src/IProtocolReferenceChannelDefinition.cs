namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    #region Protocol Reference Channel
	/// <summary>
	/// Data structure for Protocol Reference Channel
	/// </summary>
    public interface IProtocolReferenceChannelDefinition
    {
        /// <summary>
        /// The zero indexed channel in this implementation
        /// </summary>
        int ReferenceChannelIndex { get; }

        /// <summary>
        /// Whether if the reference channel is a clock
        /// </summary>
        bool IsClock { get;}
    }
    #endregion
}
