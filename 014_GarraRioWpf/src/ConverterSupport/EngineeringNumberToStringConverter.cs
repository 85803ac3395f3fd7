/*
 * Turns a bound EngineeringNumber into localized text by building a resource key from it and
 * looking that key up in a shared Localizer.
 */
using Velbebex.Common.Types.Engineering;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using System;
using System.Globalization;
using System.Windows.Data;

namespace ConverterSupport
{
    /// <summary>
    /// Converts an EngineeringNumber to a localized string
    /// </summary>
    internal sealed class EngineeringNumberToStringConverter : IValueConverter
    {
        /// <summary>
        /// Resolved once from the IoC container when the type initializes, and shared by all
        /// instances.
        /// </summary>
        private static readonly Localizer Localiser = VelbebexIoC.Default.Resolve<Localizer>(StringVault.GetString(58276));

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not an EngineeringNumber, null included, gives a null key, so
            // Convert returns null.
            string resourceKey = (value as EngineeringNumber)?.ToResourceString(3, false) ?? null;
            return resourceKey is not null ? Localiser.GetString(resourceKey) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
