namespace GarraRio.Wpf.Controls;

using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

/// <summary>
/// Represents a <see cref="IValueConverter"/> implementation that can control the
/// transparency of the <see cref="Color"/> specified in the binding.
/// </summary>
internal sealed class DistanceToTransparencyConverter : IValueConverter
{
    /// <inheritdoc/>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The distance has to arrive as a boxed double. A string ConverterParameter written in
        // XAML fails this test, and the colour is then passed through unchanged.
        if (parameter is not double distanceToContent)
            return value;

        if (value is not Color color)
            return value;

        // The distance is clamped to the configured maximum and scaled into 0..1. With a maximum
        // of 20, a distance of 5 gives 0.25, and 40 gives 1. A negative distance is not clamped
        // from below.
        float scA = (float)Math.Min(distanceToContent, Helpers.Config.PresentationLayerMaxGradientDistance) / Helpers.Config.PresentationLayerMaxGradientDistance;
        // Red, green and blue are copied from the source colour, and only the alpha is replaced.
        return new Color()
        {
            R = color.R,
            G = color.G,
            B = color.B,
            ScA = scA
        };
    }

    /// <inheritdoc/>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // We don't need this.
        throw new NotSupportedException();
    }
}
