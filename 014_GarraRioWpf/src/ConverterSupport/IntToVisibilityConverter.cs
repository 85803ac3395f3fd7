/*
 * Maps a count-like int to a Visibility for one-way bindings.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ConverterSupport
{
    internal sealed class IntToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Zero or negative ints show the element; positive ints and non-int values, null included,
        /// collapse it.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is not int intVal || intVal > 0 ? Visibility.Collapsed : Visibility.Visible;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
