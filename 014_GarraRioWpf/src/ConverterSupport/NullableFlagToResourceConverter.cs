/*
 * Converts a nullable bool into one of two StringVault strings, with true selecting the first and
 * false, null or any other value selecting the second. The brush property is only stored, and
 * converting back is not supported.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace ConverterSupport
{
    internal sealed class NullableFlagToResourceConverter
        : IValueConverter
    {
        private SolidColorBrush activebrush;

        public SolidColorBrush ActiveBrush
        {
            get => this.activebrush;
            set => this.activebrush = value;
        }

        public object Convert(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture )
        {
            // The as-cast turns null or any non-bool into a null bool?, which never equals true,
            // so only a boxed true reaches this branch.
            if( ( value as bool? ) == true )
            {
                return StringVault.GetString( 59604 );
            } // if

            return StringVault.GetString( 59636 );
        } // Convert

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture )
        {
            throw new NotSupportedException();
        } // ConvertBack
    }
}
