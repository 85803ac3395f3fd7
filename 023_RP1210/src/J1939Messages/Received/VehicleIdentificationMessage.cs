using System.Text;

namespace RP1210.J1939Messages.Received
{
    /// <summary>
    ///     All characters are represented in ISO/IEC 8859-1 format.
    /// </summary>
    public class VehicleIdentificationMessage : ReceivedJ1939Message
    {
        private static readonly Encoding iso88591Encoding = Encoding.GetEncoding("iso-8859-1");

        /// <param name="rawMessageData">The raw message data.</param>
        /// <param name="numberOfBytesUsedInMessageData">The number of bytes to copy from the raw message data.</param>
        /// <param name="echoModeIsOn">
        ///     If the echo flag in the header is on or not. When ECHO is off the byte starting position for each piece of information in the
        ///     message will be different.
        /// </param>
        public VehicleIdentificationMessage(byte[] rawMessageData, int numberOfBytesUsedInMessageData, bool echoModeIsOn)
            : base(rawMessageData, numberOfBytesUsedInMessageData, echoModeIsOn)
        {
            byte[] mainMessage = GetMainMessage();
            if (mainMessage != null)
            {
                // A null payload leaves the number as null instead of an empty string.
                VehicleIdentificationNumber = GetVehicleIdentificationNumber(mainMessage);
            }
        }

        public string VehicleIdentificationNumber { get; private set; }

        public override string Acronym
        {
            get { return "VI"; }
        }

        protected override string LongName
        {
            get { return "Vehicle Identification"; }
        }

        /// <summary>
        ///     Creates a new <see cref="VehicleIdentificationMessage" /> instance if the supplied data is of type
        ///     <see cref="VehicleIdentificationMessage" />
        ///     <para>Otherwise it returns <see langword="null" />.</para>
        /// </summary>
        /// <param name="echoModeIsOn">
        ///     If the echo flag in the header is on or not. When ECHO is off the byte starting position for each piece of information in the
        ///     message will be different.
        /// </param>
        public static VehicleIdentificationMessage CreateVehicleIdentificationMessage(int numberOfBytesUsedInMessageBuffer, byte[] messageInputBuffer, bool echoModeIsOn)
        {
            int? parameterGroupNumber = RawJ1939MessageTools.GetParameterGroupNumber(messageInputBuffer, numberOfBytesUsedInMessageBuffer, echoModeIsOn);
            if (parameterGroupNumber.HasValue)
            {
                // J1939 PGN's for reference
                // 65260 = VEHICLE IDENTIFICATION - VI, 
                // 65302 = PRODUCT IDENTIFICATION - PI
                if (parameterGroupNumber.Value == ParameterGroupNumbers.VehicleIdentificationNumber || parameterGroupNumber.Value == ParameterGroupNumbers.ProductIdentificationNumber)
                {
                    return new VehicleIdentificationMessage(messageInputBuffer, numberOfBytesUsedInMessageBuffer, echoModeIsOn);
                }
            }

            return null;
        }

        /// <summary>
        ///     Gets the vehicle identification number (=the payload of the message with any * and anything after * stripped off).
        /// </summary>
        /// <param name="aFullMessagePayload">The complete message payload.</param>
        /// <returns>
        ///     The vehicle identification (but as the data is variable length and terminated using an astrix, we might be
        ///     returning a shorter string than that)
        /// </returns>
        private static string GetVehicleIdentificationNumber(byte[] aFullMessagePayload)
        {
            // Unlike the product identification number, there is no fixed length cap: the whole
            // payload is read until the first '*'.
            var builder = new StringBuilder(aFullMessagePayload.Length);
            for (int i = 0; i < aFullMessagePayload.Length; i++)
            {
                string vinCharacter = iso88591Encoding.GetString(aFullMessagePayload, i, 1);
                if (vinCharacter == "*")
                {
                    break;
                }

                builder.Append(vinCharacter);
            }

            return builder.ToString();
        }
    }
}
