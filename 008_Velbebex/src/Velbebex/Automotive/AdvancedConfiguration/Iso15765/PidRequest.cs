/*
 * Holds a PID request's service number and PID as integers and converts them to and from the
 * text-based serializable PidRequest; the clone and copy methods are virtual so that a subclass
 * can add its own fields.
 */
namespace Velbebex.Automotive.AdvancedConfiguration.Iso15765
{
    using JsonPidRequest = JsonSerializable.PidRequest;

    public class PidRequest
    {
        private int serviceNumber;

        private int pid;

        public int ServiceNumber
        {
            get => this.serviceNumber;
            set => this.serviceNumber = value;
        }

        public int Pid
        {
            get => this.pid;
            set => this.pid = value;
        }

        /// <summary>
        /// Parses both text fields into a destination that must already exist, overwriting its
        /// values.
        /// </summary>
        public static void SetPropertiesFromSerializableObject(JsonPidRequest source, PidRequest destination)
        {
            destination.ServiceNumber = ConfigurationValueConversion.ParseIntValue(source.ServiceNumber);
            destination.Pid = ConfigurationValueConversion.ParseIntValue(source.Pid);
        }

        /// <summary>
        /// Both fields are ints, so copying them gives a full clone.
        /// </summary>
        public virtual PidRequest DeepClone()
        {
            var clone = new PidRequest();

            this.DeepCopyPropertyValuesTo(clone);

            return (clone);
        }

        public virtual void DeepCopyPropertyValuesTo(PidRequest destination)
        {
            destination.ServiceNumber = this.ServiceNumber;
            destination.Pid = this.Pid;
        }

        /// <summary>
        /// Writes both values back as text through FormatHex.
        /// </summary>
        public virtual void CopyPropertyValuesTo(JsonPidRequest destination)
        {
            destination.ServiceNumber = ConfigurationValueConversion.FormatHex(this.ServiceNumber);
            destination.Pid = ConfigurationValueConversion.FormatHex(this.Pid);
        }
    }
}
