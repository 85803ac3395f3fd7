/*
 * Shows an element only when the first of two flags is true and the second is false.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Controls
{
    internal sealed class StateButtonVisibilityConverter : IMultiValueConverter
    {
        public object Convert(
            object[] values,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // A binding with any other number of values keeps the element collapsed.
            if (values.Length != 2)
                return Visibility.Collapsed;
            bool firstValue = (values[0] as bool?).GetValueOrDefault();
            // Null or non-bool values count as false, so a null first value hides the element and
            // a null second value does not; e.g. (true, null) gives Visible.
            bool secondValue = (values[1] as bool?).GetValueOrDefault();
            return !firstValue || secondValue ? Visibility.Collapsed : Visibility.Visible;
        }

        public object[] ConvertBack(
            object value,
            Type[] targetTypes,
            object parameter,
            CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
