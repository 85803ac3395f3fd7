using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text;
using BrivaVik.Ranges;
using ZF = BrivaVik.Signals.ComplexFloat;
using ZD = BrivaVik.Signals.ComplexDouble;

namespace BrivaVik
{
	/// <summary>
	/// Static class containing interface to ArrayTools singleton.
	/// Include file to access static functions in ArrayTools class.
	/// </summary>
	public static partial class ArrayTools
	{
		/// <summary>
		/// Default tokens for the ToString overloads that take none: an opening character, a
		/// separator written between elements, and a closing character, so an int array {1,2,3}
		/// prints as [1,2,3]. CONTINUED is the marker that the maxCount formatters in the
		/// implementation append when showDots is set and the array holds more elements than were
		/// written.
		/// </summary>
		private const char START_ARRAY = '[';
		private const char DELIMITER = ',';
		private const char END_ARRAY = ']';
		private const string CONTINUED = "...";

		//--------------------------------------------------------------------------------------------------------------

		#region ToString
		public static string ToString(System.Collections.IEnumerable a)
		{
			// A maxLen of -1 means no practical limit. The implementation tests maxLen-- != 0
			// before each element, and a counter that starts at -1 only moves further below zero,
			// so every element of any realistic collection is written.
			return ToString(a, -1, START_ARRAY, DELIMITER, END_ARRAY);
		}
		public static string ToString(System.Collections.IEnumerable a, int maxLen)
		{
			// maxLen caps how many elements are written before the closing character, and no
			// marker is added when elements are left out. For example, a list {1,2,3} with maxLen
			// 2 gives [1,2], and maxLen 0 gives just [].
			return ToString(a, maxLen, START_ARRAY, DELIMITER, END_ARRAY);
		}
		public static string ToString(System.Collections.IEnumerable a, char start, char delimiter, char end)
		{
			return ToString(a, -1, start, delimiter, end);
		}
		/// <summary>
		/// String tokens allow multi-character separators, such as ", " between elements, or an
		/// empty start and end to print a bare list.
		/// </summary>
		public static string ToString(System.Collections.IEnumerable a, string start, string delimiter, string end)
		{
			return ToString(a, -1, start, delimiter, end);
		}
		public static string ToString(System.Collections.IEnumerable a, int maxLen, char start, char delimiter, char end)
		{
			// Both five-argument overloads hand the work to the shared implementation object, so a
			// subclass assigned through Implemetation controls the output of every ToString
			// overload that ends here.
			return _impl.ToString(a, maxLen, start, delimiter, end);
		}
		public static string ToString(System.Collections.IEnumerable a, int maxLen, string start, string delimiter, string end)
		{
			return _impl.ToString(a, maxLen, start, delimiter, end);
		}
		public static string ToString<T>(T[] a)
		{
			// The array length is used as the limit, which writes every element. Because a.Length
			// is read here, a null array throws NullReferenceException before the implementation
			// is reached.
			return ToString<T>(a, a.Length, START_ARRAY, DELIMITER, END_ARRAY);
		}
		public static string ToString<T>(T[] a, int maxLen)
		{
			return ToString<T>(a, maxLen, START_ARRAY, DELIMITER, END_ARRAY);
		}
		public static string ToString<T>(T[] a, char start, char delimiter, char end)
		{
			return ToString<T>(a, a.Length, start, delimiter, end);
		}
		public static string ToString<T>(T[] a, string start, string delimiter, string end)
		{
			return ToString<T>(a, a.Length, start, delimiter, end);
		}
		public static string ToString<T>(T[] a, int maxLen, char start, char delimiter, char end)
		{
			// Casting to the non-generic IEnumerable makes the call bind to the enumerator-based
			// formatter. Each element is therefore written through StringBuilder.Append(object),
			// and so through the element's own ToString.
			return _impl.ToString((System.Collections.IEnumerable)a, maxLen, start, delimiter, end);
		}
		public static string ToString<T>(T[] a, int maxLen, string start, string delimiter, string end)
		{
			return _impl.ToString((System.Collections.IEnumerable)a, maxLen, start, delimiter, end);
		}
		/// <summary>
		/// Formats every byte with the given numeric format string. For example, "X2" turns {10,
		/// 255} into the opening text, 0A, the separator text, FF and the closing text. The
		/// opening, separator and closing texts come from Strings.GetValue rather than from the
		/// character constants above.
		/// </summary>
		public static string ToString(byte[] a, string format)
		{
			// Both arguments are checked before any output is built. A null array or a null format
			// string raises ArgumentNullException, with its parameter text looked up through
			// Strings.GetValue.
			if (a == null) throw new ArgumentNullException(Strings.GetValue(12211));
			if (format == null) throw new ArgumentNullException(Strings.GetValue(12205));
			string s = Strings.GetValue(12196);
			// An empty array skips the element loop, leaving only the opening and closing texts.
			// Otherwise the first byte is written without a separator, and every later one is
			// preceded by one.
			if (a.Length != 0)
			{
				s += a[0].ToString(format);
				for (int i = 1; i < a.Length; i++)
					s = s + Strings.GetValue(12198) + a[i].ToString(format);
			}
			return s + Strings.GetValue(12192);
		}
		/// <summary>
		/// Writes at most maxLen bytes: max is the smaller of the length and maxLen. With 5 bytes
		/// and maxLen 3, the bytes at indices 0 to 2 are written; a zero or negative maxLen writes
		/// none.
		/// </summary>
		public static string ToString(byte[] a, string format, int maxLen, bool showDots)
		{
			if (a == null) throw new ArgumentNullException(Strings.GetValue(12194));
			if (format == null) throw new ArgumentNullException(Strings.GetValue(12124));
			string s = Strings.GetValue(12123);
			int max = Math.Min(a.Length, maxLen);
			if (max > 0)
			{
				s += a[0].ToString(format);
				for (int i = 1; i < max; i++)
					s = s + Strings.GetValue(12117) + a[i].ToString(format);
			}
			// The trailing text is appended only when bytes were left out and showDots is set, so
			// an array no longer than maxLen never gets it.
			if (max < a.Length && showDots)
				s += Strings.GetValue(12119);
			return s + Strings.GetValue(12108);
		}
		public static string ToString(float[] a, string format)
		{
			// Formats the whole float array with the default bracket and comma tokens by passing
			// start 0 and a count equal to the length. format may be null, in which case the
			// implementation appends each float as its default text, which follows the current
			// culture.
			return ToString(a, 0, a.Length, START_ARRAY, DELIMITER, END_ARRAY, format);
		}
		/// <summary>
		/// The start/count overloads write a contiguous slice, while the maxCount/showDots
		/// overloads write a prefix and can mark where it was cut. Both kinds only forward to the
		/// shared implementation.
		/// </summary>
		public static string ToString(float[] a, int start, int count, char tokStart, char tokDel, char tokEnd, string format)
		{
			return _impl.ToString(a, start, count, tokStart, tokDel, tokEnd, format);
		}
		public static string ToString(float[] a, int start, int count, string tokStart, string tokDel, string tokEnd, string format)
		{
			return _impl.ToString(a, start, count, tokStart, tokDel, tokEnd, format);
		}
		public static string ToString(float[] a, int maxCount, bool showDots, char tokStart, char tokDel, char tokEnd, string format)
		{
			return _impl.ToString(a, maxCount, showDots, tokStart, tokDel, tokEnd, format);
		}
		public static string ToString(float[] a, int maxCount, bool showDots, string tokStart, string tokDel, string tokEnd, string format)
		{
			return _impl.ToString(a, maxCount, showDots, tokStart, tokDel, tokEnd, format);
		}
		/// <summary>
		/// Same as the float version: the whole double array with default tokens, start 0 and a
		/// count equal to the length.
		/// </summary>
		public static string ToString(double[] a, string format)
		{
			return ToString(a, 0, a.Length, START_ARRAY, DELIMITER, END_ARRAY, format);
		}
		public static string ToString(double[] a, int start, int count, char tokStart, char tokDel, char tokEnd, string format)
		{
			return _impl.ToString(a, start, count, tokStart, tokDel, tokEnd, format);
		}
		public static string ToString(double[] a, int start, int count, string tokStart, string tokDel, string tokEnd, string format)
		{
			return _impl.ToString(a, start, count, tokStart, tokDel, tokEnd, format);
		}
		public static string ToString(double[] a, int maxCount, bool showDots, char tokStart, char tokDel, char tokEnd, string format)
		{
			return _impl.ToString(a, maxCount, showDots, tokStart, tokDel, tokEnd, format);
		}
		public static string ToString(double[] a, int maxCount, bool showDots, string tokStart, string tokDel, string tokEnd, string format)
		{
			return _impl.ToString(a, maxCount, showDots, tokStart, tokDel, tokEnd, format);
		}
		#endregion

		#region Abs
		/// <summary>
		/// The AbsI overloads overwrite each element with its absolute value in place. Abs returns
		/// a new array and leaves the argument untouched. Both go through the implementation
		/// object.
		/// </summary>
		public static void AbsI(short[] a) { _impl.AbsI(a); }
		public static void AbsI(int[] a) { _impl.AbsI(a); }
		public static void AbsI(float[] a) { _impl.AbsI(a); }
		public static void AbsI(double[] a) { _impl.AbsI(a); }
		public static short[] Abs(short[] a) { return _impl.Abs(a); }
		public static int[] Abs(int[] a) { return _impl.Abs(a); }
		public static float[] Abs(float[] a) { return _impl.Abs(a); }
		public static double[] Abs(double[] a) { return _impl.Abs(a); }
		/// <summary>
		/// InvertI negates every element in place. The System.Array overload picks the typed
		/// overload from the runtime element type.
		/// </summary>
		public static void InvertI(System.Array a) { _impl.InvertI(a); }
		public static void InvertI(short[] a) { _impl.InvertI(a); }
		public static void InvertI(int[] a) { _impl.InvertI(a); }
		public static void InvertI(float[] a) { _impl.InvertI(a); }
		public static void InvertI(double[] a) { _impl.InvertI(a); }
		#endregion

		#region Add
		/// <summary>
		/// Add returns new arrays, while AddI adds into the first array and returns that same
		/// array, so calls can be chained. The array-with-array forms in this group use only the
		/// overlapping length of the two arrays.
		/// </summary>
		public static T[] Add<T>(T[] a, T n) { return _impl.Add<T>(a, n); }
		public static double[] Add(double[] a, double d) { return _impl.Add(a, d); }
		public static double[] Add(double[] a0, double[] a1) { return _impl.Add(a0, a1); }
		public static sbyte[] AddI(sbyte[] srcdest, sbyte[] src) { return _impl.AddI(srcdest, src); }
		public static short[] AddI(short[] srcdest, short[] src) { return _impl.AddI(srcdest, src); }
		public static ushort[] AddI(ushort[] srcdest, ushort[] src) { return _impl.AddI(srcdest, src); }
		public static ushort[] AddI(ushort[] srcdest, int[] src) { return _impl.AddI(srcdest, src); }
		public static int[] AddI(int[] srcdest, int src) { return _impl.AddI(srcdest, src); }
		public static int[] AddI(int[] srcdest, int[] src) { return _impl.AddI(srcdest, src); }
		public static int[] AddI(int[] srcdest, short[] src) { return _impl.AddI(srcdest, src); }
		public static int[] AddI(int[] srcdest, ushort[] src) { return _impl.AddI(srcdest, src); }
		public static float[] AddI(float[] srcdest, float src) { return _impl.AddI(srcdest, src); }
		public static float[] AddI(float[] srcdest, float[] src) { return _impl.AddI(srcdest, src); }
		public static double[] AddI(double[] srcdest, double src) { return _impl.AddI(srcdest, src); }
		public static double[] AddI(double[] srcdest, double[] src) { return _impl.AddI(srcdest, src); }
		public static RangeF[] AddI(RangeF[] srcdest, float src) { return _impl.AddI(srcdest, src); }
		public static RangeF[] AddI(RangeF[] srcdest, float[] src) { return _impl.AddI(srcdest, src); }
		#endregion

		#region Subtract
		/// <summary>
		/// Subtract overloads allocate a result, and where both operands are arrays they must have
		/// equal length. The scalar-first forms compute scalar minus element, so Subtract(10, {1,
		/// 4}) gives {9, 6}.
		/// </summary>
		public static short[] Subtract(short[] src0, short src1) { return _impl.Subtract(src0, src1); }
		public static short[] Subtract(short src0, short[] src1) { return _impl.Subtract(src0, src1); }
		public static short[] Subtract(short[] src0, short[] src1) { return _impl.Subtract(src0, src1); }
		public static ushort[] Subtract(ushort[] src0, ushort src1) { return _impl.Subtract(src0, src1); }
		public static ushort[] Subtract(ushort src0, ushort[] src1) { return _impl.Subtract(src0, src1); }
		public static ushort[] Subtract(ushort[] src0, ushort[] src1) { return _impl.Subtract(src0, src1); }
		public static int[] Subtract(int[] src0, int src1) { return _impl.Subtract(src0, src1); }
		public static int[] Subtract(int src0, int[] src1) { return _impl.Subtract(src0, src1); }
		public static int[] Subtract(int[] src0, int[] src1) { return _impl.Subtract(src0, src1); }
		public static float[] Subtract(float[] src0, float src1) { return _impl.Subtract(src0, src1); }
		public static float[] Subtract(float src0, float[] src1) { return _impl.Subtract(src0, src1); }
		public static float[] Subtract(float[] src0, float[] src1) { return _impl.Subtract(src0, src1); }
		public static double[] Subtract(double[] src0, double src1) { return _impl.Subtract(src0, src1); }
		public static double[] Subtract(double src0, double[] src1) { return _impl.Subtract(src0, src1); }
		public static double[] Subtract(double[] src0, double[] src1) { return _impl.Subtract(src0, src1); }
		/// <summary>
		/// SubtractI writes the difference into its first array and returns it, so the caller's
		/// array is changed.
		/// </summary>
		public static sbyte[] SubtractI(sbyte[] srcdest, sbyte[] src) { return _impl.SubtractI(srcdest, src); }
		public static short[] SubtractI(short[] srcdest, short[] src) { return _impl.SubtractI(srcdest, src); }
		public static ushort[] SubtractI(ushort[] srcdest, ushort[] src) { return _impl.SubtractI(srcdest, src); }
		public static ushort[] SubtractI(ushort[] srcdest, int[] src) { return _impl.SubtractI(srcdest, src); }
		public static int[] SubtractI(int[] srcdest, int[] src) { return _impl.SubtractI(srcdest, src); }
		public static int[] SubtractI(int[] srcdest, ushort[] src) { return _impl.SubtractI(srcdest, src); }
		public static float[] SubtractI(float[] srcdest, float[] src) { return _impl.SubtractI(srcdest, src); }
		/// <summary>
		/// Subtracts length elements of src1, starting at index1, from srcdest0, starting at
		/// index0. This lets two arrays be aligned at different offsets.
		/// </summary>
		public static float[] SubtractI(float[] srcdest0, int index0, float[] src1, int index1, int length) { return _impl.SubtractI(srcdest0, index0, src1, index1, length); }
		public static double[] SubtractI(double[] srcdest, double[] src) { return _impl.SubtractI(srcdest, src); }
		#endregion

		#region Magnitude
		/// <summary>
		/// The Magnitude forms reduce complex samples to their moduli. The count forms process only
		/// the first count samples, and the three-argument forms write into a caller-supplied array
		/// that must hold at least count elements.
		/// </summary>
		public static void Magnitude(ZF[] src, float[] dst, int count) { _impl.Magnitude(src, dst, count); }
		public static float[] Magnitude(ZF[] src) { return _impl.Magnitude(src); }
		public static float[] Magnitude(ZF[] src, int count) { return _impl.Magnitude(src, count); }
		public static void Magnitude(ZD[] src, double[] dst, int count) { _impl.Magnitude(src, dst, count); }
		public static double[] Magnitude(ZD[] src) { return _impl.Magnitude(src); }
		public static T[] Magnitude<T>(IComplex<T>[] src) { return _impl.Magnitude<T>(src); }
		#endregion

		#region Multiply
		/// <summary>
		/// Multiply returns new arrays, while MultiplyI scales the given array in place and returns
		/// it.
		/// </summary>
		public static float[] Multiply(float[] src0, float src1) { return _impl.Multiply(src0, src1); }
		public static float[] Multiply(float src0, float[] src1) { return _impl.Multiply(src0, src1); }
		public static float[] Multiply(float[] src0, float[] src1) { return _impl.Multiply(src0, src1); }
		public static double[] Multiply(double[] src0, double src1) { return _impl.Multiply(src0, src1); }
		public static double[] Multiply(double src0, double[] src1) { return _impl.Multiply(src0, src1); }
		public static double[] Multiply(double[] src0, double[] src1) { return _impl.Multiply(src0, src1); }
		public static short[] MultiplyI(short[] srcdest, short src) { return _impl.MultiplyI(srcdest, src); }
		public static short[] MultiplyI(short[] srcdest, double src) { return _impl.MultiplyI(srcdest, src); }
		public static int[] MultiplyI(int[] srcdest, int src) { return _impl.MultiplyI(srcdest, src); }
		public static int[] MultiplyI(int[] srcdest, double src) { return _impl.MultiplyI(srcdest, src); }
		public static float[] MultiplyI(float[] srcdest, float src) { return _impl.MultiplyI(srcdest, src); }
		public static double[] MultiplyI(double[] srcdest, double src) { return _impl.MultiplyI(srcdest, src); }
		public static RangeF[] MultiplyI(RangeF[] srcdest, float src) { return _impl.MultiplyI(srcdest, src); }
		#endregion

		#region Divide
		/// <summary>
		/// Divide allocates a result, while DivideI overwrites one of its arguments. In the forms
		/// with the scalar first, the scalar is the dividend and the array both supplies the
		/// divisors and receives the quotients.
		/// </summary>
		public static float[] Divide(float[] src0, float src1) { return _impl.Divide(src0, src1); }
		public static float[] Divide(float src0, float[] src1) { return _impl.Divide(src0, src1); }
		public static float[] Divide(float[] src0, float[] src1) { return _impl.Divide(src0, src1); }
		public static double[] Divide(double[] src0, double src1) { return _impl.Divide(src0, src1); }
		public static double[] Divide(double src0, double[] src1) { return _impl.Divide(src0, src1); }
		public static double[] Divide(double[] src0, double[] src1) { return _impl.Divide(src0, src1); }
		public static short[] DivideI(short[] srcdest, short src) { return _impl.DivideI(srcdest, src); }
		public static short[] DivideI(short src, short[] srcdest) { return _impl.DivideI(src, srcdest); }
		public static short[] DivideI(short[] srcdest, short[] src) { return _impl.DivideI(srcdest, src); }
		public static ushort[] DivideI(ushort[] srcdest, ushort src) { return _impl.DivideI(srcdest, src); }
		public static ushort[] DivideI(ushort src, ushort[] srcdest) { return _impl.DivideI(src, srcdest); }
		public static ushort[] DivideI(ushort[] srcdest, ushort[] src) { return _impl.DivideI(srcdest, src); }
		public static int[] DivideI(int[] srcdest, int src) { return _impl.DivideI(srcdest, src); }
		public static int[] DivideI(int src, int[] srcdest) { return _impl.DivideI(src, srcdest); }
		public static int[] DivideI(int[] srcdest, int[] src) { return _impl.DivideI(srcdest, src); }
		public static int[] DivideI(int[] srcdest, short[] src) { return _impl.DivideI(srcdest, src); }
		public static int[] DivideI(int[] srcdest, ushort[] src) { return _impl.DivideI(srcdest, src); }
		public static float[] DivideI(float[] srcdest, float src) { return _impl.DivideI(srcdest, src); }
		public static float[] DivideI(float src, float[] srcdest) { return _impl.DivideI(src, srcdest); }
		public static float[] DivideI(float[] srcdest, float[] src) { return _impl.DivideI(srcdest, src); }
		public static double[] DivideI(double[] srcdest, double src) { return _impl.DivideI(srcdest, src); }
		public static double[] DivideI(double src, double[] srcdest) { return _impl.DivideI(src, srcdest); }
		public static double[] DivideI(double[] srcdest, double[] src) { return _impl.DivideI(srcdest, src); }
		#endregion

		#region Diff
		/// <summary>
		/// Diff returns the forward differences of neighbouring elements, one fewer than the span
		/// given. DiffI writes them over the input and keeps its length.
		/// </summary>
		public static short[] Diff(short[] src) { return _impl.Diff(src); }
		public static short[] Diff(short[] src, int x0, int x1) { return _impl.Diff(src, x0, x1); }
		public static int[] Diff(int[] src) { return _impl.Diff(src); }
		public static int[] Diff(int[] src, int x0, int x1) { return _impl.Diff(src, x0, x1); }
		public static float[] Diff(float[] src) { return _impl.Diff(src); }
		public static float[] Diff(float[] src, int x0, int x1) { return _impl.Diff(src, x0, x1); }
		public static double[] Diff(double[] src) { return _impl.Diff(src); }
		public static double[] Diff(double[] src, int x0, int x1) { return _impl.Diff(src, x0, x1); }
		public static short[] DiffI(short[] srcdest) { return _impl.DiffI(srcdest); }
		public static int[] DiffI(int[] srcdest) { return _impl.DiffI(srcdest); }
		public static float[] DiffI(float[] srcdest) { return _impl.DiffI(srcdest); }
		public static double[] DiffI(double[] srcdest) { return _impl.DiffI(srcdest); }
		#endregion

		#region Extend / Truncate
		/// <summary>
		/// The Extend and Truncate methods take the array by ref because they replace it with a new
		/// array of another length. Other references to the old array still see the old contents.
		/// </summary>
		public static void ExtendLeft(ref short[] a, int numSamples, short value) { _impl.ExtendLeft(ref a, numSamples, value); }
		public static void ExtendLeft(ref int[] a, int numSamples, int value) { _impl.ExtendLeft(ref a, numSamples, value); }
		public static void ExtendLeft(ref float[] a, int numSamples, float value) { _impl.ExtendLeft(ref a, numSamples, value); }
		public static void ExtendLeft(ref double[] a, int numSamples, double value) { _impl.ExtendLeft(ref a, numSamples, value); }
		public static void ExtendLeft(ref RangeS[] a, int numSamples, RangeS value) { _impl.ExtendLeft(ref a, numSamples, value); }
		public static void ExtendRight(ref short[] a, int numSamples, short value) { _impl.ExtendRight(ref a, numSamples, value); }
		public static void ExtendRight(ref int[] a, int numSamples, int value) { _impl.ExtendRight(ref a, numSamples, value); }
		public static void ExtendRight(ref float[] a, int numSamples, float value) { _impl.ExtendRight(ref a, numSamples, value); }
		public static void ExtendRight(ref double[] a, int numSamples, double value) { _impl.ExtendRight(ref a, numSamples, value); }
		public static void ExtendRight<T>(ref T[] a, int numSamples, T value) { _impl.ExtendRight<T>(ref a, numSamples, value); }
		public static void TruncateLeft<T>(ref T[] a, int numSamples) { _impl.TruncateLeft<T>(ref a, numSamples); }
		public static void TruncateRight<T>(ref T[] a, int numSamples) { _impl.TruncateRight<T>(ref a, numSamples); }
		#endregion

		#region SetValue
		/// <summary>
		/// SetValue fills either a whole array or the inclusive index span from start to end with
		/// one value.
		/// </summary>
		public static void SetValue<T>(T[] a, T value) { _impl.SetValue<T>(a, value); }
		public static void SetValue<T>(T[] a, int start, int end, T value) { _impl.SetValue<T>(a, start, end, value); }
		public static void SetValue(System.Array a, double value) { _impl.SetValue(a, value); }
		public static void SetValue(System.Array a, int start, int end, double value) { _impl.SetValue(a, start, end, value); }
		public static void SetValue(short[] a, short value) { _impl.SetValue(a, value); }
		public static void SetValue(short[] a, int start, int end, short value) { _impl.SetValue(a, start, end, value); }
		public static void SetValue(int[] a, int value) { _impl.SetValue(a, value); }
		public static void SetValue(int[] a, int start, int end, int value) { _impl.SetValue(a, start, end, value); }
		public static void SetValue(float[] a, float value) { _impl.SetValue(a, value); }
		public static void SetValue(float[] a, int start, int end, float value) { _impl.SetValue(a, start, end, value); }
		public static void SetValue(double[] a, double value) { _impl.SetValue(a, value); }
		public static void SetValue(double[] a, int start, int end, double value) { _impl.SetValue(a, start, end, value); }
		#endregion

		#region Find
		/// <summary>
		/// Find returns the index of the first element equal to value and throws when none matches.
		/// FindAprox returns the first element within margin of value, or -1 when there is none.
		/// </summary>
		public static int Find(short[] a, short value) { return _impl.Find(a, value); }
		public static int Find(int[] a, int value) { return _impl.Find(a, value); }
		public static int Find(float[] a, float value) { return _impl.Find(a, value); }
		public static int Find(double[] a, double value) { return _impl.Find(a, value); }
		public static int FindAprox(float[] a, float value, float margin) { return _impl.FindAprox(a, value, margin); }
		public static int FindAprox(List<float> a, float value, float margin) { return _impl.FindAprox(a, value, margin); }
		public static int FindAprox(double[] a, double value, double margin) { return _impl.FindAprox(a, value, margin); }
		public static int FindAprox(List<double> a, double value, double margin) { return _impl.FindAprox(a, value, margin); }
		#endregion

		#region Average
		/// <summary>
		/// The Average overloads return the mean of the whole array or of the inclusive span x0 to
		/// x1, converted back to the element type by truncation toward zero. AverageAsDouble keeps
		/// the fractional part for short arrays.
		/// </summary>
		public static sbyte Average(sbyte[] a) { return _impl.Average(a); }
		public static sbyte Average(sbyte[] a, int x0, int x1) { return _impl.Average(a, x0, x1); }
		public static double AverageAsDouble(short[] a, int x0, int x1) { return _impl.AverageAsDouble(a, x0, x1); }
		public static byte Average(byte[] a) { return _impl.Average(a); }
		public static byte Average(byte[] a, int x0, int x1) { return _impl.Average(a, x0, x1); }
		public static short Average(short[] a) { return _impl.Average(a); }
		public static short Average(short[] a, int x0, int x1) { return _impl.Average(a, x0, x1); }
		public static ushort Average(ushort[] a) { return _impl.Average(a); }
		public static ushort Average(ushort[] a, int x0, int x1) { return _impl.Average(a, x0, x1); }
		public static int Average(int[] a) { return _impl.Average(a); }
		public static int Average(int[] a, int x0, int x1) { return _impl.Average(a, x0, x1); }
		public static float Average(float[] a) { return _impl.Average(a); }
		public static float Average(float[] a, int x0, int x1) { return _impl.Average(a, x0, x1); }
		public static double Average(double[] a) { return _impl.Average(a); }
		public static double Average(double[] a, int x0, int x1) { return _impl.Average(a, x0, x1); }
		/// <summary>
		/// For PointD arrays the mean is taken over the Y members only. For range arrays, each
		/// element contributes the midpoint of its Low and High.
		/// </summary>
		public static double Average(PointD[] a) { return _impl.Average(a); }
		public static double Average(PointD[] a, int x0, int x1) { return _impl.Average(a, x0, x1); }
		public static sbyte Average(RangeSB[] a) { return _impl.Average(a); }
		public static sbyte Average(RangeSB[] a, int x0, int x1) { return _impl.Average(a, x0, x1); }
		public static short Average(RangeS[] a) { return _impl.Average(a); }
		public static short Average(RangeS[] a, int x0, int x1) { return _impl.Average(a, x0, x1); }
		#endregion

		#region SlidingAverage
		/// <summary>
		/// SlidingAverage returns an array of the same length in which each element is the mean of
		/// a centred window of avgCount neighbours. The window shrinks at both edges instead of
		/// reading past the array.
		/// </summary>
		public static short[] SlidingAverage(short[] a, int avgCount) { return _impl.SlidingAverage(a, avgCount); }
		public static int[] SlidingAverage(int[] a, int avgCount) { return _impl.SlidingAverage(a, avgCount); }
		public static float[] SlidingAverage(float[] a, int avgCount) { return _impl.SlidingAverage(a, avgCount); }
		public static double[] SlidingAverage(double[] a, int avgCount) { return _impl.SlidingAverage(a, avgCount); }
		#endregion

		#region Sum
		/// <summary>
		/// Sum accumulates in double, so the total of an int or short array is not limited to the
		/// element type's range.
		/// </summary>
		public static double Sum(short[] a) { return _impl.Sum(a); }
		public static double Sum(short[] a, int x0, int x1) { return _impl.Sum(a, x0, x1); }
		public static double Sum(int[] a) { return _impl.Sum(a); }
		public static double Sum(int[] a, int x0, int x1) { return _impl.Sum(a, x0, x1); }
		public static double Sum(float[] a) { return _impl.Sum(a); }
		public static double Sum(float[] a, int x0, int x1) { return _impl.Sum(a, x0, x1); }
		public static double Sum(double[] a) { return _impl.Sum(a); }
		public static double Sum(double[] a, int x0, int x1) { return _impl.Sum(a, x0, x1); }
		#endregion

		#region Median / Sort
		/// <summary>
		/// Median returns the middle element of a sorted copy. SortI sorts the array in place with
		/// the comparison, while Sort returns a sorted copy.
		/// </summary>
		public static T Median<T>(T[] a) { return _impl.Median<T>(a); }
		public static T Median<T>(T[] a, int x0, int x1) { return _impl.Median<T>(a, x0, x1); }
		public static void SortI<T>(T[] a, Comparison<T> comparison) { _impl.SortI<T>(a, comparison); }
		public static T[] Sort<T>(T[] a, Comparison<T> comparison) { return _impl.Sort<T>(a, comparison); }
		#endregion

		#region Max
		/// <summary>
		/// Returns v1 when the two are equal, so for equal values the second argument wins. The
		/// scalar Max and Min overloads are computed here rather than through the implementation
		/// object.
		/// </summary>
		public static short Max(short v0, short v1)
		{
			if (v0 <= v1) return v1;
			else return v0;
		}
		/// <summary>
		/// The array forms of Max start from the first element of the array or span, so an empty
		/// array throws IndexOutOfRangeException. The out forms also report where the maximum was
		/// found.
		/// </summary>
		public static short Max(short[] a) { return _impl.Max(a); }
		public static short Max(short[] a, int start, int end) { return _impl.Max(a, start, end); }
		public static short Max(short[] a, out int index) { return _impl.Max(a, out index); }
		public static short Max(short[] a, int start, int end, out int index) { return _impl.Max(a, start, end, out index); }
		public static int Max(int v0, int v1)
		{
			if (v0 <= v1) return v1;
			else return v0;
		}
		public static int Max(int[] a) { return _impl.Max(a); }
		public static int Max(int[] a, int start, int end) { return _impl.Max(a, start, end); }
		public static int Max(int[] a, out int index) { return _impl.Max(a, out index); }
		public static int Max(int[] a, int start, int end, out int index) { return _impl.Max(a, start, end, out index); }
		/// <summary>
		/// Written as !(v0 &gt; v1) so that any comparison involving NaN returns v1. Max(NaN, 1)
		/// gives 1, and Max(1, NaN) gives NaN.
		/// </summary>
		public static float Max(float v0, float v1)
		{
			if (!(v0 > v1)) return v1;
			else return v0;
		}
		public static float Max(float[] a) { return _impl.Max(a); }
		public static float Max(float[] a, int start, int end) { return _impl.Max(a, start, end); }
		public static float Max(float[] a, out int index) { return _impl.Max(a, out index); }
		public static float Max(float[] a, int start, int end, out int index) { return _impl.Max(a, start, end, out index); }
		public static double Max(double v0, double v1)
		{
			if (!(v0 > v1)) return v1;
			else return v0;
		}
		public static double Max(double[] a) { return _impl.Max(a); }
		public static double Max(double[] a, int start, int end) { return _impl.Max(a, start, end); }
		public static double Max(double[] a, out int index) { return _impl.Max(a, out index); }
		public static double Max(double[] a, int start, int end, out int index) { return _impl.Max(a, start, end, out index); }
		#endregion

		#region Min
		/// <summary>
		/// Ties return v1, mirroring the scalar Max.
		/// </summary>
		public static short Min(short v0, short v1)
		{
			if (v0 >= v1) return v1;
			else return v0;
		}
		public static short Min(short[] a) { return _impl.Min(a); }
		public static short Min(short[] a, int start, int end) { return _impl.Min(a, start, end); }
		public static short Min(short[] a, out int index) { return _impl.Min(a, out index); }
		public static short Min(short[] a, int start, int end, out int index) { return _impl.Min(a, start, end, out index); }
		public static int Min(int v0, int v1)
		{
			if (v0 >= v1) return v1;
			else return v0;
		}
		public static int Min(int[] a) { return _impl.Min(a); }
		public static int Min(int[] a, int start, int end) { return _impl.Min(a, start, end); }
		public static int Min(int[] a, out int index) { return _impl.Min(a, out index); }
		public static int Min(int[] a, int start, int end, out int index) { return _impl.Min(a, start, end, out index); }
		/// <summary>
		/// As with the float Max, !(v0 &lt; v1) sends every NaN comparison to v1. Min(NaN, 1) gives
		/// 1, and Min(1, NaN) gives NaN.
		/// </summary>
		public static float Min(float v0, float v1)
		{
			if (!(v0 < v1)) return v1;
			else return v0;
		}
		public static float Min(float[] a) { return _impl.Min(a); }
		public static float Min(float[] a, int start, int end) { return _impl.Min(a, start, end); }
		public static float Min(float[] a, out int index) { return _impl.Min(a, out index); }
		public static float Min(float[] a, int start, int end, out int index) { return _impl.Min(a, start, end, out index); }
		public static double Min(double v0, double v1)
		{
			if (!(v0 < v1)) return v1;
			else return v0;
		}
		public static double Min(double[] a) { return _impl.Min(a); }
		public static double Min(double[] a, int start, int end) { return _impl.Min(a, start, end); }
		public static double Min(double[] a, out int index) { return _impl.Min(a, out index); }
		public static double Min(double[] a, int start, int end, out int index) { return _impl.Min(a, start, end, out index); }
		#endregion

		#region Ranges
		/// <summary>
		/// The Range overloads return the smallest and largest element as a range struct of
		/// matching type. For arrays of ranges they return the envelope of all Low and High values.
		/// </summary>
		public static RangeSB Range(sbyte[] a) { return _impl.Range(a); }
		public static RangeSB Range(sbyte[] a, int start, int end) { return _impl.Range(a, start, end); }
		public static RangeB Range(byte[] a) { return _impl.Range(a); }
		public static RangeB Range(byte[] a, int start, int end) { return _impl.Range(a, start, end); }
		public static RangeS Range(short[] a) { return _impl.Range(a); }
		public static RangeS Range(short[] a, int start, int end) { return _impl.Range(a, start, end); }
		public static RangeUS Range(ushort[] a) { return _impl.Range(a); }
		public static RangeUS Range(ushort[] a, int start, int end) { return _impl.Range(a, start, end); }
		public static RangeI Range(int[] a) { return _impl.Range(a); }
		public static RangeI Range(int[] a, int start, int end) { return _impl.Range(a, start, end); }
		public static RangeF Range(float[] a) { return _impl.Range(a); }
		public static RangeF Range(float[] a, int start, int end) { return _impl.Range(a, start, end); }
		public static RangeD Range(double[] a) { return _impl.Range(a); }
		public static RangeD Range(double[] a, int start, int end) { return _impl.Range(a, start, end); }
		public static RangeD Range(PointD[] a) { return _impl.Range(a); }
		public static RangeD Range(PointD[] a, int start, int end) { return _impl.Range(a, start, end); }
		public static RangeSB Range(RangeSB[] a) { return _impl.Range(a); }
		public static RangeSB Range(RangeSB[] a, int start, int end) { return _impl.Range(a, start, end); }
		public static RangeS Range(RangeS[] a) { return _impl.Range(a); }
		public static RangeS Range(RangeS[] a, int start, int end) { return _impl.Range(a, start, end); }
		public static RangeF Range(RangeF[] a) { return _impl.Range(a); }
		public static RangeF Range(RangeF[] a, int start, int end) { return _impl.Range(a, start, end); }
		public static RangeD Range(RangeD[] a) { return _impl.Range(a); }
		public static RangeD Range(RangeD[] a, int start, int end) { return _impl.Range(a, start, end); }
		#endregion

		#region RMS
		/// <summary>
		/// The whole-array Rms forms pass offset 0 and the full length. For every element type
		/// except double, the implementation's float result is widened to double here.
		/// </summary>
		public static double Rms(short[] a) { return _impl.Rms(a, 0, a.Length); }
		public static double Rms(short[] a, int offset, int count) { return _impl.Rms(a, offset, count); }
		public static double Rms(int[] a) { return _impl.Rms(a, 0, a.Length); }
		public static double Rms(int[] a, int offset, int count) { return _impl.Rms(a, offset, count); }
		public static double Rms(long[] a) { return _impl.Rms(a, 0, a.Length); }
		public static double Rms(long[] a, int offset, int count) { return _impl.Rms(a, offset, count); }
		public static double Rms(float[] a) { return _impl.Rms(a, 0, a.Length); }
		public static double Rms(float[] a, int offset, int count) { return _impl.Rms(a, offset, count); }
		public static double Rms(double[] a) { return _impl.Rms(a, 0, a.Length); }
		public static double Rms(double[] a, int offset, int count) { return _impl.Rms(a, offset, count); }
		#endregion

		#region NormaliseI
		/// <summary>
		/// The forms without out parameters rescale an array in place so that its smallest element
		/// becomes min and its largest becomes max. The out forms report the scale and offset of
		/// that linear mapping.
		/// </summary>
		public static void NormaliseI(System.Array a, double min, double max) { _impl.NormaliseI(a, min, max); }
		public static void NormaliseI(short[] a, short min, short max) { _impl.NormaliseI(a, min, max); }
		public static void NormaliseI(int[] a, int min, int max) { _impl.NormaliseI(a, min, max); }
		public static void NormaliseI(float[] a, float min, float max) { _impl.NormaliseI(a, min, max); }
		public static void NormaliseI(float[] a, float min, float max, out float offset, out float scale) { _impl.NormaliseI(a, min, max, out offset, out scale); }
		public static void NormaliseI(double[] a, double min, double max) { _impl.NormaliseI(a, min, max); }
		public static void NormaliseI(double[] a, double min, double max, out double offset, out double scale) { _impl.NormaliseI(a, min, max, out offset, out scale); }
		#endregion

		#region Copy
		/// <summary>
		/// Copy moves elements from src into an existing dst. The two-argument forms use dst.Length
		/// as the count, and the complex forms fill only the real parts.
		/// </summary>
		public static void Copy(float[] src, float[] dst) { _impl.Copy(src, dst); }
		public static void Copy(float[] src, float[] dst, int count) { _impl.Copy(src, dst, count); }
		public static void Copy(float[] src, ZF[] dst) { _impl.Copy(src, dst); }
		public static void Copy(float[] src, ZF[] dst, int count) { _impl.Copy(src, dst, count); }
		public static void Copy(double[] src, double[] dst) { _impl.Copy(src, dst); }
		public static void Copy(double[] src, double[] dst, int count) { _impl.Copy(src, dst, count); }
		public static void Copy(double[] src, ZD[] dst) { _impl.Copy(src, dst); }
		public static void Copy(double[] src, ZD[] dst, int count) { _impl.Copy(src, dst, count); }
		#endregion

		#region ToComplexArray
		/// <summary>
		/// ToComplexArray builds new complex arrays from separate real and imaginary parts. The
		/// one-argument forms set every imaginary part to zero.
		/// </summary>
		public static ZF[] ToComplexArray(float[] re, float[] im) { return _impl.ToComplexArray(re, im); }
		public static ZF[] ToComplexArray(float[] re) { return _impl.ToComplexArray(re); }
		public static ZD[] ToComplexArray(double[] re, double[] im) { return _impl.ToComplexArray(re, im); }
		public static ZD[] ToComplexArray(double[] re) { return _impl.ToComplexArray(re); }
		#endregion

		#region Derived Signals
		/// <summary>
		/// Crossings returns sample positions where the signal passes value upwards, downwards or
		/// both, as chosen by the flags in types.
		/// </summary>
		public static int[] Crossings(float[] a, float value, CrossingTypes types) { return _impl.Crossings(a, value, types); }
		#endregion

		#region InRange / OutRange
		/// <summary>
		/// InRange returns the runs of consecutive elements inside range, and OutRange returns the
		/// runs outside it. Each run is a RangeI from its first index to the index just after it.
		/// </summary>
		public static RangeI[] InRange(sbyte[] a, RangeSB range) { return _impl.InRange(a, range); }
		public static RangeI[] InRange(byte[] a, RangeB range) { return _impl.InRange(a, range); }
		public static RangeI[] InRange(short[] a, RangeS range) { return _impl.InRange(a, range); }
		public static RangeI[] InRange(ushort[] a, RangeUS range) { return _impl.InRange(a, range); }
		public static RangeI[] InRange(int[] a, RangeI range) { return _impl.InRange(a, range); }
		public static RangeI[] InRange(float[] a, RangeF range) { return _impl.InRange(a, range); }
		public static RangeI[] InRange(double[] a, RangeD range) { return _impl.InRange(a, range); }
		public static RangeI[] InRange(RangeS[] a, RangeS rangeY) { return _impl.InRange(a, rangeY); }
		public static RangeI[] InRange(RangeS[] a, RangeS rangeY, RangeI rangeX) { return _impl.InRange(a, rangeY, rangeX); }
		public static RangeI[] OutRange(short[] a, RangeS range) { return _impl.OutRange(a, range); }
		public static RangeI[] OutRange(int[] a, RangeI range) { return _impl.OutRange(a, range); }
		public static RangeI[] OutRange(float[] a, RangeF range) { return _impl.OutRange(a, range); }
		public static RangeI[] OutRange(double[] a, RangeD range) { return _impl.OutRange(a, range); }
		/// <summary>
		/// ForEach replaces each element with the result of applying process to it.
		/// </summary>
		public static void ForEach<T>(T[] a, ForEachProcessFunction<T> process) { _impl.ForEach<T>(a, process); }
		#endregion

		#region Implementation
		/// <summary>
		/// Replaces the object that every forwarding static method calls. A subclass of
		/// ArrayToolsImpl that overrides virtual members therefore changes behaviour program-wide.
		/// Assigning null makes the next forwarded call throw NullReferenceException.
		/// </summary>
		public static ArrayTools.ArrayToolsImpl Implemetation { get { return _impl; } set { _impl = value; } }
		/// <summary>
		/// Initialised with the default implementation and shared by all callers; only the
		/// Implemetation setter replaces it.
		/// </summary>
		private static ArrayTools.ArrayToolsImpl _impl = new ArrayTools.ArrayToolsImpl();
		/// <summary>
		/// Implementation method.
		/// </summary>
		public partial class ArrayToolsImpl
		{
			#region ToString
			/// <summary>
			/// Walks the collection with its enumerator. The counter test comes before MoveNext in
			/// each &amp;&amp; condition, so once the limit is reached the enumerator is not
			/// advanced again. Trace with maxLen 2 on {1,2,3}: 2 is nonzero, so 1 is written; 1 is
			/// nonzero, so ,2 is written; 0 stops the loop, giving [1,2]. A null collection throws
			/// NullReferenceException from GetEnumerator.
			/// </summary>
			public virtual string ToString(System.Collections.IEnumerable a, int maxLen, char start, char delimiter, char end)
			{
				System.Collections.IEnumerator enumerator = a.GetEnumerator();
				StringBuilder sb = new StringBuilder();
				sb.Append(start);
				//
				if (maxLen-- != 0 && enumerator.MoveNext())
				{
					sb.Append(enumerator.Current);
					while (maxLen-- != 0 && enumerator.MoveNext())
					{
						sb.Append(delimiter);
						sb.Append(enumerator.Current);
					}
				}
				sb.Append(end);
				return sb.ToString();
			}
			/// <summary>
			/// Same enumerator walk as above, with string tokens appended as whole strings.
			/// </summary>
			public virtual string ToString(System.Collections.IEnumerable a, int maxLen, string start, string delimiter, string end)
			{
				System.Collections.IEnumerator enumerator = a.GetEnumerator();
				StringBuilder sb = new StringBuilder();
				sb.Append(start);
				//
				if (maxLen-- != 0 && enumerator.MoveNext())
				{
					sb.Append(enumerator.Current);
					while (maxLen-- != 0 && enumerator.MoveNext())
					{
						sb.Append(delimiter);
						sb.Append(enumerator.Current);
					}
				}
				sb.Append(end);
				return sb.ToString();
			}
			/// <summary>
			/// Writes the slice beginning at start: a[start] first, then each later index while ++i
			/// stays below start + count. With start 2 and count 3 on a six-element array, the
			/// output is a[2], a[3], a[4]. start + count must not exceed the length, or indexing
			/// throws. When start is not below the length, only the two tokens are written.
			/// </summary>
			public virtual string ToString<T>(T[] a, int start, int count, char tokStart, char tokDel, char tokEnd) 
			{
				StringBuilder tmp = new StringBuilder();
				tmp.Append(tokStart);
				if(a.Length > start)
				{
					tmp.Append(a[start]);
					for(int i = start, length = start + count; ++i < length;)
					{
						tmp.Append(tokDel);
						tmp.Append(a[i]);
					}
				}	
				tmp.Append(tokEnd); 
				return tmp.ToString();
			}
			/// <summary>
			/// Same slice walk as the char-token version, with string tokens.
			/// </summary>
			public virtual string ToString<T>(T[] a, int start, int count, string tokStart, string tokDel, string tokEnd) 
			{
				StringBuilder tmp = new StringBuilder();
				tmp.Append(tokStart);
				if(a.Length > start)
				{
					tmp.Append(a[start]);
					for(int i = start, length = start + count; ++i < length;)
					{
						tmp.Append(tokDel);
						tmp.Append(a[i]);
					}
				}	
				tmp.Append(tokEnd); 
				return tmp.ToString();
			}
			/// <summary>
			/// Writes a prefix. a[0] is always written when the array is non-empty, then indices 1
			/// up to max - 1, where max is the smaller of the length and maxCount. With ten
			/// elements and maxCount 4, that is a[0] to a[3]. An empty array yields only the
			/// tokens.
			/// </summary>
			public virtual string ToString<T>(T[] a, int maxCount, bool showDots, char tokStart, char tokDel, char tokEnd) 
			{
				StringBuilder tmp = new StringBuilder();
				tmp.Append(tokStart);
				if(a.Length > 0)
				{
					tmp.Append(a[0]);
					int max = Math.Min(a.Length, maxCount);
					for(int i = 0; ++i < max;)
					{
						tmp.Append(tokDel);
						tmp.Append(a[i]);
					}
					// The continuation marker is written only when the array was cut short and
					// showDots is set.
					if(a.Length > max && showDots)
					{
						tmp.Append(CONTINUED);
						tmp.Append(a[max]);
					}
				}
				
				tmp.Append(tokEnd); 
				return tmp.ToString();
			}
			public virtual string ToString<T>(T[] a, int maxCount, bool showDots, string tokStart, string tokDel, string tokEnd) 
			{
				StringBuilder tmp = new StringBuilder();
				tmp.Append(tokStart);
				if(a.Length > 0)
				{
					tmp.Append(a[0]);
					int max = Math.Min(a.Length, maxCount);
					for(int i = 0; ++i < max;)
					{
						tmp.Append(tokDel);
						tmp.Append(a[i]);
					}
					if(a.Length > max && showDots)
					{
						tmp.Append(CONTINUED);
						tmp.Append(a[max]);
					}
				}
				
				tmp.Append(tokEnd); 
				return tmp.ToString();
			}
			/// <summary>
			/// Byte slice formatter. With a null format each byte is appended as its default text;
			/// otherwise each byte is converted with ToString(format) first. The format test is
			/// made once, outside the loops, so the per-element work stays a plain append.
			/// </summary>
			public virtual string ToString(byte[] a, int start, int count, char tokStart, char tokDel, char tokEnd, string format) 
			{
				StringBuilder tmp = new StringBuilder();
				tmp.Append(tokStart);
				if(a.Length > start)
				{
					int length = start + count;
					if (format == null)
					{
						tmp.Append(a[start]);
						for(int i = start; ++i < length;)
						{
							tmp.Append(tokDel);
							tmp.Append(a[i]);
						}
					}
					else
					{
						tmp.Append(a[start].ToString(format));
						for(int i = start; ++i < length;)
						{
							tmp.Append(tokDel);
							tmp.Append(a[i].ToString(format));
						}
					}
				}	
				tmp.Append(tokEnd); 
				return tmp.ToString();
			}
			public virtual string ToString(byte[] a, int start, int count, string tokStart, string tokDel, string tokEnd, string format) 
			{
				StringBuilder tmp = new StringBuilder();
				tmp.Append(tokStart);
				if(a.Length > start)
				{
					int length = start + count;
					if (format == null)
					{
						tmp.Append(a[start]);
						for(int i = start; ++i < length;)
						{
							tmp.Append(tokDel);
							tmp.Append(a[i]);
						}
					}
					else
					{
						tmp.Append(a[start].ToString(format));
						for(int i = start; ++i < length;)
						{
							tmp.Append(tokDel);
							tmp.Append(a[i].ToString(format));
						}
					}
				}	
				tmp.Append(tokEnd); 
				return tmp.ToString();
			}
			/// <summary>
			/// Prefix formatter for bytes: it combines the maxCount cut with the same
			/// null-or-format choice as the slice version.
			/// </summary>
			public virtual string ToString(byte[] a, int maxCount, bool showDots, char tokStart, char tokDel, char tokEnd, string format) 
			{
				StringBuilder tmp = new StringBuilder();
				tmp.Append(tokStart);
				if(a.Length > 0)
				{
					int max = Math.Min(a.Length, maxCount);
					if (format == null)
					{
						tmp.Append(a[0]);
						for(int i = 0; ++i < max;)
						{
							tmp.Append(tokDel);
							tmp.Append(a[i]);
						}
					}
					else
					{
						tmp.Append(a[0].ToString(format));
						for(int i = 0; ++i < max;)
						{
							tmp.Append(tokDel);
							tmp.Append(a[i].ToString(format));
						}
					}
					// Reached after the prefix; it adds the continuation marker only for a
					// truncated array with showDots set.
					if(a.Length > max && showDots)
					{
						tmp.Append(CONTINUED);
						tmp.Append(a[max]);
					}
				}
				
				tmp.Append(tokEnd); 
				return tmp.ToString();
			}
			public virtual string ToString(byte[] a, int maxCount, bool showDots, string tokStart, string tokDel, string tokEnd, string format) 
			{
				StringBuilder tmp = new StringBuilder();
				tmp.Append(tokStart);
				if(a.Length > 0)
				{
					int max = Math.Min(a.Length, maxCount);
					if (format == null)
					{
						tmp.Append(a[0]);
						for(int i = 0; ++i < max;)
						{
							tmp.Append(tokDel);
							tmp.Append(a[i]);
						}
					}
					else
					{
						tmp.Append(a[0].ToString(format));
						for(int i = 0; ++i < max;)
						{
							tmp.Append(tokDel);
							tmp.Append(a[i].ToString(format));
						}
					}
					if(a.Length > max && showDots)
					{
						tmp.Append(CONTINUED);
						tmp.Append(a[max]);
					}
				}
				
				tmp.Append(tokEnd); 
				return tmp.ToString();
			}
			/// <summary>
			/// Float slice formatter. With a null format each float is appended as its default
			/// text, which follows the current culture.
			/// </summary>
			public virtual string ToString(float[] a, int start, int count, char tokStart, char tokDel, char tokEnd, string format) 
			{
				StringBuilder tmp = new StringBuilder();
				tmp.Append(tokStart);
				if(a.Length > start)
				{
					int length = start + count;
					if (format == null)
					{
						tmp.Append(a[start]);
						for(int i = start; ++i < length;)
						{
							tmp.Append(tokDel);
							tmp.Append(a[i]);
						}
					}
					else
					{
						tmp.Append(a[start].ToString(format));
						for(int i = start; ++i < length;)
						{
							tmp.Append(tokDel);
							tmp.Append(a[i].ToString(format));
						}
					}
				}	
				tmp.Append(tokEnd); 
				return tmp.ToString();
			}
			public virtual string ToString(float[] a, int start, int count, string tokStart, string tokDel, string tokEnd, string format) 
			{
				StringBuilder tmp = new StringBuilder();
				tmp.Append(tokStart);
				if(a.Length > start)
				{
					int length = start + count;
					if (format == null)
					{
						tmp.Append(a[start]);
						for(int i = start; ++i < length;)
						{
							tmp.Append(tokDel);
							tmp.Append(a[i]);
						}
					}
					else
					{
						tmp.Append(a[start].ToString(format));
						for(int i = start; ++i < length;)
						{
							tmp.Append(tokDel);
							tmp.Append(a[i].ToString(format));
						}
					}
				}	
				tmp.Append(tokEnd); 
				return tmp.ToString();
			}
			/// <summary>
			/// Float prefix formatter; max limits the loop exactly as in the byte version.
			/// </summary>
			public virtual string ToString(float[] a, int maxCount, bool showDots, char tokStart, char tokDel, char tokEnd, string format) 
			{
				StringBuilder tmp = new StringBuilder();
				tmp.Append(tokStart);
				if(a.Length > 0)
				{
					int max = Math.Min(a.Length, maxCount);
					if (format == null)
					{
						tmp.Append(a[0]);
						for(int i = 0; ++i < max;)
						{
							tmp.Append(tokDel);
							tmp.Append(a[i]);
						}
					}
					else
					{
						tmp.Append(a[0].ToString(format));
						for(int i = 0; ++i < max;)
						{
							tmp.Append(tokDel);
							tmp.Append(a[i].ToString(format));
						}
					}
					if(a.Length > max && showDots)
					{
						tmp.Append(CONTINUED);
						tmp.Append(a[max]);
					}
				}
				
				tmp.Append(tokEnd); 
				return tmp.ToString();
			}
			public virtual string ToString(float[] a, int maxCount, bool showDots, string tokStart, string tokDel, string tokEnd, string format) 
			{
				StringBuilder tmp = new StringBuilder();
				tmp.Append(tokStart);
				if(a.Length > 0)
				{
					int max = Math.Min(a.Length, maxCount);
					if (format == null)
					{
						tmp.Append(a[0]);
						for(int i = 0; ++i < max;)
						{
							tmp.Append(tokDel);
							tmp.Append(a[i]);
						}
					}
					else
					{
						tmp.Append(a[0].ToString(format));
						for(int i = 0; ++i < max;)
						{
							tmp.Append(tokDel);
							tmp.Append(a[i].ToString(format));
						}
					}
					if(a.Length > max && showDots)
					{
						tmp.Append(CONTINUED);
						tmp.Append(a[max]);
					}
				}
				
				tmp.Append(tokEnd); 
				return tmp.ToString();
			}
			/// <summary>
			/// Double slice formatter, with the same start/count walk and null-or-format choice as
			/// the float version.
			/// </summary>
			public virtual string ToString(double[] a, int start, int count, char tokStart, char tokDel, char tokEnd, string format) 
			{
				StringBuilder tmp = new StringBuilder();
				tmp.Append(tokStart);
				if(a.Length > start)
				{
					int length = start + count;
					if (format == null)
					{
						tmp.Append(a[start]);
						for(int i = start; ++i < length;)
						{
							tmp.Append(tokDel);
							tmp.Append(a[i]);
						}
					}
					else
					{
						tmp.Append(a[start].ToString(format));
						for(int i = start; ++i < length;)
						{
							tmp.Append(tokDel);
							tmp.Append(a[i].ToString(format));
						}
					}
				}	
				tmp.Append(tokEnd); 
				return tmp.ToString();
			}
			public virtual string ToString(double[] a, int start, int count, string tokStart, string tokDel, string tokEnd, string format) 
			{
				StringBuilder tmp = new StringBuilder();
				tmp.Append(tokStart);
				if(a.Length > start)
				{
					int length = start + count;
					if (format == null)
					{
						tmp.Append(a[start]);
						for(int i = start; ++i < length;)
						{
							tmp.Append(tokDel);
							tmp.Append(a[i]);
						}
					}
					else
					{
						tmp.Append(a[start].ToString(format));
						for(int i = start; ++i < length;)
						{
							tmp.Append(tokDel);
							tmp.Append(a[i].ToString(format));
						}
					}
				}	
				tmp.Append(tokEnd); 
				return tmp.ToString();
			}
			/// <summary>
			/// Double prefix formatter, with the same maxCount cut and showDots marker rule as the
			/// float version.
			/// </summary>
			public virtual string ToString(double[] a, int maxCount, bool showDots, char tokStart, char tokDel, char tokEnd, string format) 
			{
				StringBuilder tmp = new StringBuilder();
				tmp.Append(tokStart);
				if(a.Length > 0)
				{
					int max = Math.Min(a.Length, maxCount);
					if (format == null)
					{
						tmp.Append(a[0]);
						for(int i = 0; ++i < max;)
						{
							tmp.Append(tokDel);
							tmp.Append(a[i]);
						}
					}
					else
					{
						tmp.Append(a[0].ToString(format));
						for(int i = 0; ++i < max;)
						{
							tmp.Append(tokDel);
							tmp.Append(a[i].ToString(format));
						}
					}
					if(a.Length > max && showDots)
					{
						tmp.Append(CONTINUED);
						tmp.Append(a[max]);
					}
				}
				
				tmp.Append(tokEnd); 
				return tmp.ToString();
			}
			public virtual string ToString(double[] a, int maxCount, bool showDots, string tokStart, string tokDel, string tokEnd, string format) 
			{
				StringBuilder tmp = new StringBuilder();
				tmp.Append(tokStart);
				if(a.Length > 0)
				{
					int max = Math.Min(a.Length, maxCount);
					if (format == null)
					{
						tmp.Append(a[0]);
						for(int i = 0; ++i < max;)
						{
							tmp.Append(tokDel);
							tmp.Append(a[i]);
						}
					}
					else
					{
						tmp.Append(a[0].ToString(format));
						for(int i = 0; ++i < max;)
						{
							tmp.Append(tokDel);
							tmp.Append(a[i].ToString(format));
						}
					}
					if(a.Length > max && showDots)
					{
						tmp.Append(CONTINUED);
						tmp.Append(a[max]);
					}
				}
				
				tmp.Append(tokEnd); 
				return tmp.ToString();
			}
			#endregion

			#region Abs
			/// <summary>
			/// Works in place. short.MinValue needs its own case because its negation, 32768, does
			/// not fit in a short, and casting back would yield -32768 again. The method stores
			/// short.MaxValue, 32767, instead.
			/// </summary>
			public virtual void AbsI(short[] a)
			{
				for (int i = 0; i < a.Length; i++)
					if (a[i] < 0)
					{
						if (a[i] == short.MinValue) a[i] = short.MaxValue;
						else a[i] = (short)(-a[i]);
					}
			}
			/// <summary>
			/// Walks from the last element down. Each element is handled on its own, so the
			/// direction has no effect on the result.
			/// </summary>
			public virtual void AbsI(int[] a)
			{
				for (int i = a.Length - 1; i >= 0; i--)
					if (a[i] < 0)
						a[i] = -a[i];
			}
			/// <summary>
			/// Only values below zero are negated, so negative zero and NaN both fail the test and
			/// stay as they are.
			/// </summary>
			public virtual void AbsI(float[] a)
			{
				for (int i = 0; i < a.Length; i++)
					if (a[i] < 0.0F)
						a[i] = -a[i];
			}
			public virtual void AbsI(double[] a)
			{
				for (int i = 0; i < a.Length; i++)
					if (a[i] < 0.0D)
						a[i] = -a[i];
			}
			/// <summary>
			/// Copying version of AbsI with the same short.MinValue-to-short.MaxValue rule. Every
			/// element, negative or not, is written to the new array.
			/// </summary>
			public virtual short[] Abs(short[] a)
			{
				short[] copy = new short[a.Length];
				for (int i = 0; i < a.Length; i++)
					if (a[i] < 0)
					{
						if (a[i] == short.MinValue) copy[i] = short.MaxValue;
						else copy[i] = (short)(-a[i]);
					}
					else
						copy[i] = a[i];

				return copy;
			}
			public virtual int[] Abs(int[] a)
			{
				int[] copy = new int[a.Length];
				for (int i = 0; i < a.Length; i++)
					if (a[i] < 0)
						copy[i] = -a[i];
					else
						copy[i] = a[i];

				return copy;
			}
			/// <summary>
			/// Allocates a result of the same length and leaves a unchanged.
			/// </summary>
			public virtual float[] Abs(float[] a)
			{
				float[] copy = new float[a.Length];
				for (int i = 0; i < a.Length; i++)
					if (a[i] < 0.0F)
						copy[i] = -a[i];
					else
						copy[i] = a[i];

				return copy;
			}
			public virtual double[] Abs(double[] a)
			{
				double[] copy = new double[a.Length];
				for (int i = 0; i < a.Length; i++)
					if (a[i] < 0.0D)
						copy[i] = -a[i];
					else
						copy[i] = a[i];

				return copy;
			}
			/// <summary>
			/// Dispatches on the runtime array type to the typed overload. Any other element type,
			/// such as byte[] or long[], throws NotImplementedException naming the type.
			/// </summary>
			public virtual void InvertI(System.Array a)
			{
				if (a is short[]) InvertI((short[])a);
				else if (a is int[]) InvertI((int[])a);
				else if (a is float[]) InvertI((float[])a);
				else if (a is double[]) InvertI((double[])a);
				else throw new NotImplementedException("Type: \"" + a.GetType().Name + "\" is not supported!");
			}
			/// <summary>
			/// The negation is done in int arithmetic and cast back to short.
			/// </summary>
			public virtual void InvertI(short[] a)
			{
				for (int i = 0; i < a.Length; i++)
					a[i] = (short)(-a[i]);
			}
			public virtual void InvertI(int[] a)
			{
				for (int i = 0; i < a.Length; i++)
					a[i] = -a[i];
			}
			public virtual void InvertI(float[] a)
			{
				for (int i = 0; i < a.Length; i++)
					a[i] = -a[i];
			}
			public virtual void InvertI(double[] a)
			{
				for (int i = 0; i < a.Length; i++)
					a[i] = -a[i];
			}
			#endregion

			#region Add
			/// <summary>
			/// Each element is converted to Number&lt;T&gt; so that its + operator can add n. The
			/// result is a new array of the same length, and a is not written.
			/// </summary>
			public virtual T[] Add<T>(T[] a, T n)
			{
				int length = a.Length;
				T[] r = new T[length];
				for (int i = 0; i < length; i++)
				{
					r[i] = (Number<T>)a[i] + n;
				}
				return r;
			}
			/// <summary>
			/// Returns a new array with d added to each element; a keeps its values.
			/// </summary>
			public virtual double[] Add(double[] a, double d)
			{
				double[] dst = new double[a.Length];
				for (int i = 0; i < a.Length; i++)
					dst[i] = a[i] + d;
				return dst;
			}
			/// <summary>
			/// The result length is the shorter of the two inputs, so surplus elements of the
			/// longer array are dropped: lengths 5 and 3 give three sums.
			/// </summary>
			public virtual double[] Add(double[] a0, double[] a1)
			{
				int length = Math.Min(a0.Length, a1.Length);
				double[] dst  = new double[length];
				for (int i = 0; i < length; i++)
					dst[i] = a0[i] + a1[i];
				return dst;
			}
			/// <summary>
			/// The compound += converts back to sbyte implicitly, so in the default unchecked
			/// context a sum outside -128 to 127 wraps: 100 + 100 stores -56. Only the overlapping
			/// length is processed, and elements of srcdest beyond src keep their values.
			/// </summary>
			public virtual sbyte[] AddI(sbyte[] srcdest, sbyte[] src)
			{
				int len = Math.Min(srcdest.Length, src.Length);
				for (int i = 0; i < len; i++)
					srcdest[i] += src[i];
				return srcdest;
			}
			public virtual short[] AddI(short[] srcdest, short[] src)
			{
				int len = Math.Min(srcdest.Length, src.Length);
				for (int i = 0; i < len; i++)
					srcdest[i] += src[i];
				return srcdest;
			}
			/// <summary>
			/// Same overlap rule for ushort. The compound += wraps above 65535 in the default
			/// unchecked context.
			/// </summary>
			public virtual ushort[] AddI(ushort[] srcdest, ushort[] src)
			{
				int len = Math.Min(srcdest.Length, src.Length);
				for (int i = 0; i < len; i++)
					srcdest[i] += src[i];
				return srcdest;
			}
			/// <summary>
			/// The int source is added in int arithmetic, and the explicit cast keeps the low 16
			/// bits. So 65535 + 2 stores 1, and 5 + (-7) stores 65534.
			/// </summary>
			public virtual ushort[] AddI(ushort[] srcdest, int[] src)
			{
				int len = Math.Min(srcdest.Length, src.Length);
				for (int i = 0; i < len; i++)
					srcdest[i] = (ushort)(srcdest[i] + src[i]);
				return srcdest;
			}
			/// <summary>
			/// Adds the same scalar to every element in place.
			/// </summary>
			public virtual int[] AddI(int[] srcdest, int src)
			{
				for (int i = 0; i < srcdest.Length; i++)
					srcdest[i] += src;
				return srcdest;
			}

			public virtual int[] AddI(int[] srcdest, int[] src)
			{
				int len = Math.Min(srcdest.Length, src.Length);
				for (int i = 0; i < len; i++)
					srcdest[i] += src[i];
				return srcdest;
			}
			/// <summary>
			/// short and ushort sources widen to int without loss before being added.
			/// </summary>
			public virtual int[] AddI(int[] srcdest, short[] src)
			{
				int len = Math.Min(srcdest.Length, src.Length);
				for (int i = 0; i < len; i++)
					srcdest[i] += src[i];
				return srcdest;
			}
			public virtual int[] AddI(int[] srcdest, ushort[] src)
			{
				int len = Math.Min(srcdest.Length, src.Length);
				for (int i = 0; i < len; i++)
					srcdest[i] += src[i];
				return srcdest;
			}
			/// <summary>
			/// Adds d to every float element in place and returns the same array.
			/// </summary>
			public virtual float[] AddI(float[] srcdest, float d)
			{
				for (int i = 0; i < srcdest.Length; i++)
					srcdest[i] += d;
				return srcdest;
			}
			public virtual float[] AddI(float[] srcdest, float[] src)
			{
				int len = Math.Min(srcdest.Length, src.Length);
				for (int i = 0; i < len; i++)
					srcdest[i] += src[i];
				return srcdest;
			}
			public virtual double[] AddI(double[] srcdest, double d)
			{
				for (int i = 0; i < srcdest.Length; i++)
					srcdest[i] += d;
				return srcdest;
			}
			/// <summary>
			/// Element-wise in-place sum over the overlapping length.
			/// </summary>
			public virtual double[] AddI(double[] srcdest, double[] src)
			{
				int len = Math.Min(srcdest.Length, src.Length);
				for (int i = 0; i < len; i++)
					srcdest[i] += src[i];
				return srcdest;
			}
			/// <summary>
			/// Relies on the + operator that RangeF defines for a float operand. The compound
			/// assignment stores the combined value back into each slot.
			/// </summary>
			public virtual RangeF[] AddI(RangeF[] srcdest, float f)
			{
				for (int i = 0; i < srcdest.Length; i++)
					srcdest[i] += f;
				return srcdest;
			}
			/// <summary>
			/// Element i of src is combined with range i, over the overlapping length only.
			/// </summary>
			public virtual RangeF[] AddI(RangeF[] srcdest, float[] src)
			{
				int len = Math.Min(srcdest.Length, src.Length);
				for (int i = 0; i < len; i++)
					srcdest[i] += src[i];
				return srcdest;
			}
			#endregion

			#region Subtract
			/// <summary>
			/// The subtraction happens in int, and the cast keeps the low 16 bits, so results
			/// outside the short range wrap.
			/// </summary>
			public virtual short[] Subtract(short[] a, short d)
			{
				short[] dst = new short[a.Length];
				for (int i = 0; i < a.Length; i++)
					dst[i] = (short)(a[i] - d);
				return dst;
			}
			public virtual short[] Subtract(short d, short[] a)
			{
				short[] dst = new short[a.Length];
				for (int i = 0; i < a.Length; i++)
					dst[i] = (short)(d - a[i]);
				return dst;
			}
			/// <summary>
			/// Unlike Add, mismatched lengths are rejected with ArgumentException instead of being
			/// trimmed to the overlap.
			/// </summary>
			public virtual short[] Subtract(short[] a0, short[] a1)
			{
				if (a0.Length != a1.Length) throw new ArgumentException();
				short[] dst = new short[a0.Length];
				for (int i = 0; i < a0.Length; i++)
					dst[i] = (short)(a0[i] - a1[i]);
				return dst;
			}
			/// <summary>
			/// For ushort the difference wraps below zero: 3 - 5 is -2 in int and is stored as
			/// 65534.
			/// </summary>
			public virtual ushort[] Subtract(ushort[] a, ushort d)
			{
				ushort[] dst = new ushort[a.Length];
				for (int i = 0; i < a.Length; i++)
					dst[i] = (ushort)(a[i] - d);
				return dst;
			}
			/// <summary>
			/// Scalar-first form: each result is d minus the element, wrapped into the ushort range
			/// by the cast.
			/// </summary>
			public virtual ushort[] Subtract(ushort d, ushort[] a)
			{
				ushort[] dst = new ushort[a.Length];
				for (int i = 0; i < a.Length; i++)
					dst[i] = (ushort)(d - a[i]);
				return dst;
			}
			public virtual ushort[] Subtract(ushort[] a0, ushort[] a1)
			{
				if (a0.Length != a1.Length) throw new ArgumentException();
				ushort[] dst = new ushort[a0.Length];
				for (int i = 0; i < a0.Length; i++)
					dst[i] = (ushort)(a0[i] - a1[i]);
				return dst;
			}
			/// <summary>
			/// Int subtraction of a scalar into a new array.
			/// </summary>
			public virtual int[] Subtract(int[] a, int d)
			{
				int[] dst = new int[a.Length];
				for (int i = 0; i < a.Length; i++)
					dst[i] = a[i] - d;
				return dst;
			}
			public virtual int[] Subtract(int d, int[] a)
			{
				int[] dst = new int[a.Length];
				for (int i = 0; i < a.Length; i++)
					dst[i] = d - a[i];
				return dst;
			}
			/// <summary>
			/// Element-wise int difference; both arrays must be the same length.
			/// </summary>
			public virtual int[] Subtract(int[] a0, int[] a1)
			{
				if (a0.Length != a1.Length) throw new ArgumentException();
				int[] dst = new int[a0.Length];
				for (int i = 0; i < a0.Length; i++)
					dst[i] = a0[i] - a1[i];
				return dst;
			}
			public virtual float[] Subtract(float[] a, float d)
			{
				float[] dst = new float[a.Length];
				for (int i = 0; i < a.Length; i++)
					dst[i] = a[i] - d;
				return dst;
			}
			public virtual float[] Subtract(float d, float[] a)
			{
				float[] dst = new float[a.Length];
				for (int i = 0; i < a.Length; i++)
					dst[i] = d - a[i];
				return dst;
			}
			public virtual float[] Subtract(float[] a0, float[] a1)
			{
				if (a0.Length != a1.Length) throw new ArgumentException();
				float[] dst = new float[a0.Length];
				for (int i = 0; i < a0.Length; i++)
					dst[i] = a0[i] - a1[i];
				return dst;
			}
			public virtual double[] Subtract(double[] a, double d)
			{
				double[] dst = new double[a.Length];
				for (int i = 0; i < a.Length; i++)
					dst[i] = a[i] - d;
				return dst;
			}
			public virtual double[] Subtract(double d, double[] a)
			{
				double[] dst = new double[a.Length];
				for (int i = 0; i < a.Length; i++)
					dst[i] = d - a[i];
				return dst;
			}
			public virtual double[] Subtract(double[] a0, double[] a1)
			{
				if (a0.Length != a1.Length) throw new ArgumentException();
				double[] dst = new double[a0.Length];
				for (int i = 0; i < a0.Length; i++)
					dst[i] = a0[i] - a1[i];
				return dst;
			}
			//
			/// <summary>
			/// Subtracts a0 = a0 - a1
			/// Results are returned in a0.
			/// </summary>
			/// <param name="a0">Source and destination array.</param>
			/// <param name="a1">Array to subtract.</param>
			public virtual short[] SubtractI(short[] a0, short[] a1)
			{
				// The length check runs before any element changes, so on a mismatch a0 is left
				// untouched.
				if (a0.Length != a1.Length) throw new ArgumentException();
				for (int i = 0; i < a0.Length; i++)
					a0[i] -= a1[i];
				return a0;
			}
			public virtual ushort[] SubtractI(ushort[] a0, ushort[] a1)
			{
				if (a0.Length != a1.Length) throw new ArgumentException();
				for (int i = 0; i < a0.Length; i++)
					a0[i] -= a1[i];
				return a0;
			}
			/// <summary>
			/// The compound -= casts back to sbyte implicitly, wrapping in the default unchecked
			/// context: -100 - 100 stores 56.
			/// </summary>
			public virtual sbyte[] SubtractI(sbyte[] a0, sbyte[] a1)
			{
				if (a0.Length != a1.Length) throw new ArgumentException();
				for (int i = 0; i < a0.Length; i++)
					a0[i] -= a1[i];
				return a0;
			}
			/// <summary>
			/// The int operand is subtracted in int arithmetic, and the low 16 bits are stored.
			/// </summary>
			public virtual ushort[] SubtractI(ushort[] a0, int[] a1)
			{
				if (a0.Length != a1.Length) throw new ArgumentException();
				for (int i = 0; i < a0.Length; i++)
					a0[i] = (ushort)(a0[i] - a1[i]);
				return a0;
			}
			public virtual int[] SubtractI(int[] a0, int[] a1)
			{
				if (a0.Length != a1.Length) throw new ArgumentException();
				for (int i = 0; i < a0.Length; i++)
					a0[i] -= a1[i];
				return a0;
			}
			/// <summary>
			/// ushort elements widen to int before being subtracted.
			/// </summary>
			public virtual int[] SubtractI(int[] a0, ushort[] a1)
			{
				if (a0.Length != a1.Length) throw new ArgumentException();
				for (int i = 0; i < a0.Length; i++)
					a0[i] -= a1[i];
				return a0;
			}
			/// <summary>
			/// Accepts an a1 at least as long as a0. It subtracts the first a0.Length elements of
			/// a1 through the offset overload, with both arrays starting at index 0.
			/// </summary>
			public virtual float[] SubtractI(float[] a0, float[] a1)
			{
				if (a0.Length > a1.Length) throw new ArgumentException();
				return SubtractI(a0, 0, a1, 0, a0.Length);
			}
			/// <summary>
			/// Both arrays must hold the requested span: a0 needs index0 + length elements and a1
			/// needs index1 + length, otherwise ArgumentException is thrown before anything
			/// changes. Example: index0 2, index1 0 and length 3 update a0[2], a0[3] and a0[4] with
			/// a1[0], a1[1] and a1[2].
			/// </summary>
			public virtual float[] SubtractI(float[] a0, int index0, float[] a1, int index1, int length)
			{
				if (a0.Length < index0 + length) 
					throw new ArgumentException();
				if (a1.Length < index1 + length)
					throw new ArgumentException();
				// When both offsets match, a single index serves both arrays; otherwise two
				// indices advance together.
				if (index0 == index1) 
					for (int i = index0; i < index0 + length; i++)
						a0[i] -= a1[i];
				else
				{
					int end = index0 + length;
					for (int i = index0, j = index1; i < end; i++, j++)
						a0[i] -= a1[j];
				}
				return a0;
			}
			public virtual double[] SubtractI(double[] a0, double[] a1)
			{
				if (a0.Length != a1.Length) throw new ArgumentException();
				for (int i = 0; i < a0.Length; i++)
					a0[i] -= a1[i];
				return a0;
			}
			#endregion

			#region Magnitude
			/// <summary>
			/// Writes the modulus of each of the first count samples into dst. Both src and dst
			/// must hold count elements, or indexing throws.
			/// </summary>
			public virtual void Magnitude(ZF[] src, float[] dst, int count)
			{
				for (int i = 0; i < count; i++)
				{
					dst[i] = src[i].GetModulus();
				}
			}
			/// <summary>
			/// Uses the whole source length as the count and returns a freshly allocated array.
			/// </summary>
			public virtual float[] Magnitude(ZF[] src)
			{
				return Magnitude(src, src.Length);
			}
			public virtual float[] Magnitude(ZF[] src, int count)
			{
				float[] dst = new float[count];
				Magnitude(src, dst, count);
				return dst;
			}
			public virtual void Magnitude(ZD[] src, double[] dst, int count)
			{
				for (int i = 0; i < count; i++)
				{
					dst[i] = src[i].GetModulus();
				}
			}
			/// <summary>
			/// Walks the full array, storing each sample's modulus in a new double array.
			/// </summary>
			public virtual double[] Magnitude(ZD[] a)
			{
				double[] dst = new double[a.Length];
				for (int i = 0; i < a.Length; i++)
				{
					dst[i] = a[i].GetModulus();
				}
				return dst;
			}
			/// <summary>
			/// Generic form for any IComplex&lt;T&gt; element. The modulus type T is also the
			/// element type of the result array.
			/// </summary>
			public virtual T[] Magnitude<T>(IComplex<T>[] a)
			{
				T[] dst = new T[a.Length];
				for (int i = 0; i < a.Length; i++)
				{
					dst[i] = a[i].GetModulus();
				}
				return dst;
			}
			#endregion

			#region Multiply
			public virtual float[] Multiply(float[] a, float d)
			{
				float[] dst = new float[a.Length];
				for (int i = 0; i < a.Length; i++)
					dst[i] = a[i] * d;
				return dst;
			}
			/// <summary>
			/// Multiplying by a scalar is commutative, so the scalar-first form forwards to the
			/// array-first form.
			/// </summary>
			public virtual float[] Multiply(float d, float[] a)
			{
				return Multiply(a, d);
			}
			/// <summary>
			/// Element-wise product; the lengths must match.
			/// </summary>
			public virtual float[] Multiply(float[] a0, float[] a1)
			{
				if (a0.Length != a1.Length) throw new ArgumentException();
				float[] dst = new float[a0.Length];
				for (int i = 0; i < a0.Length; i++)
					dst[i] = a0[i] * a1[i];
				return dst;
			}
			public virtual double[] Multiply(double[] a, double d)
			{
				double[] dst = new double[a.Length];
				for (int i = 0; i < a.Length; i++)
					dst[i] = a[i] * d;
				return dst;
			}
			public virtual double[] Multiply(double d, double[] a)
			{
				return Multiply(a, d);
			}
			public virtual double[] Multiply(double[] a0, double[] a1)
			{
				if (a0.Length != a1.Length) throw new ArgumentException();
				double[] dst = new double[a0.Length];
				for (int i = 0; i < a0.Length; i++)
					dst[i] = a0[i] * a1[i];
				return dst;
			}
			//
			public virtual short[] MultiplyI(short[] a, short m)
			{
				// The null check runs before the loop, so a null argument gives
				// ArgumentNullException. The compound *= casts the int product back to short,
				// wrapping outside -32768 to 32767: 300 * 200 stores -5536.
				if (a == null) throw new ArgumentNullException();
				for (int i = 0; i < a.Length; i++)
					a[i] *= m;
				return a;
			}
			/// <summary>
			/// The product is computed in double, and the cast truncates toward zero: 3 * 0.5 = 1.5
			/// stores 1, and -3 * 0.5 = -1.5 stores -1.
			/// </summary>
			public virtual short[] MultiplyI(short[] a, double m)
			{
				if (a == null) throw new ArgumentNullException();
				for (int i = 0; i < a.Length; i++)
					a[i] = (short)(a[i] * m);
				return a;
			}
			public virtual int[] MultiplyI(int[] a, int m)
			{
				if (a == null) throw new ArgumentNullException();
				for (int i = 0; i < a.Length; i++)
					a[i] *= m;
				return a;
			}
			/// <summary>
			/// Same truncation toward zero for int elements scaled by a double.
			/// </summary>
			public virtual int[] MultiplyI(int[] a, double m)
			{
				if (a == null) throw new ArgumentNullException();
				for (int i = 0; i < a.Length; i++)
					a[i] = (int)(a[i] * m);
				return a;
			}
			public virtual float[] MultiplyI(float[] a, float m)
			{
				if (a == null) throw new ArgumentNullException();
				for (int i = 0; i < a.Length; i++)
					a[i] *= m;
				return a;
			}
			public virtual float[] MultiplyI(float[] a, double m)
			{
				if (a == null) throw new ArgumentNullException();
				for (int i = 0; i < a.Length; i++)
					a[i] = (float)(a[i] * m);
				return a;
			}
			public virtual double[] MultiplyI(double[] a, double m)
			{
				if (a == null) throw new ArgumentNullException();
				for (int i = 0; i < a.Length; i++)
					a[i] *= m;
				return a;
			}
			/// <summary>
			/// Relies on RangeF's * operator with a float operand, storing each scaled range back
			/// into its slot.
			/// </summary>
			public virtual RangeF[] MultiplyI(RangeF[] srcdest, float m)
			{
				if (srcdest == null) throw new ArgumentNullException();
				for (int i = 0; i < srcdest.Length; i++)
					srcdest[i] *= m;
				return srcdest;
			}
			#endregion

			#region Divide
			/// <summary>
			/// Floating-point division does not throw on a zero divisor. Under IEEE rules, x / 0
			/// gives positive or negative infinity, and 0 / 0 gives NaN.
			/// </summary>
			public virtual float[] Divide(float[] a, float d)
			{
				float[] dst = new float[a.Length];
				for (int i = 0; i < a.Length; i++)
					dst[i] = a[i] / d;
				return dst;
			}
			/// <summary>
			/// Scalar-first form: each result is d divided by the element, in a new array.
			/// </summary>
			public virtual float[] Divide(float d, float[] a)
			{
				float[] dst = new float[a.Length];
				for (int i = 0; i < a.Length; i++)
					dst[i] = d / a[i];
				return dst;
			}
			public virtual float[] Divide(float[] a0, float[] a1)
			{
				if (a0.Length != a1.Length) throw new ArgumentException();
				float[] dst = new float[a0.Length];
				for (int i = 0; i < a0.Length; i++)
					dst[i] = a0[i] / a1[i];
				return dst;
			}
			public virtual double[] Divide(double[] a, double d)
			{
				double[] dst = new double[a.Length];
				for (int i = 0; i < a.Length; i++)
					dst[i] = a[i] / d;
				return dst;
			}
			public virtual double[] Divide(double d, double[] a)
			{
				double[] dst = new double[a.Length];
				for (int i = 0; i < a.Length; i++)
					dst[i] = d / a[i];
				return dst;
			}
			public virtual double[] Divide(double[] a0, double[] a1)
			{
				if (a0.Length != a1.Length) throw new ArgumentException();
				double[] dst = new double[a0.Length];
				for (int i = 0; i < a0.Length; i++)
					dst[i] = a0[i] / a1[i];
				return dst;
			}
			//
			public virtual short[] DivideI(short[] a, short d)
			{
				// Integer division truncates toward zero, so -7 / 2 stores -3, and a zero divisor
				// throws DivideByZeroException.
				for (int i = 0; i < a.Length; i++)
					a[i] = (short)(a[i] / d);
				return a;
			}
			/// <summary>
			/// Here d is the dividend and each element is the divisor. The quotient overwrites the
			/// divisor, so the original array values are lost. A zero element throws
			/// DivideByZeroException partway through, leaving the earlier elements already
			/// replaced.
			/// </summary>
			public virtual short[] DivideI(short d, short[] a)
			{
				for (int i = 0; i < a.Length; i++)
					a[i] = (short)(d / a[i]);
				return a;
			}
			/// <summary>
			/// The length check runs before the loop. Each element is then divided by its partner,
			/// with integer truncation.
			/// </summary>
			public virtual short[] DivideI(short[] srcdest, short[] src)
			{
				if (srcdest.Length != src.Length) throw new ArgumentException();
				for (int i = 0; i < srcdest.Length; i++)
					srcdest[i] = (short)(srcdest[i] / src[i]);
				return srcdest;
			}
			public virtual ushort[] DivideI(ushort[] a, ushort d)
			{
				for (int i = 0; i < a.Length; i++)
					a[i] = (ushort)(a[i] / d);
				return a;
			}
			public virtual ushort[] DivideI(ushort d, ushort[] a)
			{
				for (int i = 0; i < a.Length; i++)
					a[i] = (ushort)(d / a[i]);
				return a;
			}
			public virtual ushort[] DivideI(ushort[] srcdest, ushort[] src)
			{
				if (srcdest.Length != src.Length) throw new ArgumentException();
				for (int i = 0; i < srcdest.Length; i++)
					srcdest[i] = (ushort)(srcdest[i] / src[i]);
				return srcdest;
			}
			public virtual int[] DivideI(int[] a, int d)
			{
				for (int i = 0; i < a.Length; i++)
					a[i] = a[i] / d;
				return a;
			}
			public virtual int[] DivideI(int d, int[] a)
			{
				for (int i = 0; i < a.Length; i++)
					a[i] = d / a[i];
				return a;
			}
			public virtual int[] DivideI(int[] srcdest, int[] src)
			{
				if (srcdest.Length != src.Length) throw new ArgumentException();
				for (int i = 0; i < srcdest.Length; i++)
					srcdest[i] = srcdest[i] / src[i];
				return srcdest;
			}
			/// <summary>
			/// short and ushort divisors widen to int, and the quotient stays an int.
			/// </summary>
			public virtual int[] DivideI(int[] srcdest, short[] src)
			{
				if (srcdest.Length != src.Length) throw new ArgumentException();
				for (int i = 0; i < srcdest.Length; i++)
					srcdest[i] = srcdest[i] / src[i];
				return srcdest;
			}
			public virtual int[] DivideI(int[] srcdest, ushort[] src)
			{
				if (srcdest.Length != src.Length) throw new ArgumentException();
				for (int i = 0; i < srcdest.Length; i++)
					srcdest[i] = srcdest[i] / src[i];
				return srcdest;
			}
			/// <summary>
			/// In-place float division by a scalar, following the IEEE rules for a zero divisor.
			/// </summary>
			public virtual float[] DivideI(float[] a, float d)
			{
				for (int i = 0; i < a.Length; i++)
					a[i] = a[i] / d;
				return a;
			}
			/// <summary>
			/// Stores d divided by each element back into that element.
			/// </summary>
			public virtual float[] DivideI(float d, float[] a)
			{
				for (int i = 0; i < a.Length; i++)
					a[i] = d / a[i];
				return a;
			}
			public virtual float[] DivideI(float[] srcdest, float[] src)
			{
				if (srcdest.Length != src.Length) throw new ArgumentException();
				for (int i = 0; i < srcdest.Length; i++)
					srcdest[i] = srcdest[i] / src[i];
				return srcdest;
			}
			public virtual double[] DivideI(double[] a, double d)
			{
				for (int i = 0; i < a.Length; i++)
					a[i] = a[i] / d;
				return a;
			}
			public virtual double[] DivideI(double d, double[] a)
			{
				for (int i = 0; i < a.Length; i++)
					a[i] = d / a[i];
				return a;
			}
			public virtual double[] DivideI(double[] srcdest, double[] src)
			{
				if (srcdest.Length != src.Length) throw new ArgumentException();
				for (int i = 0; i < srcdest.Length; i++)
					srcdest[i] = srcdest[i] / src[i];
				return srcdest;
			}
			#endregion

			#region Diff
			/// <summary>
			/// Differences over the whole array use the span 0 to Length - 1. An empty array makes
			/// x1 equal to -1, which is below x0 and throws ArgumentOutOfRangeException; a single
			/// element gives an empty result.
			/// </summary>
			public virtual short[] Diff(short[] a)
			{
				return Diff(a, 0, a.Length - 1);
			}
			/// <summary>
			/// x0 and x1 are inclusive element indices, so the result has x1 - x0 entries, with
			/// dst[k] = a[x0 + k + 1] - a[x0 + k]. For a = {1, 4, 9, 16}, x0 0 and x1 3 give {3, 5,
			/// 7}. The difference is taken in int and cast back, so it wraps outside the short
			/// range.
			/// </summary>
			public virtual short[] Diff(short[] a, int x0, int x1)
			{
				if (x1 < x0 || x1 >= a.Length || x0 < 0)
					throw new ArgumentOutOfRangeException();
				short[] dst = new short[x1 - x0];
				for (int i = x0; i < x1; i++)
					dst[i - x0] = (short)(a[i + 1] - a[i]);
				return dst;
			}
			public virtual int[] Diff(int[] a)
			{
				return Diff(a, 0, a.Length - 1);
			}
			public virtual int[] Diff(int[] a, int x0, int x1)
			{
				if (x1 < x0 || x1 >= a.Length || x0 < 0)
					throw new ArgumentOutOfRangeException();
				int[] dst = new int[x1 - x0];
				for (int i = x0; i < x1; i++)
					dst[i - x0] = a[i + 1] - a[i];
				return dst;
			}
			public virtual float[] Diff(float[] a)
			{
				return Diff(a, 0, a.Length - 1);
			}
			public virtual float[] Diff(float[] a, int x0, int x1)
			{
				if (x1 < x0 || x1 >= a.Length || x0 < 0)
					throw new ArgumentOutOfRangeException();
				float[] dst = new float[x1 - x0];
				for (int i = x0; i < x1; i++)
					dst[i - x0] = (float)(a[i + 1] - a[i]);
				return dst;
			}
			public virtual double[] Diff(double[] a)
			{
				return Diff(a, 0, a.Length - 1);
			}
			public virtual double[] Diff(double[] a, int x0, int x1)
			{
				if (x1 < x0 || x1 >= a.Length || x0 < 0)
					throw new ArgumentOutOfRangeException();
				double[] dst = new double[x1 - x0];
				for (int i = x0; i < x1; i++)
					dst[i - x0] = a[i + 1] - a[i];
				return dst;
			}
			/// <summary>
			/// Works forward so that a[i + 1] still holds its original value when a[i] is replaced.
			/// The final slot has no successor and receives a copy of the last difference: {1, 4,
			/// 9, 16} becomes {3, 5, 7, 7}.
			/// </summary>
			public virtual short[] DiffI(short[] a)
			{
				int end = a.Length - 1;
				for (int i = 0; i < end; i++)
					a[i] = (short)(a[i + 1] - a[i]);
				a[end] = a[end - 1];
				return a;
			}
			public virtual int[] DiffI(int[] a)
			{
				int end = a.Length - 1;
				for (int i = 0; i < end; i++)
					a[i] = a[i + 1] - a[i];
				a[end] = a[end - 1];
				return a;
			}
			public virtual float[] DiffI(float[] a)
			{
				int end = a.Length - 1;
				for (int i = 0; i < end; i++)
					a[i] = (float)(a[i + 1] - a[i]);
				a[end] = a[end - 1];
				return a;
			}
			public virtual double[] DiffI(double[] a)
			{
				int end = a.Length - 1;
				for (int i = 0; i < end; i++)
					a[i] = a[i + 1] - a[i];
				a[end] = a[end - 1];
				return a;
			}
			#endregion

			#region Extend / Truncate
			/// <summary>
			/// Builds a longer array and copies the old contents so they start at index numSamples,
			/// leaving the first numSamples slots for padding. A negative count throws, and zero
			/// returns without replacing the array. Example: {7, 8} extended by 2 with value 5
			/// becomes {5, 5, 7, 8}.
			/// </summary>
			public virtual void ExtendLeft(ref short[] a, int numSamples, short value)
			{
				if (numSamples < 0)
					throw new ArgumentOutOfRangeException();
				if (numSamples == 0) return;
				short[] dst = new short[a.Length + numSamples];
				a.CopyTo(dst, numSamples);
				a = dst;
				// New array slots already hold zero, so the fill loop is needed only for a nonzero
				// padding value.
				if(value != 0)
					for (int i = 0; i < numSamples; i++)
						a[i] = value;
			}
			public virtual void ExtendLeft(ref int[] a, int numSamples, int value)
			{
				if (numSamples < 0)
					throw new ArgumentOutOfRangeException();
				if (numSamples == 0) return;
				int[] dst = new int[a.Length + numSamples];
				a.CopyTo(dst, numSamples);
				a = dst;
				if(value != 0)
					for (int i = 0; i < numSamples; i++)
						a[i] = value;
			}
			public virtual void ExtendLeft(ref float[] a, int numSamples, float value)
			{
				if (numSamples < 0)
					throw new ArgumentOutOfRangeException();
				if (numSamples == 0) return;
				float[] dst = new float[a.Length + numSamples];
				a.CopyTo(dst, numSamples);
				a = dst;
				if(value != 0)
					for (int i = 0; i < numSamples; i++)
						a[i] = value;
			}
			public virtual void ExtendLeft(ref double[] a, int numSamples, double value)
			{
				if (numSamples < 0)
					throw new ArgumentOutOfRangeException();
				if (numSamples == 0) return;
				double[] dst = new double[a.Length + numSamples];
				a.CopyTo(dst, numSamples);
				a = dst;
				if (value != 0.0D)
					for (int i = 0; i < numSamples; i++)
						a[i] = value;
			}
			/// <summary>
			/// RangeS has no zero test here, so the padding slots are always assigned.
			/// </summary>
			public virtual void ExtendLeft(ref RangeS[] a, int numSamples, RangeS value)
			{
				if (numSamples < 0)
					throw new ArgumentOutOfRangeException();
				if (numSamples == 0) return;
				RangeS[] dst = new RangeS[a.Length + numSamples];
				a.CopyTo(dst, numSamples);
				a = dst;
				for (int i = 0; i < numSamples; i++)
					a[i] = value;
			}
			/// <summary>
			/// Array.Resize replaces a with a longer copy, and indx remembers the old length, which
			/// is the first new slot. The fill covers indx through the new last index and is
			/// skipped for zero, because new slots already hold zero. Example: {1, 2} extended by 3
			/// with value 9 becomes {1, 2, 9, 9, 9}.
			/// </summary>
			public virtual void ExtendRight(ref short[] a, int numSamples, short value)
			{
				if (numSamples < 0)
					throw new ArgumentOutOfRangeException();
				if (numSamples == 0) return;
				int indx = a.Length;
				Array.Resize<short>(ref a, indx + numSamples);
				if (value != 0)
					SetValue(a, indx, a.Length - 1, value);
			}
			public virtual void ExtendRight(ref int[] a, int numSamples, int value)
			{
				if (numSamples < 0)
					throw new ArgumentOutOfRangeException();
				if (numSamples == 0) return;
				int indx = a.Length;
				Array.Resize<int>(ref a, indx + numSamples);
				if (value != 0)
					SetValue(a, indx, a.Length - 1, value);
			}
			public virtual void ExtendRight(ref float[] a, int numSamples, float value)
			{
				if (numSamples < 0)
					throw new ArgumentOutOfRangeException();
				if (numSamples == 0) return;
				int indx = a.Length;
				Array.Resize<float>(ref a, indx + numSamples);
				if (value != 0.0F)
					SetValue(a, indx, a.Length - 1, value);
			}
			public virtual void ExtendRight(ref double[] a, int numSamples, double value)
			{
				if (numSamples < 0)
					throw new ArgumentOutOfRangeException();
				if (numSamples == 0) return;
				int indx = a.Length;
				Array.Resize<double>(ref a, indx + numSamples);
				if (value != 0.0D)
					SetValue(a, indx, a.Length - 1, value);
			}
			/// <summary>
			/// For arbitrary T there is no zero shortcut. The fill goes through the generic
			/// SetValue, which writes the inclusive span without range checks.
			/// </summary>
			public virtual void ExtendRight<T>(ref T[] a, int numSamples, T value)
			{
				if (numSamples < 0)
					throw new ArgumentOutOfRangeException();
				if (numSamples == 0) return;
				int indx = a.Length;
				Array.Resize<T>(ref a, indx + numSamples);
				this.SetValue(a, indx, a.Length - 1, value);
			}
			/////////////////////////////////////////
			public virtual void TruncateLeft<T>(ref T[] a, int numSamples)
			{
				// numSamples must leave at least one element: values from 0 up to Length - 1 are
				// accepted, so removing every element throws ArgumentOutOfRangeException. The kept
				// tail, starting at numSamples, is copied into a new array, so {1, 2, 3, 4} with 1
				// becomes {2, 3, 4}.
				if (numSamples < 0 || numSamples >= a.Length)
					throw new ArgumentOutOfRangeException();
				if (numSamples == 0) return;
				int newLength = a.Length - numSamples;
				T[] dst = new T[newLength];
				Array.Copy(a, numSamples, dst, 0, dst.Length);
				a = dst;
			}
			/// <summary>
			/// Same bounds as TruncateLeft. Array.Resize keeps the first Length - numSamples
			/// elements, so {1, 2, 3, 4} with 1 becomes {1, 2, 3}.
			/// </summary>
			public virtual void TruncateRight<T>(ref T[] a, int numSamples)
			{
				if (numSamples < 0 || numSamples >= a.Length)
					throw new ArgumentOutOfRangeException();
				if (numSamples == 0) return;
				Array.Resize<T>(ref a, a.Length - numSamples);
			}
			#endregion

			#region SetValue
			/// <summary>
			/// Writes value into every slot, for any element type.
			/// </summary>
			public virtual void SetValue<T>(T[] a, T value)
			{
				for(int i = 0; i < a.Length; i++)
					a[i] = value;
			}
			/// <summary>
			/// end is inclusive, so start 2 and end 4 write three slots. Nothing is validated here:
			/// an index outside the array surfaces as IndexOutOfRangeException, possibly after some
			/// slots were already written.
			/// </summary>
			public virtual void SetValue<T>(T[] a, int start, int end, T value)
			{
				for(int i = start; i <= end; i++)
					a[i] = value;
			}
			//
			public virtual void SetValue(System.Array a, double value)
			{
				// Dispatches on the runtime array type. The double value is cast to the element
				// type, which truncates toward zero for short and int, so 2.9 becomes 2. Other
				// array types throw NotImplementedException.
				if (a is short[]) SetValue((short[])a, (short)value);
				else if (a is int[]) SetValue((int[])a, (int)value);
				else if (a is float[]) SetValue((float[])a, (float)value);
				else if (a is double[]) SetValue((double[])a, value);
				else throw new NotImplementedException("Type: \"" + a.GetType().Name + "\" is not supported!");
			}
			public virtual void SetValue(System.Array a, int start, int end, double value)
			{
				// Same dispatch and truncation as above, applied to the inclusive span start to
				// end through the checked typed overloads.
				if (a is short[]) SetValue((short[])a, start, end, (short)value);
				else if (a is int[]) SetValue((int[])a, start, end, (int)value);
				else if (a is float[]) SetValue((float[])a, start, end, (float)value);
				else if (a is double[]) SetValue((double[])a, start, end, value);
				else throw new NotImplementedException("Type: \"" + a.GetType().Name + "\" is not supported!");
			}
			//
			public virtual void SetValue(short[] a, short value)
			{
				for(int i = 0; i < a.Length; i++)
					a[i] = value;
			}
			public virtual void SetValue(short[] a, int start, int end, short value)
			{
				// The span is validated before anything is written: start must not exceed end, and
				// both must lie in the index range 0 to Length - 1 as judged by RangeI.Excludes.
				if(start > end)
					throw new ArgumentException();
				RangeI range = new RangeI(0, a.Length-1);
				if(range.Excludes(start))
					throw new ArgumentOutOfRangeException();
				if(range.Excludes(end))
					throw new ArgumentOutOfRangeException();
				for(int i = start; i <= end; i++)
					a[i] = value;
			}
			public virtual void SetValue(int[] a, int value)
			{
				for(int i = 0; i < a.Length; i++)
					a[i] = value;
			}
			public virtual void SetValue(int[] a, int start, int end, int value)
			{
				if(start > end)
					throw new ArgumentException();
				RangeI range = new RangeI(0, a.Length-1);
				if(range.Excludes(start))
					throw new ArgumentOutOfRangeException();
				if(range.Excludes(end))
					throw new ArgumentOutOfRangeException();
				for(int i = start; i <= end; i++)
					a[i] = value;
			}
			public virtual void SetValue(float[] a, float value)
			{
				// Fills through the checked span overload. For an empty array, end is -1, which is
				// below start 0, so ArgumentException is thrown.
				SetValue(a, 0, a.Length - 1, value);
			}
			public virtual void SetValue(float[] a, int start, int end, float value)
			{
				if(start > end)
					throw new ArgumentException();
				RangeI range = new RangeI(0, a.Length-1);
				if(range.Excludes(start))
					throw new ArgumentOutOfRangeException();
				if(range.Excludes(end))
					throw new ArgumentOutOfRangeException();
				for(int i = start; i <= end; i++)
					a[i] = value;
			}
			public virtual void SetValue(double[] a, double value)
			{
				SetValue(a, 0, a.Length - 1, value);
			}
			public virtual void SetValue(double[] a, int start, int end, double value)
			{
				if(start > end)
					throw new ArgumentException();
				RangeI range = new RangeI(0, a.Length-1);
				if(range.Excludes(start))
					throw new ArgumentOutOfRangeException();
				if(range.Excludes(end))
					throw new ArgumentOutOfRangeException();
				for(int i = start; i <= end; i++)
					a[i] = value;
			}
			#endregion

			#region Find
			/// <summary>
			/// Linear search using exact equality, returning the first matching index. When nothing
			/// matches, it throws ArgumentException carrying the value instead of returning a
			/// sentinel, so callers that expect misses must catch it.
			/// </summary>
			public virtual int Find(short[] a, short value)
			{
				for (int i = 0; i < a.Length; i++)
					if (a[i] == value) return i;
				throw new ArgumentException("Value: \"" + value.ToString() + "\" not found!");
			}
			public virtual int Find(int[] a, int value)
			{
				for (int i = 0; i < a.Length; i++)
					if (a[i] == value) return i;
				throw new ArgumentException("Value: \"" + value.ToString() + "\" not found!");
			}
			/// <summary>
			/// Uses exact float equality: values that differ only by rounding do not match. NaN
			/// never equals anything, so searching for NaN always throws. FindAprox is the tolerant
			/// alternative.
			/// </summary>
			public virtual int Find(float[] a, float value)
			{
				for (int i = 0; i < a.Length; i++)
					if (a[i] == value) return i;
				throw new ArgumentException("Value: \"" + value.ToString() + "\" not found!");
			}
			public virtual int Find(double[] a, double value)
			{
				for (int i = 0; i < a.Length; i++)
					if (a[i] == value) return i;
				throw new ArgumentException("Value: \"" + value.ToString() + "\" not found!");
			}
			/// <summary>
			/// Returns the first index whose distance from value is strictly less than margin, or
			/// -1. For {1.0, 2.05, 3.0} with value 2 and margin 0.1, index 1 is returned; a margin
			/// of 0 matches nothing.
			/// </summary>
			public virtual int FindAprox(float[] a, float value, float margin)
			{
				for (int i = 0; i < a.Length; i++)
					if (Math.Abs(a[i] - value) < margin) return i;

				return -1;
			}
			/// <summary>
			/// Same test on a List, read by index.
			/// </summary>
			public virtual int FindAprox(List<float> a, float value, float margin)
			{
				for (int i = 0; i < a.Count; i++)
					if (Math.Abs(a[i] - value) < margin) return i;

				return -1;
			}
			public virtual int FindAprox(double[] a, double value, double margin)
			{
				for (int i = 0; i < a.Length; i++)
					if (Math.Abs(a[i] - value) < margin) return i;

				return -1;
			}
			public virtual int FindAprox(List<double> a, double value, double margin)
			{
				for (int i = 0; i < a.Count; i++)
					if (Math.Abs(a[i] - value) < margin) return i;

				return -1;
			}
			#endregion

			#region Average
			/// <summary>
			/// An empty array makes the span 0 to -1, which the ranged overload rejects with
			/// ArgumentOutOfRangeException.
			/// </summary>
			public virtual sbyte Average(sbyte[] a)
			{
				if (a == null) throw new ArgumentNullException();
				return Average(a, 0, a.Length - 1);
			}
			/// <summary>
			/// x0 and x1 are inclusive. The float mean from the helper is cast to sbyte, truncating
			/// toward zero, so a mean of -2.7 becomes -2.
			/// </summary>
			public virtual sbyte Average(sbyte[] a, int x0, int x1)
			{
				if (a == null) throw new ArgumentNullException("Array a is null.");
				if (x0 > x1) throw new ArgumentOutOfRangeException("Start index larger that end index.");
				return (sbyte)average(a, x0, x1);
			}
			/// <summary>
			/// Spans of up to 17 elements are summed directly in int. Longer spans are split at
			/// mid, and the two half-means are recombined with each weighted by its element count,
			/// which yields the same mean from short sums. Example: x0 0 and x1 19 give mid 9, two
			/// halves of 10, and (m1 * 10 + m2 * 10) / 20.
			/// </summary>
			protected virtual float average(sbyte[] a, int x0, int x1)
			{
				int count = x1 - x0 + 1;
				if (count == 1) return a[x0];
				if (count == 2) return (((float)a[x0]) + (float)a[x1]) / 2.0F;
				int sum;
				if (count <= 17) // Max Sum:: sum = 1 + 2 + ... + 17(sbyte) + 17(short) < 2^31
				{
					sum = 0;
					for (int i = x0; i <= x1; i++) sum += a[i];
					if (sum == 0) return 0.0F;
					return (float)sum / (float)count;
				}
				else
				{ // Recursive average follows the axiom that the mean of two means order is the same.
					int mid = (x1 + x0) / 2;
					return (average(a, x0, mid) * (mid - x0 + 1) + average(a, mid + 1, x1) * (x1 - (mid + 1) + 1)) / (x1 - x0 + 1);
				}
			}
			//
			public virtual byte Average(byte[] a)
			{
				if (a == null) throw new ArgumentNullException();
				return Average(a, 0, a.Length - 1);
			}
			public virtual byte Average(byte[] a, int x0, int x1)
			{
				if (a == null) throw new ArgumentNullException("Array a is null.");
				if (x0 > x1) throw new ArgumentOutOfRangeException("Start index larger that end index.");
				return (byte)average(a, x0, x1);
			}
			/// <summary>
			/// Byte version of the same split-and-weight mean; bytes are summed as non-negative
			/// ints.
			/// </summary>
			protected virtual float average(byte[] a, int x0, int x1)
			{
				int count = x1 - x0 + 1;
				if (count == 1) return a[x0];
				if (count == 2) return (((float)a[x0]) + (float)a[x1]) / 2.0F;
				int sum;
				if (count <= 17) // Max Sum:: sum = 1 + 2 + ... + 17(sbyte) + 17(short) < 2^31
				{
					sum = 0;
					for (int i = x0; i <= x1; i++) sum += a[i];
					if (sum == 0) return 0.0F;
					return (float)sum / (float)count;
				}
				else
				{ // Recursive average follows the axiom that the mean of two means order is the same.
					int mid = (x1 + x0) / 2;
					return (average(a, x0, mid) * (mid - x0 + 1) + average(a, mid + 1, x1) * (x1 - (mid + 1) + 1)) / (x1 - x0 + 1);
				}
			}
			//
			public virtual short Average(short[] a)
			{
				if (a == null) throw new ArgumentNullException();
				return Average(a, 0, a.Length - 1);
			}
			public virtual short Average(short[] a, int x0, int x1)
			{
				if (a == null) throw new ArgumentNullException("Array a is null.");
				if (x0 > x1) throw new ArgumentOutOfRangeException("Start index larger that end index.");
				return (short)average(a, x0, x1);
			}
			/// <summary>
			/// Sums into a long for spans shorter than 18 elements; longer spans recurse as in the
			/// sbyte helper.
			/// </summary>
			protected virtual float average(short[] a, int x0, int x1)
			{
				int count = x1 - x0 + 1;
				if (count == 1) return a[x0];
				if (count == 2) return (((float)a[x0]) + (float)a[x1]) / 2.0F;
				long sum;
				if (count < 18) // Max Sum:: sum = 1 + 2 + ... + 17(sbyte) + 17(short) = 307 < 2^31 
				{
					sum = 0;
					for (int i = x0; i <= x1; i++) sum += a[i];
					if (sum == 0L) return 0.0F;
					return (float)sum / (float)count;
				}
				else
				{ // Recursive average follows the axiom that the mean of two means order is the same.
					int mid = (x1 + x0) / 2;
					return (average(a, x0, mid) * (mid - x0 + 1) + average(a, mid + 1, x1) * (x1 - (mid + 1) + 1)) / (x1 - x0 + 1);
				}
			}
			/// <summary>
			/// Double-precision counterpart of the short helper, recursing into itself for long
			/// spans. It performs no null or order checks of its own, so callers must pass a valid
			/// inclusive span.
			/// </summary>
			public virtual double AverageAsDouble(short[] a, int x0, int x1)
			{
				int count = x1 - x0 + 1;
				if (count == 1) return a[x0];
				if (count == 2) return (((double)a[x0]) + (double)a[x1]) / 2.0D;
				if (count < 18)
				{ // Max Sum: 1 + 2 + ... + 17(sbyte) + 17(short) = 307 < 2^31
					long sum = 0;
					for (int i = x0; i <= x1; i++) sum += a[i];
					if (sum == 0L) return 0.0D;
					return (double)sum / (double)count;
				}
				else
				{ // Recursive average follows the axiom that the mean of two means order is the same.
					int mid = (x1 + x0) / 2;
					return (AverageAsDouble(a, x0, mid) * (mid - x0 + 1) + AverageAsDouble(a, mid + 1, x1) * (x1 - (mid + 1) + 1)) / (x1 - x0 + 1);
				}
			}
			//
			public virtual ushort Average(ushort[] a)
			{
				if (a == null) throw new ArgumentNullException();
				return Average(a, 0, a.Length - 1);
			}
			public virtual ushort Average(ushort[] a, int x0, int x1)
			{
				if (a == null) throw new ArgumentNullException("Array a is null.");
				if (x0 > x1) throw new ArgumentOutOfRangeException("Start index larger that end index.");
				return (ushort)average(a, x0, x1);
			}
			/// <summary>
			/// ushort version of the same scheme, with a long sum for spans shorter than 18
			/// elements.
			/// </summary>
			protected virtual float average(ushort[] a, int x0, int x1)
			{
				int count = x1 - x0 + 1;
				if (count == 1) return a[x0];
				if (count == 2) return (((float)a[x0]) + (float)a[x1]) / 2.0F;
				long sum;
				if (count < 18) // Max Sum:: sum = 1 + 2 + ... + 17(sbyte) + 17(short) = 307 < 2^31
				{
					sum = 0;
					for (int i = x0; i <= x1; i++) sum += a[i];
					if (sum == 0L) return 0.0F;
					return (float)sum / (float)count;
				}
				else
				{ // Recursive average follows the axiom that the mean of two means order is the same.
					int mid = (x1 + x0) / 2;
					return (average(a, x0, mid) * (mid - x0 + 1) + average(a, mid + 1, x1) * (x1 - (mid + 1) + 1)) / (x1 - x0 + 1);
				}
			}
			//
			public virtual int Average(int[] a)
			{
				if (a == null) throw new ArgumentNullException();
				return Average(a, 0, a.Length - 1);
			}
			public virtual int Average(int[] a, int x0, int x1)
			{
				if (a == null) throw new ArgumentNullException("Array a is null.");
				if (x0 > x1) throw new ArgumentOutOfRangeException("Start index larger that end index.");
				return (int)average(a, x0, x1);
			}
			/// <summary>
			/// Int samples are summed into a long for short spans, and the half-means of longer
			/// spans are combined as float values.
			/// </summary>
			protected virtual float average(int[] a, int x0, int x1)
			{
				int count = x1 - x0 + 1;
				if (count == 1) return a[x0];
				if (count == 2) return (((float)a[x0]) + (float)a[x1]) / 2.0F;
				long sum;
				if (count < 18) // Max Sum:: sum = 1 + 2 + ... + 17(sbyte) + 17(short) = 307 < 2^31
				{
					sum = 0;
					for (int i = x0; i <= x1; i++) sum += a[i];
					if (sum == 0L) return 0.0F;
					return (float)sum / (float)count;
				}
				else
				{ // Recursive average follows the axiom that the mean of two
					int mid = (x1 + x0) / 2;
					return (average(a, x0, mid) * (mid - x0 + 1) + average(a, mid + 1, x1) * (x1 - (mid + 1) + 1)) / (x1 - x0 + 1);
				}
			}
			/// <summary>
			/// Used by Average(long[]) and Rms(long[]). A one-element span returns that element
			/// without summing.
			/// </summary>
			protected virtual double average(long[] a, int x0, int x1)
			{
				int count = x1 - x0 + 1;
				if (count == 1) return a[x0];
				// The sum is taken in double, which holds the sum of long samples without overflow.
				double sum = 0.0D;
				for (int i = x0; i <= x1; i++) sum += a[i];
				return sum / count;
			}
			//
			public virtual long Average(long[] a)
			{
				if (a == null) throw new ArgumentNullException();
				return Average(a, 0, a.Length - 1);
			}
			/// <summary>
			/// The double mean is cast to long, truncating toward zero.
			/// </summary>
			public virtual long Average(long[] a, int x0, int x1)
			{
				if (a == null) throw new ArgumentNullException("Array a is null.");
				if (x0 > x1) throw new ArgumentOutOfRangeException("Start index larger that end index.");
				return (long)average(a, x0, x1);
			}
			//
			public virtual float Average(float[] a)
			{
				if (a == null) throw new ArgumentNullException("Argument: Array a null or empty.");
				return Average(a, 0, a.Length - 1);
			}
			public virtual float Average(float[] a, int x0, int x1)
			{
				if (a == null) throw new ArgumentNullException("Array a is null.");
				if (x0 > x1) throw new ArgumentOutOfRangeException("Start index larger that end index.");
				return average(a, x0, x1);
			}
			/// <summary>
			/// Float samples are summed in double for spans shorter than 18, and the mean is
			/// narrowed back to float.
			/// </summary>
			protected virtual float average(float[] a, int x0, int x1)
			{
				int count = x1 - x0 + 1;
				if (count == 1) return a[x0];
				if (count == 2) return (a[x0] + a[x1]) / 2.0F;
				double sum;
				if (count < 18) // Max Sum:: sum = 1 + 2 + ... + 17(sbyte) + 17(short) = 307 < 2^31
				{
					sum = 0.0D;
					for (int i = x0; i <= x1; i++) sum += a[i];
					if (sum == 0.0D) return 0.0F;
					return (float)(sum / count);
				}
				else
				{ // Recursive average follows the axiom that the mean of two means order is the same.
					int mid = (x1 + x0) / 2;
					return (average(a, x0, mid) * (mid - x0 + 1) + average(a, mid + 1, x1) * (x1 - (mid + 1) + 1)) / (x1 - x0 + 1);
				}
			}
			//
			public virtual double Average(double[] a)
			{
				if (a == null) throw new ArgumentNullException();
				return Average(a, 0, a.Length - 1);
			}
			public virtual double Average(double[] a, int x0, int x1)
			{
				if (a == null) throw new ArgumentNullException("Array a is null.");
				if (x0 > x1) throw new ArgumentOutOfRangeException("Start index larger that end index.");
				return average(a, x0, x1);
			}
			/// <summary>
			/// Same split-and-weight scheme with double sums and a double result.
			/// </summary>
			protected virtual double average(double[] a, int x0, int x1)
			{
				int count = x1 - x0 + 1;
				if (count == 1) return a[x0];
				if (count == 2) return (a[x0] + a[x1]) / 2.0D;
				double sum;
				if (count < 18) // Max Sum:: sum = 1 + 2 + ... + 17(sbyte) + 17(short) = 307 < 2^31
				{
					sum = 0.0D;
					for (int i = x0; i <= x1; i++) sum += a[i];
					if (sum == 0.0D) return 0.0D;
					return sum / count;
				}
				else
				{ // Recursive average follows the axiom that the mean of two means order is the same.
					int mid = (x1 + x0) / 2;
					return (average(a, x0, mid) * (mid - x0 + 1) + average(a, mid + 1, x1) * (x1 - (mid + 1) + 1)) / (x1 - x0 + 1);
				}
			}
			//
			public virtual double Average(PointD[] a)
			{
				if (a == null) throw new ArgumentNullException("Array a is null.");
				return Average(a, 0, a.Length - 1);
			}
			public virtual double Average(PointD[] a, int x0, int x1)
			{
				if (a == null) throw new ArgumentNullException("Array a is null.");
				if (x0 > x1) throw new ArgumentOutOfRangeException("Start index larger that end index.");
				return average(a, x0, x1);
			}
			/// <summary>
			/// Averages the Y members of the points; X is never read.
			/// </summary>
			protected virtual double average(PointD[] a, int x0, int x1)
			{
				int count = x1 - x0 + 1;
				if (count == 1) return a[x0].Y;
				if (count == 2) return (a[x0].Y + a[x1].Y) / 2.0D;
				double sum;
				if (count < 18) // Max Sum:: sum = 1 + 2 + ... + 17(sbyte) + 17(short) = 307 < 2^31
				{
					sum = 0.0D;
					for (int i = x0; i <= x1; i++) sum += a[i].Y;
					if (sum == 0.0D) return 0.0D;
					return (float)(sum / count);
				}
				else
				{ // Recursive average follows the axiom that the mean of two means order is the same.
					int mid = (x1 + x0) / 2;
					return (average(a, x0, mid) * (mid - x0 + 1) + average(a, mid + 1, x1) * (x1 - (mid + 1) + 1)) / (x1 - x0 + 1);
				}
			}
			//
			public virtual sbyte Average(RangeSB[] a)
			{
				if (a == null) throw new ArgumentNullException();
				return Average(a, 0, a.Length - 1);
			}
			public virtual sbyte Average(RangeSB[] a, int x0, int x1)
			{
				if (a == null) throw new ArgumentNullException("Array a is null.");
				if (x0 > x1) throw new ArgumentOutOfRangeException("Start index larger that end index.");
				return (sbyte)average(a, x0, x1);
			}
			/// <summary>
			/// Each range contributes the midpoint of its Low and High. The direct branch sums both
			/// bounds, then divides by count and by 2: ranges (0, 4) and (2, 6) sum to 12, giving
			/// 12 / 2 / 2 = 3. Spans of 19 or more recurse like the scalar helpers.
			/// </summary>
			protected virtual float average(RangeSB[] a, int x0, int x1)
			{
				int count = x1 - x0 + 1;
				if (count == 1) return ((float)a[x0].Low + (float)a[x0].High) / 2.0F;
				int sum;
				if (count < 19)
				{ // Max Sum:: sum = 1 + 2 + ... + 17(sbyte) + 17(short) + 17(sbyte) + 17(short) = 307 < 2^31
					sum = 0;
					for (int i = x0; i <= x1; i++) { sum += a[i].Low; sum += a[i].High; }
					return (float)sum / count / 2.0F;
				}
				else
				{ // Recursive average follows the axiom that the mean of two means order is the same.
					int mid = (x1 + x0) / 2;
					return (average(a, x0, mid) * (mid - x0 + 1) + average(a, mid + 1, x1) * (x1 - (mid + 1) + 1)) / (x1 - x0 + 1);
				}
			}
			public virtual short Average(RangeS[] a)
			{
				if (a == null) throw new ArgumentNullException();
				return Average(a, 0, a.Length - 1);
			}
			public virtual short Average(RangeS[] a, int x0, int x1)
			{
				if (a == null) throw new ArgumentNullException("Array a is null.");
				if (x0 > x1) throw new ArgumentOutOfRangeException("Start index larger that end index.");
				return (short)average(a, x0, x1);
			}
			/// <summary>
			/// Same midpoint mean for short ranges, summing both bounds in int.
			/// </summary>
			protected virtual float average(RangeS[] a, int x0, int x1)
			{
				int count = x1 - x0 + 1;
				if (count == 1) return ((float)a[x0].Low + (float)a[x0].High) / 2.0F;
				int sum;
				if (count < 19)
				{ // Max Sum:: sum = 1 + 2 + ... + 17(sbyte) + 17(short) + 17(sbyte) + 17(short) = 307 < 2^31
					sum = 0;
					for (int i = x0; i <= x1; i++) { sum += a[i].Low; sum += a[i].High; }
					return (float)sum / count / 2.0F;
				}
				else
				{ // Recursive average follows the axiom that the mean of two means order is the same.
					int mid = (x1 + x0) / 2;
					return (average(a, x0, mid) * (mid - x0 + 1) + average(a, mid + 1, x1) * (x1 - (mid + 1) + 1)) / (x1 - x0 + 1);
				}
			}
			#endregion

			#region SlidingAverage
			/// <summary>
			/// offsetLAG is the number of samples before the centre and offsetLEAD the number after
			/// it, with LAG + LEAD + 1 = avgCount. An even window leans forward, so avgCount 4
			/// covers i-1 to i+2. The running sum is primed with the first LEAD samples. Then comes
			/// the left edge, divided by index + 1 + LEAD; the full window, divided by avgCount;
			/// and the right edge, divided by the samples still in the window.
			/// </summary>
			public virtual short[] SlidingAverage(short[] a, int avgCount)
			{
				int offsetLAG = (avgCount - 1) / 2;
				int offsetLEAD = avgCount - 1 - offsetLAG;
				short[] dst = new short[a.Length];
				int sum = 0;
				int index = -offsetLEAD;
				for (; index < 0; index++)
					sum += a[index + offsetLEAD];
				for (; index < offsetLAG; index++)
				{
					sum += a[index + offsetLEAD];
					// Integer outputs are rounded with Math.Round, which by default rounds halves
					// to the even neighbour, so a mean of 2.5 stores 2 and 3.5 stores 4.
					dst[index] = (short)Math.Round((double)sum / (index + 1 + offsetLEAD));
				}
				for (; index < a.Length - offsetLEAD; index++)
				{
					sum += a[index + offsetLEAD];
					dst[index] = (short)Math.Round((double)sum / avgCount);
					// Removing the sample that leaves the window after storing keeps the sum equal
					// to the next window minus its newest sample, which the next iteration adds.
					sum -= a[index - offsetLAG];
				}
				for (; index < a.Length; index++)
				{
					dst[index] = (short)Math.Round((double)sum / (a.Length - index + offsetLAG));
					sum -= a[index - offsetLAG];
				}
				return dst;
			}
			public virtual int[] SlidingAverage(int[] a, int avgCount)
			{
				int offsetLAG = (avgCount - 1) / 2;
				int offsetLEAD = avgCount - 1 - offsetLAG;
				int[] dst = new int[a.Length];
				// Int samples are summed in a long so the running total does not overflow for
				// large windows.
				long sum = 0;
				int index = -offsetLEAD;
				for (; index < 0; index++)
					sum += a[index + offsetLEAD];
				for (; index < offsetLAG; index++)
				{
					sum += a[index + offsetLEAD];
					dst[index] = (int)Math.Round((double)sum / (index + 1 + offsetLEAD));
				}
				for (; index < a.Length - offsetLEAD; index++)
				{
					sum += a[index + offsetLEAD];
					dst[index] = (int)Math.Round((double)sum / avgCount);
					sum -= a[index - offsetLAG];
				}
				for (; index < a.Length; index++)
				{
					dst[index] = (int)Math.Round((double)sum / (a.Length - index + offsetLAG));
					sum -= a[index - offsetLAG];
				}
				return dst;
			}
			/// <summary>
			/// Trace for {2, 4, 6, 8, 10} with avgCount 3 (LAG 1, LEAD 1). Priming adds 2. Index 0
			/// adds 4 and stores 6 / 2 = 3. Indices 1 to 3 store 12 / 3, 18 / 3 and 24 / 3, that is
			/// 4, 6 and 8, each time dropping the oldest sample. Index 4 stores the remaining 18 /
			/// 2 = 9, giving {3, 4, 6, 8, 9}.
			/// </summary>
			public virtual float[] SlidingAverage(float[] a, int avgCount)
			{
				int offsetLAG = (avgCount - 1) / 2;
				int offsetLEAD = avgCount - 1 - offsetLAG;
				float[] dst = new float[a.Length];
				double sum = 0.0D;
				int index = -offsetLEAD;
				for (; index < 0; index++)
					sum += a[index + offsetLEAD];
				for (; index < offsetLAG; index++)
				{
					sum += a[index + offsetLEAD];
					dst[index] = (float)(sum / (index + 1 + offsetLEAD));
				}
				for (; index < a.Length - offsetLEAD; index++)
				{
					sum += a[index + offsetLEAD];
					dst[index] = (float)(sum / avgCount);
					sum -= a[index - offsetLAG];
				}
				for (; index < a.Length; index++)
				{
					dst[index] = (float)(sum / (a.Length - index + offsetLAG));
					sum -= a[index - offsetLAG];
				}
				return dst;
			}
			public virtual double[] SlidingAverage(double[] a, int avgCount)
			{
				// This is the only SlidingAverage overload that checks avgCount: a window of 0 or
				// less is rejected before any indexing.
				if (avgCount < 1) throw new ArgumentOutOfRangeException("Sliding average of " + avgCount);
				int offsetLAG = (avgCount - 1) / 2;
				int offsetLEAD = avgCount - 1 - offsetLAG;
				double[] dst = new double[a.Length];
				double sum = 0.0D;
				int index = -offsetLEAD;
				for (; index < 0; index++)
					sum += a[index + offsetLEAD];
				for (; index < offsetLAG; index++)
				{
					sum += a[index + offsetLEAD];
					dst[index] = sum / (index + 1 + offsetLEAD);
				}
				for (; index < a.Length - offsetLEAD; index++)
				{
					sum += a[index + offsetLEAD];
					dst[index] = sum / avgCount;
					sum -= a[index - offsetLAG];
				}
				for (; index < a.Length; index++)
				{
					dst[index] = sum / (a.Length - index + offsetLAG);
					sum -= a[index - offsetLAG];
				}
				return dst;
			}
			#endregion

			#region Sum
			/// <summary>
			/// An empty array gives the span 0 to -1, which the ranged overload rejects.
			/// </summary>
			public virtual double Sum(short[] a)
			{
				return Sum(a, 0, a.Length - 1);
			}
			/// <summary>
			/// x0 and x1 are inclusive and are validated before summing; the total is accumulated
			/// in double.
			/// </summary>
			public virtual double Sum(short[] a, int x0, int x1)
			{
				if (x1 < x0 || x1 >= a.Length || x0 < 0)
					throw new ArgumentOutOfRangeException();
				double sum = 0.0D;
				for (int i = x0; i <= x1; i++)
					sum += a[i];
				return sum;
			}
			public virtual double Sum(int[] a)
			{
				return Sum(a, 0, a.Length - 1);
			}
			public virtual double Sum(int[] a, int x0, int x1)
			{
				if (x1 < x0 || x1 >= a.Length || x0 < 0)
					throw new ArgumentOutOfRangeException();
				double sum = 0.0D;
				for (int i = x0; i <= x1; i++)
					sum += a[i];
				return sum;
			}
			public virtual double Sum(float[] a)
			{
				return Sum(a, 0, a.Length - 1);
			}
			public virtual double Sum(float[] a, int x0, int x1)
			{
				if (x1 < x0 || x1 >= a.Length || x0 < 0)
					throw new ArgumentOutOfRangeException();
				double sum = 0.0D;
				for (int i = x0; i <= x1; i++)
					sum += a[i];
				return sum;
			}
			public virtual double Sum(double[] a)
			{
				return Sum(a, 0, a.Length - 1);
			}
			public virtual double Sum(double[] a, int x0, int x1)
			{
				if (x1 < x0 || x1 >= a.Length || x0 < 0) 
					throw new ArgumentOutOfRangeException();
				double sum = 0.0D;
				for (int i = x0; i <= x1; i++)
					sum += a[i];
				return sum;
			}
			#endregion

			#region Median
			/// <summary>
			/// Null and empty arrays are rejected here with argument exceptions before the span
			/// overload is called.
			/// </summary>
			public virtual T Median<T>(T[] a)
			{
				if (a == null)
					throw new ArgumentNullException("ArrayTools.Median");
				if (a.Length == 0)
					throw new ArgumentException("Array a is empty.", "ArrayTools.Median");
				return Median(a, 0, a.Length - 1);
			}
			/// <summary>
			/// Copies the inclusive span x0 to x1 into a scratch array, sorts it with Array.Sort
			/// and takes index (x1 - x0) / 2. For an odd count this is the middle element; for an
			/// even count it is the lower of the two middle ones, so {5, 1, 4, 2} sorts to {1, 2,
			/// 4, 5} and returns 2. The input array keeps its order, and T must be comparable by
			/// Array.Sort's default comparer.
			/// </summary>
			public virtual T Median<T>(T[] a, int x0, int x1)
			{
				if (a == null)
					throw new ArgumentNullException("ArrayTools.Median");
				if (a.Length == 0)
					throw new ArgumentException("Array a is empty.", "ArrayTools.Median");
				T[] m = new T[x1 - x0 + 1];
				int i, j;
				for (i = x0, j = 0; i <= x1; i++)
					m[j++] = a[i];
				Array.Sort(m);
				return m[(x1 - x0) / 2];
			}
			#endregion

			#region Sort
			/// <summary>
			/// Sorts through a List copy and copies the result back over a, so the caller's array
			/// ends up sorted. List.Sort is not stable, so elements that the comparison reports as
			/// equal may change order.
			/// </summary>
			public virtual void SortI<T>(T[] a, Comparison<T> comparison)
			{
				List<T> list = new List<T>(a);
				list.Sort(comparison);
				list.CopyTo(a);
			}
			/// <summary>
			/// Leaves a untouched and returns the sorted elements in a new array.
			/// </summary>
			public virtual T[] Sort<T>(T[] a, Comparison<T> comparison)
			{
				List<T> list = new List<T>(a);
				list.Sort(comparison);
				return list.ToArray();
			}
			//
			protected virtual void sort(short[] a)
			{
				sort(a, 0, a.Length - 1);
			}
			/// <summary>
			/// Recursive quicksort over the inclusive span: it partitions around the middle
			/// element, then sorts the parts on either side of that element's final position. Spans
			/// of one element or less end the recursion.
			/// </summary>
			protected virtual void sort(short[] a, int x0, int x1)
			{
				if (x0 < x1)
				{
					int p = _sortPartition(a, x0, x1, (x1 + x0) / 2);
					sort(a, x0, p - 1);
					sort(a, p + 1, x1);
				}
			}
			/// <summary>
			/// Lomuto partition. The pivot value is parked at x1, every element not greater than it
			/// is swapped into a growing prefix starting at x0, and finally the pivot is swapped
			/// into iStore, which is returned as its sorted position. Trace {3, 1, 2} with xPiv 1:
			/// pivot 1 moves to the end, giving {3, 2, 1}; neither 3 nor 2 is ≤ 1; swapping index 2
			/// with index 0 gives {1, 2, 3} and returns 0.
			/// </summary>
			protected virtual int _sortPartition(short[] a, int x0, int x1, int xPiv)
			{ //Quicksort_mm3
				short vPiv = a[xPiv];
				_sortSwap(a, xPiv, x1);
				int iStore = x0;
				for (int i = x0; i < x1; i++)
					if (a[i] <= vPiv) _sortSwap(a, iStore++, i);
				_sortSwap(a, x1, iStore);
				return iStore;
			}
			protected virtual void _sortSwap(short[] a, int x0, int x1)
			{
				short v0 = a[x0];
				a[x0] = a[x1];
				a[x1] = v0;
			}
			protected virtual void sort(double[] a)
			{
				sort(a, 0, a.Length - 1);
			}
			/// <summary>
			/// Same quicksort and partition scheme for double arrays.
			/// </summary>
			protected virtual void sort(double[] a, int x0, int x1)
			{
				if (x0 < x1)
				{
					int p = _sortPartition(a, x0, x1, (x1 + x0) / 2);
					sort(a, x0, p - 1);
					sort(a, p + 1, x1);
				}
			}
			protected virtual int _sortPartition(double[] a, int x0, int x1, int xPiv)
			{
				double vPiv = a[xPiv];
				_sortSwap(a, xPiv, x1);
				int iStore = x0;
				for (int i = x0; i < x1; i++)
					if (a[i] <= vPiv) _sortSwap(a, iStore++, i);
				_sortSwap(a, x1, iStore);
				return iStore;
			}
			protected virtual void _sortSwap(double[] a, int x0, int x1)
			{
				double v0 = a[x0];
				a[x0] = a[x1];
				a[x1] = v0;
			}
			#endregion

			#region Max
			public virtual short Max(short v0, short v1)
			{
				if (v0 <= v1) return v1;
				else return v0;
			}
			/// <summary>
			/// Starts from a[0], so an empty array throws IndexOutOfRangeException. Only strictly
			/// larger values replace the running maximum.
			/// </summary>
			public virtual short Max(short[] a)
			{
				short max = a[0];
				for (int i = 1; i < a.Length; i++)
					if (a[i] > max) max = a[i];
				return max;
			}
			public virtual short Max(short[] a, int start, int end)
			{
				if (end < start || end >= a.Length || start < 0)
					throw new ArgumentOutOfRangeException();
				short max = a[start];
				for (int i = start + 1; i <= end; i++)
					if (a[i] > max) max = a[i];
				return max;
			}

			/// <summary>
			/// The strict &gt; keeps the first occurrence when the maximum repeats: {3, 7, 7} gives
			/// 7 with index 1.
			/// </summary>
			public virtual short Max(short[] a, out int index)
			{
				index = 0;
				short max = a[0];
				for (int i = 1; i < a.Length; i++)
					if (a[i] > max)
					{
						index = i;
						max = a[i];
					}
				return max;
			}
			/// <summary>
			/// Checks that the inclusive span lies inside the array before scanning. index starts
			/// at start, so a span whose first element is the maximum reports start.
			/// </summary>
			public virtual short Max(short[] a, int start, int end, out int index)
			{
				if (end < start || end >= a.Length || start < 0)
					throw new ArgumentOutOfRangeException();
				index = start;
				short max = a[start];
				for (int i = start + 1; i <= end; i++)
					if (a[i] > max)
					{
						index = i;
						max = a[i];
					}
				return max;
			}
			public virtual int Max(int v0, int v1)
			{
				if (v0 <= v1) return v1;
				else return v0;
			}
			public virtual int Max(int[] a)
			{
				int max = a[0];
				for (int i = 1; i < a.Length; i++)
					if (a[i] > max) max = a[i];
				return max;
			}
			public virtual int Max(int[] a, int start, int end)
			{
				if (end < start || end >= a.Length || start < 0)
					throw new ArgumentOutOfRangeException();
				int max = a[start];
				for (int i = start + 1; i <= end; i++)
					if (a[i] > max) max = a[i];
				return max;
			}
			public virtual int Max(int[] a, out int index)
			{
				int max = 0;
				index = 0;
				max = a[index];
				for (int i = 1; i < a.Length; i++)
					if (a[i] > max)
					{
						index = i;
						max = a[i];
					}
				return max;
			}
			public virtual int Max(int[] a, int start, int end, out int index)
			{
				if (end < start || end >= a.Length || start < 0)
					throw new ArgumentOutOfRangeException();
				index = start;
				int max = a[start];
				for (int i = start + 1; i <= end; i++)
					if (a[i] > max)
					{
						index = i;
						max = a[i];
					}
				return max;
			}
			public virtual float Max(float v0, float v1)
			{
				if (!(v0 > v1)) return v1;
				else return v0;
			}
			/// <summary>
			/// Comparisons with NaN are false, so NaN elements after the first never become the
			/// maximum, while a NaN in a[0] stays as the result.
			/// </summary>
			public virtual float Max(float[] a)
			{
				float max = a[0];
				for (int i = 1; i < a.Length; i++)
					if (a[i] > max) max = a[i];
				return max;
			}
			public virtual float Max(float[] a, int start, int end)
			{
				if (end < start || end >= a.Length || start < 0)
					throw new ArgumentOutOfRangeException();
				float max = a[start];
				for (int i = start + 1; i <= end; i++)
					if (a[i] > max) max = a[i];
				return max;
			}
			public virtual float Max(float[] a, out int index)
			{
				index = 0;
				float max = a[0];
				for (int i = 1; i < a.Length; i++)
					if (a[i] > max)
					{
						index = i;
						max = a[i];
					}
				return max;
			}
			public virtual float Max(float[] a, int start, int end, out int index)
			{
				if (end < start || end >= a.Length || start < 0)
					throw new ArgumentOutOfRangeException();
				index = start;
				float max = a[start];
				for (int i = start + 1; i <= end; i++)
					if (a[i] > max)
					{
						index = i;
						max = a[i];
					}
				return max;
			}
			public virtual double Max(double v0, double v1)
			{
				if (!(v0 > v1)) return v1;
				else return v0;
			}
			public virtual double Max(double[] a)
			{
				double max = a[0];
				for (int i = 1; i < a.Length; i++)
					if (a[i] > max) max = a[i];
				return max;
			}
			public virtual double Max(double[] a, int start, int end)
			{
				if (end < start || end >= a.Length || start < 0)
					throw new ArgumentOutOfRangeException();
				double max = a[start];
				for (int i = start + 1; i <= end; i++)
					if (a[i] > max) max = a[i];
				return max;
			}
			public virtual double Max(double[] a, out int index)
			{
				index = 0;
				double max = a[0];
				for (int i = 1; i < a.Length; i++)
					if (a[i] > max)
					{
						index = i;
						max = a[i];
					}
				return max;
			}
			public virtual double Max(double[] a, int start, int end, out int index)
			{
				if (end < start || end >= a.Length || start < 0)
					throw new ArgumentOutOfRangeException();
				index = start;
				double max = a[start];
				for (int i = start + 1; i <= end; i++)
					if (a[i] > max)
					{
						index = i;
						max = a[i];
					}
				return max;
			}
			#endregion

			#region Min
			public virtual short Min(short v0, short v1)
			{
				if (v0 >= v1) return v1;
				else return v0;
			}
			/// <summary>
			/// Mirror of Max(short[]): it starts from a[0] and keeps the first occurrence of the
			/// smallest value.
			/// </summary>
			public virtual short Min(short[] a)
			{
				short min = a[0];
				for (int i = 1; i < a.Length; i++)
					if (a[i] < min) min = a[i];
				return min;
			}
			public virtual short Min(short[] a, int start, int end)
			{
				if (end < start || end >= a.Length || start < 0)
					throw new ArgumentOutOfRangeException();
				short min = a[start];
				for (int i = start + 1; i <= end; i++)
					if (a[i] < min) min = a[i];
				return min;
			}
			/// <summary>
			/// The strict &lt; reports the first index of a repeated minimum: {4, 2, 2} gives 2
			/// with index 1.
			/// </summary>
			public virtual short Min(short[] a, out int index)
			{
				index = 0;
				short min = a[0];
				for (int i = 1; i < a.Length; i++)
					if (a[i] < min)
					{
						index = i;
						min = a[i];
					}
				return min;
			}
			public virtual short Min(short[] a, int start, int end, out int index)
			{
				index = start;
				short min = a[start];
				for (int i = start + 1; i <= end; i++)
					if (a[i] < min)
					{
						index = i;
						min = a[i];
					}
				return min;
			}
			public virtual int Min(int v0, int v1)
			{
				if (v0 >= v1) return v1;
				else return v0;
			}
			public virtual int Min(int[] a)
			{
				int min = a[0];
				for (int i = 1; i < a.Length; i++)
					if (a[i] < min) min = a[i];
				return min;
			}
			public virtual int Min(int[] a, int start, int end)
			{
				if (end < start || end >= a.Length || start < 0)
					throw new ArgumentOutOfRangeException();
				int min = a[start];
				for (int i = start + 1; i <= end; i++)
					if (a[i] < min) min = a[i];
				return min;
			}
			public virtual int Min(int[] a, out int index)
			{
				index = 0;
				int min = a[0];
				for (int i = 1; i < a.Length; i++)
					if (a[i] < min)
					{
						index = i;
						min = a[i];
					}
				return min;
			}
			public virtual int Min(int[] a, int start, int end, out int index)
			{
				index = start;
				int min = a[start];
				for (int i = start + 1; i <= end; i++)
					if (a[i] < min)
					{
						index = i;
						min = a[i];
					}
				return min;
			}
			public virtual float Min(float v0, float v1)
			{
				if (!(v0 < v1)) return v1;
				else return v0;
			}
			public virtual float Min(float[] a)
			{
				float min = a[0];
				for (int i = 1; i < a.Length; i++)
					if (a[i] < min) min = a[i];
				return min;
			}
			public virtual float Min(float[] a, int start, int end)
			{
				if (end < start || end >= a.Length || start < 0)
					throw new ArgumentOutOfRangeException();
				float min = a[start];
				for (int i = start + 1; i <= end; i++)
					if (a[i] < min) min = a[i];
				return min;
			}
			public virtual float Min(float[] a, out int index)
			{
				index = 0;
				float min = a[0];
				for (int i = 1; i < a.Length; i++)
					if (a[i] < min)
					{
						index = i;
						min = a[i];
					}
				return min;
			}
			public virtual float Min(float[] a, int start, int end, out int index)
			{
				index = start;
				float min = a[start];
				for (int i = start + 1; i <= end; i++)
					if (a[i] < min)
					{
						index = i;
						min = a[i];
					}
				return min;
			}
			public virtual double Min(double v0, double v1)
			{
				if (!(v0 < v1)) return v1;
				else return v0;
			}
			public virtual double Min(double[] a)
			{
				double min = a[0];
				for (int i = 1; i < a.Length; i++)
					if (a[i] < min) min = a[i];
				return min;
			}
			public virtual double Min(double[] a, int start, int end)
			{
				if (end < start || end >= a.Length || start < 0)
					throw new ArgumentOutOfRangeException();
				double min = a[start];
				for (int i = start + 1; i <= end; i++)
					if (a[i] < min) min = a[i];
				return min;
			}
			public virtual double Min(double[] a, out int index)
			{
				index = 0;
				double min = a[0];
				for (int i = 1; i < a.Length; i++)
					if (a[i] < min)
					{
						index = i;
						min = a[i];
					}
				return min;
			}
			public virtual double Min(double[] a, int start, int end, out int index)
			{
				double min = 0.0D;
				index = end;
				min = a[index];
				for (int i = start; i < end; i++)
					if (a[i] < min)
					{
						index = i;
						min = a[i];
					}
				return min;
			}
			#endregion

			#region Ranges
			/// <summary>
			/// A single pass tracks both bounds. The else-if is enough because min never exceeds
			/// max, so an element below min cannot also be above max. An empty array throws at
			/// a[0].
			/// </summary>
			public virtual RangeSB Range(sbyte[] a)
			{
				sbyte min, max;
				min = max = a[0];
				for (int i = 1; i < a.Length; i++)
					if (a[i] < min) min = a[i];
					else if (a[i] > max) max = a[i];
				return new RangeSB(min, max);
			}

			/// <summary>
			/// Validation checks start, then end, then their order, and every violation throws
			/// before any element is read.
			/// </summary>
			public virtual RangeSB Range(sbyte[] a, int start, int end)
			{
				if (start < 0)
					throw new ArgumentOutOfRangeException("Range of signed byte array became negative.", "start");

				if (end >= a.Length)
					throw new ArgumentOutOfRangeException("(end >= a.Length) where the end index plus 1 becomes equal to 0. Number of elements in array a: " + a.Length, "end");

				if (start > end)
					throw new ArgumentException("The \"start\" index cannot be larger than the \"end\" index!");

				sbyte max, min;
				min = max = a[start];
				for (int i = start + 1; i <= end; i++)
					if (a[i] < min) min = a[i];
					else if (a[i] > max) max = a[i];
				return new RangeSB(min, max);
			}

			public virtual RangeB Range(byte[] a)
			{
				byte min, max;
				min = max = a[0];
				for (int i = 1; i < a.Length; i++)
					if (a[i] < min) min = a[i];
					else if (a[i] > max) max = a[i];
				return new RangeB(min, max);
			}

			public virtual RangeB Range(byte[] a, int start, int end)
			{
				if (start < 0)
					throw new ArgumentOutOfRangeException("byte array has negative range.", "start");

				if (end >= a.Length)
					throw new ArgumentOutOfRangeException("(end >= a.Length) where the end index plus 1 becomes equal to 0. Insufficient data.", "end");

				if (start > end)
					throw new ArgumentException("The \"start\" index cannot be larger than the \"end\" index!");

				byte max, min;
				min = max = a[start];
				for (int i = start + 1; i <= end; i++)
					if (a[i] < min) min = a[i];
					else if (a[i] > max) max = a[i];
				return new RangeB(min, max);
			}

			public virtual RangeS Range(short[] a)
			{
				short min, max;
				min = max = a[0];
				for (int i = 1; i < a.Length; i++)
					if (a[i] < min) min = a[i];
					else if (a[i] > max) max = a[i];
				return new RangeS(min, max);
			}

			public virtual RangeS Range(short[] a, int start, int end)
			{
				if (start < 0)
					throw new ArgumentOutOfRangeException("Range of short array.", "start");

				if (end >= a.Length)
					throw new ArgumentOutOfRangeException("(end >= a.Length) where the end index plus 1 becomes equal to 0. Insufficient data.", "end");

				if (start > end)
					throw new ArgumentException("The \"start\" index cannot be larger than the \"end\" index!");

				short max, min;
				min = max = a[start];
				for (int i = start + 1; i <= end; i++)
					if (a[i] < min) min = a[i];
					else if (a[i] > max) max = a[i];
				return new RangeS(min, max);
			}

			public virtual RangeUS Range(ushort[] a)
			{
				ushort min, max;
				min = max = a[0];
				for (int i = 1; i < a.Length; i++)
					if (a[i] < min) min = a[i];
					else if (a[i] > max) max = a[i];
				return new RangeUS(min, max);
			}

			public virtual RangeUS Range(ushort[] a, int start, int end)
			{
				if (start < 0)
					throw new ArgumentOutOfRangeException("Range of unsigned short array.", "start");
				if (end >= a.Length)
					throw new ArgumentOutOfRangeException("(end >= a.Length) where the end index plus 1 becomes equal to 0. Insufficient data.", "end");

				if (start > end)
					throw new ArgumentException("The \"start\" index cannot be larger than the \"end\" index!");

				ushort max, min;
				min = max = a[start];
				for (int i = start + 1; i <= end; i++)
					if (a[i] < min) min = a[i];
					else if (a[i] > max) max = a[i];
				return new RangeUS(min, max);
			}

			public virtual RangeI Range(int[] a)
			{
				int min, max;
				min = max = a[0];
				for (int i = 1; i < a.Length; i++)
					if (a[i] < min) min = a[i];
					else if (a[i] > max) max = a[i];
				return new RangeI(min, max);
			}

			public virtual RangeI Range(int[] a, int start, int end)
			{
				int max, min;
				min = max = a[start];
				for (int i = start + 1; i <= end; i++)
					if (a[i] < min) min = a[i];
					else if (a[i] > max) max = a[i];
				return new RangeI(min, max);
			}

			/// <summary>
			/// The float range starts from a[0]; comparisons with NaN are false, so later NaN
			/// elements never move either bound.
			/// </summary>
			public virtual RangeF Range(float[] a)
			{
				float min, max;
				min = max = a[0];
				for (int i = 1; i < a.Length; i++)
					if (a[i] < min) min = a[i];
					else if (a[i] > max) max = a[i];
				return new RangeF(min, max);
			}

			public virtual RangeF Range(float[] a, int start, int end)
			{
				if (start < 0)
					throw new ArgumentOutOfRangeException("Range below lower bound of array.", "start");

				if (end >= a.Length)
					throw new ArgumentOutOfRangeException("Range above end of array.", "end");

				if (end < start)
					throw new ArgumentException("The \"start\" index cannot be larger than the \"end\" index!");

				float max, min;
				min = max = a[start];
				for (int i = start + 1; i <= end; i++)
					if (a[i] < min) min = a[i];
					else if (a[i] > max) max = a[i];

				return new RangeF(min, max);
			}

			public virtual RangeD Range(double[] a)
			{
				double min, max;
				min = max = a[0];
				for (int i = 1; i < a.Length; i++)
					if (a[i] < min) min = a[i];
					else if (a[i] > max) max = a[i];
				return new RangeD(min, max);
			}

			public virtual RangeD Range(double[] a, int start, int end)
			{
				if (start < 0)
					throw new ArgumentOutOfRangeException("Range below lower bound of array.", "start");

				if (end >= a.Length)
					throw new ArgumentOutOfRangeException("Range above end of array.", "end");

				if (end < start)
					throw new ArgumentException("The \"start\" index cannot be larger than the \"end\" index!");

				double max, min;
				min = max = a[start];
				for (int i = start + 1; i <= end; i++)
					if (a[i] < min) min = a[i];
					else if (a[i] > max) max = a[i];
				return new RangeD(min, max);
			}

			/// <summary>
			/// Covers the whole array as the inclusive span 0 to Length - 1.
			/// </summary>
			public virtual RangeD Range(PointD[] a)
			{
				return Range(a, 0, a.Length - 1);
			}

			/// <summary>
			/// Uses Y values only. The bounds start from a[x1], and the loop covers x0 to x1 - 1,
			/// so together every point of the inclusive span is visited once.
			/// </summary>
			public virtual RangeD Range(PointD[] a, int x0, int x1)
			{
				double max, min;

				min = max = a[x1].Y;
				for (int i = x0; i < x1; i++)
				{
					double m = a[i].Y;
					if (m > max) max = m;
					else if (m < min) min = m;
				}
				return new RangeD(min, max);
			}

			public virtual RangeSB Range(RangeSB[] a)
			{
				return Range(a, 0, a.Length - 1);
			}

			/// <summary>
			/// Builds the envelope of the ranges: the highest High and the lowest Low over the
			/// inclusive span, seeded from a[x1]. For (1, 3) and (-2, 2) the result is (-2, 3).
			/// Highs and lows are tested independently because they come from different members.
			/// </summary>
			public virtual RangeSB Range(RangeSB[] a, int x0, int x1)
			{
				sbyte max, min;
				max = a[x1].High;
				min = a[x1].Low;
				for (int i = x0; i < x1; i++)
				{
					if (a[i].High > max) max = a[i].High;
					if (a[i].Low < min) min = a[i].Low;
				}
				return new RangeSB(min, max);
			}

			public virtual RangeS Range(RangeS[] a)
			{
				return Range(a, 0, a.Length - 1);
			}

			/// <summary>
			/// Same envelope for short ranges, seeded from the last element of the span.
			/// </summary>
			public virtual RangeS Range(RangeS[] a, int x0, int x1)
			{
				short max, min;
				max = a[x1].High;
				min = a[x1].Low;
				for (int i = x0; i < x1; i++)
				{
					if (a[i].High > max) max = a[i].High;
					if (a[i].Low < min) min = a[i].Low;
				}
				return new RangeS(min, max);
			}

			public virtual RangeF Range(RangeF[] a)
			{
				return Range(a, 0, a.Length - 1);
			}

			public virtual RangeF Range(RangeF[] a, int x0, int x1)
			{
				float max, min;
				max = a[x1].High;
				min = a[x1].Low;
				for (int i = x0; i < x1; i++)
				{
					if (a[i].High > max) max = a[i].High;
					if (a[i].Low < min) min = a[i].Low;
				}
				return new RangeF(min, max);
			}

			public virtual RangeD Range(RangeD[] a)
			{
				return Range(a, 0, a.Length - 1);
			}

			public virtual RangeD Range(RangeD[] a, int x0, int x1)
			{
				double max, min;
				max = a[x1].High;
				min = a[x1].Low;
				for (int i = x0; i < x1; i++)
				{
					if (a[i].High > max) max = a[i].High;
					if (a[i].Low < min) min = a[i].Low;
				}
				return new RangeD(min, max);
			}
			#endregion

			#region RMS 
			/// <summary>
			/// The mean of the span, from average, is subtracted from each sample first, so the
			/// result is the square root of the mean squared deviation, that is, the population
			/// standard deviation. For {1, 3}: the mean is 2, the deviations are -1 and 1, the
			/// squares sum to 2, 2 / 2 = 1, and the root is 1.
			/// </summary>
			public float Rms(short[] a, int offset, int count)
			{
				float av = average(a, offset, offset + count - 1);
				double rms = 0.0D;
				for (int i = offset; i < offset + count; i++)
					rms += Math.Pow(a[i] - av, 2.0D);
				return (float)Math.Sqrt(rms / count);
			}
			public float Rms(int[] a, int offset, int count)
			{
				float av = average(a, offset, offset + count - 1);
				double rms = 0.0D;
				for (int i = offset; i < offset + count; i++)
					rms += Math.Pow(a[i] - av, 2.0D);
				return (float)Math.Sqrt(rms / count);
			}

			/// <summary>
			/// The mean comes from the long helper, which sums in double.
			/// </summary>
			public float Rms(long[] a, int offset, int count)
			{
				double av = average(a, offset, offset + count - 1);
				double rms = 0.0D;
				for (int i = offset; i < offset + count; i++)
					rms += Math.Pow(a[i] - av, 2.0D);
				return (float)Math.Sqrt(rms / count);
			}

			public float Rms(float[] a, int offset, int count)
			{
				float av = average(a, offset, offset + count - 1);
				double rms = 0.0D;
				for (int i = offset; i < offset + count; i++)
					rms += Math.Pow(a[i] - av, 2.0D);
				return (float)Math.Sqrt(rms / count);
			}

			public double Rms(double[] a, int offset, int count)
			{
				double av = average(a, offset, offset + count - 1);
				double rms = 0.0D;
				for (int i = offset; i < offset + count; i++)
					rms += Math.Pow(a[i] - av, 2.0D);
				return (float)Math.Sqrt(rms / count);
			}
			#endregion

			#region NormaliseI
			/// <summary>
			/// Casts min and max to the element type, truncating for short and int, then dispatches
			/// on the runtime array type. Other types throw NotImplementedException.
			/// </summary>
			public virtual void NormaliseI(System.Array a, double min, double max)
			{
				if (a is short[])
					NormaliseI((short[])a, (short)min, (short)max);
				else if (a is int[])
					NormaliseI((int[])a, (int)min, (int)max);
				else if (a is float[])
					NormaliseI((float[])a, (float)min, (float)max);
				else if (a is double[])
					NormaliseI((double[])a, min, max);
				else
					throw new NotImplementedException();
			}
			/// <summary>
			/// Finds the current range with Range, then maps each element linearly so that
			/// range.Low goes to min and range.High to max. Example: {2, 4, 6} with min 0 and max 1
			/// in the float form gives scale 0.25 and results 0, 0.5 and 1. In this short form each
			/// mapped value is cast back, truncating toward zero.
			/// </summary>
			public virtual void NormaliseI(short[] a, short min, short max)
			{
				RangeS range = Range(a);
				float scale = ((float)max - (float)min) / ((float)range.High - (float)range.Low);
				for (int i = 0; i < a.Length; i++)
					a[i] = (short)(min + (a[i] - range.Low) * scale);
			}
			public virtual void NormaliseI(int[] a, int min, int max)
			{
				RangeI range = Range(a);
				float scale = ((float)max - (float)min) / ((float)range.High - (float)range.Low);
				for (int i = 0; i < a.Length; i++)
					a[i] = (int)(min + (a[i] - range.Low) * scale);
			}
			/// <summary>
			/// Float form of the same mapping, with no rounding step.
			/// </summary>
			public virtual void NormaliseI(float[] a, float min, float max)
			{
				RangeF range = Range(a);
				float scale = (max - min) / (range.High - range.Low);
				for (int i = 0; i < a.Length; i++)
					a[i] = min + (a[i] - range.Low) * scale;
			}
			/// <summary>
			/// Computes the coefficients of the same mapping: offset = min - range.Low * scale, so
			/// x * scale + offset equals min + (x - range.Low) * scale for every x. With range (2,
			/// 6), min 0 and max 1, that gives scale 0.25 and offset -0.5.
			/// </summary>
			public virtual void NormaliseI(float[] a, float min, float max, out float offset, out float scale)
			{
				RangeF range = Range(a);
				scale = (max - min) / (range.High - range.Low);
				offset = min - range.Low * scale;
			}
			public virtual void NormaliseI(double[] a, double min, double max)
			{
				RangeD range = Range(a);
				double scale = (max - min) / (range.High - range.Low);
				for (int i = 0; i < a.Length; i++)
					a[i] = min + (a[i] - range.Low) * scale;
			}
			public virtual void NormaliseI(double[] a, double min, double max, out double offset, out double scale)
			{
				RangeD range = Range(a);
				scale = (max - min) / (range.High - range.Low);
				offset = min - range.Low * scale;
			}
			#endregion

			#region Copy
			/// <summary>
			/// Copies dst.Length elements, so src must be at least as long as dst or Array.Copy
			/// throws ArgumentException.
			/// </summary>
			public virtual void Copy(float[] src, float[] dst)
			{
				Copy(src, dst, dst.Length);
			}
			/// <summary>
			/// Array.Copy copies len elements from index 0 of src to index 0 of dst.
			/// </summary>
			public virtual void Copy(float[] src, float[] dst, int len)
			{
				Array.Copy(src, dst, len);
			}

			public virtual void Copy(float[] src, ZF[] dst)
			{
				Copy(src, dst, dst.Length);
			}
			/// <summary>
			/// Assigns only the Re member of each existing element, leaving the rest of each
			/// complex value as it was. Both arrays must hold count elements.
			/// </summary>
			public virtual void Copy(float[] src, ZF[] dst, int count)
			{
				for (int i = 0; i < count; i++)
					dst[i].Re = src[i];
			}
			public virtual void Copy(double[] src, double[] dst)
			{
				Copy(src, dst, dst.Length);
			}
			public virtual void Copy(double[] src, double[] dst, int len)
			{
				Array.Copy(src, dst, len);
			}
			public virtual void Copy(double[] src, ZD[] dst)
			{
				Copy(src, dst, dst.Length);
			}
			public virtual void Copy(double[] src, ZD[] dst, int count)
			{
				for (int i = 0; i < count; i++)
					dst[i].Re = src[i];
			}
			#endregion

			#region ToComplexArray
			/// <summary>
			/// Either part may be null, but not both, and when both are present their lengths must
			/// match. A missing part is filled with zeros, so ToComplexArray({1, 2}, null) gives
			/// 1+0i and 2+0i.
			/// </summary>
			public virtual ZF[] ToComplexArray(float[] re, float[] im)
			{
				if (re == null && im == null) throw new ArgumentNullException("ToComplexArray.args.arrays");
				if (re != null && im != null && re.Length != im.Length) throw new ArgumentException("Arrays must be of same length");
				ZF[] a = null;
				if (im == null)
				{
					a = new ZF[re.Length];
					for (int i = 0; i < re.Length; i++)
						a[i] = new ZF(re[i], 0);
				}
				else if (re == null)
				{
					a = new ZF[im.Length];
					for (int i = 0; i < im.Length; i++)
						a[i] = new ZF(0, im[i]);
				}
				else
				{
					a = new ZF[re.Length];
					for (int i = 0; i < re.Length; i++)
						a[i] = new ZF(re[i], im[i]);
				}
				return a;
			}
			public virtual ZF[] ToComplexArray(float[] re)
			{
				return ToComplexArray(re, null);
			}
			/// <summary>
			/// Double counterpart with the same null and length rules.
			/// </summary>
			public virtual ZD[] ToComplexArray(double[] re, double[] im)
			{
				if (re == null && im == null) throw new ArgumentNullException("Arguments re and im were null.");
				if (re != null && im != null && re.Length != im.Length) throw new ArgumentException("Argument arrays were not of the same length.");
				ZD[] a = null;
				if (im == null)
				{
					a = new ZD[re.Length];
					for (int i = 0; i < re.Length; i++)
						a[i] = new ZD(re[i], 0);
				}
				else if (re == null)
				{
					a = new ZD[im.Length];
					for (int i = 0; i < im.Length; i++)
						a[i] = new ZD(0, im[i]);
				}
				else
				{
					a = new ZD[re.Length];
					for (int i = 0; i < re.Length; i++)
						a[i] = new ZD(re[i], im[i]);
				}
				return a;
			}
			public virtual ZD[] ToComplexArray(double[] re)
			{
				return ToComplexArray(re, null);
			}
			#endregion

			#region Derived Signals
			/// <summary>
			/// Tracks the last index seen below value (lastLow) and the last seen above it
			/// (lastHigh); samples exactly equal to value update neither. A crossing is recorded
			/// when a sample lands on the opposite side from the most recent one, at the midpoint
			/// index between them, so a flat run at value is bridged. Example {-1, 0, 0, 2} with
			/// value 0: lastLow becomes 0, indices 1 and 2 are skipped, and index 3 finds lastLow
			/// &gt; lastHigh and records (3 + 0) / 2 = 1.
			/// </summary>
			public virtual int[] Crossings(float[] a, float value, CrossingTypes types)
			{
				int lastHigh = -1, lastLow = -1;
				List<int> pos = new List<int>();
				int middle;
				for (int i = 0; i < a.Length; i++)
					if (a[i] < value)
					{
						// The side index is updated whether or not this direction is requested, so
						// filtering with types does not change where later crossings are placed.
						if ((types & CrossingTypes.Negative) == CrossingTypes.Negative)
						{
							// lastHigh > lastLow means the most recent off-value sample was above,
							// so this is a downward crossing. While both are -1 at the start, no
							// crossing is reported.
							if (lastHigh > lastLow)
							{
								middle = (i + lastHigh) / 2;
								pos.Add(middle);
							}
						}
						lastLow = i;
					}
					else if (a[i] > value)
					{
						if ((types & CrossingTypes.Positive) == CrossingTypes.Positive)
						{
							if (lastLow > lastHigh)
							{
								middle = (i + lastLow) / 2;
								pos.Add(middle);
							}
						}
						lastHigh = i;
					}
				return pos.ToArray();
			}
			#endregion

			#region InRange
			/// <summary>
			/// Scans for runs of elements inside range. start is -1 while outside a run; the first
			/// included element opens a run, and the first excluded element after it closes the
			/// run, with that element's index as the exclusive end. Example: {5, 1, 2, 9, 3} with
			/// range 0 to 4 gives (1, 3) and (4, 5).
			/// </summary>
			public virtual RangeI[] InRange(sbyte[] a, RangeSB range)
			{
				List<RangeI> rgs = new List<RangeI>();
				int start = -1;
				for (int i = 0; i < a.Length; i++)
				{
					if (start < 0 && range.Includes(a[i]))
						start = i;
					else if (start >= 0)
						if (range.Excludes(a[i]))
						{
							rgs.Add(new RangeI(start, i));
							start = -1;
						}
				}
				// Closes a run that reaches the last element, using the array length as its
				// exclusive end.
				if (start >= 0)
					rgs.Add(new RangeI(start, a.Length));
				return rgs.ToArray();
			}
			public virtual RangeI[] InRange(byte[] a, RangeB range)
			{
				List<RangeI> rgs = new List<RangeI>();
				int start = -1;
				for (int i = 0; i < a.Length; i++)
				{
					if (start < 0 && range.Includes(a[i]))
						start = i;
					else if (start >= 0)
						if (range.Excludes(a[i]))
						{
							rgs.Add(new RangeI(start, i));
							start = -1;
						}
				}
				if (start >= 0)
					rgs.Add(new RangeI(start, a.Length));
				return rgs.ToArray();
			}
			public virtual RangeI[] InRange(short[] a, RangeS range)
			{
				List<RangeI> rgs = new List<RangeI>();
				int start = -1;
				for (int i = 0; i < a.Length; i++)
				{
					if (start < 0 && range.Includes(a[i]))
						start = i;
					else if (start >= 0)
						if (range.Excludes(a[i]))
						{
							rgs.Add(new RangeI(start, i));
							start = -1;
						}
				}
				if (start >= 0)
					rgs.Add(new RangeI(start, a.Length));
				return rgs.ToArray();
			}
			public virtual RangeI[] InRange(ushort[] a, RangeUS range)
			{
				List<RangeI> rgs = new List<RangeI>();
				int start = -1;
				for (int i = 0; i < a.Length; i++)
				{
					if (start < 0 && range.Includes(a[i]))
						start = i;
					else if (start >= 0)
						if (range.Excludes(a[i]))
						{
							rgs.Add(new RangeI(start, i));
							start = -1;
						}
				}
				if (start >= 0)
					rgs.Add(new RangeI(start, a.Length));
				return rgs.ToArray();
			}
			public virtual RangeI[] InRange(int[] a, RangeI range)
			{
				List<RangeI> rgs = new List<RangeI>();
				int start = -1;
				for (int i = 0; i < a.Length; i++)
				{
					if (start < 0 && range.Includes(a[i]))
						start = i;
					else if (start >= 0)
						if (range.Excludes(a[i]))
						{
							rgs.Add(new RangeI(start, i));
							start = -1;
						}
				}
				if (start >= 0)
					rgs.Add(new RangeI(start, a.Length));
				return rgs.ToArray();
			}
			public virtual RangeI[] InRange(float[] a, RangeF range)
			{
				List<RangeI> rgs = new List<RangeI>();
				int start = -1;
				for (int i = 0; i < a.Length; i++)
				{
					if (start < 0 && range.Includes(a[i]))
						start = i;
					else if (start >= 0)
						if (range.Excludes(a[i]))
						{
							rgs.Add(new RangeI(start, i));
							start = -1;
						}
				}
				if (start >= 0)
					rgs.Add(new RangeI(start, a.Length));
				return rgs.ToArray();
			}
			public virtual RangeI[] InRange(double[] a, RangeD range)
			{
				List<RangeI> rgs = new List<RangeI>();
				int start = -1;
				for (int i = 0; i < a.Length; i++)
				{
					if (start < 0 && range.Includes(a[i]))
						start = i;
					else if (start >= 0)
						if (range.Excludes(a[i]))
						{
							rgs.Add(new RangeI(start, i));
							start = -1;
						}
				}
				if (start >= 0)
					rgs.Add(new RangeI(start, a.Length));
				return rgs.ToArray();
			}
			/// <summary>
			/// The elements are themselves ranges, and each is tested against rangeY with
			/// Intersects rather than Includes.
			/// </summary>
			public virtual RangeI[] InRange(RangeS[] a, RangeS rangeY)
			{
				List<RangeI> rgs = new List<RangeI>();
				int start = -1;
				for (int i = 0; i < a.Length; i++)
				{
					if (start < 0 && rangeY.Intersects(a[i]))
						start = i;
					else if (start >= 0)
						if (!rangeY.Intersects(a[i]))
						{
							rgs.Add(new RangeI(start, i));
							start = -1;
						}
				}
				if (start >= 0)
					rgs.Add(new RangeI(start, a.Length));
				return rgs.ToArray();
			}
			/// <summary>
			/// Restricts the scan to indices rangeX.Low up to rangeX.High - 1, treating High as
			/// exclusive; a run still open at the end closes at rangeX.High.
			/// </summary>
			public virtual RangeI[] InRange(RangeS[] a, RangeS rangeY, RangeI rangeX)
			{
				List<RangeI> rgs = new List<RangeI>();
				int start = -1;
				for (int i = rangeX.Low; i < rangeX.High; i++)
				{
					if (start < 0 && rangeY.Intersects(a[i]))
						start = i;
					else if (start >= 0)
						if (!rangeY.Intersects(a[i]))
						{
							rgs.Add(new RangeI(start, i));
							start = -1;
						}
				}
				if (start >= 0)
					rgs.Add(new RangeI(start, rangeX.High));
				return rgs.ToArray();
			}
			#endregion

			#region OutRange
			/// <summary>
			/// Mirror of InRange: runs open on an excluded element and close on the next included
			/// one. {5, 1, 2, 9, 3} with range 0 to 4 gives (0, 1) and (3, 4).
			/// </summary>
			public virtual RangeI[] OutRange(short[] a, RangeS range)
			{
				List<RangeI> rgs = new List<RangeI>();
				int start = -1;
				for (int i = 0; i < a.Length; i++)
				{
					if (start < 0 && range.Excludes(a[i]))
						start = i;
					else if (start >= 0)
						if (range.Includes(a[i]))
						{
							rgs.Add(new RangeI(start, i));
							start = -1;
						}
				}
				if (start >= 0)
					rgs.Add(new RangeI(start, a.Length));
				return rgs.ToArray();
			}
			public virtual RangeI[] OutRange(int[] a, RangeI range)
			{
				List<RangeI> rgs = new List<RangeI>();
				int start = -1;
				for (int i = 0; i < a.Length; i++)
				{
					if (start < 0 && range.Excludes(a[i]))
						start = i;
					else if (start >= 0)
						if (range.Includes(a[i]))
						{
							rgs.Add(new RangeI(start, i));
							start = -1;
						}
				}
				if (start >= 0)
					rgs.Add(new RangeI(start, a.Length));
				return rgs.ToArray();
			}
			public virtual RangeI[] OutRange(double[] a, RangeD range)
			{
				List<RangeI> rgs = new List<RangeI>();
				int start = -1;
				for (int i = 0; i < a.Length; i++)
				{
					if (start < 0 && range.Excludes(a[i]))
						start = i;
					else if (start >= 0)
						if (range.Includes(a[i]))
						{
							rgs.Add(new RangeI(start, i));
							start = -1;
						}
				}
				if (start >= 0)
					rgs.Add(new RangeI(start, a.Length));
				return rgs.ToArray();
			}
			public virtual RangeI[] OutRange(float[] a, RangeF range)
			{
				List<RangeI> rgs = new List<RangeI>();
				int start = -1;
				for (int i = 0; i < a.Length; i++)
				{
					if (start < 0 && range.Excludes(a[i]))
						start = i;
					else if (start >= 0)
						if (range.Includes(a[i]))
						{
							rgs.Add(new RangeI(start, i));
							start = -1;
						}
				}
				if (start >= 0)
					rgs.Add(new RangeI(start, a.Length));
				return rgs.ToArray();
			}
			/// <summary>
			/// Replaces each element in place, in index order, with the value that process returns
			/// for it. process sees the original element.
			/// </summary>
			public virtual void ForEach<T>(T[] a, ForEachProcessFunction<T> process)
			{
				for (int i = 0; i < a.Length; i++)
				{
					a[i] = process(a[i]);
				}
			}
			#endregion
		}
		#endregion

		#region Types
		/// <summary>
		/// Flags enum in which Both equals Positive | Negative; Crossings tests each bit
		/// separately.
		/// </summary>
		[Flags]
		public enum CrossingTypes
			{ Positive = 1, Negative = 2, Both = 3 }
		/// <summary>
		/// Maps one element to its replacement for ForEach.
		/// </summary>
		public delegate T ForEachProcessFunction<T>(T value);
		#endregion
	}
}
