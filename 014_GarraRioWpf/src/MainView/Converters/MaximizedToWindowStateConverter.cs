using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.MainView.Converters
{
    /// <summary>
    /// The main window's maximized state, kept in its layout, to the window's state and back; a minimized
    /// window counts as not maximized.
    /// </summary>
    internal sealed class MaximizedToWindowStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is true ? WindowState.Maximized : WindowState.Normal;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is WindowState state && state == WindowState.Maximized;
    }
}
