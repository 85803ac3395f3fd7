/*
 * Maps a bound trigger type to an image identifier through TriggerLocalisations, for one-way
 * bindings only.
 */
using System;
using System.Globalization;
using Velbebex.Helpers.Triggers;
using System.Windows.Data;

namespace GarraRio.Wpf.Triggers.Properties.Converters
{
    internal sealed class TriggerTypeToImageIdConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // No conversion happens here: the helper receives the raw bound value, and its result
            // is returned unchanged.
            return TriggerLocalisations.TriggerTypeToImageIdConverter(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
