/*
 * Turns a two-value multi-binding into a StringVault string, keyed on whether the second value is
 * a boolean true. Converting back is not supported.
 */
using System;
using System.Windows.Data;

namespace ConverterSupport
{
    internal sealed class MultiMinimizedStateToIconConverter
        : IMultiValueConverter
    {
        public object Convert( 
            object[] values, 
            Type targetType, 
            object parameter, 
            System.Globalization.CultureInfo culture )
        {
            // A wrong value count returns an empty string rather than either vault string.
            if( values.Length != 2 )
            {
                return "";
            } // if

            // A null or non-bool second value is treated the same as false.
            if( values[ 1 ] is bool flag && flag == true )
            {
                return StringVault.GetString( 59541 );
            } // if

            return StringVault.GetString( 59583 );
        } // Convert

        public object[] ConvertBack( 
            object value, 
            Type[] targetTypes, 
            object parameter, 
            System.Globalization.CultureInfo culture )
        {
            throw new NotSupportedException();
        } // ConvertBack
    }
}
