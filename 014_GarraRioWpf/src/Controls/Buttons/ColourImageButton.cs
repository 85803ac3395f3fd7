/*
 * Adds five styling dependency properties to a SelectedButton: an icon resource key, the image's
 * width, height and margin, and a corner radius. Each property has a static registration paired
 * with a CLR wrapper that reads and writes it through GetValue and SetValue. Templates, styles and
 * bindings can then supply values, with the registered defaults used otherwise.
 */
namespace GarraRio.Wpf.Controls.Buttons
{
    using System.Windows;
    using ConverterSupport;
    using Velbebex.MVVM.Extensions;

    internal class ColourImageButton : SelectedButton
    {
        /// <summary>
        /// WPF expects the registered name to match the CLR wrapper's name, which the lambda refers
        /// to. The default string is a resource key, used when no IconResourceId is set.
        /// </summary>
        public static readonly DependencyProperty IconResourceIdProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression((ColourImageButton item) => item.IconResourceId),
            typeof(string),
            typeof(ColourImageButton),
            new PropertyMetadata("ICON_36_Home"));

        /// <summary>
        /// The width and height both default to 65.0, so the image is square unless one of them is
        /// overridden.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty = DependencyProperty.Register(
           ExpressionExtensions.GetPropertyNameFromTypedExpression((ColourImageButton item) => item.ImageWidth),
           typeof(double),
           typeof(ColourImageButton),
            new FrameworkPropertyMetadata(65.0));

        public static readonly DependencyProperty ImageHeightProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression((ColourImageButton item) => item.ImageHeight),
            typeof(double),
            typeof(ColourImageButton),
             new FrameworkPropertyMetadata(65.0));

        /// <summary>
        /// The default margin is 21 on the left and 3 on the top, right and bottom, which pushes
        /// the image away from the left edge.
        /// </summary>
        public static readonly DependencyProperty ImageMarginProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression((ColourImageButton item) => item.ImageMargin),
            typeof(Thickness),
            typeof(ColourImageButton),
            new FrameworkPropertyMetadata(new Thickness(21, 3, 3, 3)));

        /// <summary>
        /// The CornerRadii.CornerRadiusLarge value is cast to double and applied uniformly to all
        /// four corners.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression((ColourImageButton item) => item.CornerRadius),
            typeof(CornerRadius),
            typeof(ColourImageButton),
            new FrameworkPropertyMetadata(new CornerRadius((double)CornerRadii.CornerRadiusLarge)));

        public string IconResourceId
        {
            // XAML and bindings call SetValue directly rather than these wrappers, so any logic
            // added to a setter would be skipped there.
            get => (string)this.GetValue(IconResourceIdProperty);
            set => this.SetValue(IconResourceIdProperty, value);
        }

        public double ImageWidth
        {
            get => (double)this.GetValue(ImageWidthProperty);
            set => this.SetValue(ImageWidthProperty, value);
        }

        public double ImageHeight
        {
            get => (double)this.GetValue(ImageHeightProperty);
            set => this.SetValue(ImageHeightProperty, value);
        }

        public Thickness ImageMargin
        {
            get => (Thickness)this.GetValue(ImageMarginProperty);
            set => this.SetValue(ImageMarginProperty, value);
        }

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)this.GetValue(CornerRadiusProperty);
            set => this.SetValue(CornerRadiusProperty, value);
        }
    }
}
