namespace Velbebex.Common.Types.Drawing
{
    /// <summary>
    /// A point in whole pixels or units, free of any UI framework; its callers move it by setting X and Y.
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
