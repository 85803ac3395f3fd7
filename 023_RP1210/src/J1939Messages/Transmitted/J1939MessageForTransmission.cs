using System;

namespace RP1210.J1939Messages.Transmitted
{
    /// <remarks>
    ///     Reference: Section 14.1 'J1939 Transmit Message - API Function ID: 3' of RP1210
    ///     specification (http://www.trucking.org/ElogsAOBRDs/ELDs/docs/rp1210a.zip)
    /// </remarks>
    public class J1939MessageForTransmission
    {
        /// <summary>
        /// Largest data section accepted by Data.
        /// </summary>
        private const int SizeOfMultiPacketMessageVersionOne = 1785;

        /// <summary>
        /// Three PGN bytes, plus one byte each for priority/transport, source and destination.
        /// </summary>
        private const int BytesInNonDataPartOfMessage = 6;

        private byte[] _data;

        private int _destinationAddress;

        private J1939TransportType _howToSendLargerMessages;

        private int _messagePriority;

        private int _parameterGroupNumber;

        private int _sourceAddress;

        /// <summary>
        ///     Gets or sets the parameter group number.
        /// </summary>
        /// <value>The parameter group number.</value>
        public int ParameterGroupNumber
        {
            get { return _parameterGroupNumber; }
            set
            {
                // The PGN is stored in three bytes, so values above 0xFFFFFF cannot be
                // represented.
                if (value < 0 || value > 0xFFFFFF)
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }

                _parameterGroupNumber = value;
            }
        }

        /// <summary>
        ///     Gets or sets how to send larger messages.
        /// </summary>
        /// <value>How to send larger messages.</value>
        public J1939TransportType HowToSendLargerMessages
        {
            get { return _howToSendLargerMessages; }
            set { _howToSendLargerMessages = value; }
        }

        /// <summary>
        ///     Gets or sets the message priority for this message. Range is from 0x00 to 0x07.
        /// </summary>
        /// <value>The message priority.</value>
        public int MessagePriority
        {
            get { return _messagePriority; }
            set
            {
                // Out-of-range values are ignored silently and the previous priority is kept,
                // unlike the other setters, which throw.
                if (value >= 0 && value <= 7)
                {
                    _messagePriority = value;
                }
            }
        }

        /// <summary>
        ///     Gets or sets the source address.
        /// </summary>
        /// <value>The source address.</value>
        public int SourceAddress
        {
            get { return _sourceAddress; }
            set
            {
                // 0xFF is checked first so that it gets its own message instead of the generic
                // range error.
                if (value == 0xFF)
                {
                    throw new ArgumentException("The J1939 global address is not valid as a source address.", nameof(value));
                }

                if (value < 0 || value > 0xFF)
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }

                _sourceAddress = value;
            }
        }

        /// <summary>
        ///     Gets or sets the destination address.
        /// </summary>
        /// <value>The destination address.</value>
        public int DestinationAddress
        {
            get { return _destinationAddress; }
            set
            {
                if (value < 0 || value > 0xFF)
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }

                _destinationAddress = value;
            }
        }

        public bool BroadcastToAllNetworkNodes => DestinationAddress == 0xFF;

        /// <summary>
        ///     Gets or sets the data that will be sent. The PGN can be up to 1785 bytes.
        /// </summary>
        /// <value>The data.</value>
        /// <exception cref="System.ArgumentException">
        ///     Thrown when trying to set this property to more than 1785 bytes.
        /// </exception>
        public byte[] Data
        {
            // Null is allowed and is sent as an empty data section by ToArray.
            set
            {
                if (value != null)
                {
                    if (value.Length > SizeOfMultiPacketMessageVersionOne)
                    {
                        throw new ArgumentException($"The data part of a J1939 message is limited to {SizeOfMultiPacketMessageVersionOne} bytes.  See section 14.6 of RP1210 specification.",
                            nameof(value));
                    }
                }

                _data = value;
            }
            get { return _data; }
        }

        /// <summary>
        ///     Instantiate a new message based on the array
        /// </summary>
        /// <returns></returns>
        /// <exception cref="ArgumentException">Thrown when trying to instantiate an invalid message.</exception>
        public static J1939MessageForTransmission FromArray(byte[] value)
        {
            //    DATA BYTE:              LENGHT:
            //  1 PGN - B00-B07          1 Byte
            //  2 PGN - B08-B15          1 Byte
            //  3 PGN - B16-B17 / Resvd  1 Byte
            //  4 Priority               1 Byte
            //  5 Source Address         1 Byte
            //  6 Destination Address    1 Byte
            //  7 Data                   n Bytes


            if (value.Length < BytesInNonDataPartOfMessage)
            {
                throw new ArgumentException("Array did not represent a valid J1939 message.", nameof(value));
            }

            // The PGN is little-endian across three bytes. For example, bytes F1 FE 00 give
            // 0x00FEF1.
            var returnValue = new J1939MessageForTransmission {
                ParameterGroupNumber = value[0] + 0x100 * value[1] + 0x10000 * value[2]
            };
            // Bit 7 of byte 3 selects the transport. Bits 3 to 6 are dropped here, so a round trip
            // through ToArray clears them.
            returnValue.HowToSendLargerMessages = (value[3] & 0x80) != 0
                ? J1939TransportType.BroadcastAnnouncementMessage
                : J1939TransportType.ConnectionManagement;
            returnValue.MessagePriority = value[3] & 0x7;
            // A source byte of 0xFF makes the setter throw, so an array sent to the global address
            // as its source cannot be parsed.
            returnValue.SourceAddress = value[4];
            returnValue.DestinationAddress = value[5];
            returnValue.Data = new byte[value.Length - BytesInNonDataPartOfMessage];
            for (var i = 0; i < returnValue.Data.Length; i++) returnValue.Data[i] = value[i + BytesInNonDataPartOfMessage];

            return returnValue;
        }

        public void SetDestinationAddressToBroadcast()
        {
            DestinationAddress = 0xFF;
        }

        public byte[] ToArray()
        {
            var dataSection = Data ?? Array.Empty<byte>();

            var returnValue = new byte[dataSection.Length + BytesInNonDataPartOfMessage];

            returnValue[0] = (byte)( ParameterGroupNumber        & 0xFF);
            returnValue[1] = (byte)((ParameterGroupNumber >> 8)  & 0xFF);
            returnValue[2] = (byte)((ParameterGroupNumber >> 16) & 0xFF);

            //Change the priority and transport method back into it's byte format.
            var howToSendLargerMessageValue = HowToSendLargerMessages == J1939TransportType.BroadcastAnnouncementMessage ? 0x80 : 0;
            // The setter already limits the value to 0 to 7; the mask keeps byte 3 from ever
            // touching the transport bit.
            var messagePriorityValue = MessagePriority & 0x7;
            returnValue[3] = (byte)(howToSendLargerMessageValue | messagePriorityValue);

            returnValue[4] = (byte)SourceAddress;
            returnValue[5] = (byte)DestinationAddress;

            for (var i = 0; i < dataSection.Length; i++) returnValue[6 + i] = dataSection[i];

            return returnValue;
        }
    }
}
