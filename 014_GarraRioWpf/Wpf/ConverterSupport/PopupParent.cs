using System.Windows;
using Velbebex.Services.PopupService;
using Rectangle = Velbebex.Common.Types.Drawing.Rectangle;

namespace ConverterSupport
{
    /// <summary>
    /// A control that a popup is placed against; its bounds and its screen's working area are in the
    /// device-independent units of the screen (96 to the inch).
    /// </summary>
    internal sealed class PopupParent : IPopupParent
    {
        public PopupParent(FrameworkElement frameworkElement)
        {
            FrameworkElement = frameworkElement;
        }

        public FrameworkElement FrameworkElement { get; }

        /// <inheritdoc />
        public Rectangle? Bounds
        {
            get
            {
                if (FrameworkElement == null || !FrameworkElement.TryGetDpiPosition(new Point(0, 0), out var topLeft))
                    return null;
                return new Rectangle((int)topLeft.X, (int)topLeft.Y, (int)FrameworkElement.ActualWidth, (int)FrameworkElement.ActualHeight);
            }
        }

        /// <inheritdoc />
        public Rectangle? WorkingArea
        {
            get
            {
                var screen = ScreenEnumerator.GetScreens().GetElementScreen(FrameworkElement);
                if (screen == null)
                    return null;
                var toDevice = WindowPlacementHelper.GetDpiMatrix(FrameworkElement);
                var area = screen.WorkingArea;
                return new Rectangle((int)(area.X / toDevice.M11), (int)(area.Y / toDevice.M22), (int)(area.Width / toDevice.M11), (int)(area.Height / toDevice.M22));
            }
        }
    }
}
