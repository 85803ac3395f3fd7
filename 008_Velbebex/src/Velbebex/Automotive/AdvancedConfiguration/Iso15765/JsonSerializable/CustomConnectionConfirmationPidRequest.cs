/*
 * Serializable PID request with broadcast address, plus an enabling flag.
 */
namespace Velbebex.Automotive.AdvancedConfiguration.Iso15765.JsonSerializable
{
    public class CustomConnectionConfirmationPidRequest : PidRequestWithBroadcastAddress
    {
        public bool Enabled { get; set; }
    }
}
