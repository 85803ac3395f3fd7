/*
 * Defines a table-style variant of the image-and-label button whose whole layout is fixed in its
 * constructor: image and label sizes, margins, border, corner radius, font size and the docking
 * sides of label and image.
 */
using ConverterSupport;
using Velbebex.Services.Definitions;
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal sealed class HorizontalImageLabelledTableButton : ImageLabelledButton
    {
        public HorizontalImageLabelledTableButton()
        { 
            ImageMargin = new Thickness(21, 8, 21, 8);

            MinWidth = 72;
            ImageWidth = 71;
            MinHeight = 33;
            ImageHeight = 13;

            // Runs after the ImageLabelledButton constructor, so this 4-unit border replaces the
            // zero thickness set there.
            BorderThickness = new Thickness(4);
            CornerRadius = new CornerRadius(CornerRadii.CornerRadiusNormal);

            LabelMargin = new Thickness(8);

            LabelFontSize = Fonts.Medium;
            LabelHorizontalAlignment = HorizontalAlignment.Left;
            LabelVerticalAlignment = VerticalAlignment.Center;
            LabelLocation = Dock.Bottom;
            LabelHeight = 13;
            LabelMaxWidth = 57;

            ImageLocation = Dock.Left;
        }
    }
}
