using Velbebex.MVVM.Base;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters;

/// <summary>
/// <see cref="IValueConverter"/> that returns <see cref="Visibility.Visible"/> if the given <see cref="ViewModelBase"/> is not <see langword="null"/>, <see cref="Visibility.Collapsed"/> otherwise.
/// </summary>
internal sealed class ViewModelToVisibilityConverter : IValueConverter
{
    #region Methods
    /// <summary>
    /// Any ViewModelBase subtype is Visible. Null or any other type is Collapsed.
    /// </summary>
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is ViewModelBase ? Visibility.Visible : Visibility.Collapsed;
    }
    /// <summary>
    /// Converting back always returns null.
    /// </summary>
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => null;
    #endregion
}
