/*
 * Serializable PID request keeping service number and PID as text.
 */
namespace Velbebex.Automotive.AdvancedConfiguration.Iso15765.JsonSerializable
{
	public class PidRequest
	{

		public string ServiceNumber { get; set; }

		public string Pid { get; set; }
	}
}
