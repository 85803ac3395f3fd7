/*
 * Immutable value holding a response address, a flow-control address and a CAN id size. It is
 * built either from plain values or by parsing its JsonSerializable counterpart through
 * ConfigurationValueConversion, and CopyPropertyValuesTo writes it back. Equality stays by
 * reference, while IsEquivalentTo compares the three values.
 */
using System.ComponentModel;
using QuavoRix;

namespace Velbebex.Automotive.AdvancedConfiguration.Iso15765
{
    [ImmutableObject(true)]
    public class AcceptedMessagesFilter
    {
        private readonly CanIdSize _idSize;
        private readonly int _acceptedResponseAddress;
        private readonly int _flowControlAddress;


        public AcceptedMessagesFilter(int acceptedResponseAddress, int flowControlAddress, CanIdSize idSize)
        {
            _acceptedResponseAddress = acceptedResponseAddress;
            _flowControlAddress = flowControlAddress;
            _idSize = idSize;
        }

        /// <summary>
        /// Parses the text fields of the serializable form, the reverse direction of
        /// CopyPropertyValuesTo.
        /// </summary>
        public AcceptedMessagesFilter(JsonSerializable.AcceptedMessagesFilter source)
        {
            _idSize = ConfigurationValueConversion.ParseCanIdSize(source.IdSize);
            _acceptedResponseAddress = ConfigurationValueConversion.ParseIntValue(source.AcceptedResponseAddress);
            _flowControlAddress = ConfigurationValueConversion.ParseIntValue(source.FlowControlAddress);
        }

        public CanIdSize IdSize
        {
            get { return _idSize; }
        }

        public int AcceptedResponseAddress
        {
            get { return _acceptedResponseAddress; }
        }

        public int FlowControlAddress
        {
            get { return _flowControlAddress; }
        }

        /// <summary>
        /// HasFlag is true when IdSize contains every bit of CanIdSize.Both, so Both itself, and
        /// any value that includes all of its bits, is reported as invalid.
        /// </summary>
        public bool IdSizeValid
        {
            get { return IdSize.HasFlag(CanIdSize.Both) == false; }
        }
        public override string ToString()
        {
            return $"{nameof(AcceptedMessagesFilter)} : {nameof(AcceptedResponseAddress)} = 0x{AcceptedResponseAddress.ToUppercaseHex()}, {nameof(FlowControlAddress)} = 0x{FlowControlAddress.ToUppercaseHex()}, {nameof(IdSize)} = {IdSize}, " +
                $"{nameof(IdSizeValid)} = {IdSizeValid}";
        }
        /// <summary>
        /// Compares all three fields by value; other must not be null, since its properties are
        /// read directly.
        /// </summary>
        public bool IsEquivalentTo(AcceptedMessagesFilter other)
        {
            return this.IdSize == other.IdSize && this.AcceptedResponseAddress == other.AcceptedResponseAddress && this.FlowControlAddress == other.FlowControlAddress;
        }

        /// <summary>
        /// Overwrites the destination's three fields, writing the id size as its display label and
        /// the addresses as hex text.
        /// </summary>
        public void CopyPropertyValuesTo(JsonSerializable.AcceptedMessagesFilter destination)
        {
            destination.IdSize = IdSize.ToDisplayString();
            destination.AcceptedResponseAddress = ConfigurationValueConversion.FormatHex(AcceptedResponseAddress);
            destination.FlowControlAddress = ConfigurationValueConversion.FormatHex(FlowControlAddress);
        }
    }
}
