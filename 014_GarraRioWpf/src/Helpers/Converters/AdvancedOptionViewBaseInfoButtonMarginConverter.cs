/*
 * Turns a bool binding into the margin of an info button. The left edge always uses the
 * info-button left padding from Dimensions, top and right share one lookup value, and only the
 * bottom depends on the input.
 */
namespace GarraRio.Wpf.Helpers.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    using ConverterSupport;

    using GarraRio.Wpf.Helpers.Definitions;

    internal sealed class AdvancedOptionViewBaseInfoButtonMarginConverter : IValueConverter
    {
        private readonly Dimensions dimensions = new Dimensions();

        public AdvancedOptionViewBaseInfoButtonMarginConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var defaultMargin = new Thickness(this.dimensions.InfoButtonLeftPadding, IntLookup.bqz(3), IntLookup.bqz(3), IntLookup.bqz(19));

            if (value is bool)
            {
                var boolValue = (bool)value;
                // True and false pick between two bottom values read from the lookup; a null or
                // non-bool input gets the same margin as false.
                return boolValue ? new Thickness(this.dimensions.InfoButtonLeftPadding, IntLookup.bqz(3), IntLookup.bqz(3), IntLookup.bqz(17)) : defaultMargin;
            }

            return defaultMargin;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
