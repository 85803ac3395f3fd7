/*
 * Stores a response address, a flow-control address and a CAN ID size as read-only values, and
 * converts them to and from the like-named type in the Iso15765 advanced-configuration namespace.
 * Values are copied field by field in both directions, so a round trip keeps all three.
 */
using Velbebex.Automotive.AdvancedConfiguration.Iso15765;
using Velbebex.Automotive.Exceptions;

namespace Velbebex.Automotive.VehicleTypeDefinitions.PassThru
{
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
        /// Copies the three values from the advanced-configuration type through the main
        /// constructor, so both ways of building an instance set the fields identically.
        /// </summary>
        public AcceptedMessagesFilter(Velbebex.Automotive.AdvancedConfiguration.Iso15765.AcceptedMessagesFilter filter)
            : this(filter.AcceptedResponseAddress, filter.FlowControlAddress, filter.IdSize)
        {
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
        /// Builds a new advanced-configuration instance from the current values, so each call
        /// returns a separate object.
        /// </summary>
        public Velbebex.Automotive.AdvancedConfiguration.Iso15765.AcceptedMessagesFilter ToAdvancedConfigurationEquivalent()
        {
            return new Velbebex.Automotive.AdvancedConfiguration.Iso15765.AcceptedMessagesFilter(AcceptedResponseAddress,
                FlowControlAddress, IdSize);
        }
    }
}
