using System;
using System.Globalization;
using System.Windows.Data;
using Velbebex.Common.Types.Drawing;
using Velbebex.Services.Themes;

namespace GarraRio.Wpf.Helpers.Converters;

/// <summary>
/// <see cref="IValueConverter"/> that takes a <see cref="ThemeArgs"/> enum value and returns the colour value from the theme file as a <see cref="Color"/>.
/// </summary>
/// <remarks>
/// <para>
/// If the colour value from the theme file holds fewer than four bytes, a fixed <see cref="Color.Alpha"/> is used.
/// </para>
/// </remarks>
internal sealed class ThemeArgsToVelbebexColorConverter : IValueConverter
{
    #region Methods
    /// <summary>
    /// An unrecognised value gives the default colour.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not ThemeArgs t)
            return default(Color);

        var colourValue = ResourceColorStringConverter.ToByteArray(ThemeHelpers.ResolveResource(Theme.Instance.GetFullResourcePath(t.ToString())) as string);
        // Three-byte values are read as RGB with a fixed alpha of 0x2E, and four-byte values as
        // ARGB.
        return colourValue.Length < 4
            ? Color.FromArgb(0x2E, colourValue[0], colourValue[1], colourValue[2])
            : Color.FromArgb(colourValue[0], colourValue[1], colourValue[2], colourValue[3]);
    }
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotImplementedException();
    #endregion
}
