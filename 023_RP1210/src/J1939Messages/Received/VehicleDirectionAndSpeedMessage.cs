namespace RP1210.J1939Messages.Received
{
    /// <summary>
    ///     Vehicle Direction / Speed. PGN 65256 (VDS) This message displays the
    ///     navigation–based vehicle speed as well as vehicle direction. VDS
    /// </summary>
    public class VehicleDirectionAndSpeedMessage : ReceivedJ1939Message, IVehiclePreferredSpeed
    {
        /// <summary>
        ///     "Veh Dir/Spd"
        /// </summary>
        private readonly string acronym = "VDS";

        /// <summary>
        ///     The description provided in the J1939DA database
        /// </summary>
        private readonly string longName = "Vehicle Direction/Speed";

        /// <param name="rawMessageData">The raw message data.</param>
        /// <param name="numberOfBytesUsedInMessageData">The number of bytes to copy from the raw message data.</param>
        /// <param name="echoModeIsOn">
        ///     If the echo flag in the header is on or not. When ECHO is off the byte starting position for each piece of information in the
        ///     message will be different.
        /// </param>
        public VehicleDirectionAndSpeedMessage(byte[] rawMessageData, int numberOfBytesUsedInMessageData, bool echoModeIsOn)
            : base(rawMessageData, numberOfBytesUsedInMessageData, echoModeIsOn)
        {
            // A null payload leaves both navigation speeds at 0.
            byte[] mainMessage = GetMainMessage();
            if (mainMessage != null)
            {
                // Little-endian 16-bit value from payload bytes 2 and 3 at 1/256 kph per bit. 0x80
                // and 0x0C give 3200 / 256 = 12.5 kph. The payload must be at least 4 bytes.
                NavigationBasedVehicleSpeedInKph = (mainMessage[2] + (mainMessage[3] << 8)) / 256.0f;
                NavigationBasedVehicleSpeedInMph = ConvertKphToMph(NavigationBasedVehicleSpeedInKph);
            }
        }

        public float NavigationBasedVehicleSpeedInMph { get; internal set; }

        public float NavigationBasedVehicleSpeedInKph { get; internal set; }

        /// <summary>
        ///     The preferred acronym used to identify this message.
        /// </summary>
        public override string Acronym
        {
            get { return acronym; }
        }

        /// <summary>
        ///     Preferred speed representation. "Index true is preferred if wheel speed is not known"
        /// </summary>
        public float PreferredVehicleSpeedInKph
        {
            // The preferred speed is always the navigation-based value, because this message
            // carries no other speed.
            get { return NavigationBasedVehicleSpeedInKph; }
        }

        /// <summary>
        ///     Preferred speed representation. "Index true is preferred if wheel speed is not known"
        /// </summary>
        public float PreferredVehicleSpeedInMph
        {
            get { return NavigationBasedVehicleSpeedInMph; }
        }

        /// <summary>
        ///     The preferred long name for this message.
        /// </summary>
        protected override string LongName
        {
            get { return longName; }
        }

        /// <summary>
        ///     Creates a new <see cref="VehicleDirectionAndSpeedMessage" /> instance if the supplied data is of type
        ///     <see cref="VehicleDirectionAndSpeedMessage" />
        ///     <para>Otherwise it returns <see langword="null" />.</para>
        /// </summary>
        /// <param name="echoModeIsOn">
        ///     If the echo flag in the header is on or not. When ECHO is off the byte starting position for each piece of information in the
        ///     message will be different.
        /// </param>
        public static VehicleDirectionAndSpeedMessage CreateVehicleDirectionAndSpeedMessage(int numberOfBytesUsedInMessageBuffer, byte[] messageInputBuffer, bool echoModeIsOn)
        {
            // This factory is not called from ConvertMessageInputBufferContentsToJ1939Message, so
            // group 65256 decodes as an unknown message there.
            int? parameterGroupNumber = RawJ1939MessageTools.GetParameterGroupNumber(messageInputBuffer, numberOfBytesUsedInMessageBuffer, echoModeIsOn);
            if (parameterGroupNumber.HasValue)
            {
                if (parameterGroupNumber.Value == ParameterGroupNumbers.VehicleDirectionAndSpeedPgn)
                {
                    return new VehicleDirectionAndSpeedMessage(messageInputBuffer, numberOfBytesUsedInMessageBuffer, echoModeIsOn);
                }
            }

            return null;
        }
    }
}
