/*
 * Pairs a standard PID request with the request, including its broadcast address, that is actually
 * transmitted in its place. It converts that pair to and from its serializable form and can
 * deep-clone it. Every conversion builds fresh inner objects first, because the per-request
 * helpers only fill instances they are given.
 */
using Velbebex.Automotive.AdvancedConfiguration.Iso15765.JsonSerializable;

namespace Velbebex.Automotive.AdvancedConfiguration.Iso15765
{
    using JsonSerializablePidRequestRedirection = JsonSerializable.PidRequestRedirection;

    public class PidRequestRedirection
    {
        private PidRequest standardPidRequest;

        public PidRequest StandardPidRequest
        {
            get => this.standardPidRequest;
            set => this.standardPidRequest = value;
        }

        private PidRequestWithBroadcastAddress actualTransmittedPidRequest;

        public PidRequestWithBroadcastAddress ActualTransmittedPidRequest
        {
            get => this.actualTransmittedPidRequest;
            set => this.actualTransmittedPidRequest = value;
        }

        /// <summary>
        /// Both source requests must be present; each destination request is replaced by a new
        /// object before it is filled.
        /// </summary>
        public static void SetPropertiesFromSerializableObject(JsonSerializablePidRequestRedirection source, PidRequestRedirection destination)
        {
            destination.StandardPidRequest = new PidRequest();
            PidRequest.SetPropertiesFromSerializableObject(source.StandardPidRequest, destination.StandardPidRequest);

            destination.ActualTransmittedPidRequest = new PidRequestWithBroadcastAddress();
            PidRequestWithBroadcastAddress.SetPropertiesFromSerializableObject(source.ActualTransmittedPidRequest, destination.ActualTransmittedPidRequest);
        }

        /// <summary>
        /// The cast holds because PidRequestWithBroadcastAddress overrides DeepClone, and the
        /// virtual call returns an object of that runtime type.
        /// </summary>
        public PidRequestRedirection DeepClone()
        {
            var clonedPidRequestRedirection = new PidRequestRedirection
            {
                StandardPidRequest = this.StandardPidRequest.DeepClone(),
                ActualTransmittedPidRequest = (PidRequestWithBroadcastAddress)this.ActualTransmittedPidRequest.DeepClone()
            };

            return (clonedPidRequestRedirection);
        }

        public void CopyPropertyValuesTo(JsonSerializablePidRequestRedirection destination)
        {
            destination.StandardPidRequest = new JsonSerializable.PidRequest();
            this.StandardPidRequest.CopyPropertyValuesTo(destination.StandardPidRequest);

            // Creating the derived serializable type matters: the override only writes the
            // broadcast address when the destination passes its type test.
            destination.ActualTransmittedPidRequest = new JsonSerializable.PidRequestWithBroadcastAddress();
            this.ActualTransmittedPidRequest.CopyPropertyValuesTo(destination.ActualTransmittedPidRequest);
        }
    }
}
