/*
 * Lays out an ImageLabelledButton with a 33 by 33 image docked at the top and pushed down by a
 * 21-unit top margin. It has a centred extra-small label up to 28 units wide. The button is held
 * at exactly 75 units high and at least 74 wide.
 */
using System.Windows;
using System.Windows.Controls;
using Velbebex.Services.Definitions;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal sealed class VerticalImageLabelledButton : ImageLabelledButton
    {
        public VerticalImageLabelledButton()
        {
            LabelLocation = Dock.Left;
            LabelMaxWidth = 28;
            LabelVerticalAlignment = VerticalAlignment.Top;
            LabelHorizontalAlignment = HorizontalAlignment.Center;
            LabelFontSize = Fonts.ExtraSmall;
            ImageLocation = Dock.Top;
            ImageMargin = new Thickness(3, 21, 3, 3);
            ImageWidth = 33;
            MaxHeight = 75;
            VerticalAlignment = VerticalAlignment.Top;
            ImageHeight = 33;
            MinWidth = 74;
            MinHeight = 75;
        }

    }
}
