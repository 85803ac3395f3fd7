namespace RP1210.J1939Messages.Received
{
    /// <summary>
    /// Decodes the tachograph group 65132. It takes its speed from payload bytes 6 and 7.
    /// </summary>
    public class TachographMessage : ReceivedJ1939Message, IVehiclePreferredSpeed
    {
        private readonly string acronym = "TC01";

        private readonly string longName = "Tachograph";

        /// <param name="rawMessageData">The raw message data.</param>
        /// <param name="numberOfBytesUsedInMessageData">The number of bytes to copy from the raw message data.</param>
        /// <param name="echoModeIsOn">
        ///     If the echo flag in the header is on or not. When ECHO is off the byte starting position for each piece of information in the
        ///     message will be different.
        /// </param>
        public TachographMessage(byte[] rawMessageData, int numberOfBytesUsedInMessageData, bool echoModeIsOn)
            : base(rawMessageData, numberOfBytesUsedInMessageData, echoModeIsOn)
        {
            byte[] mainMessage = GetMainMessage();
            if (mainMessage != null)
            {
                // Little-endian 16-bit value at 1/256 kph per bit. Bytes 6 = 0x00 and 7 = 0x19
                // give 6400 / 256 = 25 kph. The payload must hold at least 8 bytes.
                PreferredVehicleSpeedInKph = (mainMessage[6] + (mainMessage[7] << 8)) / 256.0f;
                // When the payload is null, both speeds stay at 0 rather than being marked
                // unknown.
                PreferredVehicleSpeedInMph = ConvertKphToMph(PreferredVehicleSpeedInKph);
            }
        }

        /// <summary>
        ///     The wheel speed in MPH, using wheel speed if available
        /// </summary>
        public float PreferredVehicleSpeedInMph { get; internal set; }

        /// <summary>
        ///     The wheel speed in kph
        /// </summary>
        public float PreferredVehicleSpeedInKph { get; internal set; }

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
        ///     Creates a new <see cref="TachographMessage" /> instance if the supplied data is of type <see cref="TachographMessage" />
        ///     <para>Otherwise it returns <see langword="null" />.</para>
        /// </summary>
        /// <param name="echoModeIsOn">
        ///     If the echo flag in the header is on or not. When ECHO is off the byte starting position for each piece of information in the
        ///     message will be different.
        /// </param>
        public static TachographMessage CreateTachographMessage(int numberOfBytesUsedInMessageBuffer, byte[] messageInputBuffer, bool echoModeIsOn)
        {
            int? parameterGroupNumber = RawJ1939MessageTools.GetParameterGroupNumber(messageInputBuffer, numberOfBytesUsedInMessageBuffer, echoModeIsOn);
            if (parameterGroupNumber.HasValue)
            {
                if (parameterGroupNumber.Value == ParameterGroupNumbers.Tachograph)
                {
                    return new TachographMessage(messageInputBuffer, numberOfBytesUsedInMessageBuffer, echoModeIsOn);
                }
            }

            return null;
        }
    }
}
