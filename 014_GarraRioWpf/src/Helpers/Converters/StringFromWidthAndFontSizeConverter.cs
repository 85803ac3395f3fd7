/*
 * Decides what text a bound element shows in an available width. It returns the full text when the
 * text fits, or when scaling the font to fit would keep it above an expanded font size, and
 * otherwise returns a copy that EllipsisHelper trims at that expanded size. Font size, expanded
 * size, width, text, typeface source and trimming are read from fixed looked-up positions in the
 * values array. A missing width, text or typeface returns null, and a bool parameter together with
 * a looked-up mask decides whether the shrink-or-trim step runs.
 */
using ConverterSupport;
using Velbebex.Helpers.Extensions.Ellipsis;
using Velbebex.Services.Definitions;
using Fonts = Velbebex.Services.Definitions.Fonts;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using IMultiValueConverter = System.Windows.Data.IMultiValueConverter;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// Converts width and font size values to a string for display in the viewport
    /// </summary>
    internal sealed class StringFromWidthAndFontSizeConverter : IMultiValueConverter
    {
        #region Methods
        #region Methods.IMultiValueConverter
        /// <inheritdoc />
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Too few values returns null before any index below is read.
            if (values.Length < IntLookup.GetInt(5))
            {
                return null;
            }

            double fontSize;
            double expandedFontSize;
            double width;
            string text;

            if (values.Length >= IntLookup.GetInt(3) && values[IntLookup.GetInt(0)] is double d0)
            {
                fontSize = d0;
            }
            else
            {
                // Without a double at the font-size position, the medium font size from the
                // services definitions is used.
                fontSize = Fonts.Medium;
            }

            if (values.Length >= IntLookup.GetInt(21) && values[IntLookup.GetInt(5)] is double d1)
            {
                expandedFontSize = d1;
            }
            else
            {
                // The fallback expanded size is the font size divided by a looked-up factor.
                expandedFontSize = fontSize / IntLookup.GetDouble(8);
            }

            object widthValue = values[IntLookup.GetInt(3)];
            if (widthValue is double rawWidth)
            {
                // A width at or above the looked-up margin has that margin subtracted, so the
                // subtraction never takes it below zero; smaller widths are used as they are.
                width = rawWidth >= IntLookup.GetDouble(21) ?
                        rawWidth - IntLookup.GetDouble(21) :
                        rawWidth;
            }
            else
            {
                return null;
            }

            // determine if text exists
            text = values[IntLookup.GetInt(2)] as string;
            if (text == null)
            {
                return null;
            }

            Typeface typeface;
            // The typeface is read from the element at this position, and if it cannot be read the
            // result is null.
            if (!EllipsisHelper.TryGetTypeface(values[IntLookup.GetInt(1)], out typeface))
            {
                return null;
            }

            EllipsisPosition ellipsisPosition;
            // An explicit TextTrimming entry takes priority; otherwise the ellipsis position comes
            // from the same element that supplied the typeface.
            if (values.Length > IntLookup.GetInt(21) &&
                values[IntLookup.GetInt(21)] is TextTrimming textTrimming)
            {
                ellipsisPosition = EllipsisHelper.GetEllipsisPosition(textTrimming);
            }
            else
            {
                ellipsisPosition = EllipsisHelper.GetEllipsisPosition(values[IntLookup.GetInt(1)]);
            }

            // Built at the full font size to measure the unconstrained width; pixelsPerDip is a
            // looked-up value rather than the element's DPI.
            FormattedText textFormatter = new FormattedText(text,
                                                            culture,
                                                            (FlowDirection)IntLookup.GetInt(1),
                                                            typeface,
                                                            fontSize,
                                                            Brushes.Black,
                                                            new NumberSubstitution(),
                                                            (TextFormattingMode)IntLookup.GetInt(1),
                                                            IntLookup.GetDouble(4));
            // Check if text isn't in the medium to expand range and return early because it fits in the viewport
            if (Math.Abs(width) < IntLookup.GetDouble(4))
            {
                // A width whose magnitude is below the looked-up threshold, such as zero, returns
                // the text untouched.
                return text;
            }
            else
            {
                // The formatter already has this size, so the measurement stays as constructed.
                textFormatter.SetFontSize(fontSize);
                if (textFormatter.Width < width)
                {
                    // The text already fits at its full size.
                    return text;
                }
                else if (Math.Abs(textFormatter.Width) < IntLookup.GetDouble(4))
                {
                    return text;
                }

                // Text needs to be put into compress / ellipsis range
                bool expandTextWidth = false;
                int expandTextMask;
                if (parameter is bool value)
                {
                    expandTextWidth = value;
                    expandTextMask = IntLookup.GetInt(0);
                }
                else
                {
                    expandTextMask = IntLookup.GetInt(1);
                }

                // The shrink-or-trim step runs only when the looked-up mask ANDed with the bool
                // parameter gives zero; otherwise control falls through to null.
                if ((expandTextMask & (expandTextWidth ? 1 : 0)) == 0)
                {
                    textFormatter.MaxLineCount = IntLookup.GetInt(0);

                    // Scales the font size by the ratio of available to measured width to get the
                    // size that would just fit. For example, width 80, measured 100 and font 12
                    // give 9.6, so the text is returned when the expanded size is below 9.6 and
                    // trimmed otherwise.
                    if ((width / textFormatter.Width) * fontSize > expandedFontSize)
                    {
                        return text;
                    }
                    else
                    {
                        // Trims at the expanded size rather than the original size, with the
                        // ellipsis placed at the position chosen above.
                        return EllipsisHelper.TrimTextToWidth(text,
                                                              width,
                                                              typeface,
                                                              expandedFontSize,
                                                              ellipsisPosition,
                                                              culture);
                    }
                }
            }

            // Reached when the mask test skips the shrink-or-trim step.
            return null;
        }

        /// <inheritdoc />
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Two-way bindings through this converter throw here.
            throw new InvalidOperationException();
        }
        #endregion // Methods.IMultiValueConverter
        #endregion // Methods
    } // GarraRio.Wpf.Helpers.Converters.StringFromWidthAndFontSizeConverter
} // GarraRio.Wpf.Helpers.Converters
