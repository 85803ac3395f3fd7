using System.Windows.Forms;

namespace Velbebex.Common.Controls
{
    /// <summary>
    /// The pointer shapes of the graph controls: an open hand over something that can be
    /// dragged, a closed hand while dragging, a marquee while drawing a zoom rectangle.
    /// The maker's own cursor images are not in this source, so the nearest system cursors
    /// stand in for them.
    /// </summary>
    public static class VelbebexCursors
    {
        public static Cursor HandOpen => Cursors.Hand;

        public static Cursor HandClosed => Cursors.SizeAll;

        public static Cursor ZoomMarquee => Cursors.Cross;
    }
}
