/*
 * Supplies numeric constants and typed arrays read from binary data. A nested singleton, built on
 * first use by its static constructor, opens an embedded manifest resource whose name comes from
 * DecodeString, passes the stream through j.v, and fills four typed tables that the Get methods
 * index into. LoadArray is separate: it wraps a caller's byte array, passes it through j.v, and
 * reads one typed array from it.
 */
using System;
using System.IO;
using System.Reflection;
namespace EmbeddedResources
{
	internal sealed class ResourceArrays
	{
		/// <summary>
		/// The first call to any Get method loads every table. A table whose stored count was zero
		/// or less stays null, so reading it throws NullReferenceException.
		/// </summary>
		public static int GetInt(int index)
		{
			return ResourceArrays.ResourceTables.Instance.Ints[index];
		}
		public static long GetLong(int index)
		{
			return ResourceArrays.ResourceTables.Instance.Longs[index];
		}
		public static float GetFloat(int index)
		{
			return ResourceArrays.ResourceTables.Instance.Floats[index];
		}
		public static double GetDouble(int index)
		{
			return ResourceArrays.ResourceTables.Instance.Doubles[index];
		}
		public static Array LoadArray(byte[] data)
		{
			using (Stream stream = j.v(new MemoryStream(data)))
			{
				return ResourceArrays.ResourceTables.ReadArray(stream);
			}
		}
		public static string DecodeString()
		{
			// Builds the resource name by XORing each character with 'd', working from the last
			// character back to the first.
			char[] array = "14\u0001\b".ToCharArray();
			int num = array.Length;
			while (--num >= 0)
			{
				array[num] ^= 'd';
			}
			return new string(array);
		}
		private delegate string StringProvider();
		private class ResourceTables
		{
			internal int[] Ints;
			internal long[] Longs;
			internal float[] Floats;
			internal double[] Doubles;
			internal static readonly ResourceArrays.ResourceTables Instance;
			private static readonly ResourceArrays.StringProvider ResourceName;
			static ResourceTables()
			{
				ResourceArrays.ResourceTables.ResourceName = new ResourceArrays.StringProvider(ResourceArrays.DecodeString);
				ResourceArrays.ResourceTables.Instance = new ResourceArrays.ResourceTables();
			}
			private ResourceTables()
			{
				Stream stream = j.v(Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourceArrays.ResourceTables.ResourceName()));
				this.LoadTables(stream);
			}
			private void LoadTables(Stream stream)
			{
				BinaryReader binaryReader = new BinaryReader(stream);
				// Each table begins with a count XORed with its own key. A count of zero or less
				// leaves that table null. Elements fill from the last index down, so they are
				// stored in reverse.
				int num = binaryReader.ReadInt32() ^ 858006716;
				if (num > 0)
				{
					this.Ints = new int[num];
					while (--num >= 0)
					{
						this.Ints[num] = (binaryReader.ReadInt32() ^ 184484444);
					}
				}
				num = binaryReader.ReadInt32() ^ 1043559186;
				if (num > 0)
				{
					this.Longs = new long[num];
					while (--num >= 0)
					{
						// The mask fits in 31 bits, so only the low half of each long changes and
						// the upper 32 bits pass through as stored. Floats and doubles are read
						// unmasked.
						this.Longs[num] = (binaryReader.ReadInt64() ^ 1966519451L);
					}
				}
				num = binaryReader.ReadInt32() ^ 513675020;
				if (num > 0)
				{
					this.Floats = new float[num];
					while (--num >= 0)
					{
						this.Floats[num] = binaryReader.ReadSingle();
					}
				}
				num = binaryReader.ReadInt32() ^ 1459440041;
				if (num > 0)
				{
					this.Doubles = new double[num];
					while (--num >= 0)
					{
						this.Doubles[num] = binaryReader.ReadDouble();
					}
				}
			}
			internal static Array ReadArray(Stream stream)
			{
				BinaryReader binaryReader = new BinaryReader(stream);
				// The header holds the masked element count, a type name and a kind byte.
				int num = binaryReader.ReadInt32() ^ 249889375;
				string typeName = binaryReader.ReadString();
				byte kind = binaryReader.ReadByte();
				// Kinds 1 and 2 return byte and char arrays directly, and typeName is read but not
				// used for them.
				if (kind == 1)
				{
					byte[] array = new byte[num];
					binaryReader.Read(array, 0, num);
					return array;
				}
				if (kind == 2)
				{
					return binaryReader.ReadChars(num);
				}
				// The type name must resolve, or GetType throws. Each value FillArray boxes must
				// suit the element type, or SetValue throws.
				Array array2 = Array.CreateInstance(Type.GetType(typeName, throwOnError: true), num);
				ResourceTables.FillArray(kind, array2, num, binaryReader);
				return array2;
			}
			/// <summary>
			/// Kinds 3 to 13 each choose one BinaryReader method. Any other kind throws on the
			/// first element, but with a count of zero the loop never runs and the empty array
			/// comes back.
			/// </summary>
			private static void FillArray(byte kind, Array array, int count, BinaryReader binaryReader)
			{
				for (int i = 0; i < count; i++)
				{
					object value;
					switch (kind)
					{
					case 3:
						value = binaryReader.ReadBoolean();
						break;
					case 4:
						value = binaryReader.ReadDouble();
						break;
					case 5:
						value = binaryReader.ReadInt16();
						break;
					case 6:
						value = binaryReader.ReadInt32();
						break;
					case 7:
						value = binaryReader.ReadInt64();
						break;
					case 8:
						value = binaryReader.ReadSByte();
						break;
					case 9:
						value = binaryReader.ReadSingle();
						break;
					case 10:
						value = binaryReader.ReadUInt16();
						break;
					case 11:
						value = binaryReader.ReadUInt32();
						break;
					case 12:
						value = binaryReader.ReadUInt64();
						break;
					case 13:
						value = binaryReader.ReadDecimal();
						break;
					default:
						throw new InvalidOperationException();
					}
					array.SetValue(value, i);
				}
			}
		}
	}
}
