/*
 * Turns a PanelPosition into a bool that is true only for PanelPosition.Left.
 */
using Velbebex.Services.Layouts;
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class PanelPositionIsLeftConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or a value that is not a PanelPosition throws ArgumentException rather than
            // returning a fallback, so the binding source must always supply a PanelPosition.
            if (value is not PanelPosition position)
                throw new ArgumentException("Value for converter is not a PanelPosition. Binding error?");

            return position == PanelPosition.Left;
        }

        /// <summary>This is a one-way converter. Cannot convert back (this method will throw)</summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
