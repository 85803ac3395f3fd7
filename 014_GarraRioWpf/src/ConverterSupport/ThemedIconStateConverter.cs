/*
 * Picks a themed icon state from four bound flags, read in order as device connected, has
 * measurements, no data in auto-stop and file open. Fewer than five values, or a first four that
 * are not all bools, give Default.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Velbebex.Services.Themes;

namespace ConverterSupport
{
    internal sealed class ThemedIconStateConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length < 5)
            {
                return ThemedIconState.Default;
            }

            if (values[0] is not bool isDeviceConnected
                || values[1] is not bool hasMeasurements
                || values[2] is not bool isNoDataInAutoStop
                || values[3] is not bool isFileOpen)
            {
                return ThemedIconState.Default;
            }

            // Checks run in order and the first match wins. For example, connected with
            // measurements and no data in auto-stop but no open file skips NoMeasurements and
            // lands on ContentSelected.
            if (isDeviceConnected && !hasMeasurements && isNoDataInAutoStop)
            {
                return ThemedIconState.NoMeasurementsConnected;
            }

            if (isDeviceConnected && hasMeasurements && isNoDataInAutoStop && isFileOpen)
            {
                return ThemedIconState.NoMeasurements;
            }

            if (isDeviceConnected && hasMeasurements)
            {
                return ThemedIconState.ContentSelected;
            }

            if (isDeviceConnected)
            {
                return ThemedIconState.Active;
            }

            return ThemedIconState.Default;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
