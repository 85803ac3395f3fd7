/*
 * Hides a body element when the bound flag is true by returning Collapsed, and returns Visible for
 * false, null or non-bool input. Converting back turns Hidden or Collapsed into true and anything
 * else into false.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.PopupService
{
    internal sealed class MinimizedToBodyCollapsedConverter : IValueConverter
    {
        public object Convert( object value, 
            Type targetType, 
            object parameter, 
            System.Globalization.CultureInfo culture )
        {
            if( value is bool flag && flag == true )
            {
                return System.Windows.Visibility.Collapsed;
            } // if

            return System.Windows.Visibility.Visible;
        } // Convert

        public object ConvertBack( 
            object value, 
            Type targetType, 
            object parameter, 
            System.Globalization.CultureInfo culture )
        {
            // Visibility orders Visible, Hidden and Collapsed as 0, 1 and 2, so "greater than
            // Visible" matches both Hidden and Collapsed; Hidden therefore converts back to true
            // even though Convert never produces it.
            if( value is Visibility visibility && visibility > Visibility.Visible )
            {
                return true;
            } // if

            return false;
        } // ConvertBack
    } // MinimizedToBodyCollapsedConverter 'sealed class'
} // GarraRio.Wpf.Helpers.PopupService 'namespace'
