namespace Velbebex.Common.Types.Drawing
{
    using System;

    /// <summary>
    /// A size in whole pixels, free of any UI framework.
    /// </summary>
    public struct Size : IEquatable<Size>
    {
        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public static Size Empty => default;

        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>
        /// True when both sides are zero.
        /// </summary>
        public bool IsEmpty => Width == 0 && Height == 0;

        /// <summary>
        /// <paramref name="size"/> with each side rounded up to a whole pixel.
        /// </summary>
        public static Size Ceiling(SizeF size) => new Size((int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height));

        public static bool operator ==(Size a, Size b) => a.Equals(b);

        public static bool operator !=(Size a, Size b) => !a.Equals(b);

        public bool Equals(Size other) => Width == other.Width && Height == other.Height;

        public override bool Equals(object obj) => obj is Size other && Equals(other);

        public override int GetHashCode() => (Width * 397) ^ Height;
    }

    /// <summary>
    /// A size in single precision.
    /// </summary>
    public struct SizeF
    {
        public SizeF(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public float Width { get; set; }

        public float Height { get; set; }
    }

    /// <summary>
    /// A rectangle in single precision.
    /// </summary>
    public struct RectangleF
    {
        public RectangleF(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public float X { get; set; }

        public float Y { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        public float Left => X;

        public float Top => Y;

        public float Right => X + Width;

        public float Bottom => Y + Height;
    }
}
