using RP1210;

namespace RP1210.J1939Messages.Received
{
    /// <summary>
    /// Fields available in a Cruise Control / Vehicle Speed (CCVS) message
    /// </summary>
    public class CruiseControlAndVehicleSpeed : ReceivedJ1939Message, IVehiclePreferredSpeed
    {
        private readonly string _shortName = "CCVS";
        private readonly string _completeName = "Cruise Control/Vehicle Speed";

        /// <summary>
        /// Initializes object from raw J1939 message as a cruise control and vehicle speed message. This constructor assumes that
        /// the data was already pre-checked for the proper type of message and is directly casting the raw values
        /// to their respective variables.
        /// </summary>
        /// <param name="rawMessageData">RP1210_ReadMessage data buffer (buffer type = 0)</param>
        /// <param name="numberOfBytesUsedInMessageData">Number of valid bytes in RP1210_ReadMessage() data buffer (fpchMessage)</param>
        /// <param name="echoModeIsOn">Whether or not the echo mode is currently active</param>
        public CruiseControlAndVehicleSpeed(byte[] rawMessageData, int numberOfBytesUsedInMessageData, bool echoModeIsOn) : base(rawMessageData, numberOfBytesUsedInMessageData, echoModeIsOn)
        {
            // Null means the base class found no usable message body, and then the speeds stay 0.
            var bytes = GetMainMessage();
            if (bytes != null)
            {
                // Speed is bytes 1 and 2, low byte first, at 1/256 km/h per bit. For example, 0x00
                // 0x64 gives 25600 / 256 = 100 km/h.
                WheelBasedVehicleSpeedInKph = ((bytes[1]) + (bytes[2] * 0x0100)) / 256.0f;
                WheelBasedVehicleSpeedInMph = ConvertKphToMph(WheelBasedVehicleSpeedInKph);
            }
        }

        public float WheelBasedVehicleSpeedInMph { get; internal set; }

        /// <summary>Wheel based vehicle speed in kilometers per hour</summary>
        public float WheelBasedVehicleSpeedInKph { get; internal set; }

        /// <inheritdoc />
        public override string Acronym => _shortName;

        /// <inheritdoc />
        public float PreferredVehicleSpeedInKph => WheelBasedVehicleSpeedInKph;

        /// <inheritdoc />
        public float PreferredVehicleSpeedInMph => WheelBasedVehicleSpeedInMph;

        /// <inheritdoc />
        protected override string LongName => _completeName;

        /// <summary>
        /// Creates a new CCVS message from raw message data if the raw message data does contain a CCVS message.
        /// </summary>
        /// <param name="numberOfBytesUsedInMessageBuffer"></param>
        /// <param name="messageInputBuffer"></param>
        /// <param name="echoModeIsOn"></param>
        /// <returns>
        /// Returns null when raw message data does not contain a CCVS message.
        /// Returns a new message based on raw message data if the said raw message does contain a CCVS message.
        /// </returns>
        public static CruiseControlAndVehicleSpeed CreateCruiseControlAndVehicleSpeedMessage(int numberOfBytesUsedInMessageBuffer, byte[] messageInputBuffer, bool echoModeIsOn)
        {
            var messageType = RawJ1939MessageTools.GetParameterGroupNumber(messageInputBuffer, numberOfBytesUsedInMessageBuffer,
                echoModeIsOn);

            // Only PGN 0xFEF1 is accepted. Any other PGN, or none at all, returns null without
            // building a message.
            if (messageType.HasValue && messageType.Value == ParameterGroupNumbers.CruiseControlAndVehicleSpeed) //Cruise Control/Vehicle Speed (CCVS)
            {
                return new CruiseControlAndVehicleSpeed(messageInputBuffer, numberOfBytesUsedInMessageBuffer, echoModeIsOn);
            }

            return null;
        }
    }
}
