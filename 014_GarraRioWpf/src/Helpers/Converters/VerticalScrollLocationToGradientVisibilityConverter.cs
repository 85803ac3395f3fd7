using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters;

/// <summary>
/// <see cref="IMultiValueConverter"/> for the visibility of a vertical scroll gradient.
/// </summary>
internal sealed partial class VerticalScrollLocationToGradientVisibilityConverter : IMultiValueConverter
{
    #region Methods
    /// <summary>
    /// Only this half of the converter is in this file.
    /// </summary>
    public object?[] ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture) => throw new NotImplementedException();
    #endregion
}
