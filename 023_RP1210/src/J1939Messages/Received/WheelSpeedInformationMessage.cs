namespace RP1210.J1939Messages.Received
{
    /// <summary>
    ///     Wheel-Based Vehicle Speed. PGN 65215 (EBC2) The instantaneous speed
    ///     of the vehicle measured at the wheels.
    /// </summary>
    public class WheelSpeedInformationMessage : ReceivedJ1939Message, IVehiclePreferredSpeed
    {
        /// <summary>
        ///     "EBC2"
        /// </summary>
        private readonly string acronym = "EBC2";

        /// <summary>
        ///     The description provided in the J1939DA database
        /// </summary>
        private readonly string longName = "Wheel Speed Information";

        /// <param name="rawMessageData">The raw message data.</param>
        /// <param name="numberOfBytesUsedInMessageData">The number of bytes to copy from the raw message data.</param>
        /// <param name="echoModeIsOn">
        ///     If the echo flag in the header is on or not. When ECHO is off the byte starting position for each piece of information in the
        ///     message will be different.
        /// </param>
        public WheelSpeedInformationMessage(byte[] rawMessageData, int numberOfBytesUsedInMessageData, bool echoModeIsOn)
            : base(rawMessageData, numberOfBytesUsedInMessageData, echoModeIsOn)
        {
            // All wheel speeds below stay at 0 when the payload is null. Payload bytes 0 to 7 are
            // read, so at least 8 bytes are needed.
            byte[] mainMessage = GetMainMessage();
            if (mainMessage != null)
            {
                // Little-endian 16-bit front axle speed at 1/256 kph per bit. Bytes 0x00 and 0x32
                // give 12800 / 256 = 50 kph.
                FrontAxleSpeedInKph = (mainMessage[0] + (mainMessage[1] << 8)) / 256.0f;
                FrontAxleSpeedInMph = ConvertKphToMph(FrontAxleSpeedInKph);

                // Each wheel delta is one byte at 1/16 kph per bit with a -7.8125 offset. Byte 125
                // gives 0, byte 0 gives -7.8125, and byte 255 gives +8.125 kph.
                float frontAxleLeftWheelDelta = (mainMessage[2] / 16.0f) + -7.8125f;
                float frontAxleRightWheelDelta = (mainMessage[3] / 16.0f) + -7.8125f;
                float rearAxle1LeftWheelDelta = (mainMessage[4] / 16.0f) + -7.8125f;
                float rearAxle1RightWheelDelta = (mainMessage[5] / 16.0f) + -7.8125f;
                float rearAxle2LeftWheelDelta = (mainMessage[6] / 16.0f) + -7.8125f;
                float rearAxle2RightWheelDelta = (mainMessage[7] / 16.0f) + -7.8125f;

                // Every wheel speed, rear axles included, is the front axle speed plus that
                // wheel's delta. With a front axle of 50 kph and byte 141, the result is 51 kph.
                FrontAxleLeftWheelSpeedInKph = FrontAxleSpeedInKph + frontAxleLeftWheelDelta;
                FrontAxleLeftWheelSpeedInMph = ConvertKphToMph(FrontAxleLeftWheelSpeedInKph);

                FrontAxleRightWheelSpeedInKph = FrontAxleSpeedInKph + frontAxleRightWheelDelta;
                FrontAxleRightWheelSpeedInMph = ConvertKphToMph(FrontAxleRightWheelSpeedInKph);

                RearAxle1LeftWheelSpeedInKph = FrontAxleSpeedInKph + rearAxle1LeftWheelDelta;
                RearAxle1LeftWheelSpeedInMph = ConvertKphToMph(RearAxle1LeftWheelSpeedInKph);

                RearAxle1RightWheelSpeedInKph = FrontAxleSpeedInKph + rearAxle1RightWheelDelta;
                RearAxle1RightWheelSpeedInMph = ConvertKphToMph(RearAxle1RightWheelSpeedInKph);

                RearAxle2LeftWheelSpeedInKph = FrontAxleSpeedInKph + rearAxle2LeftWheelDelta;
                RearAxle2LeftWheelSpeedInMph = ConvertKphToMph(RearAxle2LeftWheelSpeedInKph);

                RearAxle2RightWheelSpeedInKph = FrontAxleSpeedInKph + rearAxle2RightWheelDelta;
                RearAxle2RightWheelSpeedInMph = ConvertKphToMph(RearAxle2RightWheelSpeedInKph);
            }
        }

        public float FrontAxleSpeedInMph { get; internal set; }

        public float FrontAxleSpeedInKph { get; internal set; }

        public float FrontAxleLeftWheelSpeedInMph { get; internal set; }

        public float FrontAxleLeftWheelSpeedInKph { get; internal set; }

        public float FrontAxleRightWheelSpeedInMph { get; internal set; }

        public float FrontAxleRightWheelSpeedInKph { get; internal set; }

        public float RearAxle1LeftWheelSpeedInMph { get; internal set; }

        public float RearAxle1LeftWheelSpeedInKph { get; internal set; }

        public float RearAxle1RightWheelSpeedInMph { get; internal set; }

        public float RearAxle1RightWheelSpeedInKph { get; internal set; }

        public float RearAxle2LeftWheelSpeedInMph { get; internal set; }

        public float RearAxle2LeftWheelSpeedInKph { get; internal set; }

        public float RearAxle2RightWheelSpeedInMph { get; internal set; }

        public float RearAxle2RightWheelSpeedInKph { get; internal set; }

        /// <summary>
        ///     The preferred acronym used to identify this message.
        /// </summary>
        public override string Acronym
        {
            get { return acronym; }
        }

        /// <summary>
        ///     The wheel based speed in kph
        /// </summary>
        public float PreferredVehicleSpeedInKph
        {
            // The preferred speed is the front axle speed, not any single wheel's speed with its delta.
            get { return FrontAxleSpeedInKph; }
        }

        /// <summary>
        ///     The wheel based speed in mph
        /// </summary>
        public float PreferredVehicleSpeedInMph
        {
            get { return FrontAxleSpeedInMph; }
        }

        /// <summary>
        ///     The preferred long name for this message.
        /// </summary>
        protected override string LongName
        {
            get { return longName; }
        }

        /// <summary>
        ///     Creates a new <see cref="WheelSpeedInformationMessage" /> instance if the supplied data is of type
        ///     <see cref="WheelSpeedInformationMessage" />
        ///     <para>Otherwise it returns <see langword="null" />.</para>
        /// </summary>
        /// <param name="echoModeIsOn">
        ///     If the echo flag in the header is on or not. When ECHO is off the byte starting position for each piece of information in the
        ///     message will be different.
        /// </param>
        public static WheelSpeedInformationMessage CreateWheelSpeedInformationMessage(int numberOfBytesUsedInMessageBuffer, byte[] messageInputBuffer, bool echoModeIsOn)
        {
            int? parameterGroupNumber = RawJ1939MessageTools.GetParameterGroupNumber(messageInputBuffer, numberOfBytesUsedInMessageBuffer, echoModeIsOn);
            if (parameterGroupNumber.HasValue)
            {
                if (parameterGroupNumber.Value == ParameterGroupNumbers.WheelSpeedInformation)
                {
                    return new WheelSpeedInformationMessage(messageInputBuffer, numberOfBytesUsedInMessageBuffer, echoModeIsOn);
                }
            }

            return null;
        }
    }
}
