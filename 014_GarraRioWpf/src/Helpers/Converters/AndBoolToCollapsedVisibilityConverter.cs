using System;
using System.Globalization;
using System.Linq;

namespace GarraRio.Wpf.Helpers.Converters
{
    using System.Windows;
    using System.Windows.Data;

    using ConverterSupport;

    /// <summary>
    /// Returns Visibility containing an implicit 'visible' or 'collapsed' value based on the
    /// visibility of all evaluated values.
    /// 
    /// If ConverterParameter is set explicitly as all false, one false or two of two true, etc
    /// in binary expressions then visibility may be set explicitly to visible in those cases.
    /// </summary>
    internal sealed class AndBoolToCollapsedVisibilityConverter : IMultiValueConverter
    {
        /// <summary>
        /// Without a parameter, the result is visible only when every value is true.
        /// </summary>
        public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            // A single non-bool value, for example an unset binding, collapses the element.
            if (!values.All(obj => obj is bool))
            {
                return Visibility.Collapsed;
            }

            var boolArray = values.Cast<bool>().ToArray();
            bool checkAllTrue;

            if (parameter == null)
            {
                checkAllTrue = boolArray.All(a => a);
            }
            else
            {
                // The parameter is a decimal integer whose binary digits give the expected
                // pattern. The lowest bit matches the first value. int.Parse throws on text that
                // is not a number.
                var binaryString = System.Convert.ToString(Int32.Parse((String)parameter), IntLookup.bqw(3));
                // Reverse puts the lowest bit first. The digit count must equal the value count
                // exactly, so leading zeros cannot be expressed.
                checkAllTrue = binaryString.Select(a => a.Equals((char)IntLookup.bqw(60))).Reverse().ToArray().SequenceEqual(boolArray);
            }

            return checkAllTrue ? Visibility.Visible : Visibility.Collapsed;
        }

        public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException();
        }
    }
}
