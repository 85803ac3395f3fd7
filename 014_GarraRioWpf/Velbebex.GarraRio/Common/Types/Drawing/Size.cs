namespace Velbebex.Common.Types.Drawing
{
    /// <summary>
    /// A size, free of any UI framework.
    /// </summary>
    public readonly struct Size
    {
        public Size(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }

        public double Height { get; }
    }

    /// <summary>
    /// A size in single precision.
    /// </summary>
    public readonly struct SizeF
    {
        public SizeF(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public float Width { get; }

        public float Height { get; }
    }

    /// <summary>
    /// A rectangle in single precision.
    /// </summary>
    public readonly struct RectangleF
    {
        public RectangleF(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public float X { get; }

        public float Y { get; }

        public float Width { get; }

        public float Height { get; }
    }
}

namespace Velbebex.Common.Types.Drawing
{
    /// <summary>
    /// A rectangle, free of any UI framework.
    /// </summary>
    public readonly struct Rectangle
    {
        public Rectangle(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; }

        public double Y { get; }

        public double Width { get; }

        public double Height { get; }

        public Point TopLeft => new Point(X, Y);
    }
}
