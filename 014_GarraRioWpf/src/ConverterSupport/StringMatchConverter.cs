namespace ConverterSupport;

using System;
using System.Globalization;
using System.Windows.Data;

/// <summary>
/// Takes two strings, the value and a target, and converts to a boolean by comparing them for equality
/// </summary>
internal sealed class StringMatchConverter : IValueConverter
{
    /// <summary>
    /// A value or parameter that is not a string gives false, so a null SelectedItem highlights no
    /// button.
    /// </summary>
    public object Convert(object value, Type targetType, object targetValueString, CultureInfo culture)
    {
        if (value is not string compareString || targetValueString is not string target)
        {
            return false;
        }

        // The comparison is ordinal and case-sensitive.
        return compareString == target;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
