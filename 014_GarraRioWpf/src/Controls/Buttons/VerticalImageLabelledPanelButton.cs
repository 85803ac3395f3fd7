/*
 * Fixes a MoreToolsButton at 77 by 77 units. It has a 74 by 78 image docked at the top under an
 * 8-unit margin and a centred extra-small label up to 55 units wide, with 4-unit side margins and
 * 8-unit top and bottom margins. BetaIconResource is set to the BetaIconTopLeft key.
 */
using System.Windows;
using System.Windows.Controls;
using Velbebex.Services.Definitions;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal sealed class VerticalImageLabelledPanelButton : MoreToolsButton
    {
        public VerticalImageLabelledPanelButton()
        {
            LabelLocation = Dock.Left;
            LabelMaxWidth = 55;
            LabelVerticalAlignment = VerticalAlignment.Center;
            LabelHorizontalAlignment = HorizontalAlignment.Center;
            LabelFontSize = Fonts.ExtraSmall;
            ImageLocation = Dock.Top;
            MaxHeight = 77;
            MaxWidth = 77;
            MinHeight = 77;
            MinWidth = 77;
            ImageMargin = new Thickness(3, 8, 3, 3);
            ImageWidth = 74;
            VerticalAlignment = VerticalAlignment.Top;
            ImageHeight = 78;
            BetaIconResource = "BetaIconTopLeft";
            LabelMargin = new Thickness(4, 8, 4, 8);
            HorizontalContentAlignment = HorizontalAlignment.Center;
        }
    }
}
