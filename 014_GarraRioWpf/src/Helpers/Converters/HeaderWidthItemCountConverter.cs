/*
 * Splits a header width evenly among a number of items, returning 0 when the inputs cannot give a
 * width.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Velbebex.MVVM.Converters;
using Velbebex.Services;
using Velbebex.Services.Definitions;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// Divides a width ([0]) by an item count ([1]) to give the width of each item.
    /// </summary>
    internal sealed class HeaderWidthItemCountConverter : IMultiValueConverter
    {
        /// <inheritdoc />
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Exactly two values are expected; any other count returns the int 0, not a double.
            if (values.Length != 2)
                return 0;

            // A value of the wrong type, such as a width bound as an int, becomes null here and so
            // returns 0.
            var cellWidth = values[0] as double?;
            var newItemCount = values[1] as int?;

            // A count of zero would give infinity, so 0 is returned instead.
            if (cellWidth == null || newItemCount == null || newItemCount == 0)
                return 0;

            // Example: a width of 300 with 4 items gives 75.0.
            return cellWidth.Value / newItemCount;
        }

        /// <inheritdoc />
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
