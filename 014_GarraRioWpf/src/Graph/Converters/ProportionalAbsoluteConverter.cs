/*
 * Multiplies a float proportion by a double length from a multi-binding to get an absolute value;
 * the conversion runs one way only.
 */
namespace GarraRio.Wpf.Graph.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// The proportional absolute converter.
    /// </summary>
    internal sealed class ProportionalAbsoluteConverter : IMultiValueConverter
    {
        /// <inheritdoc />
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var factor = values[0];

            // Both values must be boxed with exactly these types: a double proportion or a float
            // length fails the pattern and throws.
            if (factor is not float f || values[1] is not double d)
            {
                throw new ArgumentException(FixedText.ProportionalAbsoluteConverter);
            }

            // The float is widened to double for the product, for example 0.5f and 200.0 give
            // 100.0.
            return f * d;
        }

        /// <inheritdoc />
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Writing back is not supported, so bindings through this converter must be one-way.
            throw new NotSupportedException();
        }
    }
}
