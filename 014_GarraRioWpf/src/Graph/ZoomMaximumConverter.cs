/*
 * Turns a double zoom value into a slider maximum, keeping it at MajorConstants.ValueOne or above
 * and mapping larger values through OneTwoFiveScaler.
 */
namespace GarraRio.Wpf.Graph
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Windows.Data;

    using Velbebex.Common.Types.Tracer;
    using Velbebex.Services.Engineering;

    /// <summary>
    /// The zoom maximum converter.
    /// </summary>
    internal sealed class ZoomMaximumConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing value falls back to the lowest maximum, MajorConstants.ValueOne.
            if (value is null)
            {
                return MajorConstants.ValueOne;
            }

            // The direct unbox needs a boxed double; any other boxed type throws here.
            var original = (double)value;

            // Infinite or NaN values cannot be scaled, so they are traced and give no maximum.
            if (double.IsInfinity(original) || double.IsNaN(original))
            {
                ReactiveTracer.WriteLine(TraceLevel.Info, FixedText.UnknownData);

                return null;
            }

            // Values below MajorConstants.ValueOne are raised to it; only values at or above it
            // are passed to ScaleValueToIndex.
            return original < MajorConstants.ValueOne ? MajorConstants.ValueOne : OneTwoFiveScaler.ScaleValueToIndex(original);
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // No reverse mapping exists, so writing back always yields null.
            return null;
        }
    }
}
