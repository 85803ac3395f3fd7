/*
 * Turns any bound value into a key string by prefixing its text form with "Title".
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Instruments
{
    /// <summary>
    /// Instrument type to title ID converter.
    /// </summary>
    internal sealed class InstrumentToTitleIdConverter
        : IValueConverter
    {
        #region Methods

        public object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // The value is appended as its ToString result, so a value that prints as X gives
            // "TitleX". A null value formats as an empty string, leaving only "Title".
            return string.Format("Title{0}", value);
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion Methods
    }
}
