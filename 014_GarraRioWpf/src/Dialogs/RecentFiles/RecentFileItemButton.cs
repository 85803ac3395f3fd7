/*
 * Adds an icon image, a file name and a label height limit to the inherited coloured image button
 * for a recent-file entry. The constructor presets where the label and image are placed. IconImage
 * and FileName are read and written through WPF dependency properties, so bindings and styles can
 * set them.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GarraRio.Wpf.Controls.Buttons;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.Common.Types.Extensions;
using Velbebex.MVVM;
using Velbebex.MVVM.Core;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.Interfaces;
using Velbebex.Resources;
using Velbebex.Services.Definitions;
using Fonts = Velbebex.Services.Definitions.Fonts;
using Velbebex.Services.Interfaces;
using Velbebex.ViewModels.Dialogs.RecentFiles;
using Velbebex.Common.Extensions;

namespace GarraRio.Wpf.Dialogs.RecentFiles
{
    internal sealed class RecentFileItemButton : ColourImageLabelledButton
    {
        /// <summary>
        /// No metadata is given here, so IconImage defaults to null until it is set or bound.
        /// </summary>
        public static DependencyProperty IconImageProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<RecentFileItemButton>(recentFileItemButton => recentFileItemButton.IconImage), typeof(IImage), typeof(RecentFileItemButton));
        /// <summary>
        /// Defaults to the empty string, so FileName reads as "" rather than null before any value
        /// is assigned.
        /// </summary>
        public static DependencyProperty FileNameProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<RecentFileItemButton>(recentFileItemButton => recentFileItemButton.FileName), typeof(string), typeof(RecentFileItemButton), new PropertyMetadata(string.Empty));
        /// <summary>
        /// Defaults to 26.0. Each name here is computed from a typed lambda over the matching
        /// wrapper property rather than written as a string literal.
        /// </summary>
        public static DependencyProperty LabelMaxHeightProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<RecentFileItemButton>(recentFileItemButton => recentFileItemButton.LabelMaxHeight), typeof(double), typeof(RecentFileItemButton), new PropertyMetadata(26.0));

        /// <summary>
        /// Presets the inherited placement: the label is docked at the bottom, aligned left and top
        /// in a small font, and the image is docked on the left.
        /// </summary>
        public RecentFileItemButton()
        {
            LabelLocation = Dock.Bottom;
            LabelHorizontalAlignment = HorizontalAlignment.Left;
            ImageLocation = Dock.Left;
            LabelFontSize = Fonts.Small;
            LabelVerticalAlignment = VerticalAlignment.Top;
        }

        public IImage IconImage
        {
            get
            {
                return (IImage)GetValue(IconImageProperty);
            }
            set
            {
                SetValue(IconImageProperty, value);
            }
        }

        public string FileName
        {
            get
            {
                return (string)GetValue(FileNameProperty);
            }
            set
            {
                SetValue(FileNameProperty, value);
            }
        }

        /// <summary>
        /// Uses ordinary get and set on the private field below, outside the WPF property system.
        /// </summary>
        public double LabelMaxHeight
        {
            get
            {
                return this.labelMaxHeight;
            }
            set
            {
                this.labelMaxHeight = value;
            }
        }

        private double labelMaxHeight;
    }
}
