namespace GarraRio.Wpf.Triggers.Properties.LogicTrigger
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// Converts a direction of a logic trigger to the icon resource
    /// </summary>
    internal sealed class LogicTriggerDirectionToIconResourceConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a string value is accepted. Any other type, including an enum value, is not
            // converted to text here and falls through to a null result.
            string valueString = value as string;
            if (valueString != null)
            {
                // The key is built as prefix + value + suffix, so "Rising" becomes
                // "LogicTriggerRisingIcon". A resource with that exact key must exist for every
                // direction name.
                return @"LogicTrigger" + valueString + @"Icon";
            }

            // A null return leaves the binding to use its null value, so a missing or non-string
            // direction shows no icon.
            return null;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The conversion is one-way; binding this converter two-way throws.
            throw new NotSupportedException();
        }
    }
}
