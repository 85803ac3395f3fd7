/*
 * Sets up an ImageButton for the title bar with a 13 by 13 image, a 3-unit image margin, 3-unit
 * rounded corners and pixel snapping.
 */
using System.Windows;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal sealed class TitleBarImageButton : ImageButton
    {
        public TitleBarImageButton()
        {
            ImageWidth = 13;
            ImageMargin = new Thickness(3);
            SnapsToDevicePixels = true;
            CornerRadius = new CornerRadius(3);
            ImageHeight = 13;
        }

    }
}
