using Velbebex.Automotive.AdvancedConfiguration.Iso15765;
using QuavoRix;

using System;
using System.Text;

namespace Velbebex.Automotive.OBD.J2534.WwhObd
{
    /// <summary>
    /// Represents a single ECU pair: one pair for outgoing CAN ID, one pair for incoming CAN ID.
    /// The ECU can communicate with these.
    /// </summary>
    public class DetectedEcu : IEquatable<DetectedEcu>
    {
        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="filter"></param>
        public DetectedEcu(AcceptedMessagesFilter filter)
        {
            // All identity comes from the filter; the properties below read from it each time
            // rather than copying values.
            Filter = filter;
        }

        /// <summary>
        /// CAN ID to use when transmitting messages to this ECU.
        /// </summary>
        public int CanIdForOutgoingMessages => Filter.FlowControlAddress;
        /// <summary>
        /// CAN ID to use when reading incoming messages to this ECU.
        /// </summary>
        public int CanIdForIncomingMessages => Filter.AcceptedResponseAddress;
        /// <summary>
        /// Size of CAN ID's, either 11 or 29 bits.
        /// </summary>
        public CanIdSize IdSize => Filter.IdSize;
        /// <summary>
        /// Flow control filter used to find the communication for this ECU.
        /// </summary>
        public AcceptedMessagesFilter Filter { get; }

        /// <summary>
        /// ToString value of this ECU.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder result = new StringBuilder();

            result.Append("(outgoing 0x");
            result.Append(CanIdForOutgoingMessages.ToUppercaseHex());
            result.Append(", incoming 0x");
            result.Append(CanIdForIncomingMessages.ToUppercaseHex());
            result.Append(", size ");
            result.Append(IdSize.ToString());
            result.Append(')');

            return result.ToString();
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            // Equality compares both CAN IDs and the ID size, not the filter instance, so the same
            // pair found through two filters counts as one ECU.
            return (obj is DetectedEcu ecu) && Equals(ecu);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Built from the same three values Equals compares, so equal ECUs land in the same
            // HashSet bucket.
            var hashCode = -1989428535;
            hashCode = hashCode * -1521134295 + CanIdForOutgoingMessages.GetHashCode();
            hashCode = hashCode * -1521134295 + CanIdForIncomingMessages.GetHashCode();
            hashCode = hashCode * -1521134295 + IdSize.GetHashCode();

            return hashCode;
        }

        /// <inheritdoc/>
        public bool Equals(DetectedEcu other)
        {
            // A null other throws here; Equals(object) filters out null before calling this.
            return CanIdForOutgoingMessages == other.CanIdForOutgoingMessages &&
                   CanIdForIncomingMessages == other.CanIdForIncomingMessages &&
                   IdSize == other.IdSize;
        }
    }
}
