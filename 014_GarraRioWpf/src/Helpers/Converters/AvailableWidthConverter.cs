/*
 * Computes the width left over in a multi-binding. The first value is the total available width,
 * and the actual width of every FrameworkElement among the values is subtracted from it. The
 * result is then clamped at a floor.
 */
namespace GarraRio.Wpf.Helpers.Converters
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;

    using ConverterSupport;

    internal sealed class AvailableWidthConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length == 0)
            {
                return null;
            }

            var availableWidthObject = values[0];
            if (!(availableWidthObject is double))
            {
                return null;
            }

            var availableWidth = (double)availableWidthObject;
            // The first value is a double, so it is never counted here, and nulls and other
            // non-element values are skipped. Example: 300 available with elements 100 and 50 wide
            // gives 150.
            var frameworkElements = values.Where(obj => obj is FrameworkElement).Cast<FrameworkElement>();

            foreach (var frameworkElement in frameworkElements)
            {
                availableWidth -= frameworkElement.ActualWidth;
            }

            // Clamps at a floor so the result never drops below it. Note that this branch returns
            // the floor as a double.
            if (availableWidth < IntLookup.bqz(3))
            {
                return (double)IntLookup.bqz(3);
            }

            return availableWidth;
        }

        /// <summary>
        /// Returns null rather than throwing.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => null;
    }
}
