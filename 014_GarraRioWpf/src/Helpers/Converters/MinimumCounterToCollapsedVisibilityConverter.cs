/*
 * Shows an element only when a bound sequence has at least a minimum number of items, with the
 * minimum taken from the converter parameter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class MinimumCounterToCollapsedVisibilityConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // A missing or non-int parameter means a minimum of 1; with "3", two items collapse
            // the element and three show it.
            var minimumValue = parameter is null || !Int32.TryParse(parameter as string, out Int32 finalValue) ? 1 : finalValue;

            // A List<int> does not match IEnumerable<Object> and so collapses.
            return value is not IEnumerable<Object> enumerable ? Visibility.Collapsed : enumerable.Count() >= minimumValue ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
