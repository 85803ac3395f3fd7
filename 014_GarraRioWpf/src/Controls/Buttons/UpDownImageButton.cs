/*
 * Sets up an ImageButton with a 9 by 9 image, a 3-unit image margin and pixel snapping.
 */
using System.Windows;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal class UpDownImageButton : ImageButton
    {
        public UpDownImageButton()
        {
            ImageWidth = 9;
            ImageMargin = new Thickness(3);
            ImageHeight = 9;
            SnapsToDevicePixels = true;
        }

    }
}
