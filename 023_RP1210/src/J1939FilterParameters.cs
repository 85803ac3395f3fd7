/*
 * Turns optional PGN, source and destination settings into the 7-byte frame that J1939Connection
 * sends as a message filter. Byte 0 flags which fields are set: 0x01 for PGN, 0x04 for source,
 * 0x08 for destination. Bytes 1-3 carry the PGN low byte first, byte 5 the source and byte 6 the
 * destination. Unset fields and byte 4 stay zero.
 */
namespace RP1210
{
    public class J1939FilterParameters
    {
        private int? _parameterGroupNumber;
        private int? _sourceAddress;
        private int? _destinationAddress;


        public int? ParameterGroupNumber
        {
            get { return _parameterGroupNumber; }
            set { _parameterGroupNumber = value; }
        }

        public int? SourceAddress
        {
            get { return _sourceAddress; }
            set { _sourceAddress = value; }
        }

        public int? DestinationAddress
        {
            get { return _destinationAddress; }
            set { _destinationAddress = value; }
        }

        /// <summary>
        /// Example: with only PGN 0x01ABCD set, the frame is 01 CD AB 01 00 00 00. Addresses are
        /// cast to byte, keeping their low eight bits.
        /// </summary>
        public byte[] GetJ1939FilterFrame()
        {
            var result = new byte[7];
            var flags = 0;

            if (ParameterGroupNumber.HasValue)
            {
                flags |= 0x01;
                var value = ParameterGroupNumber.Value;
                result[1] = (byte)((value & 0x000000FF) >> 0);
                result[2] = (byte)((value & 0x0000FF00) >> 8);
                result[3] = (byte)((value & 0x00FF0000) >> 16);
            }

            if (SourceAddress.HasValue)
            {
                flags |= 0x04;
                result[5] = (byte)SourceAddress.Value;
            }

            if (DestinationAddress.HasValue)
            {
                flags |= 0x08;
                result[6] = (byte)DestinationAddress.Value;
            }

            result[0] = (byte)flags;
            return result;
        }
    }
}
