using System;

namespace BrivaVik
{
	/// <summary>
	/// Provides the possibility to create a calculator for any type that BrivaVik.Calculator supports.
	/// </summary>
	public static class Calculator
	{
		/// <summary>
		/// Create a calculator to handle two values of type <c>T</c>, where <c>T</c> is any number type that the calculator supports.
		/// </summary>
		/// <typeparam name="T">Type of values to be processed, must be a type that the calculator supports</typeparam>
		public static ICalculator<T> Create<T>()
		{
			// Dispatch is by exact type, so enums, decimal and nullable types fall through to
			// NotSupportedException.
			Type t = typeof(T);
			// default(...) of a struct calculator yields a usable instance without allocation; the
			// double cast through object is what lets a concrete calculator be returned as
			// ICalculator<T>.
			if (t == typeof(sbyte)) return (ICalculator<T>)(object)default(Converters.SByteCalculator);
			if (t == typeof(byte)) return (ICalculator<T>)(object)default(Converters.ByteCalculator);
			if (t == typeof(short)) return (ICalculator<T>)(object)default(Converters.Int16Calculator);
			if (t == typeof(ushort)) return (ICalculator<T>)(object)default(Converters.UInt16Calculator);
			if (t == typeof(int)) return (ICalculator<T>)(object)default(Converters.Int32Calculator);
			if (t == typeof(uint)) return (ICalculator<T>)(object)default(Converters.UInt32Calculator);
			if (t == typeof(long)) return (ICalculator<T>)(object)default(Converters.Int64Calculator);
			if (t == typeof(ulong)) return (ICalculator<T>)(object)default(Converters.UInt64Calculator);
			if (t == typeof(float)) return (ICalculator<T>)(object)default(Converters.SingleCalculator);
			if (t == typeof(double)) return (ICalculator<T>)(object)default(Converters.DoubleCalculator);
			// Reached for any T not listed above; callers such as Number<T> fail when their type
			// is first initialised.
			throw new NotSupportedException();
		}
	}
}
