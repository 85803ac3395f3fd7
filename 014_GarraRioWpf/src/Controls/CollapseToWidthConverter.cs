/*
 * Picks a width from a multi-binding: the normal width unless both leading flags are true, in
 * which case the collapsed width is returned.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Controls
{
    internal sealed class CollapseToWidthConverter : IMultiValueConverter
    {
        public object Convert(
            object[] values,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // Any other count returns the int 0, not a double; of the five slots only the first
            // four are read below.
            if (values.Length != 5)
                return 0;
            bool firstFlag = (values[0] as bool?).GetValueOrDefault();
            bool? secondFlag = values[1] as bool?;
            double? normalWidth = values[2] as double?;
            double? collapsedWidth = values[3] as double?;
            // A missing or non-bool flag counts as false and a missing width as 0.0; e.g. flags
            // (true, true) give values[3], while (true, false) give values[2].
            return !firstFlag || !secondFlag.GetValueOrDefault() ? normalWidth.GetValueOrDefault() : collapsedWidth.GetValueOrDefault();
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
