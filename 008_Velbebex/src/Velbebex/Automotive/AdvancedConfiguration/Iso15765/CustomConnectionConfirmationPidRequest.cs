/*
 * PID request with a broadcast address plus an Enabled flag. Each conversion calls the base class
 * first, so the inherited values are handled there. It then copies Enabled only when the
 * destination is of this specific type.
 */
using JsonSerializable = Velbebex.Automotive.AdvancedConfiguration.Iso15765.JsonSerializable;

namespace Velbebex.Automotive.AdvancedConfiguration.Iso15765
{
    public class CustomConnectionConfirmationPidRequest : PidRequestWithBroadcastAddress
    {
        private bool _enabled;

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public static void SetPropertiesFromSerializableObject(JsonSerializable.CustomConnectionConfirmationPidRequest source, CustomConnectionConfirmationPidRequest destination)
        {
            PidRequestWithBroadcastAddress.SetPropertiesFromSerializableObject(source, destination);
            destination.Enabled = source.Enabled;
        }

        /// <summary>
        /// Base properties arrive through the virtual DeepCopyPropertyValuesTo chain, so the clone
        /// is complete without listing them here.
        /// </summary>
        public override PidRequest DeepClone()
        {
            var clone = new CustomConnectionConfirmationPidRequest();
            this.DeepCopyPropertyValuesTo(clone);
            return clone;
        }

        public override void DeepCopyPropertyValuesTo(PidRequest destination)
        {
            base.DeepCopyPropertyValuesTo(destination);
            // A destination of another PidRequest type still receives the base values; only
            // Enabled is skipped.
            CustomConnectionConfirmationPidRequest otherAsSpecificType = destination as CustomConnectionConfirmationPidRequest;
            if (otherAsSpecificType != null)
            {
                otherAsSpecificType.Enabled = this.Enabled;
            }
        }

        /// <summary>
        /// Same pattern for the serializable form: a destination that is not the matching
        /// JsonSerializable type gets no Enabled value.
        /// </summary>
        public override void CopyPropertyValuesTo(JsonSerializable.PidRequest destination)
        {
            base.CopyPropertyValuesTo(destination);
            JsonSerializable.CustomConnectionConfirmationPidRequest otherAsSpecificType = destination as JsonSerializable.CustomConnectionConfirmationPidRequest;
            if (otherAsSpecificType != null)
            {
                otherAsSpecificType.Enabled = this.Enabled;
            }
        }
    }
}
