/*
 * Maps a bool to one of two StringVault strings, with true selecting the first and every other
 * value, including null or non-bool input, selecting the second. Converting back is not supported.
 */
using System;
using System.Windows.Data;

using ConverterSupport;

namespace GarraRio.Wpf.Helpers.PopupService
{
    internal sealed class MinimizedStateToIconResourceIdConverter 
        : IValueConverter
    {
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture )
        {
            // The pattern match fails for null or non-bool values, so they fall through to the
            // false string.
            if( value is bool flag && flag == true )
            {
                return StringVault.GetString( 59732 );
            }

            return StringVault.GetString( 59763 );
        } // Convert

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture )
        {
            throw new NotSupportedException();
        } // ConvertBack
    } // MinimizedStateToIconResourceIdConverter 'class'
} // GarraRio.Wpf.Helpers.PopupService 'namespace'
