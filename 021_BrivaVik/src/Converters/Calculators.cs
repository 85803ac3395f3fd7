using BrivaVik;

namespace Converters
{
	/// <summary> Arithmetic on sbyte for <see cref="Calculator.Create{T}"/>. </summary>
	internal struct SByteCalculator : ICalculator<sbyte>
	{
		public sbyte Add(sbyte n0, sbyte n1) { return (sbyte)(n0 + n1); }
		public sbyte Subtract(sbyte n0, sbyte n1) { return (sbyte)(n0 - n1); }
		public sbyte Multiply(sbyte n0, sbyte n1) { return (sbyte)(n0 * n1); }
		public sbyte Divide(sbyte n0, sbyte n1) { return (sbyte)(n0 / n1); }
	}

	/// <summary> Arithmetic on byte for <see cref="Calculator.Create{T}"/>. </summary>
	internal struct ByteCalculator : ICalculator<byte>
	{
		public byte Add(byte n0, byte n1) { return (byte)(n0 + n1); }
		public byte Subtract(byte n0, byte n1) { return (byte)(n0 - n1); }
		public byte Multiply(byte n0, byte n1) { return (byte)(n0 * n1); }
		public byte Divide(byte n0, byte n1) { return (byte)(n0 / n1); }
	}

	/// <summary> Arithmetic on short for <see cref="Calculator.Create{T}"/>. </summary>
	internal struct Int16Calculator : ICalculator<short>
	{
		public short Add(short n0, short n1) { return (short)(n0 + n1); }
		public short Subtract(short n0, short n1) { return (short)(n0 - n1); }
		public short Multiply(short n0, short n1) { return (short)(n0 * n1); }
		public short Divide(short n0, short n1) { return (short)(n0 / n1); }
	}

	/// <summary> Arithmetic on ushort for <see cref="Calculator.Create{T}"/>. </summary>
	internal struct UInt16Calculator : ICalculator<ushort>
	{
		public ushort Add(ushort n0, ushort n1) { return (ushort)(n0 + n1); }
		public ushort Subtract(ushort n0, ushort n1) { return (ushort)(n0 - n1); }
		public ushort Multiply(ushort n0, ushort n1) { return (ushort)(n0 * n1); }
		public ushort Divide(ushort n0, ushort n1) { return (ushort)(n0 / n1); }
	}

	/// <summary> Arithmetic on int for <see cref="Calculator.Create{T}"/>. </summary>
	internal struct Int32Calculator : ICalculator<int>
	{
		public int Add(int n0, int n1) { return (n0 + n1); }
		public int Subtract(int n0, int n1) { return (n0 - n1); }
		public int Multiply(int n0, int n1) { return (n0 * n1); }
		public int Divide(int n0, int n1) { return (n0 / n1); }
	}

	/// <summary> Arithmetic on uint for <see cref="Calculator.Create{T}"/>. </summary>
	internal struct UInt32Calculator : ICalculator<uint>
	{
		public uint Add(uint n0, uint n1) { return (n0 + n1); }
		public uint Subtract(uint n0, uint n1) { return (n0 - n1); }
		public uint Multiply(uint n0, uint n1) { return (n0 * n1); }
		public uint Divide(uint n0, uint n1) { return (n0 / n1); }
	}

	/// <summary> Arithmetic on long for <see cref="Calculator.Create{T}"/>. </summary>
	internal struct Int64Calculator : ICalculator<long>
	{
		public long Add(long n0, long n1) { return (n0 + n1); }
		public long Subtract(long n0, long n1) { return (n0 - n1); }
		public long Multiply(long n0, long n1) { return (n0 * n1); }
		public long Divide(long n0, long n1) { return (n0 / n1); }
	}

	/// <summary> Arithmetic on ulong for <see cref="Calculator.Create{T}"/>. </summary>
	internal struct UInt64Calculator : ICalculator<ulong>
	{
		public ulong Add(ulong n0, ulong n1) { return (n0 + n1); }
		public ulong Subtract(ulong n0, ulong n1) { return (n0 - n1); }
		public ulong Multiply(ulong n0, ulong n1) { return (n0 * n1); }
		public ulong Divide(ulong n0, ulong n1) { return (n0 / n1); }
	}

	/// <summary> Arithmetic on float for <see cref="Calculator.Create{T}"/>. </summary>
	internal struct SingleCalculator : ICalculator<float>
	{
		public float Add(float n0, float n1) { return (n0 + n1); }
		public float Subtract(float n0, float n1) { return (n0 - n1); }
		public float Multiply(float n0, float n1) { return (n0 * n1); }
		public float Divide(float n0, float n1) { return (n0 / n1); }
	}

	/// <summary> Arithmetic on double for <see cref="Calculator.Create{T}"/>. </summary>
	internal struct DoubleCalculator : ICalculator<double>
	{
		public double Add(double n0, double n1) { return (n0 + n1); }
		public double Subtract(double n0, double n1) { return (n0 - n1); }
		public double Multiply(double n0, double n1) { return (n0 * n1); }
		public double Divide(double n0, double n1) { return (n0 / n1); }
	}

}
