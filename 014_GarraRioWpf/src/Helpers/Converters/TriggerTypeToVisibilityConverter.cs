using NorleFen.Triggers;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters;

/// <summary>
/// <see cref="IValueConverter"/> that takes a <see cref="TriggerType"/> value and returns a <see cref="Visibility"/> value.
/// </summary>
internal sealed class TriggerTypeToVisibilityConverter : IValueConverter
{
    #region Methods
    /// <summary>
    /// A value that is not a TriggerType, and NoTriggerType itself, collapse the element. Every
    /// other trigger type shows it.
    /// </summary>
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not TriggerType t)
            return Visibility.Collapsed;
        return t == TriggerType.NoTriggerType ? Visibility.Collapsed : Visibility.Visible;
    }
    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new InvalidOperationException();
    #endregion
}
