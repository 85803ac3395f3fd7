using System.Collections.Generic;

namespace Velbebex.Automotive.AdvancedConfiguration.Iso15765.JsonSerializable
{
    /// <summary>
    /// Adds the connection-confirmation requests, accepted-message filters and PID redirections to
    /// the shared file settings.
    /// </summary>
    public class Iso15765AdvancedConfiguration : Iso15765ConfigurationBase
    {
        /// <summary>
        /// Gets or sets a value indicating whether service 01 PID 00 (PID 00 in service 01)
        /// needs to be requested to confirm a vehicle connection.
        /// </summary>
        public bool ConfirmVehicleConnectionByCheckingService01PidSupport { get; set; }

        /// <summary>
        /// Sets the PID requests to wait for when confirming the vehicle connection.
        /// </summary>
        public List<CustomConnectionConfirmationPidRequest> OtherRequestsToConfirmVehicleConnection { get; set; } = new List<CustomConnectionConfirmationPidRequest>();

        /// <summary>
        /// The lists start out empty rather than null, so a file that leaves them out still gives
        /// lists that can be looped over.
        /// </summary>
        public List<AcceptedMessagesFilter> AcceptedMessages { get; set; } = new List<AcceptedMessagesFilter>();

        public List<PidRequestRedirection> PidRedirections { get; set; } = new List<PidRequestRedirection>();
    }
}
