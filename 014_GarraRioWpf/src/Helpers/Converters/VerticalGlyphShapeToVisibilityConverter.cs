/*
 * Maps a GlyphShape to a Visibility: Visible only when the FlippedVariant flag is set, Collapsed
 * otherwise, and Hidden when the value is not a GlyphShape.
 */
using Velbebex.Common.Types.Views;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters;

/// <summary>
/// <see cref="IValueConverter"/> that takes a <see cref="GlyphShape"/> value and returns a <see cref="Visibility"/>.
/// </summary>
internal sealed class VerticalGlyphShapeToVisibilityConverter : IValueConverter
{
    #region Methods
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // A non-GlyphShape value, null included, gives Hidden, which keeps the element's layout
        // space, unlike the Collapsed result below.
        if (value is not GlyphShape g)
            return Visibility.Hidden;
        return g.HasFlag(GlyphShape.FlippedVariant) ? Visibility.Visible : Visibility.Collapsed;
    }
    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotImplementedException();
    #endregion
}
