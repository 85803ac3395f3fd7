using System;
using System.Globalization;
using System.Windows.Data;
using Velbebex.Common.Types;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// Converts multiple values to a bool given some comparison
    /// Values are:
    /// [0] int -> LHS
    /// [1] comparison kind
    /// [2] int -> RHS
    /// </summary>
    /// <remarks>
    /// This implementation of IMultiValueConverter allows for the convert method to be passed 
    /// exactly three values, no more, no less.
    /// The 
    /// ConverterParameter passed in cannot be used for comparison, use the 
    /// <see cref="ComparisonKind"/> instead.
    /// </remarks>
    internal sealed class IntegerToBoolConverter : IMultiValueConverter
    {
        /// <inheritdoc />
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Some sanity check
            if (values == null) throw new ArgumentNullException(nameof(values));
            // Unlike the other converters here, wrong input throws instead of returning a default
            // value.
            if (values.Length != 3) throw new ArgumentException();

            int left;
            ComparisonKind comparisonKind;
            int right;
            
            // Both operands must be boxed ints; a long, short or string operand throws.
            if (values[0] is int)
                left = (int)values[0];
            else
                throw new ArgumentException();

            // The comparison kind comes from a bound value, not the ConverterParameter, so it can
            // change at run time.
            if (values[1] is ComparisonKind)
                comparisonKind = (ComparisonKind)values[1];
            else
                throw new ArgumentException();


            if (values[2] is int)
                right = (int)values[2];
            else
                throw new ArgumentException();

            // The result is boxed as a bool for the binding target.
            return RetrieveComparison(left, comparisonKind, right);
        }

        /// <summary>
        /// Performs the inner comparison of two integers
        /// </summary>
        /// <param name="left"></param>
        /// <param name="comparisonKind"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        private bool RetrieveComparison(int left, ComparisonKind comparisonKind, int right)
        {
            // Each kind maps directly onto the matching C# integer operator; for example
            // GreaterThanOrEqual with 5 and 5 gives true.
            switch (comparisonKind)
            {
                case ComparisonKind.Equal:
                    return left == right;
                case ComparisonKind.NotEqual:
                    return left != right;
                case ComparisonKind.LessThan:
                    return left < right;
                case ComparisonKind.LessThanOrEqual:
                    return left <= right;
                case ComparisonKind.GreaterThan:
                    return left > right;
                case ComparisonKind.GreaterThanOrEqual:
                    return left >= right;
                // Any value outside the six defined kinds throws.
                default:
                    throw new ArgumentOutOfRangeException(nameof(comparisonKind));
            }
        }

        /// <inheritdoc />
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
