/*
 * Binds a bool to a window's state in both directions. Forward, true means Maximized, and false or
 * non-bool input means Normal. Back, Maximized gives true and Normal gives false.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class BoolToWindowState : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            var boolValue = value as bool?;
            return boolValue != null
                ? (
                    boolValue == true
                        ? WindowState.Maximized
                        : WindowState.Normal
                )
                : WindowState.Normal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            // Converting back needs a WindowState, and anything else throws before the comparison.
            var windowState = value as WindowState? ?? throw new Exception("Invalid type or format!");
            
            // Minimized has no bool counterpart, so it throws instead of being mapped.
            return windowState == WindowState.Maximized
                ? true as bool?
                : windowState == WindowState.Normal
                    ? false as bool?
                    : throw new Exception("Invalid value to convert!");
        }
    }
}
