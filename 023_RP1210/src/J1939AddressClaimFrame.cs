/*
 * Builds the 10-byte parameter for an address claim. Byte 0 holds the address, bytes 1 to 8 hold
 * the eight packed EcuName bytes, and byte 9 is a blocking flag, written as 0 to block and 2 not
 * to. J1939Connection sends ToArray's result with the ProtectJ1939Address command.
 */
namespace RP1210
{
    public class J1939AddressClaimFrame
    {
        private int _addressToClaim;
        private bool _blockUntilDone;
        private EcuName _ecuName = new EcuName();

        public bool BlockUntilDone
        {
            get { return _blockUntilDone; }
            set { _blockUntilDone = value; }
        }

        public EcuName EcuName
        {
            get { return _ecuName; }
            set { _ecuName = value; }
        }

        public int AddressToClaim
        {
            get { return _addressToClaim; }
            set
            {
                // Only 0 to 253 are accepted; 254 and 255 throw.
                if ((value >= 0) && (value < 254))
                {
                    _addressToClaim = value;
                }
                else
                {
                    throw new System.ArgumentOutOfRangeException(nameof(value));
                }
            }
        }

        /// <summary>
        /// Needs at least ten bytes. Every nonzero byte 9 reads as not blocking, and a byte 0 of
        /// 254 or 255 throws in the AddressToClaim setter.
        /// </summary>
        public static J1939AddressClaimFrame FromArray(byte[] value)
        {
            var result = new J1939AddressClaimFrame()
            {
                AddressToClaim = value[0],
                BlockUntilDone = (value[9] == 0)
            };

            var tempBuffer = new byte[8];
            for (int i = 0; i < tempBuffer.Length; i++)
            {
                tempBuffer[i] = value[i + 1];
            }

            result.EcuName = EcuName.FromArray(tempBuffer);
            return result;
        }

        public byte[] ToArray()
        {
            byte[] ecuNameValue = EcuName.ToArray();
            var result = new byte[10];
            result[0] = (byte)AddressToClaim;
            result[9] = (byte)(BlockUntilDone ? 0 : 2);

            for (int i = 0; i < ecuNameValue.Length; i++)
            {
                result[i + 1] = ecuNameValue[i];
            }

            return result;
        }
    }
}
