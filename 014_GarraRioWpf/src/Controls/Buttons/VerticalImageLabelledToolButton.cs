/*
 * Fixes a MoreToolsButton at 77 units wide and 79 high. It has a 74 by 66 image docked at the top,
 * inset 21 units on each side, and a centred extra-small label up to 55 units wide with 4 and
 * 8-unit margins. BetaIconResource is set to the BetaIconTopRight key.
 */
using System.Windows;
using System.Windows.Controls;
using Velbebex.Services.Definitions;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal sealed class VerticalImageLabelledToolButton : MoreToolsButton
    {
        public VerticalImageLabelledToolButton()
        {
            LabelLocation = Dock.Left;
            LabelMaxWidth = 55;
            LabelVerticalAlignment = VerticalAlignment.Center;
            LabelHorizontalAlignment = HorizontalAlignment.Center;
            LabelFontSize = Fonts.ExtraSmall;
            LabelMargin = new Thickness(4, 8, 4, 8);
            ImageLocation = Dock.Top;
            ImageHeight = 66;
            MaxHeight = 79;
            ImageMargin = new Thickness(21, 8, 21, 3);
            ImageWidth = 74;
            VerticalAlignment = VerticalAlignment.Top;
            MinHeight = 79;
            MinWidth = 77;
            MaxWidth = 77;
            BetaIconResource = "BetaIconTopRight";
        }
    }
}
