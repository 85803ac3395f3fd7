/*
 * Selects a numeric-field Style from application resources: the highlight variant when the value
 * is true, and ChannelVerticalRangeNumericStyle otherwise.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class BoolToStyleForHighlightConverter : IValueConverter
    {
        public object Convert
            (object value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            // The normal style is fetched first so that null and false both return it without
            // further lookups.
            var style = (Style)Application.Current.Resources["ChannelVerticalRangeNumericStyle"];

            if (value == null)
            { return style; }

            // A non-null value that is not a bool throws InvalidCastException at this unboxing
            // cast.
            var input = (bool)value;

            if (input == true)
            {
                style = (Style)Application.Current.Resources["ChannelVerticalRangeNumericStyleHighlight"];
            }

            return style;
        }

        public object ConvertBack
            (object value, Type targetType, object parameter, CultureInfo cultureInfo)
        { throw new NotImplementedException(); }
    }
}
