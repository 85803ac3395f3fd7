/*
 * Turns an AvailableFontOptions value into a font size for a one-way binding, using 11 whenever
 * the value is not one of the known options.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Velbebex.GarraRio.Reactive.SerialDecoding.Table;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// Converter to attache a font size property to an enum
    /// </summary>
    internal sealed class FontSizeEnumToFontSize: IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            // Null or any value that is not the enum gets the same 11 as MEDIUM, so the text still
            // renders at the middle size.
            if (!(value is AvailableFontOptions font)) 
                return 11;

            switch (font)
            {
                case AvailableFontOptions.TINY:
                    return 8;
                
                case AvailableFontOptions.SMALL:
                    return 9;
                case AvailableFontOptions.MEDIUM:
                    return 11;
                case AvailableFontOptions.LARGE:
                    return 15;
                case AvailableFontOptions.MAX:
                    return 19;
                // An enum value outside the five named options, such as a cast integer, also falls
                // back to 11.
                default:
                    return 11;
            }
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings are supported; a two-way binding would throw here.
            throw new NotImplementedException();
        }
    }
}
