using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace GarraRio.Wpf.Helpers.Converters;

/// <summary>
/// <see cref="IValueConverter"/> that converts a given foreground colour to be visible on top of the background colour.
/// </summary>
/// <remarks>
/// <para>
/// Calculates the luminance value to work out the best visible colour to be overlaid on top of the background colour value.
/// </para>
/// <para>
/// <b>NOTE</b> The mathematics is not 100% accurate, but it is a good enough approximation for the purposes of this converter, which does not have a mathematic correction for overlaid colours in place.
/// </para>
/// <para>
/// Values must be the following:
/// <list type="bullet">
/// <item>
/// <term><paramref name="emphasisColour" /></term>
/// <description>The foreground colour to be used as emphasis or overlaid onto the background colour. <see cref="Brush"/> type.</description>
/// </item>
/// </list>
/// </para>
/// </remarks>
internal sealed class VisibleForegroundColourConverter : IValueConverter
{
    #region Methods
    /// <summary>
    /// Anything that is not a solid brush gets black. Weighted luminance uses 0.299 R, 0.587 G and
    /// 0.114 B, so pure red (about 76) gets white and white (255) gets black.
    /// </summary>
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not SolidColorBrush s)
            return new SolidColorBrush(Colors.Black);
        // Luminance of 186 or less, including exactly 186, gets white.
        if (!(s.Color.R * 0.299 + s.Color.G * 0.587 + s.Color.B * 0.114 > 186.0))
            return new SolidColorBrush(Colors.White);
        return new SolidColorBrush(Colors.Black);
    }
    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotImplementedException();
    #endregion
}
