/*
 * Gives the label resource id for a HardwareGroup; HardwareGroupLocalizations does the mapping, as
 * it does for the icon converter.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Velbebex.Helpers.Probes;
using NorleFen.Probes;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// Converts a <see cref="HardwareGroup"/> value into a label resource id.
    /// </summary>
    internal sealed class HardwareGroupToLabelResourceIdConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a HardwareGroup, including null, yields an empty string rather
            // than null.
            if (!(value is HardwareGroup hardwareGroup))
                return string.Empty;
            
            return HardwareGroupLocalizations.ToResourceString(hardwareGroup);
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; converting back throws.
            throw new NotImplementedException();
        }
    }
}
