/*
 * Maps a bound trigger type to a title identifier through TriggerLocalisations, for one-way
 * bindings only.
 */
using System;
using System.Globalization;
using Velbebex.Helpers.Triggers;
using System.Windows.Data;

namespace GarraRio.Wpf.Triggers.Properties.Converters
{
    internal sealed class TriggerTypeToTitleIdConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The raw value goes straight to the helper, and whatever it returns becomes the
            // binding result.
            return TriggerLocalisations.TriggerTypeToTitleIdConverter(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
