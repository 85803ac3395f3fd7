/*
 * Multi-binding converter that shows the range text when the third bound value is true, and the
 * literal text Auto otherwise.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.ChannelOptions
{
    internal sealed class ChannelRangeTextboxContentConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var rangeString = values[0] as string;

            // A null, non-bool or false third value all give Auto. The second bound value is not
            // read.
            if (values[2] as bool? != true)
            {
                return "Auto";
            }

            return rangeString;
        }

        public object[] ConvertBack(
            object value,
            Type[] targetTypes,
            object parameter,
            CultureInfo culture) => throw new NotImplementedException();
    }
}
