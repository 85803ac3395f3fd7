/*
 * Formats a Resolution value as display text through its ToResourceString extension. Any other
 * value shows its own ToString, and the result is an empty string when there is nothing to show.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using static Velbebex.Common.DalDefinitions.Definitions;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// Converter for aopplying resolutions text to a view
    /// </summary>
    internal sealed class ResolutionDetailsToDisplayString : IValueConverter
    {
        #region Methods
        #region Methods.IValueConverter
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The type test comes before the cast, so values of other types fall through to
            // generic formatting instead of throwing.
            if (value is Resolution)
            {
                Resolution resolution = (Resolution)value;
                return resolution.ToResourceString();
            }            

            // A null value and a ToString that returns null both become an empty string, so the
            // bound text never receives null.
            return (value != null ? value.ToString() : null) ?? string.Empty;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion // Methods.IValueConverter
        #endregion // Methods
    } // GarraRio.Wpf.Helpers.Converters.ResolutionDetailsToDisplayString
} // GarraRio.Wpf.Helpers.Converters
