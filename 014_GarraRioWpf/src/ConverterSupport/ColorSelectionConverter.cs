/*
 * Picks one of two colors for a multi-binding according to a bool flag. It reads the flag and two
 * Color values from fixed positions in the values array. It returns the first color when the flag
 * is true and the second when it is false. A short array or a wrong type at any of the three
 * positions ends in the same ArgumentException, so a bad binding surfaces as an exception rather
 * than as a fallback color.
 */
namespace ConverterSupport
{
    using System;
    using System.Globalization;
    using Velbebex.Common.Types.Drawing;
    using System.Windows;
    using System.Windows.Data;

    internal sealed class ColorSelectionConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length < IntLookup.bqw(2))
            {
                throw new ArgumentException(StringVault.GetString(61275));
            }
            else
            {
                object value = values[IntLookup.bqw(1)];

                if (value is bool)
                {
                    bool doSwitch = (bool)value;
                    value = values[IntLookup.bqw(0)];
                    Color trueColor, falseColor;

                    if (value is Color)
                    {
                        trueColor = (Color)value;
                        value = values[IntLookup.bqw(3)];
                        if (value is Color)
                        {
                            falseColor = (Color)value;
                            return doSwitch ? trueColor : falseColor;
                        }
                    }
                }

                throw new ArgumentException(StringVault.GetString(61275));
            }
        }

        /// <summary>
        /// One-way only: any attempt to write back through the binding throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
