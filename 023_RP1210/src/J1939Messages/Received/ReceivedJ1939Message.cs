using System;
using System.Runtime.CompilerServices;
using RP1210.J1939Messages.Transmitted;

namespace RP1210.J1939Messages.Received
{
    /// <summary>
    ///     Describes a J1939 message that the data link layer has received
    /// </summary>
    public abstract class ReceivedJ1939Message
    {
        // The complete data from the received message
        private byte[] rawMessageData;

        /// <summary>
        /// This flag changes where every header field and the payload start, so every parse below
        /// passes it along.
        /// </summary>
        private readonly bool echoModeIsOn;

        /// <summary>
        ///     Copies the used part of the raw message data.
        /// </summary>
        /// <param name="rawMessageData">The raw message data.</param>
        /// <param name="numberOfBytesUsedInMessageData">The number of bytes to copy from the raw message data.</param>
        /// <param name="echoModeIsOn">If the received messages are echoed from the VCI or not.</param>
        protected ReceivedJ1939Message(byte[] rawMessageData, int numberOfBytesUsedInMessageData, bool echoModeIsOn)
        {
            // Only the first numberOfBytesUsedInMessageData bytes of the buffer belong to the
            // message. Asking for more than the buffer holds is rejected before any copy is made.
            if (rawMessageData.Length < numberOfBytesUsedInMessageData)
            {
                throw new ArgumentException("Incorrect number of bytes stated as used in message data", "numberOfBytesUsedInMessageData");
            }

            this.echoModeIsOn = echoModeIsOn;
            // The message keeps its own copy, so a caller may reuse the input buffer once
            // construction returns.
            var usedMessageData = new byte[numberOfBytesUsedInMessageData];
            Array.Copy(rawMessageData, 0, usedMessageData, 0, numberOfBytesUsedInMessageData);
            RawMessageData = usedMessageData;
        }

        /// <summary>
        ///     Preferred TLA (Three letter acronym), for identifying this message
        /// </summary>
        public abstract string Acronym { get; }

        /// <summary>
        ///     Preferred Full name for the message
        /// </summary>
        public string FullName
        {
            // The group number is parsed again from the stored bytes on every call. An unreadable
            // header shows here as pgn0.
            get { return string.Format("pgn{0} - {1} - {2}", ParameterGroupNumber, LongName, Acronym); }
        }

        /// <summary>
        ///     The complete data from the received message
        /// </summary>
        public byte[] RawMessageData
        {
            get { return rawMessageData; }

            internal set { rawMessageData = value; }
        }

        /// <summary>
        ///     Any time stamp data returned with the message
        /// </summary>
        /// <returns>An empty array if the timestamp information is not available</returns>
        public byte[] Timestamp
        {
            // The stored array length is used as the used-byte count, because the constructor
            // trimmed the array to exactly that size.
            get { return RawJ1939MessageTools.GetTimestamp(RawMessageData, RawMessageData.Length); }
        }

        /// <summary>
        ///     Timestamp as a 32 bit int
        /// </summary>
        public uint TimestampAsInteger
        {
            get
            {
                uint timestampAsUint;
                // Indexes four bytes, so an empty timestamp array (timestamp not available) throws
                // here.
                byte[] timestamp = Timestamp;

                // The first byte is the most significant. The bytes 00 00 01 02 give 258.
                timestampAsUint = (uint) timestamp[0] << 24;
                timestampAsUint |= (uint) timestamp[1] << 16;
                timestampAsUint |= (uint) timestamp[2] << 8;
                timestampAsUint |= timestamp[3];
                return timestampAsUint;
            }
        }

        /// <summary>
        ///     The parameter group number associated with this message
        /// </summary>
        public int ParameterGroupNumber
        {
            get
            {
                // Header accessors return a fallback value (0, or -1 for the start index) instead
                // of throwing when the field cannot be read.
                int? parameterGroupNumber = RawJ1939MessageTools.GetParameterGroupNumber(RawMessageData, RawMessageData.Length, EchoModeOn);
                if (parameterGroupNumber.HasValue)
                {
                    return parameterGroupNumber.Value;
                }

                return 0;
            }
        }

        /// <summary>
        ///     True if the message is an echoed one.
        /// </summary>
        public bool IsEchoedMessage
        {
            get
            {
                bool? echoedMessage = RawJ1939MessageTools.GetIsEchoedMessage(RawMessageData, RawMessageData.Length, EchoModeOn);
                return echoedMessage.HasValue && echoedMessage.Value;
            }
        }

        /// <summary>
        ///     True if the message has header fields that appear valid. The values fields in the header should be remain the same
        ///     for one J1939 session.
        /// </summary>
        public bool CommonMessageFieldsAreValid
        {
            get { return RawJ1939MessageTools.GetCommonMessageFieldsAreValid(RawMessageData, RawMessageData.Length, EchoModeOn); }
        }

        /// <summary>
        ///     Returns the transport media used to transport the J1939 message.
        /// </summary>
        public J1939TransportType TransportType
        {
            get
            {
                // An unknown transport flag falls back to ConnectionManagement, the same as an
                // explicit false.
                bool? broadcastMessage = RawJ1939MessageTools.GetSentAsBroadcastAnnouncementMessage(RawMessageData, RawMessageData.Length, EchoModeOn);
                if (broadcastMessage.HasValue)
                {
                    if (broadcastMessage.Value)
                    {
                        return J1939TransportType.BroadcastAnnouncementMessage;
                    }

                    return J1939TransportType.ConnectionManagement;
                }

                return J1939TransportType.ConnectionManagement;
            }
        }

        /// <summary>
        ///     The address sent by the host adapter
        /// </summary>
        public int SourceAddress
        {
            get
            {
                int? sourceAddress = RawJ1939MessageTools.GetSourceAddress(RawMessageData, RawMessageData.Length, EchoModeOn);
                if (sourceAddress.HasValue)
                {
                    return sourceAddress.Value;
                }

                return 0;
            }
        }

        /// <summary>
        ///     The J1939 destination address
        /// </summary>
        public int DestinationAddress
        {
            get
            {
                int? destinationAddress = RawJ1939MessageTools.GetDestinationAddress(RawMessageData, RawMessageData.Length, EchoModeOn);
                if (destinationAddress.HasValue)
                {
                    return destinationAddress.Value;
                }

                return 0;
            }
        }

        /// <summary>
        ///     The zero based starting byte array index of where the main message data starts. Do NOT use his to extract the main
        ///     message. It is only informational.
        /// </summary>
        public int MessageStartIndex
        {
            get
            {
                int? messageStartIndex = RawJ1939MessageTools.GetMessageStartIndex(RawMessageData, RawMessageData.Length, EchoModeOn);
                if (messageStartIndex.HasValue)
                {
                    return messageStartIndex.Value;
                }

                // -1 marks an unreadable start index; GetMainMessage relies on the header validity
                // check rather than on this value.
                return -1;
            }
        }

        /// <summary>
        ///     The number of bytes in the message. This will be the total number of bytes minus the J1939 header info
        /// </summary>
        public int MessageLength
        {
            get
            {
                int? messageLength = RawJ1939MessageTools.GetMessageLength(RawMessageData, RawMessageData.Length, EchoModeOn);
                if (messageLength.HasValue)
                {
                    return messageLength.Value;
                }

                return 0;
            }
        }

        /// <summary>
        ///     True if the received messages are echoed from the VCI.
        /// </summary>
        public bool EchoModeOn
        {
            get { return echoModeIsOn; }
        }

        /// <summary>
        ///     Converts a raw message into the correct ReceivedJ1939Message instance.
        /// </summary>
        /// <param name="messageInputBuffer"></param>
        /// <param name="numberOfBytesUsedInMessageBuffer"></param>
        /// <param name="echoModeIsOn">If the received messages are echoed from from the VCI or not.</param>
        /// <returns>
        ///     Hopefully a ReceivedJ1939Message instance of the correct type, but never <see langword="null" />. If the
        ///     message can't be identified an 'UnknownMessage' instance is returned.
        /// </returns>
        public static ReceivedJ1939Message ConvertMessageInputBufferContentsToJ1939Message(byte[] messageInputBuffer, int numberOfBytesUsedInMessageBuffer, bool echoModeIsOn)
        {
            // Decoders are only tried when the common header fields look valid. Anything else, or
            // anything no decoder claims, becomes an UnknownJ1939Message, so this method never
            // returns null.
            if (RawJ1939MessageTools.GetCommonMessageFieldsAreValid(messageInputBuffer, numberOfBytesUsedInMessageBuffer, echoModeIsOn))
            {
                // GET TC01 can be used to get the vehicle speed, or at least we think it can.
                ReceivedJ1939Message returnMessage = TachographMessage.CreateTachographMessage(numberOfBytesUsedInMessageBuffer, messageInputBuffer, echoModeIsOn);
                if (returnMessage != null)
                {
                    return returnMessage;
                }

                // GET EBC2 can be used to get the vehicle speed, or at least we think it can.
                returnMessage = WheelSpeedInformationMessage.CreateWheelSpeedInformationMessage(numberOfBytesUsedInMessageBuffer, messageInputBuffer, echoModeIsOn);
                if (returnMessage != null)
                {
                    return returnMessage;
                }

                // GET EEC1 can be used to get the vehicle speed, or at least we think it can.
                returnMessage = ElectronicEngineController1Message.CreateElectronicEngineController1Message(numberOfBytesUsedInMessageBuffer, messageInputBuffer, echoModeIsOn);
                if (returnMessage != null)
                {
                    return returnMessage;
                }

                // GET CCVS can be used to get the vehicle speed, or at least we think it can.
                returnMessage = CruiseControlAndVehicleSpeed.CreateCruiseControlAndVehicleSpeedMessage(numberOfBytesUsedInMessageBuffer, messageInputBuffer, echoModeIsOn);
                if (returnMessage != null)
                {
                    return returnMessage;
                }

                // GET HRW can be used to get the vehicle speed, or at least we think it can.
                returnMessage = HighResolutionWheelSpeedMessage.CreateHighResolutionWheelSpeedMessage(numberOfBytesUsedInMessageBuffer, messageInputBuffer, echoModeIsOn);
                if (returnMessage != null)
                {
                    return returnMessage;
                }

                // This factory also accepts 65302, so it is reached before
                // ProductIdentificationMessage for that group.
                returnMessage = VehicleIdentificationMessage.CreateVehicleIdentificationMessage(numberOfBytesUsedInMessageBuffer, messageInputBuffer, echoModeIsOn);
                if (returnMessage != null)
                {
                    return returnMessage;
                }

                returnMessage = ProductIdentificationMessage.CreateProductIdentificationMessage(numberOfBytesUsedInMessageBuffer, messageInputBuffer, echoModeIsOn);
                if (returnMessage != null)
                {
                    return returnMessage;
                }
            }

            // The unknown message receives the same buffer and length as the decoders would have.
            return UnknownJ1939Message.CreateUnknownMessage(numberOfBytesUsedInMessageBuffer, messageInputBuffer, echoModeIsOn);
        }

        /// <summary>
        ///     The preferred full name for this message type. Do not include PGN manually. Most messages should be using just
        ///     their name here. Add only
        ///     additional descriptive text as required to identify anything special, e.g. 'broadcast', 'connection mode',
        ///     'echo', 'invalid', 'unknown', etc.
        /// </summary>
        protected abstract string LongName { get; }

        /// <summary>
        ///     Extracts the main J1939 payload from the raw message data, and returns it as a byte array.
        /// </summary>
        /// <returns>
        ///     A copy of the message payload, or <see langword="null" /> if the message was invalid, i.e.
        ///     <see cref="CommonMessageFieldsAreValid" />
        ///     returned <see langword="false" />;
        /// </returns>
        public byte[] GetMainMessage()
        {
            // Start index and length come from the header, so the copy is only attempted once the
            // header has passed validation.
            if (CommonMessageFieldsAreValid)
            {
                int messageStartIndex = MessageStartIndex;
                int messageLength = MessageLength;
                var mainMessage = new byte[messageLength];
                Array.Copy(RawMessageData, messageStartIndex, mainMessage, 0, messageLength);
                return mainMessage;
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        protected static float ConvertKphToMph(float kphValue)
        {
            // 1 kph is 0.6213712 mph, so 100 kph gives about 62.14 mph.
            return kphValue * 0.6213712F;
        }
    }
}
