/*
 * Holds three dependency properties with no logic of its own: a containing user control, a corner
 * radius and a selection flag. The wrappers only read and write the dependency property store, so
 * values set through XAML, styles or bindings show up the same way.
 */
using System.Windows;
using System.Windows.Controls;
using ConverterSupport;

namespace GarraRio.Wpf.Controls
{
    internal sealed class BasicLozenge : ContentControl
    {
        /// <summary>
        /// Registered without metadata, so its default is null until it is set.
        /// </summary>
        public static readonly DependencyProperty ContainerControlProperty = DependencyProperty.Register(nameof(ContainerControl), typeof(UserControl), typeof(BasicLozenge));

        public UserControl ContainerControl
        {
            get => (UserControl)GetValue(ContainerControlProperty);
            set => SetValue(ContainerControlProperty, value);
        }

        /// <summary>
        /// The single-value CornerRadius constructor gives all four corners the same radius, taken
        /// from CornerRadii.CornerRadiusNormal; the metadata supplies only this default and no
        /// change callback.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(BasicLozenge), new UIPropertyMetadata(new CornerRadius(CornerRadii.CornerRadiusNormal)));

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(BasicLozenge), new UIPropertyMetadata(false));

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }
    }
}
