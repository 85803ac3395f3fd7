/*
 * Computes a scrollable control's usable client size by subtracting the system-wide scroll bar
 * width and height. It does so either for the bars currently visible or for the bars the caller
 * chooses.
 */
using System.Drawing;
using System.Windows.Forms;

namespace QuavoRix.Windows.Forms
{
    public static class ScrollableControlExtensionMethods
    {
        public static Size GetClientSizeExcludingVisibleScrollbars(this ScrollableControl control)
            => control.GetClientSizeExcludingScrollbars(control.VerticalScroll.Visible, control.HorizontalScroll.Visible);

        public static Size GetClientSizeExcludingScrollbars(this ScrollableControl control, bool excludeVerticalScrollbar, bool excludeHorizontalScrollbar)
        {
            var size = control.ClientSize;
            var excludedVerticalScrollbarWidth = excludeVerticalScrollbar ? SystemInformation.VerticalScrollBarWidth : 0;
            var excludedHorizontalScrollbarWidth = excludeHorizontalScrollbar ? SystemInformation.HorizontalScrollBarHeight : 0;

            // For example, with a system vertical bar width of 17, a ClientSize of 300×200 becomes
            // 283×200.
            size = new Size(size.Width - excludedVerticalScrollbarWidth, size.Height - excludedHorizontalScrollbarWidth);
            return size;
        }
    }
}
