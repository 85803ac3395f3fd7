/*
 * A double-precision 2D point with explicit conversions to and from Geometry.PointF,
 * System.Drawing.PointF and System.Drawing.Point. It also offers a NaN sentinel, an emptiness
 * test, and static comparers usable as Comparison<PointD>.
 */
using System;
using PointF = BrivaVik.Geometry.PointF;

namespace BrivaVik
{
    [System.Diagnostics.DebuggerDisplay("({X},{Y})")]
    public struct PointD
    {
        #region public class variables
        public double X;
        public double Y;
        #endregion

        #region overloaded operators
        /// <summary>
        /// Narrowing to float can lose precision or overflow to infinity.
        /// </summary>
        public static explicit operator PointF(PointD p)
        {
            return new PointF((float)p.X, (float)p.Y);
        }
        public static explicit operator PointD(PointF p)
        {
            return new PointD(p);
        }
        public static explicit operator System.Drawing.PointF(PointD p)
        {
            return new System.Drawing.PointF((float)p.X, (float)p.Y);
        }
        public static explicit operator PointD(System.Drawing.PointF p)
        {
            // System.Drawing.PointF goes through the explicit conversion to Geometry.PointF first.
            return new PointD((PointF)p);
        }
        public static explicit operator System.Drawing.Point(PointD p)
        {
            // The (int) casts truncate toward zero, so (2.7, -2.7) becomes (2, -2).
            return new System.Drawing.Point((int)p.X, (int)p.Y);
        }
        public static explicit operator PointD(System.Drawing.Point p)
        {
            return new PointD(p);
        }
        #endregion

        #region static properties
        /// <summary>
        /// NaN never equals itself, so test with double.IsNaN rather than comparing against this
        /// value.
        /// </summary>
        public static PointD NaN
        {
            get
            {
                return new PointD(double.NaN, double.NaN);
            }
        }
        #endregion

        #region constructors and similar
        public PointD(double x, double y)
        {
            X = x;
            Y = y;
        }
        public PointD(PointD p)
        {
            X = p.X;
            Y = p.Y;
        }
        public PointD(System.Drawing.Point p)
        {
            X = p.X;
            Y = p.Y;
        }
        public PointD(PointF p)
        {
            X = p.X;
            Y = p.Y;
        }
        #endregion

        #region overloaded methods
        /// <summary>
        /// The numbers use the current culture's format.
        /// </summary>
        public override string ToString()
        {
            return "(" + X.ToString() + "," + Y.ToString() + ")";
        }
        public string ToString(string format)
        {
            return "(" + X.ToString(format) + "," + Y.ToString(format) + ")";
        }
        #endregion

        #region descriptive properties
        public bool IsEmpty
        {
            get
            {
                // Only exact zeros count as empty; -0.0 does, while a NaN point does not.
                return (X == 0.0 && Y == 0.0);
            }
        }
        public bool IsNotEmpty
        {
            get
            {
                return !IsEmpty;
            }
        }
        #endregion

        /// <summary>
        /// Each method fits Comparison&lt;PointD&gt; and can be passed to List&lt;PointD&gt;.Sort.
        /// The descending ones swap the arguments. double.CompareTo sorts NaN before every number.
        /// </summary>
        public static class Comparisons
        {
            #region static comparer methods
            public static int ByXAscending(PointD p0, PointD p1)
            {
                return p0.X.CompareTo(p1.X);
            }
            public static int ByXDescending(PointD p0, PointD p1)
            {
                return p1.X.CompareTo(p0.X);
            }
            public static int ByYAscending(PointD p0, PointD p1)
            {
                return p0.Y.CompareTo(p1.Y);
            }
            public static int ByYDescending(PointD p0, PointD p1)
            {
                return p1.Y.CompareTo(p0.Y);
            }
            #endregion
        }
    }
}
