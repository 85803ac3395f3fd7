/*
 * Serializable PID request that also carries a CAN broadcast address.
 */
namespace Velbebex.Automotive.AdvancedConfiguration.Iso15765.JsonSerializable
{

	public class PidRequestWithBroadcastAddress : PidRequest
    {
        public CanAddress BroadcastAddress { get; set; }
	}
}
