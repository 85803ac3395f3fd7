/*
 * Scales a bound width by the number of strings in a bound list, with that count clamped to
 * between one and three. Missing or wrongly typed inputs give 0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace GarraRio.Wpf.Triggers.Properties.Converters
{
    internal sealed class UniformWidthConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length < 2)
            {
                return 0;
            }

            if (values[0] is not double width || values[1] is not IEnumerable<string> enumerable)
            {
                return 0;
            }

            // For example, width 170 with five strings clamps the count to 3, giving 3 * 170 /
            // 17.0 = 30. An empty list still counts as 1, giving 10.
            return Math.Min(Math.Max(enumerable.Count(), 1), 3) * width / 17.0;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
