/*
 * An exception for a powertrain that cannot be found, carrying an int HashCode. Message always
 * formats CarNotFoundDetailMessage with CarNotFoundMessage and HashCode, so a message passed to a
 * constructor does not appear in Message. HashCode survives serialization through GetObjectData
 * and the serialization constructor.
 */
using System;
using System.Runtime.Serialization;

namespace NoiseVibrationHarshness.VehicleDetails
{
    [Serializable]
    public class PowertrainNotFoundException : Exception
    {
        private readonly string _message = Properties.Resources.CarNotFoundMessage;


        public PowertrainNotFoundException()
        {
        }
        public PowertrainNotFoundException(int hashCode)
        {
            this.HashCode = hashCode;
        }
        public PowertrainNotFoundException(string message)
            : base(message)
        {
        }

        public PowertrainNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected PowertrainNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info != null)
            {
                // The key is the field name taken through nameof, matching GetObjectData, so
                // renaming _hashCode changes the stored key.
                HashCode = info.GetInt32(nameof(_hashCode));
            }
        }

        /// <summary>Gets the message.</summary>
        public override string Message
        {
            get
            {
                return string.Format(Properties.Resources.CarNotFoundDetailMessage, _message, HashCode);
            }
        }

        private int _hashCode;
        /// <summary>Gets or sets the hash code.</summary>
        public int HashCode
        {
            get
            {
                return this._hashCode;
            }

            set
            {
                this._hashCode = value;
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info?.AddValue(nameof(_hashCode), HashCode);
        }
    }
}
