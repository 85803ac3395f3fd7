/*
 * One-way value converter that hands the bound value to
 * TriggerLocalisations.DirectionLabelConverter and returns its result, ignoring target type,
 * parameter and culture.
 */
using System;
using System.Windows.Data;
using Velbebex.Helpers.Triggers;

namespace GarraRio.Wpf.Triggers.Properties.Converters
{
    internal sealed class DirectionLabelConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return TriggerLocalisations.DirectionLabelConverter(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back always throws, so bindings using this converter must stay one-way.
            throw new NotSupportedException();
        }
    }
}
