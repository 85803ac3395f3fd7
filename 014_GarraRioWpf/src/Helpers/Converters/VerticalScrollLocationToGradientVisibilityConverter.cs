using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters;

/// <summary>
/// <see cref="IMultiValueConverter"/> for the visibility of a vertical scroll gradient.
/// </summary>
internal sealed partial class VerticalScrollLocationToGradientVisibilityConverter : IMultiValueConverter
{
    #region Methods
    /// <summary>
    /// From the vertical offset and the scrollable height: the top gradient (parameter "Top") shows
    /// while content is scrolled away above, the bottom one while content is left below.
    /// </summary>
    public object? Convert(object?[] values, Type targetType, object? parameter, CultureInfo culture)
    {
        if (values.Length < 2 || values[0] is not double offset || values[1] is not double scrollableHeight)
            return Visibility.Collapsed;
        bool visible = "Top".Equals(parameter) ? offset > 0 : offset < scrollableHeight;
        return visible ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// Only this half of the converter is in this file.
    /// </summary>
    public object?[] ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture) => throw new NotImplementedException();
    #endregion
}
