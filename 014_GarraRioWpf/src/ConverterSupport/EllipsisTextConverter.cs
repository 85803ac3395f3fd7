using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Fonts = Velbebex.Services.Definitions.Fonts;

namespace ConverterSupport;

/// <summary>
/// Takes the text element, the font size, the item width and the minimum font size, and returns the text,
/// trimmed with an ellipsis when it does not fit the item width at the minimum font size
/// </summary>
internal sealed class EllipsisTextConverter : IMultiValueConverter
{
    /// <summary>
    /// The text to show comes from the converter parameter, and values[0] is the element whose
    /// typeface and ellipsis position are used.
    /// </summary>
    public object Convert(object[] values, Type targetType, object stringValue, CultureInfo culture)
    {
        // Get the font size
        double fontSize = values.Length < 2 || values[1] is not double itemFontSize
                          ? Fonts.Medium
                          : itemFontSize;

        // Get the minimum font size
        double minimumFontSize = values.Length < 4 || values[3] is not double fontMinimum
                                 ? fontSize / 20
                                 : fontMinimum;

        // Get the item width
        if (values[2] is not double width)
        {
            // If this DependencyObject is not bound then don't apply anything
            return string.Empty;
        }

        // A margin of 3 is kept when the width allows it, for example 100 becomes 97, while 2
        // stays 2.
        var effectiveWidth = width >= 3
                             ? width - 3
                             : width;

        if (stringValue is not string str)
        {
            return string.Empty;
        }

        if (!EllipsisHelper.TryGetTypeface(values[0], out var typeface))
        {
            return string.Empty;
        }

        var ellipsisPosition = EllipsisHelper.GetEllipsisPosition(values[0]);

        var formattedText = new FormattedText(
            str,
            culture,
            FlowDirection.LeftToRight,
            typeface,
            fontSize,
            Brushes.Black,
            new NumberSubstitution(),
            TextFormattingMode.Ideal,
            1.0);

        formattedText.SetFontSize(fontSize);

        // Zero-width text or a width below 1 has nothing to measure against, so the text is
        // returned as it is.
        if (Math.Abs(formattedText.Width) < 1.0)
        {
            return str;
        }

        if (Math.Abs(effectiveWidth) < 1.0)
        {
            return str;
        }

        if (formattedText.Width < effectiveWidth)
        {
            return str;
        }

        formattedText.MaxLineCount = 1;

        // The text fits once scaled down, as long as that stays above the minimum font size
        if (effectiveWidth / formattedText.Width * fontSize > minimumFontSize)
        {
            return str;
        }

        // Trimming happens only when the scaled size would drop to or below the minimum.
        return EllipsisHelper.TrimTextToWidth(str, effectiveWidth, typeface, minimumFontSize, ellipsisPosition, culture);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new InvalidOperationException();
    }
}
