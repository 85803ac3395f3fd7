using System;
using System.Globalization;
using System.Windows.Data;

namespace ConverterSupport;

/// <summary>
/// <see cref="IValueConverter"/> that converts a value to a <see cref="string"/>.
/// </summary>
/// <remarks>
/// <para>
/// Simple converter that calls <see cref="object.ToString"/> on the <paramref name="value"/> and returns the result.
/// </para>
/// </remarks>
internal sealed class ObjectToStringConverter : IValueConverter
{
    #region Methods
    /// <summary>
    /// A null value gives null rather than an empty string, and anything else gives its ToString
    /// result.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is null)
            return default(string?);
        return value.ToString();
    }
    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotImplementedException();
    #endregion
}
