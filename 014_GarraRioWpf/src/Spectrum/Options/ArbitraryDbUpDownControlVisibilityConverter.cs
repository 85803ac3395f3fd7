namespace GarraRio.Wpf.Spectrum.Options
{
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Defines the <see cref="ArbitraryDbUpDownControlVisibilityConverter" />.
    /// </summary>
    internal sealed class ArbitraryDbUpDownControlVisibilityConverter : IMultiValueConverter
    {
        /// <summary>
        /// The Convert.
        /// </summary>
        /// <param name="values">The values<see cref="object[]"/>.</param>
        /// <param name="targetType">The targetType<see cref="System.Type"/>.</param>
        /// <param name="parameter">The parameter<see cref="object"/>.</param>
        /// <param name="culture">The culture<see cref="CultureInfo"/>.</param>
        /// <returns>The <see cref="object"/>.</returns>
        public object Convert(object[] values, System.Type targetType, object parameter, CultureInfo culture)
        {
            // If fewer than three bound values arrive, the field is collapsed instead of reading
            // past the array. Any value that is not a boxed bool makes the casts below throw
            // InvalidCastException.
            if (values.Length < 3)
            {
                return Visibility.Collapsed;
            }

            bool dbmControlIsVisible = (bool)values[0];
            bool hasFrequencyAxisScale = (bool)values[1];
            bool isLogarithmicVerticalScaleEnabled = (bool)values[2];

            // The field is collapsed only for (true, true, true). This is the exact inverse
            // of the dBm converter: exactly one of the two fields is visible. With (false,
            // false, false) this field is visible and the dBm field is collapsed.
            return !dbmControlIsVisible || !hasFrequencyAxisScale || !isLogarithmicVerticalScaleEnabled
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        /// <summary>
        /// The ConvertBack.
        /// </summary>
        /// <param name="value">The value<see cref="object"/>.</param>
        /// <param name="targetTypes">The targetTypes<see cref="System.Type[]"/>.</param>
        /// <param name="parameter">The parameter<see cref="object"/>.</param>
        /// <param name="culture">The culture<see cref="CultureInfo"/>.</param>
        /// <returns>The <see cref="object[]"/>.</returns>
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
