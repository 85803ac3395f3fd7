using System;
using System.Drawing;

namespace Velbebex.Common.Controls.ToolWindow
{
    public static class PopupHelper
    {
        /// <summary>
        /// Where to show a popup of <paramref name="popupSize"/> wanted at
        /// <paramref name="location"/> (screen coordinates) so that it stays inside the main
        /// window's <paramref name="mainBounds"/>: moved left and up as far as needed, but never
        /// past the window's left or top edge.
        /// </summary>
        public static Point MovePopupInsideMain(Point location, Rectangle mainBounds, Size popupSize)
        {
            int x = Math.Max(mainBounds.Left, Math.Min(location.X, mainBounds.Right - popupSize.Width));
            int y = Math.Max(mainBounds.Top, Math.Min(location.Y, mainBounds.Bottom - popupSize.Height));
            return new Point(x, y);
        }
    }
}
