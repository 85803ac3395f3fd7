/*
 * Wraps Graphics line and rectangle drawing so that a call with coordinates outside the plus or
 * minus 2^23 range is silently skipped: nothing is drawn and no exception is raised. Integer and
 * float overloads check both endpoints, or all four rectangle edges, against the matching int or
 * float bounds. They then pass the original values to Graphics unchanged.
 */
using System.Drawing;

namespace MelnoZa.Common
{
    public static class GraphicsExtensionMethods
    {
        /// <summary>
        /// GDI+ seems to have an internal overflow and does not draw the line.
        /// </summary>
        private const int TooBigGdiOrGreaterPlusNumber = 8388607; // (2^23)-1

        /// <summary>
        /// GDI+ seems to have an internal overflow and does not draw the line.
        /// </summary>
        private const int TooSmallGdiOrLesserMinusNumber = -8388608; // -(2^23)

        /// <summary>
        /// GDI+ seems to have an internal overflow and does not draw the line.
        /// </summary>
        private const float TooBigGdiPlusOrGreaterPlusNumber = 8388607; // (2^23)-1

        /// <summary>
        /// GDI+ seems to have an internal overflow and does not draw the line.
        /// </summary>
        private const float TooSmallGdiPlusOrLesserMinusNumber = -8388608; // -(2^23)

        /// <summary>
        /// Builds Points and defers to the Point overload, so the integer bounds apply.
        /// </summary>
        public static void SafeDrawLine(this Graphics g, Pen pen, int x1, int y1, int x2, int y2)
        {
            SafeDrawLine(g, pen, new Point(x1, y1), new Point(x2, y2));
        }

        public static void SafeDrawLine(this Graphics g, Pen pen, Point pt1, Point pt2)
        {
            if (IsWithinGdiOrPlusExtremeValues(pt1) && IsWithinGdiOrPlusExtremeValues(pt2))
            {
                g.DrawLine(pen, pt1, pt2);
            }
        }

        /// <summary>
        /// A NaN coordinate fails both comparisons in IsGdiPlusX and IsGdiPlusY, so such a line is
        /// skipped too.
        /// </summary>
        public static void SafeDrawLine(this Graphics g, Pen pen, PointF pt1, PointF pt2)
        {
            if (IsWithinGdiPlusExtremeValues(pt1) && IsWithinGdiPlusExtremeValues(pt2))
            {
                g.DrawLine(pen, pt1, pt2);
            }
        }

        /// <summary>
        /// Float counterpart of the integer overload; it is checked against the float bounds.
        /// </summary>
        public static void SafeDrawLine(this Graphics g, Pen pen, float x1, float y1, float x2, float y2)
        {
            SafeDrawLine(g, pen, new PointF(x1, y1), new PointF(x2, y2));
        }

        /// <summary>
        /// Checks the edges, not just the origin. For example, X 8,000,000 with Width 500,000 gives
        /// Right 8,500,000, which is above 8,388,607, so nothing is drawn.
        /// </summary>
        public static void SafeDrawRectangle(this Graphics g, Pen pen, Rectangle rect)
        {
            if (IsWithinGdiOrPlusExtremeValues(rect))
            {
                g.DrawRectangle(pen, rect);
            }
        }

        /// <summary>
        /// Uses the same edge test as SafeDrawRectangle; a rejected fill leaves the area untouched.
        /// </summary>
        public static void SafeFillRectangle(this Graphics g, Brush brush, Rectangle rect)
        {
            if (IsWithinGdiOrPlusExtremeValues(rect))
            {
                g.FillRectangle(brush, rect);
            }
        }

        /// <summary>
        /// Bounds are inclusive: exactly 8388607 or -8388608 still counts as drawable.
        /// </summary>
        private static bool IsGdiPlusX(float x)
        {
            return (x >= TooSmallGdiPlusOrLesserMinusNumber) && (x <= TooBigGdiPlusOrGreaterPlusNumber);
        }

        private static bool IsGdiPlusY(float y)
        {
            return (y >= TooSmallGdiPlusOrLesserMinusNumber) && (y <= TooBigGdiPlusOrGreaterPlusNumber);
        }

        private static bool IsGdiX(int x)
        {
            return (x >= TooSmallGdiOrLesserMinusNumber) && (x <= TooBigGdiOrGreaterPlusNumber);
        }

        private static bool IsGdiY(int y)
        {
            return (y >= TooSmallGdiOrLesserMinusNumber) && (y <= TooBigGdiOrGreaterPlusNumber);
        }

        private static bool IsWithinGdiPlusExtremeValues(PointF pt)
        {
            return IsGdiPlusX(pt.X) && IsGdiPlusY(pt.Y);
        }

        private static bool IsWithinGdiOrPlusExtremeValues(Point pt)
        {
            return IsGdiX(pt.X) && IsGdiY(pt.Y);
        }

        private static bool IsWithinGdiOrPlusExtremeValues(Rectangle rect)
        {
            return IsGdiX(rect.Left) && IsGdiX(rect.Right) && IsGdiY(rect.Top) && IsGdiY(rect.Bottom);
        }
    }
}
