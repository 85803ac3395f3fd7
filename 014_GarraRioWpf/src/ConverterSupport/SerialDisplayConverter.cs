using System;
using System.Windows.Data;
using Velbebex.GarraRio.Reactive.Enums;
using Velbebex.Resources;

namespace ConverterSupport
{
    /// <summary>
    /// Returns the "missing" text when the device is missing, or else the second input object.
    /// </summary>
    internal sealed class SerialDisplayConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Expects at least three values, with the state third; the first value is never read.
            // A state that is unset, or of another type, makes the cast throw.
            return (DeviceInstanceState)values[2] == DeviceInstanceState.Missing ? strings.Missing : values[1];
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetTypes"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }

        #endregion
    }
}
