#region Using Directives
using System;
#endregion Using Directives

namespace BrivaVik.Ranges
{
    /// <summary>
	/// Declares the limits of a range and some methods operating on
	/// it and other ranges.
	/// </summary>
	/// <remarks>
	/// Range end-points have to be fixed during a Range object's lifetime.
	/// <note type="caller">
	/// Take a range's IsClosed, IsFullOpen, and IsLowerOpen properties
	/// values before calling into another class or these values may blow
	/// up on you on a multi-threaded environments.
	/// </note>
	/// </remarks>
	public interface IRange
	{
		/// <summary> The lower bound of the range </summary>
		double Low { get; }

		/// <summary> The upper bound of the range </summary>
		double High { get; }
		
		/// <summary> Return the length of the range. </summary>
		/// <returns> The length of the range. </returns>
		double Length { get; }

		/// <summary> Return a clone of the range </summary>
		/// <returns> A clone of the range. </returns>
		IRange Clone();

		/// <summary>
		/// Check whether the range includes the specified value.
		/// </summary>
		/// <value> True if the range includes d. </value>
		/// <remarks>
		/// <note type="caller">
		/// Take the value of IsClosed before calling into another class or it may blow up
		/// on you when used in a multi-threaded environment.
		/// </note>
		/// </remarks>
		bool Includes( Double d );

		/// <summary> Check whether a range excludes a certain double </summary>
		/// <param name="d"> The double to check. </param>
		/// <returns> True if the range excludes d. </returns>
		bool Excludes( Double d );

		/// <summary> Check whether another range is completely 
		///   included in this range </summary>
		/// <param name="d"> The inner range. </param>
		/// <returns> True if d is completely included in this range. </returns>
		bool Includes( IRange d );

		/// <summary> Check whether another range is completely
		///   excluded from this range </summary>
		/// <param name="d"> The inner range. </param>
		/// <returns> True if d is completely excluded from this range. </returns>
		bool Excludes( IRange d );

		/// <summary>
		/// Limit a value into the range.
		/// <para>Values that are inside the range remain unchanged.
		///    Values that are below the min will become min, and
		///    values above max will become max.</para>
		/// </summary>
		/// <param name="d"> The double to limit. </param>
		/// <returns> The limited value. </returns>
		double Limit( double d );

		/// <summary>
		/// Check whether another range intersects this range
		/// </summary>
		/// <param name="r"> The range to check for intersection. </param>
		/// <returns> True if r intersects this range. </returns>
		bool Intersects( IRange r );

		/// <summary>
		/// Return the intersection range of two ranges.
		/// </summary>
		/// <param name="r"> The range to use for intersection </param>
		/// <returns>
		/// The intersection of the function's range and r.
		/// <para>Returns an empty range if the the two ranges
		///    do not intersect.</para>
		/// </returns>
		IRange Intersection( IRange r );

		/// <summary>
		/// Return the union range of two ranges.
		/// </summary>
		/// <param name="r"> The range to use for union operation. </param>
		/// <returns> The union of the ranges </returns>
		/// <remarks>
		/// <para>
		/// The ranges do not have to intersect or border. In these cases the range
		/// that is returned will be the minimum range to cover both ranges, there
		/// will be no holes. The exception to this is when either of the two ranges
		/// is empty (Low and High equal 0). In this case the other range will be
		/// returned.
		/// </para>
		/// </remarks>
		IRange Union( IRange r );

		/// <summary>
		/// Return the union range of two ranges.
		/// Creates a new range that spans over both ranges.
		/// If the two ranges do not intersect, a range is returned that
		/// also indlcludes the points between the ranges.
		/// </summary>
		/// <param name="r"> The range to use for union operation. </param>
		/// <param name="strict"> If true, the two ranges must intersect or an exception is thrown. </param>
		/// <returns> The union of the two ranges </returns>
		IRange Union( IRange r, bool strict );

		/// <summary> Return the hash code of this range. </summary>
		/// <returns> A hash value of the range. </returns>
		/// <remarks>
		/// The left and right end-point values are not changeable, so
		/// this should be safe.
		/// </remarks>
		int GetHashCode();

		/// <summary> Returns a string representation of the range </summary>
		/// <returns> A string representing the range. </returns>
		string ToString();

		/// <summary> Returns a string representation of the range </summary>
		/// <param name="format"> The format string to use to format the numbers. </param>
		/// <returns> A string representing the range in the specified format. </returns>
		string ToString( string format );
	}

}
