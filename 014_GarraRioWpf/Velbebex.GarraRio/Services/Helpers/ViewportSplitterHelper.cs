using System.Linq;

namespace Velbebex.Services.Helpers
{
    /// <summary>
    /// Which sides of a viewport have a splitter that can be dragged. A splitter's index is the row (or column)
    /// that starts after it: splitter 1 lies between rows 0 and 1.
    /// </summary>
    public static class ViewportSplitterHelper
    {
        /// <summary>True when a splitter runs along the top of a viewport in row <paramref name="row"/>.</summary>
        public static bool IsSplitterAbove(int row, int[] rows, int[] splitters) =>
            splitters.Contains(row) && rows.Any(other => other < row);

        /// <summary>True when a splitter runs along the bottom of a viewport in row <paramref name="row"/>.</summary>
        public static bool IsSplitterBelow(int row, int[] rows, int[] splitters) =>
            splitters.Contains(row + 1) && rows.Any(other => other > row);

        public static bool IsSplitterToLeft(int column, int[] columns, int[] splitters) => IsSplitterAbove(column, columns, splitters);

        public static bool IsSplitterToRight(int column, int[] columns, int[] splitters) => IsSplitterBelow(column, columns, splitters);
    }
}
