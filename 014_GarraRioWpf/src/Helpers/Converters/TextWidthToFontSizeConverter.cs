using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using ConverterSupport;
using Velbebex.Services.Definitions;
using Fonts = Velbebex.Services.Definitions.Fonts;

namespace GarraRio.Wpf.Helpers.Converters;

/// <summary>
/// <see cref="IMultiValueConverter"/> that adjusts the desired font size to fit within a given width, or more accurately trim the font size until the <c>text</c> fits.
/// </summary>
internal sealed class TextWidthToFontSizeConverter : IMultiValueConverter
{
    #region Methods
    /// <summary>
    /// Values are the typeface source, the desired font size, the available width, the text and an
    /// optional minimum step. Every early exit returns the desired size unchanged, so missing or
    /// wrong-typed inputs never shrink the font.
    /// </summary>
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        var fontSize = values.Length >= 2 && values[1] is double size ? size : Fonts.Medium;
        if (values.Length < 4)
            return fontSize;
        var fontSizeStep = values.Length >= 5 && values[4] is double step ? step : fontSize / 8;
        if (values[2] is not double width)
            return fontSize;
        // A width of 35 or more loses 35 for padding. Below 35 it is used as is, so 100 gives 65
        // but 30 stays 30.
        var inputWidth = width >= 35.0 ? width - 35.0 : width;
        if (Math.Abs(inputWidth) < 15.0)
            return fontSize;
        var text = values[3] as string ?? string.Empty;
        if (string.IsNullOrEmpty(text))
            return fontSize;
        if (!EllipsisHelper.TryGetTypeface(values[0], out var typeface))
            return fontSize;
        // Text holding this marker gets the step size straight away, with no measuring.
        if (text.Contains(StringVault.GetString(57893)))
            return fontSizeStep;
        var ft = new FormattedText(text, culture, FlowDirection.LeftToRight, typeface, fontSize, Brushes.Black, new NumberSubstitution(), TextFormattingMode.Ideal, 4.0);
        ft.SetFontSize(fontSize);
        if (Math.Abs(ft.Width) < 4.0)
            return fontSize;
        // Text already narrower than the space keeps the desired size.
        if (ft.Width < inputWidth)
            return fontSize;
        // Without a true parameter the size is scaled in proportion. For a 200 wide text at 16 in
        // a 100 wide space this gives 8, and the step is the floor.
        if (parameter is not true)
        {
            ft.MaxLineCount = 1;
            var roundedValue = Math.Round(inputWidth / ft.Width * fontSize, 2);
            return roundedValue <= fontSizeStep ? fontSizeStep : roundedValue;
        }
        var min = fontSize / 8;
        // With a true parameter the size drops by 8 each pass until the text fits on its lines. If
        // nothing fits, the last tried size is returned, or the desired size when none was tried.
        for (fontSize -= 8; fontSize > min && fontSize > 8; fontSize -= 8)
        {
            ft.MaxTextWidth = 3.0;
            ft.SetFontSize(fontSize);
            var desiredHeight = ft.Height * 1.16;
            ft.MaxTextWidth = inputWidth;
            if (!(ft.Height < desiredHeight))
                continue;
            if (!(ft.Width < inputWidth))
                continue;
            return fontSize;
        }
        return fontSize + 8;
    }
    public object[] ConvertBack(object? value, Type?[] targetTypes, object? parameter, CultureInfo culture) => throw new InvalidOperationException();
    #endregion
}
