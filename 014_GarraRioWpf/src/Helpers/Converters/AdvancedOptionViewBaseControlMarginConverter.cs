/*
 * Turns a bool binding into the margin of a control in an advanced option view. Left, top and
 * right share one lookup value, and the bottom is the control-label vertical distance from
 * Dimensions.
 */
namespace GarraRio.Wpf.Helpers.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    using ConverterSupport;

    using GarraRio.Wpf.Helpers.Definitions;

    internal sealed class AdvancedOptionViewBaseControlMarginConverter : IValueConverter
    {
        /// <summary>
        /// Each converter instance builds its own Dimensions to read spacing from.
        /// </summary>
        private readonly Dimensions dimensions = new Dimensions();

        public AdvancedOptionViewBaseControlMarginConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var defaultMargin = new Thickness(IntLookup.bqz(3), IntLookup.bqz(3), IntLookup.bqz(3), this.dimensions.ControlLabelVerticalDistance);

            if (value is bool)
            {
                var boolValue = (bool)value;

                // True shrinks only the bottom margin, by a fixed lookup amount; false, null or
                // any non-bool value leaves the default margin.
                return boolValue ? new Thickness(IntLookup.bqz(3), IntLookup.bqz(3), IntLookup.bqz(3), this.dimensions.ControlLabelVerticalDistance - IntLookup.bqz(4)) : defaultMargin;
            }

            return defaultMargin;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
