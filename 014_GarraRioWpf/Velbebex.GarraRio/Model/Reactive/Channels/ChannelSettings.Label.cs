namespace Velbebex.GarraRio.Reactive.Channels
{
    /// <summary>
    /// What the channel labels keep of a channel.
    /// </summary>
    public sealed partial class ChannelSettings
    {
        /// <summary>
        /// The label the channel was set up by (e.g. "BatteryVoltage"); null for none.
        /// </summary>
        public string Label { get; set; }
    }
}
