/*
 * Gives the labelled image button a compact layout: a small-font label on top capped at 45 wide, a
 * 9 by 9 image on the left, and a minimum height of 30.
 */
using System.Windows;
using System.Windows.Controls;
using Velbebex.Services.Definitions;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal sealed class SmallImageLabelledButton : ImageLabelledButton
    {
        /// <summary>
        /// These local values outrank style setters.
        /// </summary>
        public SmallImageLabelledButton()
        {
            LabelLocation = Dock.Top;
            LabelFontSize = Fonts.ExtraSmall;
            LabelMaxWidth = 45;
            ImageLocation = Dock.Left;
            ImageWidth = 9;
            ImageHeight = 9;
            ImageMargin = new Thickness(3);
            LabelHorizontalAlignment = HorizontalAlignment.Left;
            LabelVerticalAlignment = VerticalAlignment.Center;
            this.MinHeight = 30;
        }
    }
}
