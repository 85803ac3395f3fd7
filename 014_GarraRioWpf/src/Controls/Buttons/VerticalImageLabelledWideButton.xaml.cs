/*
 * Presets a wide image-labelled button that stacks its image above its label and keeps it at one
 * fixed height.
 */
using System.Windows;
using System.Windows.Controls;
using Velbebex.Services.Definitions;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal sealed class VerticalImageLabelledWideButton : ImageLabelledButton
    {
        public VerticalImageLabelledWideButton()
        {
            // Docking the label at the bottom and the image at the top puts the image above the
            // text.
            LabelLocation = Dock.Bottom;
            VerticalAlignment = VerticalAlignment.Stretch;
            ImageLocation = Dock.Top;
            MinWidth = Dimensions.TenStoplightedTextBoxKeypadWidth;
            MinHeight = Dimensions.EightySix;
            // Equal minimum and maximum heights pin the button to one height, whatever its
            // content.
            MaxHeight = Dimensions.EightySix;
            // The larger top inset pushes the image down from the upper edge, while the other
            // three sides keep a small gap.
            ImageMargin = new Thickness(
                Dimensions.Three, Dimensions.TwentyEight, Dimensions.Three, Dimensions.Three);
            LabelFontSize = Fonts.ExtraSmall;
            LabelHorizontalAlignment = HorizontalAlignment.Stretch;
            LabelVerticalAlignment = VerticalAlignment.Stretch;
            LabelMaxWidth = Dimensions.SeventyFive;
            ImageHeight = Dimensions.FortyThree;
            ImageWidth = Dimensions.FortyThree;
        }
    }
}
