/*
 * Reads fields out of a raw J1939 receive buffer at fixed byte offsets. The layout shifts by one
 * byte when echo mode is on, because an echo indication byte then sits at index 4. Each getter
 * checks its offset against both the array length and the count of used bytes, and returns null
 * rather than throwing when the field lies outside either. GetCommonMessageFieldsAreValid runs the
 * getters in turn and passes only if none of them returns null, so callers can check once and then
 * read each field with the same arguments.
 */
namespace RP1210
{
    public static class RawJ1939MessageTools
    {
        /// <summary>
        /// The strictest check is the data start index. With echo off at least 11 used bytes are
        /// needed, and with echo on 12. With echo on, the byte at index 4 must also hold exactly 0
        /// or 1.
        /// </summary>
        public static bool GetCommonMessageFieldsAreValid(byte[] rawMessageData, int numberOfBytesUsedInMessageData, bool echoModeOn)
        {
            if (rawMessageData.Length < numberOfBytesUsedInMessageData)
            {
                return false;
            }

            var echoed = GetIsEchoedMessage(rawMessageData, numberOfBytesUsedInMessageData, echoModeOn);
            if (!echoed.HasValue)
            {
                return false;
            }

            var broadcast = GetSentAsBroadcastAnnouncementMessage(rawMessageData, numberOfBytesUsedInMessageData, echoModeOn);
            if (!broadcast.HasValue)
            {
                return false;
            }

            var sourceAddress = GetSourceAddress(rawMessageData, numberOfBytesUsedInMessageData, echoModeOn);
            if (!sourceAddress.HasValue)
            {
                return false;
            }

            var destinationAddress = GetDestinationAddress(rawMessageData, numberOfBytesUsedInMessageData, echoModeOn);
            if (!destinationAddress.HasValue)
            {
                return false;
            }

            var messageStartIndex = GetMessageStartIndex(rawMessageData, numberOfBytesUsedInMessageData, echoModeOn);
            if (!messageStartIndex.HasValue)
            {
                return false;
            }

            var messageLength = GetMessageLength(rawMessageData, numberOfBytesUsedInMessageData, echoModeOn);
            if (!messageLength.HasValue)
            {
                return false;
            }

            var paramaterGroupNumber = GetParameterGroupNumber(rawMessageData, numberOfBytesUsedInMessageData, echoModeOn);
            if (!paramaterGroupNumber.HasValue)
            {
                return false;
            }

            var timestamp = GetTimestamp(rawMessageData, numberOfBytesUsedInMessageData);
            if (timestamp == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies the first four bytes in buffer order without turning them into a number. Only the
        /// array length is checked, so the used-byte count plays no part, and a buffer shorter than
        /// four bytes gives null.
        /// </summary>
        public static byte[] GetTimestamp(byte[] rawMessageData, int numberOfBytesUsedInMessageData)
        {
            if (rawMessageData.Length < sizeof(int))
            {
                return null;
            }

            var timestamp = new byte[sizeof(int)];
            System.Array.Copy(rawMessageData, 0, timestamp, 0, sizeof(int));
            return timestamp;
        }

        /// <summary>
        /// With echo off no byte is read and the result is false. With echo on, any value at index
        /// 4 other than 0 or 1 gives null.
        /// </summary>
        public static bool? GetIsEchoedMessage(byte[] rawMessageData, int numberOfBytesUsedInMessageData, bool echoModeOn)
        {
            if (echoModeOn)
            {
                var indexOfEchoByte = 4;
                if (indexOfEchoByte < numberOfBytesUsedInMessageData && indexOfEchoByte < rawMessageData.Length)
                {
                    var echoIndicationByte = rawMessageData[indexOfEchoByte];
                    if (echoIndicationByte == 1)
                    {
                        return true;
                    }

                    if (echoIndicationByte == 0)
                    {
                        return false;
                    }
                }

                return null;
            }

            // Echoing is turned off.
            return false;
        }

        public static int? GetParameterGroupNumber(byte[] rawMessageData, int numberOfBytesUsedInMessageData, bool echoModeOn)
        {
            // The three PGN bytes follow the four timestamp bytes and the optional echo byte, so
            // they sit at indexes 4 to 6, or 5 to 7 with echo on. Only the highest index is
            // range-checked, since the other two are smaller.
            var pgnIndex = (echoModeOn ? 5 : 4) + 2;

            if (pgnIndex < rawMessageData.Length && pgnIndex < numberOfBytesUsedInMessageData)
            {
                // Reading from the highest index down and shifting up makes the lowest index the
                // least significant byte. Example with echo off: bytes 4, 5, 6 hold 0xEC, 0xFE,
                // 0x00, so pgn1 is 0x0000, pgn2 is 0xFE00 and the result is 0xFEEC.
                var pgn1 = rawMessageData[pgnIndex--] << 8;
                var pgn2 = (pgn1 | rawMessageData[pgnIndex--]) << 8;
                return pgn2 | rawMessageData[pgnIndex];
            }

            return null;
        }

        public static bool? GetSentAsBroadcastAnnouncementMessage(byte[] rawMessageData, int numberOfBytesUsedInMessageData, bool echoModeOn)
        {
            // This is the byte right after the PGN. Only its top bit (128) is tested.
            var broadcastByteIndex = echoModeOn ? 8 : 7;
            if (broadcastByteIndex < rawMessageData.Length && broadcastByteIndex < numberOfBytesUsedInMessageData)
            {
                return (rawMessageData[broadcastByteIndex] & 128) == 128;
            }

            return null;
        }

        public static int? GetSourceAddress(byte[] rawMessageData, int numberOfBytesUsedInMessageData, bool echoModeOn)
        {
            var sourceAddressByteIndex = echoModeOn ? 9 : 8;
            if (sourceAddressByteIndex < rawMessageData.Length && sourceAddressByteIndex < numberOfBytesUsedInMessageData)
            {
                return rawMessageData[sourceAddressByteIndex];
            }

            return null;
        }

        public static int? GetDestinationAddress(byte[] rawMessageData, int numberOfBytesUsedInMessageData, bool echoModeOn)
        {
            var destinationAddressByteIndex = echoModeOn ? 10 : 9;
            if (destinationAddressByteIndex < rawMessageData.Length && destinationAddressByteIndex < numberOfBytesUsedInMessageData)
            {
                return rawMessageData[destinationAddressByteIndex];
            }

            return null;
        }

        /// <summary>
        /// Counts the used bytes from the data start onward. Example with echo off and 14 used
        /// bytes: the start is 10 and the length is 4. The range test reduces to the used count not
        /// exceeding the array length.
        /// </summary>
        public static int? GetMessageLength(byte[] rawMessageData, int numberOfBytesUsedInMessageData, bool echoModeOn)
        {
            var messageStartIndex = GetMessageStartIndex(rawMessageData, numberOfBytesUsedInMessageData, echoModeOn);
            if (messageStartIndex != null)
            {
                int startIndex = (int)messageStartIndex;
                var length = numberOfBytesUsedInMessageData - startIndex;

                if ((startIndex + length - 1) < rawMessageData.Length)
                {
                    return length;
                }
            }

            return null;
        }

        public static int? GetMessageStartIndex(byte[] rawMessageData, int numberOfBytesUsedInMessageData, bool echoModeOn)
        {
            // Requiring the start to be below the used count means a message with no data bytes at
            // all gets no start index, which fails GetCommonMessageFieldsAreValid.
            var dataStarts = echoModeOn ? 11 : 10;
            if (dataStarts < rawMessageData.Length && dataStarts < numberOfBytesUsedInMessageData)
            {
                return dataStarts;
            }

            return null;
        }
    }
}
