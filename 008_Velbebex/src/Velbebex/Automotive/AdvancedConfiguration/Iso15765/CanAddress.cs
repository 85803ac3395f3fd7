/*
 * Mutable CAN address made of an id size and a numeric address, with value equality. ==, != and
 * Equals(object) all compare both fields, and GetHashCode mixes the same two fields, so equal
 * addresses hash equally. The static SetPropertiesFromSerializableObject fills an instance from
 * the serializable form, CopyPropertyValuesTo writes it back, and DeepClone duplicates it.
 */
using QuavoRix;
using Velbebex.Automotive.VehicleTypeDefinitions.PassThru;

namespace Velbebex.Automotive.AdvancedConfiguration.Iso15765
{
    public class CanAddress
    {
        private CanIdSize _idSize;
        private int _address;

        public CanAddress()
        {
        }

        public CanAddress(CanIdSize idSize, int address)
        {
            IdSize = idSize;
            Address = address;
        }

        public CanAddress(FunctionalRequestAddress functionalRequestAddress)
            : this(functionalRequestAddress.CanIdSize, functionalRequestAddress.Address)
        {
        }

        public CanIdSize IdSize
        {
            get { return _idSize; }
            set { _idSize = value; }
        }

        public int Address
        {
            get { return _address; }
            set { _address = value; }
        }

        /// <summary>
        /// Two nulls are equal and a null never equals a non-null, so this operator never
        /// dereferences null.
        /// </summary>
        public static bool operator ==(CanAddress a, CanAddress b)
        {
            if (ReferenceEquals(a, null) && ReferenceEquals(b, null))
                return true;

            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return false;

            return a.Address == b.Address && a.IdSize == b.IdSize;
        }

        public static bool operator !=(CanAddress a, CanAddress b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Overwrites both properties of an existing destination, which must not be null.
        /// </summary>
        public static void SetPropertiesFromSerializableObject(JsonSerializable.CanAddress source, CanAddress destination)
        {
            destination.IdSize = ConfigurationValueConversion.ParseCanIdSize(source.IdSize);
            destination.Address = ConfigurationValueConversion.ParseIntValue(source.Address);
        }

        public CanAddress DeepClone()
        {
            return new CanAddress(IdSize, Address);
        }

        public void CopyPropertyValuesTo(JsonSerializable.CanAddress destination)
        {
            destination.IdSize = IdSize.ToDisplayString();
            destination.Address = ConfigurationValueConversion.FormatHex(Address);
        }

        public override string ToString()
        {
            return $"{nameof(CanAddress)} : {nameof(Address)} = 0x{Address.ToUppercaseHex()}, {nameof(IdSize)} = {IdSize}";
        }

        /// <summary>
        /// Any object that is not a CanAddress, including null, is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            CanAddress other = obj as CanAddress;
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            // Compare using ==
            return this == other;
        }

        /// <summary>
        /// unchecked lets the multiplications wrap on overflow instead of throwing. Because both
        /// fields are settable, changing them while the instance is a key in a hash-based
        /// collection would move it to another bucket.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 132590412;
                hash = (hash * -1521134295) + IdSize.GetHashCode();
                return (hash * -1521134295) + Address.GetHashCode();
            }
        }

        /// <summary>
        /// Same comparison as ==, but other must not be null here.
        /// </summary>
        protected bool Equals(CanAddress other)
        {
            return IdSize == other.IdSize && Address == other.Address;
        }
    }
}
