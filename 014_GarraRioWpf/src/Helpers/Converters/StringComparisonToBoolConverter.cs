using System;
using System.Globalization;
using System.Windows.Data;
using ConverterSupport;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// Converter used to ensure that two strings are equal. Accepts an array of objects where we expect
    /// the first and the second object to be strings.
    /// </summary>
    internal sealed class StringComparisonToBoolConverter : IMultiValueConverter
    {
        #region Methods
        #region Methods.IMultiValueConverter
        /// <inheritdoc />
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A null array or one that is too short gives the fallback result.
            if (values != null && values.Length >= IntLookup.GetInt(3))
            {
                string paramAsString = values[IntLookup.GetInt(1)] as string;

                if (paramAsString != null)
                {
                    string propertyAsString = values[IntLookup.GetInt(0)] as string;
                    if (propertyAsString != null)
                    {
                        // string.Equals(string) is an ordinal, case-sensitive comparison.
                        return paramAsString.Equals(propertyAsString);
                    }
                }
            }

            // This fallback is used when either value is missing or is not a string.
            return IntLookup.GetInt(1) != 0;
        }

        /// <inheritdoc />
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion // Methods.IMultiValueConverter
        #endregion // Methods
    } // GarraRio.Wpf.Helpers.Converters.StringComparisonToBoolConverter
} // GarraRio.Wpf.Helpers.Converters
