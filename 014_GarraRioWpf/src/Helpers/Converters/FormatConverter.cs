using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// Format converter, which takes a value, and a format string (converter param)
    /// and returns a formatted string, this is useful as the "{0:F3}" on the binding
    /// leaves the text box empty when empty, but the string format overlay keeps
    /// that in really nicely.
    /// </summary>
    internal sealed class FormatConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            // Any value is formatted; when the value is null the
            // format string itself is shown.
            var format = parameter as string;

            if (value == null && format == null)
                return string.Empty;

            if (value == null)
                return format;

            if (format == null)
                return value;
                
            // The format is applied to the value, so numeric specifiers such as F3 take effect
            // on it.
            return string.Format(format, value);
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
