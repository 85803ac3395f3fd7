using System.Text;

namespace RP1210.J1939Messages.Received
{
    /// <summary>
    /// Decodes the product identification message; the identification text is cut at the first '*'
    /// or after 17 characters.
    /// </summary>
    public class ProductIdentificationMessage : ReceivedJ1939Message
    {
        /// <summary>
        /// ISO-8859-1 maps each byte to exactly one character, so each byte decoded alone gives one
        /// character of the number.
        /// </summary>
        private static readonly Encoding iso88591Encoding = Encoding.GetEncoding("iso-8859-1");

        private readonly string acronym = "PI";

        private readonly string longName = "Product Identification";

        private readonly string productIdentificationNumber;

        /// <summary>
        ///     Creates a new instance of the <see cref="ProductIdentificationMessage" /> class.
        /// </summary>
        /// <param name="rawMessageData">The raw message data.</param>
        /// <param name="numberOfBytesUsedInMessageData">The number of bytes to copy from the raw message data.</param>
        /// <param name="echoModeIsOn">
        ///     If the echo flag in the header is on or not. When ECHO is off the byte starting position for each piece of information in the
        ///     message will be different.
        /// </param>
        public ProductIdentificationMessage(byte[] rawMessageData, int numberOfBytesUsedInMessageData, bool echoModeIsOn)
            : base(rawMessageData, numberOfBytesUsedInMessageData, echoModeIsOn)
        {
            // GetMainMessage returns null when the header fields are not valid; the number then
            // stays null rather than empty.
            byte[] mainMessage = GetMainMessage();
            if (mainMessage != null)
            {
                productIdentificationNumber = GetProductIdentificationNumber(mainMessage);
            }
        }

        /// <summary>
        ///     The preferred acronym used to identify this message.
        /// </summary>
        public override string Acronym
        {
            get { return acronym; }
        }

        /// <summary>
        ///     The product identification number.
        /// </summary>
        public string ProductIdentificationNumber
        {
            get { return productIdentificationNumber; }
        }

        /// <summary>
        ///     The preferred long name for this message.
        /// </summary>
        protected override string LongName
        {
            get { return longName; }
        }

        /// <summary>
        ///     Creates a new <see cref="ProductIdentificationMessage" /> instance if the supplied data is of type
        ///     <see cref="ProductIdentificationMessage" />
        ///     <para>Otherwise it returns <see langword="null" />.</para>
        /// </summary>
        /// <param name="numberOfBytesUsedInMessageBuffer">The number of bytes copied into the input buffer</param>
        /// <param name="messageInputBuffer">A buffer containing raw message data</param>
        /// <param name="echoModeIsOn">
        ///     If the echo flag in the header is on or not. When ECHO is off the byte starting position for each piece of information in the
        ///     message will be different.
        /// </param>
        public static ProductIdentificationMessage CreateProductIdentificationMessage(int numberOfBytesUsedInMessageBuffer, byte[] messageInputBuffer, bool echoModeIsOn)
        {
            // A null group number means the header could not be read, and this is treated the same
            // as a non-matching group.
            int? parameterGroupNumber = RawJ1939MessageTools.GetParameterGroupNumber(messageInputBuffer, numberOfBytesUsedInMessageBuffer, echoModeIsOn);
            if (parameterGroupNumber.HasValue)
            {
                // Only group 65302 is accepted here. In the dispatch order,
                // VehicleIdentificationMessage is tried first and also accepts 65302.
                if (parameterGroupNumber.Value == ParameterGroupNumbers.ProductIdentificationNumber)
                {
                    return new ProductIdentificationMessage(messageInputBuffer, numberOfBytesUsedInMessageBuffer, echoModeIsOn);
                }
            }

            return null;
        }

        /// <summary>
        /// Reads at most 17 payload bytes, one character each, and stops early at the first '*'.
        /// For the bytes "AB*CD", the result is "AB".
        /// </summary>
        private static string GetProductIdentificationNumber(byte[] fullMessagePayload)
        {
            int pinLength = 17;
            // The capacity is only a size hint; the result never holds more than 17 characters.
            var builder = new StringBuilder(fullMessagePayload.Length);

            for (int pinIndex = 0; pinIndex < pinLength && pinIndex < fullMessagePayload.Length; pinIndex++)
            {
                // The payload is indexed directly; a shorter payload ends the number at its last
                // byte.
                string pinString = iso88591Encoding.GetString(fullMessagePayload, pinIndex, 1);
                if (pinString == "*")
                {
                    // * signals end of PIN
                    break;
                }

                // The '*' itself is never appended.
                builder.Append(pinString);
            }

            return builder.ToString();
        }
    }
}
