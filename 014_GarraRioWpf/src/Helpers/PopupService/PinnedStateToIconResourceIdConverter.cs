/*
 * Maps a bool to one of two StringVault strings, with true selecting the first and false, null or
 * non-bool input selecting the second. Converting back is not supported.
 */
using System;
using System.Windows.Data;

using ConverterSupport;

namespace GarraRio.Wpf.Helpers.PopupService
{
    internal sealed class PinnedStateToIconResourceIdConverter 
        : IValueConverter
    {
        public object Convert( 
            object value, 
            Type targetType, 
            object parameter, 
            System.Globalization.CultureInfo culture )
        {
            // Anything other than a boxed true takes the false branch below.
            if( value is bool flag && flag == true )
            {
                return StringVault.GetString( 60134 );
            } // if

            return StringVault.GetString( 59694 );
        } // Convert

        public object ConvertBack( 
            object value, 
            Type targetType, 
            object parameter, 
            System.Globalization.CultureInfo culture )
        {
            throw new NotSupportedException();
        } // ConvertBack
    } // PinnedStateToIconResourceIdConverter 'sealed class'
} // GarraRio.Wpf.Helpers.PopupService 'namespace'
