/*
 * Maps a serial decoder name to its image resource ID through SerialDecodingLocalisations, for
 * one-way WPF bindings.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Data;

using Velbebex.Helpers.ExtensionMethods;
using Velbebex.Helpers.SerialDecoding;

namespace GarraRio.Wpf.SerialDecoding.Converter
{
    internal sealed class SerialDecoderNameToImageResourceIdConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string decoderName)
            {
                // The name is passed unchanged; what an unknown name yields depends on the lookup.
                return SerialDecodingLocalisations.GetImageResourceID(decoderName);
            }

            // Non-string values, null included, give an empty string instead of an ID.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
