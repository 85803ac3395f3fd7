using Velbebex.Services.Extensions;
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// Only ConvertBack is shown here; it throws because the colour cannot be turned back into a
    /// validity flag.
    /// </summary>
    internal sealed class IsValidToColourConverter : IValueConverter
    {
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException();
        }
    }
}
