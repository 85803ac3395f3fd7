/*
 * Shows an element only when two values arrive, the first true and the second false.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Controls
{
    internal sealed class ThumbsVisibilityConverter : IMultiValueConverter
    {
        public object Convert(
            object[] values,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // A null or non-bool value in either slot collapses the element, so (true, null) gives
            // Collapsed rather than Visible.
            if (values is not { Length: 2 } || values[0] is not bool first || values[1] is not bool second)
                return Visibility.Collapsed;
            return first && !second ? Visibility.Visible : Visibility.Collapsed;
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
