/*
 * Adapts the zoom slider conversions from the services library to a WPF binding, passing
 * engineering numbers up to the slider and slider doubles back.
 */
namespace GarraRio.Wpf.Graph
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    using Velbebex.Common.Types.Engineering;
    using Velbebex.Common.Types.Tracer;
    using Velbebex.Services.Converters;
    using Velbebex.Services.Engineering;

    /// <summary>
    /// The zoom slider converter.
    /// </summary>
    internal sealed class ZoomSliderConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The `as` cast passes null on to ConvertUp when the bound value is not an
            // EngineeringNumber, rather than throwing.
            return Velbebex.Services.Converters.ZoomSliderConverter.ConvertUp(value as EngineeringNumber);
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed double coming from the slider can be converted back; any other value
            // makes the binding receive null.
            if (value is not double scaled)
            {
                return null;
            }

            return Velbebex.Services.Converters.ZoomSliderConverter.ConvertBack(scaled);
        }
    }
}
