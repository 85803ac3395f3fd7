/*
 * Hands the bound trigger direction to TriggerLocalisations and returns the image identifier it
 * gives back, for one-way bindings only.
 */
using System;
using System.Globalization;
using Velbebex.Helpers.Triggers;
using System.Windows.Data;

namespace ConverterSupport
{
    internal sealed class TriggerDirectionToImageIdConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The raw bound value is forwarded without a type or null check here.
            return TriggerLocalisations.TriggerDirectionToImageIdConverter(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
