/*
 * Lays out an ImageLabelledButton with a 33 by 33 image docked at the top under a 21-unit top
 * margin and a centred extra-small label. The label may grow to 76 units wide. The button is held
 * at exactly 75 units high and at least 77 wide.
 */
using System.Windows;
using System.Windows.Controls;
using Velbebex.Services.Definitions;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal sealed class VerticalImageLabelledMediumButton : ImageLabelledButton
    {
        public VerticalImageLabelledMediumButton()
        {
            LabelLocation = Dock.Left;
            LabelMaxWidth = 76;
            LabelVerticalAlignment = VerticalAlignment.Top;
            LabelHorizontalAlignment = HorizontalAlignment.Center;
            LabelFontSize = Fonts.ExtraSmall;
            ImageLocation = Dock.Top;
            ImageMargin = new Thickness(3, 21, 3, 3);
            ImageWidth = 33;
            MinHeight = 75;
            VerticalAlignment = VerticalAlignment.Top;
            ImageHeight = 33;
            MinWidth = 77;
            MaxHeight = 75;
        }
    }
}
