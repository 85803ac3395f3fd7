using RP1210;

namespace RP1210.J1939Messages.Received
{
    /// <summary>
    /// Fields available in a High Resolution Wheel Speed message
    /// </summary>
    public class HighResolutionWheelSpeedMessage : ReceivedJ1939Message, IVehiclePreferredSpeed
    {
        private readonly string _shortName = "HRW";
        private readonly string _completeName = "High Resolution Wheel Speed";

        /// <summary>
        /// Initializes object from raw J1939 message as a high resolution wheel speed message. This constructor assumes that
        /// the data was already pre-checked for the proper type of message and is directly casting the raw values
        /// to their respective variables.
        /// </summary>
        /// <param name="rawMessageData">RP1210_ReadMessage data buffer (buffer type = 0)</param>
        /// <param name="numberOfBytesUsedInMessageData">Number of valid bytes in RP1210_ReadMessage() data buffer (fpchMessage)</param>
        /// <param name="echoModeIsOn">Whether or not the echo mode is currently active</param>
        public HighResolutionWheelSpeedMessage(byte[] rawMessageData, int numberOfBytesUsedInMessageData, bool echoModeIsOn) : base(rawMessageData, numberOfBytesUsedInMessageData, echoModeIsOn)
        {
            // All eight bytes are read, so the message body must hold at least eight bytes
            // whenever it is not null.
            var bytes = GetMainMessage();
            if (bytes != null)
            {
                // Each wheel speed is a little-endian pair at 1/256 km/h per bit. For example,
                // 0x80 0x0C gives 3200 / 256 = 12.5 km/h.
                FrontAxleLeftWheelSpeedInKph = ((bytes[0]) + (bytes[1] * 0x0100)) / 256.0f;
                FrontAxleLeftWheelSpeedInMph = ConvertKphToMph(FrontAxleLeftWheelSpeedInKph);

                FrontAxleRightWheelSpeedInKph = ((bytes[2]) + (bytes[3] * 0x0100)) / 256.0f;
                FrontAxleRightWheelSpeedInMph = ConvertKphToMph(FrontAxleRightWheelSpeedInKph);

                RearAxleLeftWheelSpeedInKph = ((bytes[4]) + (bytes[5] * 0x0100)) / 256.0f;
                RearAxleLeftWheelSpeedInMph = ConvertKphToMph(RearAxleLeftWheelSpeedInKph);

                RearAxleRightWheelSpeedInKph = ((bytes[6]) + (bytes[7] * 0x0100)) / 256.0f;
                RearAxleRightWheelSpeedInMph = ConvertKphToMph(RearAxleRightWheelSpeedInKph);

                // Axle averages are taken in km/h, then converted, so the mph average comes from
                // one conversion rather than averaging two converted values.
                AverageFrontAxelWheelSpeedInKph =
                    (FrontAxleLeftWheelSpeedInKph + FrontAxleRightWheelSpeedInKph) / 2.0f;
                AverageRearAxelWheelSpeedInKph =
                    (RearAxleLeftWheelSpeedInKph + RearAxleRightWheelSpeedInKph) / 2.0f;

                AverageFrontAxelWheelSpeedInMph =
                    ConvertKphToMph(AverageFrontAxelWheelSpeedInKph);
                AverageRearAxelWheelSpeedInMph =
                    ConvertKphToMph(AverageRearAxelWheelSpeedInKph);
            }
        }

        public float AverageFrontAxelWheelSpeedInMph { get; internal set; }

        /// <unitSupportsKph>
        ///     Average calculated from <see cref="FrontAxleLeftWheelSpeedInKph" /> and
        ///     <see cref="FrontAxleRightWheelSpeedInKph" />
        /// </unitSupportsKph>
        public float AverageFrontAxelWheelSpeedInKph { get; internal set; }

        /// <unitSupportsMph>
        ///     Average calculated from <see cref="RearAxleLeftWheelSpeedInMph" /> and
        ///     <see cref="RearAxleRightWheelSpeedInMph" />
        /// </unitSupportsMph>
        public float AverageRearAxelWheelSpeedInMph { get; internal set; }

        /// <unitSupportsKph>
        ///     Average calculated from <see cref="RearAxleLeftWheelSpeedInKph" /> and
        ///     <see cref="RearAxleRightWheelSpeedInKph" />
        /// </unitSupportsKph>
        public float AverageRearAxelWheelSpeedInKph { get; internal set; }

        public float FrontAxleLeftWheelSpeedInMph { get; internal set; }

        public float FrontAxleLeftWheelSpeedInKph { get; internal set; }

        public float FrontAxleRightWheelSpeedInMph { get; internal set; }

        public float FrontAxleRightWheelSpeedInKph { get; internal set; }

        public float RearAxleLeftWheelSpeedInMph { get; internal set; }

        public float RearAxleLeftWheelSpeedInKph { get; internal set; }

        public float RearAxleRightWheelSpeedInMph { get; internal set; }

        public float RearAxleRightWheelSpeedInKph { get; internal set; }

        /// <inheritdoc />
        public override string Acronym => _shortName;

        /// <inheritdoc />
        /// <remarks>Currently, the <see cref="AverageFrontAxelWheelSpeedInKph" />average of is used for kilometers.</remarks>
        public float PreferredVehicleSpeedInKph => AverageFrontAxelWheelSpeedInKph;

        /// <inheritdoc />
        /// <remarks>Currently, the <see cref="AverageFrontAxelWheelSpeedInMph" /> average of is used for miles.</remarks>
        public float PreferredVehicleSpeedInMph => AverageFrontAxelWheelSpeedInMph;

        /// <inheritdoc />
        protected override string LongName => _completeName;

        /// <summary>
        /// Creates a new HRW message from raw message data if the raw message data does contain an HRW message.
        /// </summary>
        /// <param name="numberOfBytesUsedInMessageBuffer"></param>
        /// <param name="messageInputBuffer"></param>
        /// <param name="echoModeIsOn"></param>
        /// <returns>
        /// Returns null when raw message data does not contain an HRW message.
        /// Returns a new message based on raw message data if the said raw message does contain an HRW message.
        /// </returns>
        public static HighResolutionWheelSpeedMessage CreateHighResolutionWheelSpeedMessage(int numberOfBytesUsedInMessageBuffer, byte[] messageInputBuffer, bool echoModeIsOn)
        {
            var messageType = RawJ1939MessageTools.GetParameterGroupNumber(messageInputBuffer, numberOfBytesUsedInMessageBuffer,
                echoModeIsOn);
            // Only PGN 0xFE6E yields a message; anything else returns null.
            if (messageType.HasValue && messageType.Value == ParameterGroupNumbers.HighResolutionWheelSpeed) //High Resolution Wheel Speed (HRW)
            {
                return new HighResolutionWheelSpeedMessage(messageInputBuffer, numberOfBytesUsedInMessageBuffer, echoModeIsOn);
            }

            return null;
        }
    }
}
