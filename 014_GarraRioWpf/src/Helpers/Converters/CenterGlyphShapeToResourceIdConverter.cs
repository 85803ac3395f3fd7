/*
 * Maps a GlyphShape to the resource key of its center glyph. Any value with the Circle flag set,
 * even combined with other flags, gives CenterGlyphShapeCircle, and every other value gives
 * CenterGlyphShapeCross.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Velbebex.Common.Types.Views;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class CenterGlyphShapeToResourceIdConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            // Null or a non-GlyphShape value also falls back to the cross key.
            if (!(value is GlyphShape valueGlyphShape))
            { return "CenterGlyphShapeCross"; }
            return valueGlyphShape.HasFlag(GlyphShape.Circle)
                ? "CenterGlyphShapeCircle"
                : "CenterGlyphShapeCross";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            throw new NotImplementedException();
        }
    }
}
