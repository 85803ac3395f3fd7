/*
 * Turns a ProbePowerState into status text for binding.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using NorleFen.DalDefinitions.Probes;

namespace GarraRio.Wpf.Dialogs
{
    internal sealed class PowerEnumToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Connected gives "Connected"; every other state gives "Disconnected". A value
            // that is not a ProbePowerState makes the cast throw.
            return (ProbePowerState)value == ProbePowerState.Connected ? $"Connected" : "Disconnected";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
