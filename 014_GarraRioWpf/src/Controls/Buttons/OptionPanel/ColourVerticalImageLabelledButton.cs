/*
 * Sets up a ColourImageLabelledButton for the option panel with the image docked above a
 * left-aligned, extra-small label. Sizes and gaps come from the shared button definitions. The
 * constructor applies every setting, so later values from XAML or code replace them.
 */
using System.Windows;
using System.Windows.Controls;
using Velbebex.Services.Definitions;

namespace GarraRio.Wpf.Controls.Buttons.OptionPanel
{
    internal sealed class ColourVerticalImageLabelledButton : ColourImageLabelledButton
    {
        public ColourVerticalImageLabelledButton()
        {
            this.ImageLocation = Dock.Top;

            this.ImageWidth = Velbebex.Services.Definitions.Buttons.ImageAndIconButtons.ImageWidth;

            // A minimum width of 77 stops short labels from narrowing the button below that size.
            this.MinWidth = 77;

            this.LabelMaxWidth = Velbebex.Services.Definitions.Buttons.ImageAndIconButtons.LabelWidth;

            // The shared gap goes above and below the image, with a fixed 3-unit margin on each
            // side.
            this.ImageMargin = new Thickness(3.0, Velbebex.Services.Definitions.Buttons.ImageAndIconButtons.GapBetweenElementsInButton, 3.0, Velbebex.Services.Definitions.Buttons.ImageAndIconButtons.GapBetweenElementsInButton);

            this.VerticalAlignment = VerticalAlignment.Center;

            this.LabelVerticalAlignment =VerticalAlignment.Top;

            this.LabelLocation = Dock.Bottom;

            this.LabelHorizontalAlignment = HorizontalAlignment.Left;

            // Only the label's bottom margin uses the shared gap; its other sides stay at 3.
            this.LabelMargin = new Thickness(3.0, 3.0, 3.0, Velbebex.Services.Definitions.Buttons.ImageAndIconButtons.GapBetweenElementsInButton);

            this.ImageHeight = Velbebex.Services.Definitions.Buttons.ImageAndIconButtons.ImageHeight;

            this.LabelFontSize = Fonts.ExtraSmall;
        }
    }
}
