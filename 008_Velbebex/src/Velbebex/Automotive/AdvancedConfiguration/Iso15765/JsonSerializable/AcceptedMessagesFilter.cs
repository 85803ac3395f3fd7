namespace Velbebex.Automotive.AdvancedConfiguration.Iso15765.JsonSerializable
{
	/// <summary>
	/// File form of an accepted-response and flow-control address pair. The addresses are kept as
	/// text.
	/// </summary>
	public class AcceptedMessagesFilter
    {
        /// <summary>
        /// The CAN ID size (either "11-bit" or "29-bit").
        /// </summary>
        /// <remarks>Defaults to "11-bit"</remarks>
        public string IdSize { get; set; } = CanIdSizeExtensions.ElevenBitLabel;

        public string AcceptedResponseAddress { get; set; }

        public string FlowControlAddress { get; set; }
    }
}
