/*
 * Immutable description of a range of filters: two address texts and a CAN id size. The texts are
 * kept as written and parsed only when enumerated. Each enumeration yields one
 * AcceptedMessagesFilter per address combination through FlowControlFilterRangeEnumerator, and
 * text that does not parse yields no filters.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using QuavoRix;
using JsonSerializable = Velbebex.Automotive.AdvancedConfiguration.Iso15765.JsonSerializable;

namespace Velbebex.Automotive.AdvancedConfiguration.Iso15765
{
    [ImmutableObject(true)]
    public class FlowControlFilterRange : IEnumerable<AcceptedMessagesFilter>
    {
        private readonly CanIdSize _canIdSize;
        private readonly string _acceptedResponseAddress;
        private readonly string _flowControlAddress;


        public FlowControlFilterRange(string acceptedResponseAddress, string flowControlAddress, CanIdSize canIdSize)
        {
            _acceptedResponseAddress = acceptedResponseAddress;
            _flowControlAddress = flowControlAddress;
            _canIdSize = canIdSize;
        }

        /// <summary>
        /// Only the id size is parsed here; the address texts are stored unchanged.
        /// </summary>
        public FlowControlFilterRange(JsonSerializable.FlowControlFilterRange source)
        {
            _canIdSize = ConfigurationValueConversion.ParseCanIdSize(source.CanIdSize);
            _acceptedResponseAddress = source.AcceptedResponseAddresses;
            _flowControlAddress = source.FlowControlAddresses;
        }

        public CanIdSize CanIdSize
        {
            get { return _canIdSize; }
        }

        public string AcceptedResponseAddresses
        {
            get { return _acceptedResponseAddress; }
        }

        public string FlowControlAddresses
        {
            get { return _flowControlAddress; }
        }

        /// <summary>
        /// Each call builds an independent enumerator, so several enumerations can run over the
        /// same range at once.
        /// </summary>
        public IEnumerator<AcceptedMessagesFilter> GetEnumerator()
        {
            return new FlowControlFilterRangeEnumerator(AcceptedResponseAddresses, FlowControlAddresses, this.CanIdSize);
        }

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Writes the address texts back verbatim, so the range notation survives a round trip.
        /// </summary>
        public void CopyPropertyValuesTo(JsonSerializable.FlowControlFilterRange destinationFilterRange)
        {
            destinationFilterRange.CanIdSize = this.CanIdSize.ToDisplayString();
            destinationFilterRange.AcceptedResponseAddresses = this.AcceptedResponseAddresses;
            destinationFilterRange.FlowControlAddresses = this.FlowControlAddresses;
        }
    }
}
