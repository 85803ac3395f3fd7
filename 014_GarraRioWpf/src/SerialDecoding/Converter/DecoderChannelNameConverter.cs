/*
 * Builds a decoder channel label: a bound IDataSourceOptionsSet yields "Decoder " plus the current
 * value of its name option, and anything else, null included, yields plain "Decoder". The text is
 * fixed, not localized, and conversion is one way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Data;

using Velbebex.Helpers.ExtensionMethods;
using GarraRio.ViewModels.SerialDecoding.Box;
using GarraRio.Wpf.SerialDecoding.Table;

using Velbebex.GarraRio.Reactive.DataSources;
using Velbebex.Helpers.EnumeratedInformation;
using Velbebex.Common.Types.Lists.EnumeratedInfo;
using Velbebex.Helpers;
using Velbebex.Common.Types.DataPresentation;
using Velbebex.Helpers.SerialDecoding;

namespace GarraRio.Wpf.SerialDecoding.Converter
{
    internal sealed class DecoderChannelNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IDataSourceOptionsSet options)
            {
                // Concatenation calls ToString on the current value, so a value of 2 gives
                // "Decoder 2".
                return "Decoder " + options.NameOption.CurrentValue;
            }

            return "Decoder";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
