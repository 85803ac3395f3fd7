/*
 * Maps a bool to visibility for a binding: true shows the element, and false or any non-bool value
 * collapses it.
 */
namespace GarraRio.Wpf.Graph
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// The compact visibility converter.
    /// </summary>
    internal sealed class CompactVisibilityConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The type test comes before the cast, so null or a non-bool value counts as false and
            // is never unboxed.
            var canShow = value is bool && (bool)value;

            return canShow ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Visibility.Visible gives back true; Hidden, Collapsed and non-Visibility values
            // all give false.
            var isVisible = value is Visibility && (Visibility)value == Visibility.Visible;

            return isVisible;
        }
    }
}
