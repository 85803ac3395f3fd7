using System;
using System.Globalization;
using System.Windows.Data;

namespace ConverterSupport {
    /// <summary>
    /// Converts a nullable <see cref="int" /> to an <see cref="int" />, using 1 when no value is present.
    /// </summary>
    internal sealed class NullableIntToIntConverter2 : IValueConverter {
        #region IValueConverter Members

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>The integer value, or 1 when the source holds no integer.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // A null, a non-int value or UnsetValue all give an empty nullable here, since the
            // as-cast never throws.
            int? nullableValue = value as int?;
            // Empty becomes 1, not 0; for example null shows as 1 while a stored 0 stays 0.
            return nullableValue.HasValue ? nullableValue.GetValueOrDefault() : 1;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            // The fallback of 1 cannot be told apart from a real 1, so there is no way back to
            // null.
            throw new NotSupportedException();
        }

        #endregion
    }
}
