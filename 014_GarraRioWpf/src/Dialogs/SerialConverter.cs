/*
 * Returns the serial for a binding of serial number and device state. The result is the serial
 * when the state is not Missing, an empty string when Missing or the serial is null, and null
 * otherwise.
 */
using System;
using System.Windows.Data;
using Velbebex.GarraRio.Reactive.Enums;

namespace GarraRio.Wpf.Dialogs
{
    /// <summary>
    /// Converts SerialNumber+DeviceState to the Serial if the device is not missing. Else, it returns an empty string.
    /// </summary>
    internal sealed class SerialConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (values.Length == 2)
                if (values[1] is DeviceInstanceState)
                    if ((DeviceInstanceState) values[1]
                        != DeviceInstanceState.Missing
                        && values[0] != null)
                        return values[0];
                    else
                        return "";
            // Reached when there are not two values or the second is not a DeviceInstanceState.
            return null;

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
