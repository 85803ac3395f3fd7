/*
 * Maps a bool to a resize cursor: true gives the horizontal SizeWE cursor and false the vertical
 * SizeNS. Anything that is not a bool, including null, gives the plain Arrow.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class BoolToCursorSizeDirectionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            // The as-cast to bool? yields null for non-bool input, and that is what routes it to
            // Arrow.
            var boolValue = value as bool?;
            return boolValue != null
                ? (
                    boolValue == true
                        ? Cursors.SizeWE
                        : Cursors.SizeNS
                )
                : Cursors.Arrow;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            throw new InvalidOperationException();
        }
    }
}
