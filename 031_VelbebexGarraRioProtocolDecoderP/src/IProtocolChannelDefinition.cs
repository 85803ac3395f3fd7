namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    #region Protocol Channel
    /// <summary>
    /// Data structure for Protocol Channel
    /// </summary>
    public interface IProtocolChannelDefinition
    {
        /// <summary>The name of the channel as per channel settings</summary>
        string DisplayName { get; }

        /// <summary>Whether the channel is optional (e.g. two data lines for 2-wire interface, enable line optional etc.)</summary>
        bool IsOptional { get; }

        /// <summary>Low to high threshold</summary>
        float Threshold1      { get;}

        /// <summary>High to low threshold</summary>
        float Threshold2      { get;}
    }
    #endregion
}
