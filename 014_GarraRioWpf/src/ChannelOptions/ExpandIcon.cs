/*
 * Picks an icon resource key from three bound flags: expanded, enabled and mouse-over. Any value
 * that is not a true bool counts as false.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.ChannelOptions
{
    internal sealed class ExpandIcon : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var expanded = (values[0] as bool?) == true;
            var enabled = (values[1] as bool?) == true;
            var mouseOver = (values[2] as bool?) == true;

            // Expanded wins over hover, so expanded, disabled and hovered gives CollapseGray. When
            // collapsed, a disabled control gives Empty whatever the hover state, and an enabled
            // one gives ExpandBlue on hover and ExpandBlack otherwise.
            if (expanded == true)
            {
                return enabled ? "CollapseBlue" : "CollapseGray";
            }

            if (mouseOver)
            {
                return enabled ? "ExpandBlue" : "Empty";
            }

            return enabled ? "ExpandBlack" : "Empty";
        }

        public object[] ConvertBack(
            object value,
            Type[] targetTypes,
            object parameter,
            CultureInfo culture) => throw new NotImplementedException();
    }
}
