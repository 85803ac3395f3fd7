/*
 * Inverse of the compact converter: true collapses the element, and false or a non-bool value
 * shows it.
 */
namespace GarraRio.Wpf.Graph
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// The main visibility converter.
    /// </summary>
    internal sealed class MainVisibilityConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-bool and null values count as false, so the element stays visible.
            var canShow = value is bool && (bool)value;

            return canShow ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Visibility orders Visible below Hidden and Collapsed, so this is true for either
            // hidden state and false for Visible or a non-Visibility value.
            var isVisible = value is Visibility && (Visibility)value > Visibility.Visible;

            return isVisible;
        }
    }
}
