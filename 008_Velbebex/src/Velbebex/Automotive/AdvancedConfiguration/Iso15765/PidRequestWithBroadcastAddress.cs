/*
 * Extends PidRequest with a CAN broadcast address and overrides its clone and copy methods so that
 * the address travels along with the service number and PID.
 */
using Velbebex.Automotive.AdvancedConfiguration.Iso15765.JsonSerializable;

namespace Velbebex.Automotive.AdvancedConfiguration.Iso15765
{
    using JsonPidRequestWithBroadcastAddress = JsonSerializable.PidRequestWithBroadcastAddress;

    public class PidRequestWithBroadcastAddress : PidRequest
    {
        private CanAddress broadcastAddress;

        public CanAddress BroadcastAddress
        {
            get => this.broadcastAddress;
            set => this.broadcastAddress = value;
        }

        public static void SetPropertiesFromSerializableObject(JsonPidRequestWithBroadcastAddress source, PidRequestWithBroadcastAddress destination)
        {
            // The serializable source is also a serializable PidRequest, so the base parser fills
            // the service number and PID first.
            PidRequest.SetPropertiesFromSerializableObject(source, destination);

            destination.BroadcastAddress = new CanAddress();
            CanAddress.SetPropertiesFromSerializableObject(source.BroadcastAddress, destination.BroadcastAddress);
        }

        /// <summary>
        /// Creating the subclass here makes the base-typed result castable back to
        /// PidRequestWithBroadcastAddress.
        /// </summary>
        public override PidRequest DeepClone()
        {
            var clone = new PidRequestWithBroadcastAddress();

            this.DeepCopyPropertyValuesTo(clone);

            return (clone);
        }

        public override void DeepCopyPropertyValuesTo(PidRequest destination)
        {
            base.DeepCopyPropertyValuesTo(destination);

            // A plain PidRequest destination receives only the base fields; otherwise the address
            // is copied through its own DeepClone.
            if (destination is PidRequestWithBroadcastAddress clonedPidRequestWithBroadcastAddress)
            {
                clonedPidRequestWithBroadcastAddress.BroadcastAddress = this.BroadcastAddress.DeepClone();
            }
        }

        public override void CopyPropertyValuesTo(JsonSerializable.PidRequest destination)
        {
            base.CopyPropertyValuesTo(destination);

            // The same rule applies to serialization: a plain serializable PidRequest gets no
            // address, otherwise a new serializable CanAddress is filled.
            if (destination is JsonPidRequestWithBroadcastAddress clonedJsonObject)
            {
                clonedJsonObject.BroadcastAddress = new JsonSerializable.CanAddress();
                this.BroadcastAddress.CopyPropertyValuesTo(clonedJsonObject.BroadcastAddress);
            }
        }
    }
}
