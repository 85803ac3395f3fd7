/*
 * Measures how wide a string would render in a TextBlock's font at a bound font size, and returns
 * that width as a double. The TextBlock, font size and text come from fixed looked-up positions in
 * the multi-binding values, and a short array or any missing or wrong-typed entry gives null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using ConverterSupport;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// Converts a <see cref="TextBlock"/>'s text extension, when applied to a font size value, to it's width.
    /// </summary>
    internal sealed class TextToWidthConverter : IMultiValueConverter
    {
        #region Methods
        #region Methods.IMultiValueConverter
        /// <inheritdoc />
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The length must exceed the looked-up count before any index is read.
            if (values.Length > IntLookup.GetInt(3))
            {
                TextBlock textBlock = values[IntLookup.GetInt(1)] as TextBlock;

                // All three type tests must pass, and the pattern variables provide the font size
                // and text without separate casts.
                if (textBlock != null &&
                    values[IntLookup.GetInt(0)] is double fontSize &&
                    values[IntLookup.GetInt(3)] is string text)
                {
                    // Only family, style, weight and stretch come from the TextBlock; its own
                    // FontSize is ignored in favour of the bound size.
                    Typeface face = new Typeface(textBlock.FontFamily,
                                                 textBlock.FontStyle,
                                                 textBlock.FontWeight,
                                                 textBlock.FontStretch);

                    // Flow direction and formatting mode are cast from looked-up integers, and
                    // pixelsPerDip is a looked-up value, so the measurement does not follow the
                    // TextBlock's own settings or the display's DPI.
                    FormattedText formattedText = new FormattedText(text,
                                                                    culture,
                                                                    (FlowDirection)IntLookup.GetInt(1),
                                                                    face,
                                                                    fontSize,
                                                                    Brushes.Black,
                                                                    new NumberSubstitution(),
                                                                    (TextFormattingMode)IntLookup.GetInt(1),
                                                                    IntLookup.GetDouble(4));
                    // No MaxTextWidth is set, so this is the width of the text laid out without
                    // wrapping, and FormattedText.Width leaves out trailing whitespace.
                    return formattedText.Width;
                }
            }

            // Returns null rather than DependencyProperty.UnsetValue when the inputs are unusable.
            return null;
        }

        /// <inheritdoc />
        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            // Returns null instead of throwing, so nothing is converted back to the sources.
            return null;
        }
        #endregion // Methods.IMultiValueConverter
        #endregion // Methods
    } // GarraRio.Wpf.Helpers.Converters.TextToWidthConverter
} // GarraRio.Wpf.Helpers.Converters
