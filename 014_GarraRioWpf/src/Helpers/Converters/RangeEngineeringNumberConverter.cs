using System;
using System.Globalization;
using System.Windows.Data;
using ConverterSupport;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.Helpers.Extensions.Engineering;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// A value converter for converting a value range between engineering numbers to a readable
    /// string.
    /// </summary>
    internal sealed class RangeEngineeringNumberConverter : IValueConverter
	{
        #region Methods
		#region Methods.IValueConverter
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The "as" cast gives null for any other type, so ToResourceString is skipped and the
            // ToString fallback below is used.
            Range<EngineeringNumber> range = value as Range<EngineeringNumber>;

            // Attempt to convert the range to a human readable string
            string readableValue = 
                range?.ToResourceString(IntLookup.GetInt(0), IntLookup.GetInt(0) != 0);

            // If the readableValue is still null, attempt to convert the value to string
            if (readableValue == null)
            {
                // If the value to convert is null, then return null
                if (value == null)
                {
                    // A null binding value stays null rather than becoming an empty string.
                    return null;
                }

                // If we arrive here, readableValue will be null and value will not be null, so
                // we can just ToString it
                readableValue = value.ToString();
            }

            return readableValue;
		}

        /// <summary>
        /// Converts a value range to a readable string using the given number of rounding digits.
        /// </summary>
        public object ConvertWithDigits(object value, int roundingDigits, Type targetType, object parameter, CultureInfo culture)
        {
            // Same fallback order as Convert, but the caller supplies the rounding digits.
            Range<EngineeringNumber> range = value as Range<EngineeringNumber>;

            // Attempt to convert the range with roundingDigits to a human readable string
            string readableValue =
                range?.ToResourceString(roundingDigits, IntLookup.GetInt(1) != 0);

            // If the readableValue is still null, attempt to convert the value to string
            if (readableValue == null)
            {
                // If the value to convert is null, then return null
                if (value == null)
                {
                    return null;
                }

                // If we arrive here, readableValue will be null and value will not be null, so
                // we can just ToString it
                readableValue = value.ToString();
            }

            // This is either the range resource text or the plain ToString of a non-range value.
            return readableValue;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This returns the text form, not a parsed range, and needs a non-null value.
            return value.ToString();
        }
        #endregion // Methods.IValueConverter
        #endregion // Methods
    } // GarraRio.Wpf.Helpers.Converters.RangeEngineeringNumberConverter
} // GarraRio.Wpf.Helpers.Converters
