using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters;

/// <summary>
/// <see cref="IValueConverter"/> that extracts the <see cref="Thickness"/> value from an <see cref="int"/> value.
/// </summary>
/// <remarks>
/// <para>
/// This is expecting a <see cref="string"/> holding flags as the <paramref name="parameter"/> argument: 1 for left, 2 for top, 4 for right and 8 for bottom.
/// Sides that are not flagged are 0.
/// </para>
/// </remarks>
internal sealed class ThicknessExtractorConverter : IValueConverter
{
    #region Methods
    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotImplementedException();
    /// <summary>
    /// The value is the side size, and a missing or non-int value gives 0. For example, with a
    /// value of 5 and the parameter "5" (left plus right), the result is Thickness(5,0,5,0).
    /// </summary>
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var number = (value as int?).GetValueOrDefault();
        // A parameter that does not parse leaves input at 0, so every side is 0.
        int.TryParse(parameter as string, out var input);
        var left = ((input & 1) > 0) ? number : 0;
        var top = ((input & 2) > 0) ? number : 0;
        var right = ((input & 4) > 0) ? number : 0;
        var bottom = ((input & 8) > 0) ? number : 0;
        return new Thickness(left, top, right, bottom);
    }
    #endregion
}
