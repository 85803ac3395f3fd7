namespace Velbebex.Common.Types.Drawing
{
    /// <summary>
    /// A point in whole pixels, free of any UI framework.
    /// </summary>
    public struct Point
    {
        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public static Point Empty => default;

        public int X { get; set; }

        public int Y { get; set; }
    }
}
