/*
 * Shows an element only when a bool flag is true and a sequence holds at least a minimum number of
 * items, both taken from fixed positions in a multi-binding. The minimum comes from the converter
 * parameter. Too few values or a wrong type collapses the element.
 */
namespace GarraRio.Wpf.Helpers.Converters
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;

    using ConverterSupport;

    internal sealed class BoolAndMinimumCountToCollapsedVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length < IntLookup.bqw(3))
            {
                return Visibility.Collapsed;
            }

            int parsedCount;
            // A null or non-numeric parameter falls back to a default from the lookup. Example:
            // parameter "2" with three items and the flag true gives Visible, while one item gives
            // Collapsed.
            int minimumCount = parameter == null || !int.TryParse(parameter as string, out parsedCount)
                ? IntLookup.bqw(0)
                : parsedCount;

            var flagObject = values[IntLookup.bqw(1)];
            if (!(flagObject is bool))
            {
                return Visibility.Collapsed;
            }

            var flag = (bool)flagObject;

            // Through covariance only sequences of reference types match IEnumerable<object>, so a
            // list of ints yields null here and collapses the element.
            var items = values[IntLookup.bqw(0)] as IEnumerable<object>;
            if (items == null)
            {
                return Visibility.Collapsed;
            }

            // Count() walks the whole sequence on each conversion unless the sequence is a
            // collection.
            return flag && items.Count() >= minimumCount ? Visibility.Visible : Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
