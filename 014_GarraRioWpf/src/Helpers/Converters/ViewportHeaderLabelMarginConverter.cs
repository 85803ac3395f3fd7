/*
 * Builds a label margin of 3 on three sides, with a right margin computed from two bound doubles.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters;

/// <summary>
/// <see cref="IMultiValueConverter"/> that calculates the margin of a viewport header label.
/// </summary>
internal sealed class ViewportHeaderLabelMarginConverter : IMultiValueConverter
{
    #region Methods
    public object Convert(object?[] values, Type targetType, object? parameter, CultureInfo culture)
    {
        if (values.Length >= 2 && values[0] is double n && values[1] is double current)
        {
            // The right margin is current/19 minus n/8, never below 3: current 190 with n 16 gives
            // 10 - 2 = 8, while current 38 with n 16 gives 0, raised to 3.
            var clampedMargin = Math.Max(current / 19.0 - n / 8.0, 3.0);
            return new Thickness(3, 3, clampedMargin, 3);
        }
        // Missing or non-double inputs give a uniform margin of 3.
        return new Thickness(3, 3, 3, 3);
    }
    public object?[] ConvertBack(object? value, Type?[] targetTypes, object? parameter, CultureInfo culture) => throw new NotImplementedException();
    #endregion
}
