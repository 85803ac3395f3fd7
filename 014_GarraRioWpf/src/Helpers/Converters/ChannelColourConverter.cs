/*
 * Converts the library's own Color type into a WPF SolidColorBrush by copying the alpha, red,
 * green and blue channels across one by one.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class ChannelColourConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            // Null or any other type yields a new brush with its default colour instead of
            // throwing.
            if (!(value is Velbebex.Common.Types.Drawing.Color valueColor))
            { return new SolidColorBrush(); }
            // A new Color starts with every channel at zero, so each of the four is assigned
            // explicitly.
            var colour = new System.Windows.Media.Color();
            colour.A = valueColor.A;
            colour.B = valueColor.B;
            colour.G = valueColor.G;
            colour.R = valueColor.R;
            return new SolidColorBrush(colour);
        }
        
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            throw new NotImplementedException();
        }
    }
}
