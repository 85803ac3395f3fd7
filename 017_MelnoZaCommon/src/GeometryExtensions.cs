/*
 * Point, distance and rectangle helpers for System.Drawing types. DistanceTo is Euclidean, so
 * (0,0) to (3,4) gives 5. ToRectangle rounds each field separately with Math.Round's half-to-even
 * rule, so 2.5 becomes 2.
 */
using System;
using System.Drawing;

namespace MelnoZa.Common
{
    public static class GeometryExtensions
    {
        public static PointF ToPointF(this Point point)
        {
            return new PointF(point.X, point.Y);
        }

        public static float DistanceTo(this PointF point, PointF other)
        {
            return (float)Math.Sqrt(Math.Pow(point.X - other.X, 2) + Math.Pow(point.Y - other.Y, 2));
        }
                
        public static Rectangle ToRectangle(this RectangleF rect)
        {
            return new Rectangle((int)Math.Round(rect.X), (int)Math.Round(rect.Y), (int)Math.Round(rect.Width), (int)Math.Round(rect.Height));
        }
    }
}
