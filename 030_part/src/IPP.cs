using System;

#region IPPArray
/// <summary>
/// Simple wrapper class for some of the IPP array functions.
/// </summary>
public static class ArrayOps {

	/// <summary>
	/// Sets all values in a byte array to a specified value
	/// </summary>
	/// <param name="dest">The array to set</param>
	/// <param name="val">The value to set</param>
	public static  void Set(byte[] dest, byte val) {
		Set(0, dest.Length, dest, val);
	}

	/// <summary>
	/// Sets a range of values to a specified value in an array
	/// </summary>
	/// <param name="startIndex">The position to start copying from</param>
	/// <param name="length">The number of bytes to set starting at the specifed startIndex</param>
	/// <param name="dest">The array to set the values on</param>
	/// <param name="val">The val to set in the dest array</param>
	public static  unsafe void Set(int startIndex, int length, byte[] dest, byte val) {
		if (dest == null) {
			throw new ArgumentNullException("dest");
		}

		if (startIndex < 0 || startIndex > dest.Length) {
			throw new ArgumentOutOfRangeException("startIndex");
		}

		// The end of the range must stay inside the array. For example, with dest.Length 8,
		// startIndex 6 and length 3 give 9, so the call is rejected.
		if (length < 0 || (startIndex + length) > dest.Length) {
			throw new ArgumentOutOfRangeException("length");
		}

		Status status;
		// Pinning keeps the garbage collector from moving the array while the native code writes
		// through the pointer. The pointer is offset to startIndex, so only the requested range is
		// touched.
		fixed (byte* destPtr = &dest[startIndex])
			status = NativeIpp.ippsSet_8u(val, destPtr, length);

		if (status != Status.ippStsNoErr) {
			throw new IppException(status, "IPPArray.Set(int startIndex, int length, byte[] dest, byte val)");
		}
	}

	/// <summary>
	/// Sets all values in a float array to a specified value
	/// </summary>
	/// <param name="dest">The array to set</param>
	/// <param name="val">The value to set</param>
	public static  void Set(float[] dest, float val) {
		Set(0, dest.Length, dest, val);
	}

	/// <summary>
	/// Sets a range of values in an array to a specified value
	/// </summary>
	/// <param name="startIndex">The position to start setting from</param>
	/// <param name="length">The number of floats to set</param>
	/// <param name="dest">The array to set</param>
	/// <param name="val">The float to set</param>
	public static  unsafe void Set(int startIndex, int length, float[] dest, float val) {
		if (dest == null) {
			throw new ArgumentNullException("dest");
		}

		if (startIndex < 0 || startIndex > dest.Length) {
			throw new ArgumentOutOfRangeException("startIndex");
		}

		if (length < 0 || (startIndex + length) > dest.Length) {
			throw new ArgumentOutOfRangeException("length");
		}

		Status status;
		fixed (float* destPtr = &dest[startIndex])
			status = NativeIpp.ippsSet_32f(val, destPtr, length);
		if (status != Status.ippStsNoErr) {
			throw new IppException(status, "IPPArray.Set(int startIndex, int Length, float[] dest, float val)");
		}
	}

	/// <summary>
	/// Sets all values in an int array to a specified value
	/// </summary>
	/// <param name="src">The array to set</param>
	/// <param name="constant">The value to set</param>
	public static  void Set(int[] src, int constant) {

		int count;
		// Unlike the ranged overloads, an empty array is rejected here instead of being accepted
		// as a no-op.
		if (src == null || (count = src.Length) == 0)
			throw new ArgumentOutOfRangeException("dest");

		Status status;
		unsafe {
			fixed (int* srcPtr = src)
				status = NativeIpp.ippsSet_32s(constant, srcPtr, count);
		}
		if (status != Status.ippStsNoErr)
			throw new IppException(status, "IPPArray.Set(int[] src, int constant)");
	}

	/// <summary>
	/// Copies all of the values to another array
	/// </summary>
	/// <param name="src">Copy the values from this array</param>
	/// <param name="dest">Copy the result to this array</param>
	public static  void Copy(float[] src, float[] dest) {
		Copy(src, dest, src.Length);
	}

	/// <summary>
	/// Copy a specified amount of values from on array to another.
	/// </summary>
	/// <param name="length">The amount of data to copy</param>
	/// <param name="src">The array to copy from</param>
	/// <param name="dest">The array to copy to</param>
	public static unsafe void Copy(float[] src, float[] dest, int length) {
		// An empty source is rejected even when length is 0.
		if (src == null || src.Length == 0)
			throw new ArgumentException("src");
		if (dest == null || dest.Length < length)
			throw new ArgumentException("dest");

		if (length < 0 || length > src.Length)
			throw new ArgumentException("length");

		Status status;
		// Only the first length elements are copied. Anything past that in dest is left as it was.
		fixed (float* srcPtr = src, destPtr = dest)
			status = NativeIpp.ippsCopy_32f(srcPtr, destPtr, length);

		if (status != Status.ippStsNoErr) {
			throw new IppException(status, "IPPArray.Copy(float[] src, float[] dest, int length)");
		}
	}

	/// <summary>
	/// Zeros the src array from startIndex to Length.
	/// </summary>
	/// <param name="startIndex">Where to start in the specified array</param>
	/// <param name="length">How far into the array to zero</param>
	/// <param name="src">The array to zero</param>
	public static unsafe void Zero(int startIndex, int length, float[] src) {
		if (src == null)
			throw new ArgumentOutOfRangeException("src");
		if (startIndex < 0 || startIndex > src.Length)
			throw new ArgumentOutOfRangeException("startIndex");
		if (length < 0 || (length + startIndex) > src.Length)
			throw new ArgumentOutOfRangeException("Length");
		// Returning here is required, not just a shortcut: when startIndex equals src.Length,
		// taking &src[startIndex] below would throw, even though a zero-length range at the end
		// passes the checks above.
		if (src.Length == 0 || length.Equals(0)) //can't do anything
			return;

		Status status;
		// The pointer starts at startIndex, so the native call writes src[startIndex] through
		// src[startIndex + length - 1]. For example, startIndex 10 and length 5 zero elements 10
		// to 14.
		fixed (float* srcPtr = &src[startIndex])
			status = NativeIpp.ippsZero_32f(srcPtr, length);
		if (status != Status.ippStsNoErr)
			throw new IppException(status, "IPPArray.Zero(int startIndex, int Length, float[] src)");
	}
}
#endregion

#region IPPConvert
/// <summary>
/// Simple class for converting numeric data to and from various formats.  Currently handles conversions
/// for short, float and double.
/// </summary>
public static class NumericConverter {
	/// <summary>
	/// Converts each double to float into a new array of the same length. An empty input gives an
	/// empty array rather than a native call.
	/// </summary>
	public static unsafe float[] ToSingle(double[] src) {
		if (src == null)
			throw new ArgumentNullException("src", "src paramter cannot be null");

		if (src.Length == 0)
			return new float[0];

		Status status;
		var result = new float[src.Length];

		fixed (float* destPtr = result)
			fixed (double* srcPtr = src)
				status = NativeConvert._ippsConvert_64f32f(srcPtr, destPtr, src.Length);

		if (status != Status.ippStsNoErr)
			throw new IppException(status, "IPPConvert.ToSingle(double[] src)");
		
		return result;
	}

	public static unsafe float[] ToSingle(short[] src) {
		if (src == null)
			throw new ArgumentNullException("src", "IPPConvert:ToSingle short[] src cannot be null");

		if (src.Length == 0)
			return new float[0];

		Status status;
		var result = new float[src.Length];

		fixed (float* destPtr = result)
			fixed (short* srcPtr = src)
				status = NativeConvert._ippsConvert_16s32f(srcPtr, destPtr, src.Length);

		if (status != Status.ippStsNoErr)
			throw new IppException(status, "IPPConvert.ToSingle(short[])");
		return result;
	}

	public static unsafe void ToSingle(short[] src, float[] dst) {
		if (src == null)
			throw new ArgumentNullException("src", "IPPConvert:ToSingle short[] src cannot be null");

		// If either array is empty, nothing is converted and no error is raised.
		if ((src.Length == 0) || (dst.Length == 0))
			return;

		// Only src.Length elements are written, so a longer dst keeps its trailing values.
		if (dst.Length < src.Length)
			throw new ArgumentException("dst.Length < src.Length");

		Status status;

		fixed (float* destPtr = dst)
			fixed (short* srcPtr = src)
				status = NativeConvert._ippsConvert_16s32f(srcPtr, destPtr, src.Length);


		if (status != Status.ippStsNoErr)
			throw new IppException(status, "IPPConvert.ToSingle(short[])");
	}

	/// <summary>
	/// Rounding follows rndMode. The final 0 is the scale factor, so values are not scaled before
	/// rounding.
	/// </summary>
	public static unsafe short[] ToInt16(float[] src, RoundMode rndMode) {
		if (src == null)
			throw new ArgumentNullException("src", "IPPConvert:ToInt16 float[] src cannot be null");

		if (src.Length == 0)
			return new short[0];

		Status status;
		var result = new short[src.Length];

		fixed (short* destPtr = result)
			fixed (float* srcPtr = src)
				status = NativeConvert._ippsConvert_32f16s_Sfs(srcPtr, destPtr, src.Length, rndMode, 0);

		if (status != Status.ippStsNoErr)
			throw new IppException(status, "IPPConvert.ToInt16(float[] src, IppRoundMode rndMode)");

		return result;
	}

	/// <summary>
	/// Rounding follows rndMode. A scale factor of 0 means values are not scaled before rounding.
	/// </summary>
	public static unsafe short[] ToInt16(double[] src, RoundMode rndMode) {
		if (src == null)
			throw new ArgumentNullException("src", "IPPConvert:ToInt16 double[] src cannot be null");

		if (src.Length == 0)
			return new short[0];

		Status status;
		var result = new short[src.Length];

		fixed (short* destPtr = result)
			fixed (double* srcPtr = src)
				status = NativeConvert._ippsConvert_64f16s_Sfs(srcPtr, destPtr, src.Length, rndMode, 0);

		if (status != Status.ippStsNoErr)
			throw new IppException(status, "IPPConvert.ToInt16(double[] src, IppRoundMode rndMode)");

		return result;
	}

	public static unsafe double[] ToDouble(short[] src) {
		if (src == null)
			throw new ArgumentNullException("src", "IPPConvert.ToDouble(short[] src) src cannot be null");

		if (src.Length == 0)
			return new double[0];

		Status status = Status.ippStsNoErr;
		var result = new double[src.Length];

		fixed (short* srcPtr = src)
			fixed (double* destPtr = result)
				status = NativeConvert._ippsConvert_16s64f_Sfs(srcPtr, destPtr, src.Length, 0);
		if (status != Status.ippStsNoErr)
			throw new IppException(status, "IPPConvert.ToDouble(short[] src)");
		return result;
	}

	public static unsafe double[] ToDouble(float[] src) {
		if (src == null)
			throw new ArgumentNullException("src", "IPPConvert:ToDouble short[] src cannot be null");

		if (src.Length == 0)
			return new double[0];

		Status status = Status.ippStsNoErr;
		var result = new double[src.Length];

		fixed (float* srcPtr = src)
			fixed (double* destPtr = result)
				status = NativeConvert._ippsConvert_32f64f(srcPtr, destPtr, src.Length);
		if (status != Status.ippStsNoErr)
			throw new IppException(status, "IPPConvert.ToDouble(float[] src)");
		return result;
	}
}
#endregion

/// <summary>
/// Raised whenever a native call returns anything other than ippStsNoErr. The message carries only
/// the status code, while the calling method's description is kept in Location.
/// </summary>
public class IppException : Exception
{
	public IppException(Status statusCode, string location)
		: base(string.Format("IPPException with status code {0}", statusCode))
	{
		this.location = location;
		this.statusCode = statusCode;
	}

	readonly Status statusCode;
	readonly string location = string.Empty;

	public Status StatusCode
	{
		get { return statusCode; }
	}

	public string Location
	{
		get { return location; }
	}
}


#region IPPImage
public class ImageOps
{
	/// <summary>
	/// Adds a constant value to every element of the array in place.
	/// </summary>
	/// <param name="srcDest"></param>
	/// <param name="constant"></param>
	/// <param name="stridelength"></param>
	/// <param name="size"></param>
	public static unsafe void AddConstant2(ushort[] srcDest, ushort constant, int stridelength, System.Drawing.Size size) {
		if (srcDest == null)
			throw new ArgumentNullException("srcDest", "IPPImage:AddConstant(ushort[], ushort, int, Size) passed a null array.");

		// An empty array returns before any native call, whatever size says.
		if (srcDest.Length == 0)
			return;

		Status status;
		var imageSize = new ImageSize(size.Width, size.Height);
		fixed (ushort* srcDestPtr = srcDest)
			status = NativeImage.ippiAddC_16u_C1IRSfs(constant, srcDestPtr, stridelength, imageSize, 0);

		if (status != Status.ippStsNoErr)
			throw new IppException(status, "IPPImage.AddConstant(ushort[] srcDest, ushort constant, int stridelength, Size size)");
	}
}//END IPPImage
#endregion

#region IPPpointer definitions
/// <summary>
/// Passed by value to the native image calls, so the field order must stay Width then Height.
/// </summary>
internal struct ImageSize
{
	public ImageSize(int width, int height)
	{
		this.Width = width;
		Height = height;
	}
	public int Width;
	public int Height;
}
#endregion
