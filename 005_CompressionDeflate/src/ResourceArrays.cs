/*
 * Loads int, long, float and double arrays from an embedded assembly resource once, then serves
 * single elements by index through static getters; it also rebuilds a primitive array from a byte
 * buffer. The nested store's static constructor binds the resource-name delegate to
 * GetEncodedString, then builds the single instance, whose constructor opens the named resource,
 * passes it through j.cf and reads four sections. Each section is an Int32 count masked by XOR,
 * followed by its elements. FromBytes uses a separate layout: type name, masked length, type code,
 * then elements.
 */
using System;
using System.IO;
using System.Reflection;

namespace Compression.Deflate
{
    internal sealed class ResourceArrays
    {
        private delegate string ResourceNameProvider();

        private sealed class ArrayStore
        {
            private static readonly ResourceArrays.ResourceNameProvider nameProvider;

            public static readonly ResourceArrays.ArrayStore Instance;

            internal int[] IntValues;

            internal long[] LongValues;

            internal float[] FloatValues;

            internal double[] DoubleValues;

            static ArrayStore()
            {
                // The delegate must be assigned before Instance is created, because the private
                // constructor invokes it to find the resource.
                ArrayStore.nameProvider = new ResourceArrays.ResourceNameProvider(ResourceArrays.GetEncodedString);
                ArrayStore.Instance = new ArrayStore();
            }

            private ArrayStore()
            {
                Stream input = j.cf(typeof(ArrayStore).GetTypeInfo().Assembly.GetManifestResourceStream(ArrayStore.nameProvider.Invoke()));
                this.Load(input);
            }

            private void Load(Stream stream)
            {
                BinaryReader binaryReader = new BinaryReader(stream);

                // The mask is undone before the test, so a decoded count of zero or less leaves
                // the array null, and the matching getter then throws NullReferenceException.
                int num = binaryReader.ReadInt32() ^ 1229462058;
                if (num > 0)
                {
                    this.IntValues = new int[num];
                    // Fills from the last index down. With a count of 3, the first value read
                    // lands at index 2 and the last at index 0, so stored order is the reverse of
                    // array order.
                    while ((num = num - 1) >= 0)
                    {
                        this.IntValues[num] = binaryReader.ReadInt32() ^ 977642213;
                    }
                }

                num = binaryReader.ReadInt32() ^ 427655212;
                if (num > 0)
                {
                    this.LongValues = new long[num];
                    while ((num = num - 1) >= 0)
                    {
                        // The long mask has its upper 32 bits zero, so only the low half of each
                        // value is changed.
                        this.LongValues[num] = binaryReader.ReadInt64() ^ 1089015508L;
                    }
                }

                num = binaryReader.ReadInt32() ^ 2122222812;
                if (num > 0)
                {
                    this.FloatValues = new float[num];
                    while ((num = num - 1) >= 0)
                    {
                        // Float and double values are read as stored, with no mask.
                        this.FloatValues[num] = binaryReader.ReadSingle();
                    }
                }

                num = binaryReader.ReadInt32() ^ 1965771606;
                if (num > 0)
                {
                    this.DoubleValues = new double[num];
                    while ((num = num - 1) >= 0)
                    {
                        this.DoubleValues[num] = binaryReader.ReadDouble();
                    }
                }
            }

            internal static Array ReadArray(MemoryStream stream)
            {
                BinaryReader binaryReader = new BinaryReader(stream);
                // The type name is resolved with throwOnError true, so an unknown name throws even
                // for codes 1 and 2, which never use the type.
                string text = binaryReader.ReadString();
                int num = binaryReader.ReadInt32() ^ 1373031336;
                byte b = binaryReader.ReadByte();
                Type type = Type.GetType(text, true);
                if (b == 1)
                {
                    byte[] array = new byte[num];
                    binaryReader.Read(array, 0, num);
                    return array;
                }
                if (b == 2)
                {
                    return binaryReader.ReadChars(num);
                }
                // For other codes, each value is read, boxed and stored with SetValue, so the
                // named element type must accept that boxed primitive or SetValue throws.
                Array array2 = Array.CreateInstance(type, num);
                ArrayStore.ReadElements(b, array2, num, binaryReader);
                return array2;
            }

            /// <summary>
            /// Codes 3 to 13 each map to one BinaryReader read. Any other code throws
            /// InvalidOperationException, but only after the array has been created.
            /// </summary>
            private static void ReadElements(byte typeCode, Array target, int count, BinaryReader reader)
            {
                for (int num = 0; num < count; num++)
                {
                    object result = null;
                    switch (typeCode)
                    {
                        case 3:
                            result = reader.ReadBoolean();
                            break;
                        case 4:
                            result = reader.ReadDouble();
                            break;
                        case 5:
                            result = reader.ReadInt16();
                            break;
                        case 6:
                            result = reader.ReadInt32();
                            break;
                        case 7:
                            result = reader.ReadInt64();
                            break;
                        case 8:
                            result = reader.ReadSByte();
                            break;
                        case 9:
                            result = reader.ReadSingle();
                            break;
                        case 10:
                            result = reader.ReadUInt16();
                            break;
                        case 11:
                            result = reader.ReadUInt32();
                            break;
                        case 12:
                            result = reader.ReadUInt64();
                            break;
                        case 13:
                            result = reader.ReadDecimal();
                            break;
                        default:
                            throw new InvalidOperationException();
                    }
                    // Elements are stored in ascending index order, unlike the reverse fill in
                    // Load.
                    target.SetValue(result, num);
                }
            }
        }

        /// <summary>
        /// The first call to any getter runs the store's static constructor, which loads all four
        /// sections at once. An index outside the section throws IndexOutOfRangeException.
        /// </summary>
        public static int GetInt(int index)
        {
            return ArrayStore.Instance.IntValues[index];
        }

        public static long GetLong(int index)
        {
            return ArrayStore.Instance.LongValues[index];
        }

        public static float GetFloat(int index)
        {
            return ArrayStore.Instance.FloatValues[index];
        }

        public static double GetDouble(int index)
        {
            return ArrayStore.Instance.DoubleValues[index];
        }

        public static Array FromBytes(byte[] data)
        {
            Array result;
            // The array is fully read before the using block disposes the stream.
            using (MemoryStream memoryStream = j.cf(new MemoryStream(data)))
            {
                result = ArrayStore.ReadArray(memoryStream);
            }
            return result;
        }

        /// <summary>
        /// Builds the resource name by XOR-ing each character with one constant. Each character is
        /// handled on its own, so walking backward gives the same result as walking forward.
        /// </summary>
        public static string GetEncodedString()
        {
            char[] array = "\u0001\u000E66".ToCharArray();
            for (int num = array.Length - 1; num >= 0; num--)
            {
                array[num] = (char)(array[num] ^ 98uL);
            }
            return new string(array);
        }
    }
}
