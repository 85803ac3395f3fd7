/*
 * Takes the first of exactly three bound values and, when it is a string, returns it cut to at
 * most 15 characters.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Velbebex.Resources;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class ChannelNameMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other count of inputs returns the shared unavailable text resource instead.
            if (values.Length != 3)
            { return Strings.Support_Unavailable; }

            var converted = values[0] as string;

            // When values[0] is not a string, this branch leaves converted null, so the method
            // returns null.
            if (converted == null)
            {
                converted = values[0] as string;
            }
            else
            {
                return converted.Substring(0, Math.Min(15, converted.Length));
            }

            return converted;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
