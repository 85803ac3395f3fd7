/*
 * Tells whether a data grid column header is outside the grid's normal column order, reporting
 * true when its DisplayIndex is -1; conversion runs one way only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Data;

using Velbebex.Helpers.ExtensionMethods;

namespace GarraRio.Wpf.SerialDecoding.Converter
{
    internal sealed class IsBonusColumnConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a DataGridColumnHeader, null included, counts as true.
            if (!(value is DataGridColumnHeader columnHeader))
            {
                return true;
            }

            return columnHeader.DisplayIndex == -1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
