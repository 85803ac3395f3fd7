/*
 * Picks one of two StringVault strings from a two-value multi-binding: only a second value that is
 * a boolean true selects the second string, and any other input selects the first. Converting back
 * is not supported.
 */
using System;
using System.Windows.Data;

namespace ConverterSupport
{
    internal sealed class MultiFlagToResourceConverter
        : IMultiValueConverter
    {
        public object Convert(
            object[] values,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture )
        {
            // A wrong value count or a non-bool second value falls back to the same string as
            // false, and the first bound value is never read.
            if( values.Length != 2 || !( values[ 1 ] is bool flag ) )
            {
                return StringVault.GetString( 59614 );
            } // if

            if( flag == false )
            {
                return StringVault.GetString( 59614 );
            } // if

            return StringVault.GetString( 59452 );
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
