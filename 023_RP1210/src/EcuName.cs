/*
 * Holds the fields of a J1939 ECU name and converts them to and from the 8-byte packed form. Each
 * numeric setter accepts only values that fit its bit width, as checked by TestValueRange. Any
 * other value throws ArgumentOutOfRangeException and leaves the old value in place. FromArray
 * assigns the unpacked fields through those setters, and ToArray masks each field again before
 * shifting it into place. The two methods are therefore inverses for in-range fields, apart from
 * bit 0 of byte 6, which FromArray ignores and ToArray writes as zero.
 */
using System;

namespace RP1210
{
    public class EcuName
    {
        private int _vehicleSystemInstance;
        private int _vehicleSystem;
        private int _function;
        private int _functionInstance;
        private int _ecuInstance;
        private int _manufacturerCode;
        private int _identityNumber;
        private bool _arbitraryAddressCapable;
        private IndustryGroup _industryGroup;

        public bool ArbitraryAddressCapable
        {
            get { return _arbitraryAddressCapable; }
            set { _arbitraryAddressCapable = value; }
        }

        /// <summary>
        /// IndustryGroup is not range-checked; ToArray keeps only the low three bits of its numeric
        /// value.
        /// </summary>
        public IndustryGroup IndustryGroup
        {
            get { return _industryGroup; }
            set { _industryGroup = value; }
        }

        public int VehicleSystemInstance
        {
            get { return _vehicleSystemInstance; }
            set
            {
                // The bit width sets the accepted range, 0 to 2^bits - 1; here 4 bits allow 0 to
                // 15.
                if (TestValueRange(value, 4))
                {
                    _vehicleSystemInstance = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }
            }
        }

        public int VehicleSystem
        {
            get { return _vehicleSystem; }
            set
            {
                // 7 bits allow 0 to 127.
                if (TestValueRange(value, 7))
                {
                    _vehicleSystem = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }
            }
        }

        public int Function
        {
            get { return _function; }
            set
            {
                // 8 bits allow 0 to 255.
                if (TestValueRange(value, 8))
                {
                    _function = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }
            }
        }

        public int FunctionInstance
        {
            get { return _functionInstance; }
            set
            {
                if (TestValueRange(value, 5))
                {
                    _functionInstance = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }
            }
        }

        public int EcuInstance
        {
            get { return _ecuInstance; }
            set
            {
                if (TestValueRange(value, 3))
                {
                    _ecuInstance = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }
            }
        }

        public int ManufacturerCode
        {
            get { return _manufacturerCode; }
            set
            {
                // 11 bits allow 0 to 2047, split between the top three bits of byte 2 and all of
                // byte 3.
                if (TestValueRange(value, 11))
                {
                    _manufacturerCode = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }
            }
        }

        public int IdentityNumber
        {
            get { return _identityNumber; }
            set
            {
                // 21 bits allow 0 to 2,097,151, filling bytes 0 and 1 and the low five bits of
                // byte 2.
                if (TestValueRange(value, 21))
                {
                    _identityNumber = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }
            }
        }
        /// <summary>
        /// Needs at least eight bytes, and later bytes are ignored. No setter can throw here,
        /// because each field is built from at most its own number of bits. Example: bytes 0x34,
        /// 0x12, 0xC5, 0x79 give IdentityNumber 0x34 + 256 * 0x12 + 65536 * (0xC5 &amp; 0x1F) =
        /// 0x051234. They give ManufacturerCode (0xC5 &gt;&gt; 5) + 8 * 0x79 = 6 + 968 = 974.
        /// </summary>
        public static EcuName FromArray(byte[] value)
        {
            return new EcuName
            {
                IdentityNumber = value[0] + (256 * value[1]) + (65536 * (value[2] & 0b0001_1111)),
                ManufacturerCode = ((value[2] >> 5) & 0b0000_0111) + 8 * value[3],
                EcuInstance = value[4] & 0b0000_0111,
                FunctionInstance = (value[4] >> 3) & 0b0001_1111,
                Function = value[5],
                VehicleSystem = (value[6] >> 1) & 0b0111_1111,
                ArbitraryAddressCapable = ((value[7] & 0b1000_0000) != 0),
                IndustryGroup = (IndustryGroup)((value[7] >> 4) & 0b0000_0111),
                VehicleSystemInstance = (value[7] & 0b0000_1111)
            };
        }

        /// <summary>
        /// Packs the fields low byte first. The identity number starts in byte 0, and the
        /// manufacturer code continues from byte 2 into byte 3, matching the layout FromArray
        /// reads.
        /// </summary>
        public byte[] ToArray()
        {
            byte[] result = new byte[8];
            int bitsInByteMask = GetMaximumValueForNumberOfBits(8);
            int sevenBitMask = GetMaximumValueForNumberOfBits(7);
            int fiveBitMask = GetMaximumValueForNumberOfBits(5);
            int fourBitMask = GetMaximumValueForNumberOfBits(4);
            int threeBitMask = GetMaximumValueForNumberOfBits(3);

            result[0] = (byte)((IdentityNumber) & bitsInByteMask);
            result[1] = (byte)((IdentityNumber >> 8) & bitsInByteMask);
            // Byte 2 is shared: the top five bits of IdentityNumber go in bits 0-4 and the low
            // three bits of ManufacturerCode go in bits 5-7. With code 974, 974 & 7 = 6 gives 0xC0
            // in this byte, and 974 >> 3 = 121 goes into byte 3.
            int result2Temp = (byte)((IdentityNumber >> 16) & fiveBitMask);
            int tempManCode = (ManufacturerCode & threeBitMask) << 5;
            result[2] = (byte)(result2Temp | tempManCode);
            result[3] = (byte)(((ManufacturerCode >> 3) & bitsInByteMask));
            result2Temp = EcuInstance & threeBitMask;
            tempManCode = (FunctionInstance & fiveBitMask) << 3;
            result[4] = (byte)(result2Temp | tempManCode);
            result[5] = (byte)Function;
            result2Temp = (VehicleSystem & sevenBitMask) << 1;
            tempManCode = 0;
            // Bit 0 of byte 6 is always written as zero.
            result[6] = (byte)(result2Temp | tempManCode);
            result2Temp = VehicleSystemInstance & fourBitMask;
            tempManCode = ((int)IndustryGroup & threeBitMask) << 4;
            int reservedBit = ArbitraryAddressCapable ? 0b10000000 : 0b00000000;
            // Byte 7 holds VehicleSystemInstance in bits 0-3, IndustryGroup in bits 4-6 and
            // ArbitraryAddressCapable in bit 7.
            result[7] = (byte)(result2Temp | tempManCode | reservedBit);
            return result;
        }

        /// <summary>
        /// Negative values fail for every width.
        /// </summary>
        private static bool TestValueRange(int value, int numberOfBits)
        {
            var maxValueForBitCount = GetMaximumValueForNumberOfBits(numberOfBits);
            if ((value < 0) || (value > maxValueForBitCount))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Math.Pow returns a double, but for the widths used here (3 to 21) the result is exact;
        /// for example, 5 bits gives 31.
        /// </summary>
        private static int GetMaximumValueForNumberOfBits(int numberOfBits)
        {
            return (int)Math.Pow(2, numberOfBits) - 1;
        }
    }
}
