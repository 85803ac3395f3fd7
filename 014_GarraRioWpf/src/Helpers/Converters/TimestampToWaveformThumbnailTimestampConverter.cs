using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Velbebex.Common.ExtensionMethods;
using Velbebex.Common.Types.DalDefinitions;

namespace GarraRio.Wpf.Helpers.Converters;

/// <summary>
/// <see cref="IValueConverter"/> that takes a <see cref="Timestamp"/> value and returns a <see cref="string"/> value based on the timestamp.
/// </summary>
/// <remarks>
/// <para>
/// If the <see cref="Timestamp.Valid"/> is <see langword="true"/>, it will return the result of <see cref="TimestampExtensions.ConvertToString(Timestamp?)"/> method.
/// </para>
/// <para>
/// <b>NOTE</b> Does not support the <see cref="IValueConverter.ConvertBack(object?, Type, object?, CultureInfo)"/> method and will throw a <see cref="NotImplementedException"/> exception.
/// </para>
/// </remarks>
internal sealed class TimestampToWaveformThumbnailTimestampConverter : IValueConverter
{
    #region Methods
    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotImplementedException();
    /// <summary>
    /// A value that is not a Timestamp, or a Timestamp that is not valid, gives an empty string
    /// rather than null, so bound text is cleared.
    /// </summary>
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var result = string.Empty;
        if (value is not Timestamp t)
            return result;
        if (!t.Valid)
            return result;
        return t.ConvertToString();
    }
    #endregion
}
