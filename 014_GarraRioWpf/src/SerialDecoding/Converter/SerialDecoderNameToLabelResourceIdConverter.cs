/*
 * Builds a localization resource key for a serial decoder's label by prefixing its name with
 * "SerialDecoding_"; conversion runs one way only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Data;

using Velbebex.Helpers.ExtensionMethods;

namespace GarraRio.Wpf.SerialDecoding.Converter
{
    internal sealed class SerialDecoderNameToLabelResourceIdConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string decoderName)
            {
                // Example: the name "Spi" gives the key "SerialDecoding_Spi".
                return "SerialDecoding_" + decoderName;
            }

            // Non-string input, null included, yields the bare prefix.
            return "SerialDecoding_" ;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
