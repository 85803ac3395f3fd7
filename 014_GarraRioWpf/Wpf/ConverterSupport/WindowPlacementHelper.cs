using System;
using System.Windows;
using System.Windows.Media;
using Rectangle = Velbebex.Common.Types.Drawing.Rectangle;

namespace ConverterSupport
{
    /// <summary>
    /// Window positions and sizes between the views' device-independent units and the screen's
    /// pixels.
    /// </summary>
    internal static class WindowPlacementHelper
    {
        /// <summary>
        /// The matrix from <paramref name="visual"/>'s units to screen pixels (identity while it is
        /// not shown).
        /// </summary>
        public static Matrix GetDpiMatrix(Visual visual)
        {
            PresentationSource source = visual == null ? null : PresentationSource.FromVisual(visual);
            return source?.CompositionTarget?.TransformToDevice ?? Matrix.Identity;
        }

        /// <summary>
        /// The matrix from <paramref name="window"/>'s units to screen pixels.
        /// </summary>
        public static Matrix DetermineTransformationMatrix(Window window) => GetDpiMatrix(window);

        /// <summary>
        /// A size in <paramref name="element"/>'s units as whole screen pixels.
        /// </summary>
        public static void GetPixelSize(Visual element, double width, double height, out int pixelWidth, out int pixelHeight)
        {
            Matrix matrix = GetDpiMatrix(element);
            pixelWidth = (int)Math.Round(width * matrix.M11);
            pixelHeight = (int)Math.Round(height * matrix.M22);
        }

        /// <summary>
        /// Where <paramref name="window"/> stands and how large it is, in its own units (whole).
        /// </summary>
        public static Rectangle GetVisualBounds(Window window) =>
            new Rectangle((int)window.Left, (int)window.Top, (int)window.ActualWidth, (int)window.ActualHeight);

        /// <summary>
        /// The area <paramref name="window"/> covers on the screen, in its own units.
        /// </summary>
        public static Rectangle GetDisplayArea(Window window) => GetVisualBounds(window);

        /// <summary>
        /// Moves <paramref name="window"/> to (<paramref name="x"/>, <paramref name="y"/>) and gives it
        /// the size asked for (a size of zero or less leaves that side as it is).
        /// </summary>
        public static void SetPosition(Window window, double x, double y, double width, double height)
        {
            window.Left = x;
            window.Top = y;
            if (width > 0)
            {
                window.Width = width;
            }

            if (height > 0)
            {
                window.Height = height;
            }
        }
    }
}

namespace ConverterSupport
{
    /// <summary>
    /// Handles a digital-trigger entry's request to move the focus to another point (its
    /// <see cref="ItemRoutedEventArgs"/> carry the point's index).
    /// </summary>
    internal delegate void PassFocusHandler(object sender, ItemRoutedEventArgs e);
}
