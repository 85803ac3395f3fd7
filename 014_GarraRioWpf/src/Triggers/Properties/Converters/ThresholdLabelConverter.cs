/*
 * Turns a bound trigger threshold value into its display label through TriggerLocalisations, for
 * one-way bindings only.
 */
using System;
using System.Globalization;
using Velbebex.Helpers.Triggers;
using System.Windows.Data;

namespace GarraRio.Wpf.Triggers.Properties.Converters
{
    internal sealed class ThresholdLabelConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is passed through untouched, so type and null handling are left to the
            // helper.
            return TriggerLocalisations.ThresholdLabelConverter(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
