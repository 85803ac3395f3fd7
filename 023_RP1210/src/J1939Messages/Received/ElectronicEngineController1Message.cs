namespace RP1210.J1939Messages.Received
{
    /// <summary>
    /// Fields available in Electronic Engine Controller 1 (EEC1) message
    /// </summary>
    public class ElectronicEngineController1Message : ReceivedJ1939Message
    {
        private readonly string _shortName = "EEC1";
        private readonly string _completeName = "Electronic Engine Controller 1";

        /// <summary>
        /// Instantiates from raw J1939 message.  This constructor assumes that
        /// the data was already pre-checked for the proper type of message; and,
        /// is directly casting the raw values to their respective variables.
        /// </summary>
        /// <param name="rawMessageData">RP1210_ReadMessage data buffer (buffer type = 0)</param>
        /// <param name="numberOfBytesUsedInMessageData">No of valid bytes in RP1210_ReadMessage() data buffer (fpchMessage)</param>
        /// <param name="echoModeIsOn">Whether or not the echo mode is currently active</param>
        public ElectronicEngineController1Message(byte[] rawMessageData, int numberOfBytesUsedInMessageData, bool echoModeIsOn) : base(rawMessageData, numberOfBytesUsedInMessageData, echoModeIsOn)
        {
            // When this is null, Rpm stays 0, the same as a real reading of zero.
            var bytes = GetMainMessage();
            if (bytes != null)
            {
                // Engine speed is bytes 3 and 4, low byte first, at 0.125 rpm per bit. For
                // example, 0x40 0x1F gives 8000 / 8 = 1000 rpm.
                var rpm = bytes[3] + bytes[4] * 0x0100;
                Rpm = rpm / 8.0f;
            }
        }

        public float Rpm { get; internal set; }

        /// <inheritdoc />
        public override string Acronym => _shortName;

        /// <inheritdoc />
        protected override string LongName => _completeName;

        /// <summary>
        /// Creates a new EEC1 message from raw message data if the raw message data does contain an EEC1 message.
        /// </summary>
        /// <param name="numberOfBytesUsedInMessageBuffer"></param>
        /// <param name="messageInputBuffer"></param>
        /// <param name="echoModeIsOn"></param>
        /// <returns>
        /// Returns null when raw message data does not contain a EEC1 message.
        /// Returns a new message based on raw message data if the said raw message does contain a EEC1 message.
        /// </returns>
        public static ElectronicEngineController1Message CreateElectronicEngineController1Message(int numberOfBytesUsedInMessageBuffer, byte[] messageInputBuffer, bool echoModeIsOn)
        {
            var messageType = RawJ1939MessageTools.GetParameterGroupNumber(messageInputBuffer, numberOfBytesUsedInMessageBuffer,
                echoModeIsOn);

            // Only PGN 0xF004 yields a message; anything else returns null.
            if (messageType.HasValue && messageType.Value == ParameterGroupNumbers.ElectronicEngineController1) //Electronic Engine Controller 1 (EEC1)
            {
                return new ElectronicEngineController1Message(messageInputBuffer, numberOfBytesUsedInMessageBuffer, echoModeIsOn);
            }

            return null;
        }
    }
}
