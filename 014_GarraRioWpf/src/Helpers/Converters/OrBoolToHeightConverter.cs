/*
 * Sizes a grid row to its content when any bound value is true, and to a fixed height of 3
 * otherwise.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class OrBoolToHeightConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) => values.Any(IsVisible) ? GridLength.Auto : new GridLength(3);

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #region Private Methods

        /// <summary>
        /// Only a boxed true counts; null, false and non-bool values, such as an unset binding
        /// value, count as hidden.
        /// </summary>
        private static Boolean IsVisible(object input) => input is true;

        #endregion
    }
}
