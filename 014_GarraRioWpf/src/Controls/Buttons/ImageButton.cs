/*
 * Adds dependency properties for image width, height, margin and corner radius on top of the
 * themed image button, for styles and templates to read. Width and height default to the shared
 * icon size, the margin to 21,3,3,3 and the radius to the large corner constant. Anyone can read
 * the margin, but only this class and its subclasses can write it, because it is registered
 * read-only and its key is protected.
 */
using ConverterSupport;
using JetBrains.Annotations;
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Velbebex.MVVM.Extensions;
using Velbebex.Services.Definitions;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal class ImageButton : ThemedImageButton
    {
        public double ImageWidth
        {
            get => (double) GetValue( ImageWidthProperty);
            set => SetValue( ImageWidthProperty, value);
        }

        public double ImageHeight
        {
            get => (double) GetValue( ImageHeightProperty);
            set => SetValue( ImageHeightProperty, value);
        }

        public Thickness ImageMargin
        {
            get => (Thickness) GetValue( ImageMarginProperty);
            protected set => SetValue( ImageMarginPropertyKey, value);
        }

        public CornerRadius CornerRadius
        {
            get => (CornerRadius) GetValue( CornerRadiusProperty);
            set => SetValue( CornerRadiusProperty, value);
        }

        /// <summary>
        /// Defaults come from the shared icon size, so buttons that never set ImageWidth or
        /// ImageHeight all get the same image size.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty = DependencyProperty.Register(
            ( (Expression<Func<ImageButton, object>>) (o => o.ImageWidth)).GetPropertyNameFromTypedExpression(),
            typeof( double),
            typeof( ImageButton),
            new FrameworkPropertyMetadata( AppColours.IconSize.Width)
        );

        public static readonly DependencyProperty ImageHeightProperty = DependencyProperty.Register(
            ( (Expression<Func<ImageButton, object>>) (o => o.ImageHeight)).GetPropertyNameFromTypedExpression(),
            typeof( double),
            typeof( ImageButton),
            new FrameworkPropertyMetadata( AppColours.IconSize.Height)
        );

        /// <summary>
        /// Read-only registration: SetValue needs this key, so only code that can reach this
        /// protected field can change the margin, as HorizontalImageLabelledTableButton does.
        /// </summary>
        protected static readonly DependencyPropertyKey ImageMarginPropertyKey = DependencyProperty.RegisterReadOnly(
            ( (Expression<Func<ImageButton, object>>) (o => o.ImageMargin)).GetPropertyNameFromTypedExpression(),
            typeof( Thickness),
            typeof( ImageButton),
            new FrameworkPropertyMetadata( new Thickness( 21, 3, 3, 3))
        );

        /// <summary>
        /// Static fields initialize in source order, so this line must stay below the key it reads
        /// or it would dereference null during type initialization.
        /// </summary>
        public static readonly DependencyProperty ImageMarginProperty = ImageMarginPropertyKey.DependencyProperty;

        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
            ( (Expression<Func<ImageButton, object>>) (o => o.CornerRadius)).GetPropertyNameFromTypedExpression(),
            typeof( CornerRadius),
            typeof( ImageButton),
            new FrameworkPropertyMetadata( new CornerRadius( CornerRadii.CornerRadiusLarge))
        );

    }
}
