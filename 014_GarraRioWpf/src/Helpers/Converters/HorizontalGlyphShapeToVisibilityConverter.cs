using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Velbebex.Common.Types.Views;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// Converts from a <see cref="GlyphShape"/> flags value to a visible or collapsed if it is 
    /// a horizontal shape (e.g. pulse, top_pulse, bottom_pulse, nth_pulse...)
    /// </summary>
    internal sealed class HorizontalGlyphShapeToVisibilityConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-glyph values give Hidden, which keeps layout space, unlike the Collapsed result
            // for non-horizontal shapes.
            if (!(value is GlyphShape glyphShape))
                return Visibility.Hidden;

            // Any shape carrying the HorizontalCentered flag counts, even when combined with other
            // flags.
            return glyphShape.HasFlag(GlyphShape.HorizontalCentered) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
