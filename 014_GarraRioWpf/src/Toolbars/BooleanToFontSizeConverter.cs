namespace GarraRio.Wpf.Toolbars;
using System;
using System.Globalization;
using System.Windows.Data;
using Velbebex.Services;
using Definitions = Velbebex.Services.Definitions;

/// <summary>
/// Converter that convert boolean to font size.
/// </summary>
internal sealed class BooleanToFontSizeConverter : IValueConverter
{
    /// <summary>
    /// Converts a boolean to a font size.
    /// </summary>
    /// <param name="value">Value to convert.</param>
    /// <param name="targetType">Type of target.</param>
    /// <param name="parameter">Additional parameter.</param>
    /// <param name="culture">Culture info.</param>
    /// <returns>Font size.</returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // return the medium font size when the boolean is true,
        // otherwise return the large font size.
        return (value as bool?).GetValueOrDefault()
            ? Definitions.Fonts.Medium
            : Definitions.Fonts.Large;
    }

    /// <summary>
    /// One-way only; a two-way binding would throw here.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Null, a non-bool value and false all map to the large font size, so only a true flag
        // gets the medium size.
        throw new NotImplementedException();
    }
}
