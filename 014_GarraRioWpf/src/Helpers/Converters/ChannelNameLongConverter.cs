/*
 * Truncates a string to a maximum length taken from the converter parameter, and to 15 characters
 * when no usable parameter is given.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class ChannelNameLongConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            if (value == null)
            {
                return null;
            }
           
            var characters = 15;

            // A failed TryParse leaves characters at 0, so 15 is restored here. With parameter
            // "8", "Channel Alpha" becomes "Channel ".
            if (parameter != null && int.TryParse(parameter.ToString(), out characters) == false)
            {
                characters = 15;
            }
            
            var stringValue = value as string;

            // Non-string values pass through unchanged, and strings shorter than the limit come
            // back whole.
            return stringValue != null
                ? stringValue.Substring(0, Math.Min(characters, stringValue.Length))
                : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            throw new NotImplementedException();
        }
    }
}
