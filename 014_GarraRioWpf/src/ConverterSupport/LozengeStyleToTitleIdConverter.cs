using Velbebex.Helpers.Measurements;
using System;
using System.Globalization;
using System.Windows.Data;

namespace ConverterSupport {
    /// <summary>
    /// Converts a value from <see cref="Velbebex.ViewModels.Measurements.MeasurementLozengeStyle" /> to a <see cref="string" />
    /// that can be used to lookup a localized resource.
    /// </summary>
    internal sealed class LozengeStyleToTitleIdConverter : IValueConverter {
        #region IValueConverter Members

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value.
        /// If the method returns null, the valid null value is used.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // Same helper family as the image id converter, so a new lozenge style needs an entry
            // in both mappings.
            return MeasurementsLocalisations.LozengeStyleToTitleIdConverter(value);
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value.
        /// If the method returns null, the valid null value is used.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            // Title ids are one-way; a binding set to TwoWay or OneWayToSource with this converter
            // will throw.
            throw new NotSupportedException();
        }

        #endregion
    }
}
