using System;
using System.Windows;
using System.Windows.Media;
using Rectangle = Velbebex.Common.Types.Drawing.Rectangle;

namespace ConverterSupport
{
    /// <summary>
    /// Where windows are, in device-independent units, and the scale from those units to the pixels of the
    /// display they are on.
    /// </summary>
    internal static class WindowPlacementHelper
    {
        /// <summary>
        /// The matrix from device-independent units to the pixels of the display <paramref name="visual"/> is
        /// on; the identity while it is on none.
        /// </summary>
        public static Matrix GetDpiMatrix(Visual visual)
        {
            return PresentationSource.FromVisual(visual)?.CompositionTarget?.TransformToDevice ?? Matrix.Identity;
        }

        /// <summary>The matrix that takes a point of <paramref name="window"/>'s units to its display's pixels.</summary>
        public static Matrix DetermineTransformationMatrix(Window window)
        {
            return GetDpiMatrix(window);
        }

        /// <summary>The size <paramref name="width"/> by <paramref name="height"/> of <paramref name="visual"/>, in its display's pixels.</summary>
        public static void GetPixelSize(Visual visual, double width, double height, out int pixelWidth, out int pixelHeight)
        {
            var toDevice = GetDpiMatrix(visual);
            pixelWidth = (int)Math.Round(width * toDevice.M11);
            pixelHeight = (int)Math.Round(height * toDevice.M22);
        }

        /// <summary>The window's bounds on the screen, in device-independent units.</summary>
        public static Rectangle GetVisualBounds(Window window)
        {
            return new Rectangle((int)window.Left, (int)window.Top, (int)window.ActualWidth, (int)window.ActualHeight);
        }

        /// <summary>The area the window takes on the display now.</summary>
        public static Rectangle GetDisplayArea(Window window)
        {
            return GetVisualBounds(window);
        }

        /// <summary>Moves the window's top-left corner to <paramref name="left"/>, <paramref name="top"/>; its size stays its own.</summary>
        public static void SetPosition(Window window, double left, double top, double width, double height)
        {
            window.Left = left;
            window.Top = top;
        }
    }
}
