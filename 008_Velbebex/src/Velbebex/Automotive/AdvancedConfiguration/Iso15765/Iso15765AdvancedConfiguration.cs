/*
 * Advanced OBD configuration for ISO 15765. On top of the inherited settings it adds a flag for
 * confirming the connection through service 01 PID support, custom confirmation requests, PID
 * redirections and accepted message filters. Three conversions share the same set of properties:
 * SetPropertiesFromSerializableObject reads the JsonSerializable form, DeepClone copies this
 * object, and CopyPropertyValuesTo writes the serializable form. A property added to only some of
 * them is lost in the other directions.
 */
using System.Collections.Generic;
using System.Linq;
using JsonSerializable = Velbebex.Automotive.AdvancedConfiguration.Iso15765.JsonSerializable;

namespace Velbebex.Automotive.AdvancedConfiguration.Iso15765
{
    public class Iso15765AdvancedConfiguration : Iso15765ConfigurationBase
    {
        private bool _confirmVehicleConnectionByCheckingService01PidSupport;
        /// <summary>
        /// The lists start empty, so a new instance's lists can be iterated without first being
        /// set; the setters still accept null.
        /// </summary>
        private List<CustomConnectionConfirmationPidRequest> _otherRequestsToConfirmVehicleConnection = new List<CustomConnectionConfirmationPidRequest>();
        private List<PidRequestRedirection> _pidRedirections = new List<PidRequestRedirection>();
        private List<AcceptedMessagesFilter> _acceptedMessages = new List<AcceptedMessagesFilter>();


        public bool ConfirmVehicleConnectionByCheckingService01PidSupport
        {
            get { return _confirmVehicleConnectionByCheckingService01PidSupport; }
            set { _confirmVehicleConnectionByCheckingService01PidSupport = value; }
        }

        public List<CustomConnectionConfirmationPidRequest> OtherRequestsToConfirmVehicleConnection
        {
            get { return _otherRequestsToConfirmVehicleConnection; }
            set { _otherRequestsToConfirmVehicleConnection = value; }
        }

        public List<PidRequestRedirection> PidRedirections
        {
            get { return _pidRedirections; }
            set { _pidRedirections = value; }
        }

        public List<AcceptedMessagesFilter> AcceptedMessages
        {
            get { return _acceptedMessages; }
            set { _acceptedMessages = value; }
        }

        /// <summary>
        /// Protocol name reported for this configuration type.
        /// </summary>
        internal override string ProtocolName
        {
            get { return "OBD"; }
        }

        /// <summary>
        /// Overwrites every property of destination. The source's three lists and
        /// DefaultBroadcastAddress must not be null, since their Count or contents are read
        /// directly. Only BaudRates may be null, and it then becomes an empty list.
        /// </summary>
        public static void SetPropertiesFromSerializableObject(JsonSerializable.Iso15765AdvancedConfiguration source, Iso15765AdvancedConfiguration destination)
        {
            destination.Enabled = source.Enabled;
            destination.Name = source.Name;
            destination.CanIdSizeForConnection = ConfigurationValueConversion.ParseCanIdSize(source.CanIdSizeForConnection);
            // A fresh address object is created, so the destination does not share one with an
            // earlier configuration.
            destination.DefaultBroadcastAddress = new CanAddress();
            CanAddress.SetPropertiesFromSerializableObject(source.DefaultBroadcastAddress, destination.DefaultBroadcastAddress);
            destination.UseForInternalCombustionEngines = source.UseForInternalCombustionEngines;
            destination.UseForElectricVehicles = source.UseForElectricVehicles;
            destination.ConfirmVehicleConnectionByCheckingService01PidSupport = source.ConfirmVehicleConnectionByCheckingService01PidSupport;
            destination.Comments = source.Comments;
            // ToList copies the list, so later edits to the source list do not show here.
            destination.BaudRates = source.BaudRates == null ? new List<uint>() : source.BaudRates.ToList();
            // Capacity is preset to the source count, and each element is converted into a new
            // runtime object.
            destination.OtherRequestsToConfirmVehicleConnection = new List<CustomConnectionConfirmationPidRequest>(source.OtherRequestsToConfirmVehicleConnection.Count);
            foreach (var otherRequests in source.OtherRequestsToConfirmVehicleConnection)
            {
                var destinationOtherRequest = new CustomConnectionConfirmationPidRequest();
                CustomConnectionConfirmationPidRequest.SetPropertiesFromSerializableObject(otherRequests, destinationOtherRequest);
                destination.OtherRequestsToConfirmVehicleConnection.Add(destinationOtherRequest);
            }
            destination.AcceptedMessages = new List<AcceptedMessagesFilter>(source.AcceptedMessages.Count);
            foreach (var acceptedMessage in source.AcceptedMessages)
            {
                // This constructor parses the id size and the hex address text of each filter.
                var destinationFilter = new AcceptedMessagesFilter(acceptedMessage);
                destination.AcceptedMessages.Add(destinationFilter);
            }
            destination.PidRedirections = new List<PidRequestRedirection>(source.PidRedirections.Count);
            foreach (var pidRedirection in source.PidRedirections)
            {
                var destinationPidRedirection = new PidRequestRedirection();
                PidRequestRedirection.SetPropertiesFromSerializableObject(pidRedirection, destinationPidRedirection);
                destination.PidRedirections.Add(destinationPidRedirection);
            }
        }

        /// <summary>
        /// Copies into a new instance. DefaultBroadcastAddress, the custom requests and the
        /// redirections are deep-copied with nulls preserved, while a null BaudRates becomes an
        /// empty list.
        /// </summary>
        public Iso15765AdvancedConfiguration DeepClone()
        {
            var clone = new Iso15765AdvancedConfiguration
            {
                Enabled = this.Enabled,
                Name = this.Name,
                CanIdSizeForConnection = this.CanIdSizeForConnection,
                UseForInternalCombustionEngines = this.UseForInternalCombustionEngines,
                UseForElectricVehicles = this.UseForElectricVehicles,
            };
            clone.DefaultBroadcastAddress = this.DefaultBroadcastAddress == null ? null : this.DefaultBroadcastAddress.DeepClone();
            clone.ConfirmVehicleConnectionByCheckingService01PidSupport = this.ConfirmVehicleConnectionByCheckingService01PidSupport;
            // The cast holds because CustomConnectionConfirmationPidRequest.DeepClone creates an
            // instance of that same type.
            clone.OtherRequestsToConfirmVehicleConnection = this.OtherRequestsToConfirmVehicleConnection == null
                ? null : this.OtherRequestsToConfirmVehicleConnection.Select(a => (CustomConnectionConfirmationPidRequest)a.DeepClone()).ToList();
            clone.Comments = this.Comments;
            clone.BaudRates = this.BaudRates == null ? new List<uint>() : this.BaudRates.ToList();
            // Only the list is copied, so the filter objects are shared between original and
            // clone. AcceptedMessagesFilter has no setters, so neither side can change them. A
            // null AcceptedMessages makes this constructor throw.
            clone.AcceptedMessages = new List<AcceptedMessagesFilter>(this.AcceptedMessages);
            clone.PidRedirections = this.PidRedirections == null
                ? null : this.PidRedirections.Select(a => a.DeepClone()).ToList();
            return clone;
        }

        /// <summary>
        /// Replaces the destination's lists and broadcast address with new objects rather than
        /// appending. DefaultBroadcastAddress and all three lists must be non-null, since they are
        /// dereferenced directly.
        /// </summary>
        public void CopyPropertyValuesTo(JsonSerializable.Iso15765AdvancedConfiguration destination)
        {
            destination.Enabled = this.Enabled;
            destination.Name = this.Name;
            // The id size is written as its display label.
            destination.CanIdSizeForConnection = this.CanIdSizeForConnection.ToDisplayString();
            destination.DefaultBroadcastAddress = new JsonSerializable.CanAddress();
            this.DefaultBroadcastAddress.CopyPropertyValuesTo(destination.DefaultBroadcastAddress);
            destination.UseForInternalCombustionEngines = this.UseForInternalCombustionEngines;
            destination.UseForElectricVehicles = this.UseForElectricVehicles;
            destination.ConfirmVehicleConnectionByCheckingService01PidSupport = this.ConfirmVehicleConnectionByCheckingService01PidSupport;
            destination.Comments = this.Comments;
            // A null BaudRates is written as an empty list.
            destination.BaudRates = this.BaudRates == null ? new List<uint>() : this.BaudRates.ToList();
            destination.OtherRequestsToConfirmVehicleConnection = new List<JsonSerializable.CustomConnectionConfirmationPidRequest>();
            foreach (var otherRequests in this.OtherRequestsToConfirmVehicleConnection)
            {
                var destinationOtherRequest = new JsonSerializable.CustomConnectionConfirmationPidRequest();
                otherRequests.CopyPropertyValuesTo(destinationOtherRequest);
                destination.OtherRequestsToConfirmVehicleConnection.Add(destinationOtherRequest);
            }
            destination.AcceptedMessages = new List<JsonSerializable.AcceptedMessagesFilter>();
            foreach (var acceptedMessage in this.AcceptedMessages)
            {
                var destinationFilter = new JsonSerializable.AcceptedMessagesFilter();
                acceptedMessage.CopyPropertyValuesTo(destinationFilter);
                destination.AcceptedMessages.Add(destinationFilter);
            }
            destination.PidRedirections = new List<JsonSerializable.PidRequestRedirection>();
            foreach (var pidRedirection in this.PidRedirections)
            {
                var destinationPidRedirection = new JsonSerializable.PidRequestRedirection();
                pidRedirection.CopyPropertyValuesTo(destinationPidRedirection);
                destination.PidRedirections.Add(destinationPidRedirection);
            }
        }
    }
}
