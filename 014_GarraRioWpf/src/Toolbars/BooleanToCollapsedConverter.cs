namespace GarraRio.Wpf.Toolbars;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

/// <summary>
/// Converter that convert boolean to visibility.
/// </summary>
internal sealed class BooleanToCollapsedConverter : IValueConverter
{
    /// <summary>
    /// Converts a boolean to visibility.
    /// </summary>
    /// <param name="value">Value to convert.</param>
    /// <param name="targetType">Type of target.</param>
    /// <param name="parameter">Additional parameter.</param>
    /// <param name="culture">Culture info.</param>
    /// <returns>Visibility type.</returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Null and non-bool values collapse the element, so it shows only for a true flag.
        return (value as bool?).GetValueOrDefault()
            ? Visibility.Visible
            : Visibility.Collapsed;
    }

    /// <summary>
    /// One-way only; a two-way binding would throw here.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
