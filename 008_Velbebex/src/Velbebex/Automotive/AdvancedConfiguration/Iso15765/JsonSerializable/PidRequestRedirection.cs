/*
 * Serializable pairing of a standard PID request with the request actually transmitted instead.
 */
namespace Velbebex.Automotive.AdvancedConfiguration.Iso15765.JsonSerializable
{
	public class PidRequestRedirection
	{

        public PidRequest StandardPidRequest { get; set; }

        public PidRequestWithBroadcastAddress ActualTransmittedPidRequest { get; set; }
    }
}
