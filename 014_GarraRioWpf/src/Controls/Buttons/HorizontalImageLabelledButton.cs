/*
 * Lays out an image-labelled button horizontally: a 65 by 65 image on the left with a 21 left
 * margin, and a medium-size label on the right, left-aligned and centred vertically. The label is
 * capped at a width of 57 and the button has a minimum height of 70.
 */
using System.Windows;
using System.Windows.Controls;
using Velbebex.Services.Definitions;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal sealed class HorizontalImageLabelledButton : ImageLabelledButton
    {
        public HorizontalImageLabelledButton()
        {
            ImageLocation = Dock.Left;
            // The chained assignment sets the height to 65 first, then gives the width that same
            // value.
            ImageWidth = ImageHeight = 65;
            ImageMargin = new Thickness(21, 3, 3, 3);
            LabelLocation = Dock.Right;
            LabelFontSize = Fonts.Medium;
            MinHeight = 70;
            LabelMaxWidth = 57;
            LabelVerticalAlignment = VerticalAlignment.Center;
            LabelHorizontalAlignment = HorizontalAlignment.Left;
        }
    }
}
