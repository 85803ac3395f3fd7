namespace BrivaVik.Ranges
{

    using System;

    /// <summary>
    /// Declares the limits of a range and some methods operating on
    /// it and other ranges.
    /// </summary>
    public interface IRange<T>
        where T : IComparable<T>, IEquatable<T>, IComparable
    {
        /// <summary>
        /// The lower bound of the range
        /// </summary>
        T Low { get; }

        /// <summary>
        /// The upper bound of the range
        /// </summary>
        T High { get; }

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
        bool Includes(T d);

        /// <summary>
        /// Check whether a range excludes a certain double
        /// </summary>
        /// <param name="d"> The double to check. </param>
        /// <returns> True if the range excludes d. </returns>
        bool Excludes(T d);

        /// <summary> Check whether another range is completely included in this range </summary>
        /// <param name="d"> The inner range. </param>
        /// <returns> True if d is completely included in this range. </returns>
        bool Includes(IRange<T> d);

        /// <summary> Check whether another range is completely
        ///   excluded from this range </summary>
        /// <param name="d"> The inner range. </param>
        /// <returns> True if d is completely excluded from this range. </returns>
        bool Excludes(IRange<T> d);

        /// <summary>
        /// Limit a value into the range.
        /// </summary>
        /// <param name="d"> The double to limit. </param>
        /// <returns> The limited value. </returns>
        T Limit(T d);

        /// <summary>
        /// Check whether another range intersects this range
        /// </summary>
        /// <param name="r"> The range to check for intersection. </param>
        /// <returns> True if r intersects this range. </returns>
        bool Intersects(IRange<T> r);

        /// <summary>
        /// Return the intersection range of two ranges.
        /// </summary>
        /// <param name="r"> The range to use for intersection </param>
        /// <returns>
        /// The intersection of the function's range and r.
        /// </returns>
        IRange<T> Intersection(IRange<T> r);

        /// <summary>
        /// Return the union range of two ranges.
        /// </summary>
        /// <param name="r"> The range to use for union operation. </param>
        /// <returns>The union of the ranges</returns>
        IRange<T> Union(IRange<T> r);

        /// <summary>
        /// Return the union range of two ranges.
        /// Creates a new range that spans over both ranges.
        /// If the two ranges do not intersect, a range is returned that
        /// also indlcludes the points between the ranges.
        /// </summary>
        /// <param name="r">The range to use for union operation.</param>
        /// <param name="strict">If true, the two ranges must intersect or an exception is thrown.</param>
        /// <returns>The union of the two ranges</returns>
        IRange<T> Union(IRange<T> r, bool strict);
    }

}
