/*
 * Hides an element when two bound EngineeringNumber values differ and shows it when they are
 * equal, given exactly two inputs.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Velbebex.Common.Types.Engineering;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class ChangedValueToHiddenConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            if (values == null || values.Length != 2)
            { return Visibility.Visible; }

            var value1 = values[1] as EngineeringNumber;
            var value0 = values[0] as EngineeringNumber;

            // Any other shape of input defaults to Visible: a null array, a wrong count or an
            // entry that is not an EngineeringNumber. Only a confirmed difference, judged by
            // EngineeringNumber.Equals, hides the element.
            if (value1 == null || value0 == null || value0.Equals(value1))
            { return Visibility.Visible; }

            return Visibility.Hidden;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo cultureInfo)
        {
            throw new NotImplementedException();
        }
    }
}
