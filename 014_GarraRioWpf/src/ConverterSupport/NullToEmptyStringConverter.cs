using System;
using System.Globalization;
using System.Windows.Data;

namespace ConverterSupport
{
    /// <summary>
    /// A value converter that passes a value through and replaces a null value with an empty string.
    /// </summary>
    internal sealed class NullToEmptyStringConverter : IValueConverter
    {
        #region DropIn
        #region DropIn.IValueConverter

        /// <inheritdoc />
        public object Convert(object value,
                              Type targetType,
                              object parameter,
                              CultureInfo culture)
        {
            // Null and the empty string both become string.Empty. Any other value is passed
            // through as it is, not converted to a string.
            if (value != null && !object.Equals(value, string.Empty))
            {
                return value;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
        #endregion
    }
}
