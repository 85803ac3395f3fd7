/*
 * Chooses the sampling-mode title: only a boxed true yields "Live", while false, null and any
 * other type all fall through to "Rapid".
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class BoolToSampleModeTitleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            if (value != null)
            {
                var isLive = value as bool?;
                if (isLive != null && isLive == true)
                {
                    return "Live";
                }
            }
            // "Rapid" is the fallback, so an unset binding shows "Rapid".
            return "Rapid";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            throw new NotImplementedException();
        }
    }
}
