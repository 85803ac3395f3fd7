/*
 * Gives a themed ImageLabelledButton the same option-panel layout as
 * ColourVerticalImageLabelledButton: the image on top and a left-aligned, extra-small label below.
 * It uses the shared button sizes. Values are set in the constructor, so XAML or later code can
 * override them.
 */
using System.Windows;
using System.Windows.Controls;
using Velbebex.Services.Definitions;

namespace GarraRio.Wpf.Controls.Buttons.OptionPanel
{
    internal sealed class ThemedImageLabelledButton : ImageLabelledButton
    {
        public ThemedImageLabelledButton()
        {
            this.ImageLocation = Dock.Top;

            this.ImageWidth = Velbebex.Services.Definitions.Buttons.ImageAndIconButtons.ImageWidth;

            // A minimum width of 77 keeps the button from shrinking to fit a short label.
            this.MinWidth = 77;

            this.LabelMaxWidth = Velbebex.Services.Definitions.Buttons.ImageAndIconButtons.LabelWidth;

            this.ImageMargin = new Thickness(3.0, Velbebex.Services.Definitions.Buttons.ImageAndIconButtons.GapBetweenElementsInButton, 3.0, Velbebex.Services.Definitions.Buttons.ImageAndIconButtons.GapBetweenElementsInButton);

            this.VerticalAlignment = VerticalAlignment.Center;

            this.LabelVerticalAlignment =VerticalAlignment.Top;

            this.LabelLocation = Dock.Bottom;

            this.LabelHorizontalAlignment = HorizontalAlignment.Left;

            // The bottom label margin uses the shared gap to match the image spacing; the other
            // sides stay at 3.
            this.LabelMargin = new Thickness(3.0, 3.0, 3.0, Velbebex.Services.Definitions.Buttons.ImageAndIconButtons.GapBetweenElementsInButton);

            this.ImageHeight = Velbebex.Services.Definitions.Buttons.ImageAndIconButtons.ImageHeight;

            this.LabelFontSize = Fonts.ExtraSmall;
        }
    }
}
