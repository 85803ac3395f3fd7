/*
 * Turns a pair of bound integers into display text for a multi-binding by passing the first value
 * as pre and the second as id to SamplesHelper.GetSamplesString; any missing or non-int input
 * gives an empty string instead.
 */
namespace GarraRio.Wpf.Toolbars.Converters;
using System;
using System.Globalization;
using System.Windows.Data;
using Velbebex.Services.Helpers;

internal sealed class SamplesToStringConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // Guards the two index reads below, so fewer than two values gives empty text.
        if (values.Length < 2)
        {
            return string.Empty;
        }

        int pre = default;
        {
            object preValue = values[0];
            if (preValue is int)
            {
                pre = (int)preValue;
            }
            else
            {
                // A non-int first value, including null or DependencyProperty.UnsetValue, gives
                // empty text.
                return string.Empty;
            }
        }

        {
            object value = values[1];
            if (value is int id)
            {
                return SamplesHelper.GetSamplesString(pre, id);
            }
        }

        // Reached when the second value is not an int.
        return string.Empty;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
