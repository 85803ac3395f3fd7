namespace RP1210.J1939Messages.Received
{
    /// <summary>
    /// The fallback type used for any message that no specific decoder accepted or whose header
    /// failed validation.
    /// </summary>
    public class UnknownJ1939Message : ReceivedJ1939Message
    {
        private readonly string acronym = "UM";

        private readonly string longName = "Unknown Message";

        public UnknownJ1939Message(byte[] rawMessageData, int numberOfBytesUsedInMessageData, bool echoModeIsOn)
            : base(rawMessageData, numberOfBytesUsedInMessageData, echoModeIsOn)
        {
        }

        /// <summary>
        ///     The preferred acronym used to identify this message.
        /// </summary>
        public override string Acronym
        {
            get { return acronym; }
        }

        /// <summary>
        ///     The preferred long name for this message.
        /// </summary>
        protected override string LongName
        {
            get { return longName; }
        }

        /// <summary>
        ///     Creates a new <see cref="UnknownJ1939Message" /> instance. For debugging purposes the exact same array bound values
        ///     are used as for messages that are extracted.
        /// </summary>
        /// <param name="echoModeIsOn">
        ///     If the echo flag in the header is on or not. When ECHO is off the byte starting position for each piece of information in the
        ///     message will be different.
        /// </param>
        public static ReceivedJ1939Message CreateUnknownMessage(int numberOfBytesUsedInMessageBuffer, byte[] messageInputBuffer, bool echoModeIsOn)
        {
            // Nothing is decoded here; the raw bytes are kept only so the header accessors and
            // RawMessageData can still be inspected.
            return new UnknownJ1939Message(messageInputBuffer, numberOfBytesUsedInMessageBuffer, echoModeIsOn);
        }
    }
}
