namespace GarraRio.Wpf.Triggers.Properties.LogicTrigger
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// Converts a direction of a logic trigger into a localised string
    /// </summary>
    internal sealed class LogicTriggerDirectionToStringResourceConverter : IValueConverter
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
            // The "as" cast yields null for any non-string value, so only string direction names
            // reach the key lookup.
            string valueString = value as string;
            if (valueString != null)
            {
                // The direction name is appended to a fixed prefix, so "Falling" becomes
                // "LogicTriggerDirectionFalling". Renaming a direction needs a matching translated
                // resource under the new key.
                return "LogicTriggerDirection" + valueString;
            }

            // A null or non-string direction produces null rather than a key, so no label is
            // looked up.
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
            // The label is display-only; writing back from the target is not supported and throws.
            throw new NotSupportedException();
        }
    }
}
