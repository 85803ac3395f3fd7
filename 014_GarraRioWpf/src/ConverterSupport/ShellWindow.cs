/*
 * Moves a window's content into one shared, invisible overlay window and back again. AttachHost
 * stores the host, moves its content into Overlay, places Overlay over the host, shows it and
 * hides the host; DetachHost reverses each step and clears the stored host. DetachHost does
 * nothing unless AttachHost has stored a host.
 */
using System.Windows;

namespace ConverterSupport
{
    internal static class ShellWindow
    {
        public static readonly Window Overlay;
        private static Window hostWindow;

        public static void AttachHost(Window window)
        {
            hostWindow = window;
            var content = window.Content;
            // The host gives up its content first, because a WPF visual can have only one parent
            // at a time.
            window.Content = null;
            CopyBounds(Overlay, hostWindow);
            Overlay.Content = content;
            Overlay.Show();
            hostWindow.Hide();
        }
        public static void DetachHost()
        {
            if ((hostWindow != null) == false) return;

            var content = Overlay.Content;
            Overlay.Content = null;
            hostWindow.Content = content;
            hostWindow.WindowState = WindowState.Normal;
            CopyBounds(hostWindow, Overlay);
            hostWindow.Show();
            // Bounds are set both before and after Show, so the values that last are the ones
            // applied once the host is visible.
            CopyBounds(hostWindow, Overlay);
            Overlay.Hide();
            hostWindow = null;
        }

        private static void CopyBounds(Window target, Window source)
        {
            // When the styles differ, the target is placed inside the source's client area if the
            // source has a single border, and pushed outward otherwise. Example with caption
            // height 23: a single-border source at Left 100, Top 50, 800 by 600 gives the target
            // Left 108, Top 81, Height 561 and Width 784.
            var border = (target.WindowStyle == source.WindowStyle) ? 0d : source.WindowStyle == WindowStyle.SingleBorderWindow ? 8d : -8d;
            var caption = (target.WindowStyle == source.WindowStyle) ? 0 : source.WindowStyle == WindowStyle.SingleBorderWindow ? +SystemParameters.WindowCaptionHeight : -SystemParameters.WindowCaptionHeight;
            target.Left = source.Left + border;
            target.Top = source.Top + caption + border;
            target.Height = source.Height - caption - 2 * border;
            target.Width = source.Width - 2 * border;
        }

        static ShellWindow()
        {
            // Transparency with zero opacity keeps the overlay unseen while it holds the moved
            // content.
            Overlay = new Window()
            {
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                Opacity = 0
            };
        }
    }
}
