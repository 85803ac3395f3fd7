namespace Velbebex.Common.Types.Drawing
{
    /// <summary>
    /// A point, free of any UI framework.
    /// </summary>
    public readonly struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public static Point Empty => default;

        public double X { get; }

        public double Y { get; }
    }
}
