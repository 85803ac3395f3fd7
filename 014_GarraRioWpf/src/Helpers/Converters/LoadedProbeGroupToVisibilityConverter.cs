/*
 * Shows an element only for ProbeGroup.Unknown and collapses it for every other value.
 */
using NorleFen.Probes;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class LoadedProbeGroupToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or a value that is not a ProbeGroup collapses the element, the same as any
            // known group.
            if (value is not ProbeGroup probeGroup)
                return Visibility.Collapsed;

            return probeGroup == ProbeGroup.Unknown ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
