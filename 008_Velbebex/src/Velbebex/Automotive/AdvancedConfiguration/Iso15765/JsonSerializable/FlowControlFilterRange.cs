/*
 * Serializable CAN ID size with accepted-response and flow-control address text for one range.
 */
namespace Velbebex.Automotive.AdvancedConfiguration.Iso15765.JsonSerializable
{
	public class FlowControlFilterRange
    {
        public string CanIdSize { get; set; }

        public string AcceptedResponseAddresses { get; set; }

        public string FlowControlAddresses { get; set; }
    }
}
