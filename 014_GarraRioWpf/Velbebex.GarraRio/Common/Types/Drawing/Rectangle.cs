namespace Velbebex.Common.Types.Drawing
{
    /// <summary>
    /// A rectangle in whole pixels or units, free of any UI framework.
    /// </summary>
    public readonly struct Rectangle
    {
        public Rectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public int X { get; }

        public int Y { get; }

        public int Width { get; }

        public int Height { get; }

        public int Right => X + Width;

        public int Bottom => Y + Height;

        public Point TopLeft => new Point(X, Y);

        /// <summary>
        /// Whether <paramref name="other"/> lies wholly inside this rectangle.
        /// </summary>
        public bool Contains(Rectangle other)
        {
            return other.X >= X && other.Y >= Y && other.Right <= Right && other.Bottom <= Bottom;
        }
    }
}
