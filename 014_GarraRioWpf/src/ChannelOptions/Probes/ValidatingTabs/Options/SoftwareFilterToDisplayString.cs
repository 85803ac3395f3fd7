/*
 * A one-way value converter that maps a software filter name to a localized display string;
 * unrecognised names and non-string values become an empty string.
 */
namespace GarraRio.Wpf.ChannelOptions.Probes.ValidatingTabs.Options
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using Velbebex.MVVM.IoC;
    using Velbebex.MVVM.Resources;

    /// <summary>
    ///     Converts a software filter name into a display-friendly string.
    /// </summary>
    internal sealed class SoftwareFilterToDisplayString : IValueConverter
    {
        /// <summary>
        /// Resolved once per converter instance from the IoC container, keyed by a vault string;
        /// every recognised name is looked up through it.
        /// </summary>
        private readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>(ConverterSupport.StringVault.GetString(53616));

        /// <inheritdoc/>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string resource, filter = string.Empty;

            if (value is string software)
            {
                resource = SoftwareFilterToResourceId(software);
            }
            else
            {
                resource = string.Empty;
            }

            // An empty id skips the localizer, so unrecognised input returns string.Empty; a
            // recognised id casts the looked-up object to string, which throws if the resource is
            // not a string.
            if (resource != string.Empty)
            {
                filter = (string)this.localizer.GetObject(resource);
            }

            return filter;
        }

        private static string SoftwareFilterToResourceId(string software)
        {
            string id = string.Empty;
            // Exact, case-sensitive comparison against two vault names; any other name keeps the
            // empty id that Convert treats as no match.
            if (software == ConverterSupport.StringVault.GetString(53982))
            {
                id = ConverterSupport.StringVault.GetString(53635);
            }
            else if (software == ConverterSupport.StringVault.GetString(53868))
            {
                id = ConverterSupport.StringVault.GetString(53527);
            }

            return id;
        }

        /// <summary>
        ///     This operation is not supported.
        /// </summary>
        /// <exception cref="NotSupportedException">
        ///     Thrown unconditionally.
        /// </exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
