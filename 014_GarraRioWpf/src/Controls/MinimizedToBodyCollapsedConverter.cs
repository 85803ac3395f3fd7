/*
 * Maps true to Collapsed and any other value to Visible, and reverses that mapping on the way
 * back.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Controls
{
    internal sealed class MinimizedToBodyCollapsedConverter : IValueConverter
    {
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // Null or non-bool input counts as false, so the body stays visible.
            if (value is not bool flag || !flag)
                return Visibility.Visible;
            return Visibility.Collapsed;
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // Hidden and Collapsed both rank above Visible in the enum, so either converts back to
            // true.
            if (value is Visibility)
                return (Visibility) value > Visibility.Visible;
            return false;
        }
    }
}
