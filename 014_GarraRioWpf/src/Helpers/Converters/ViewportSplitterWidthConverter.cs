/*
 * Picks a splitter width from two bound values: the fixed splitter thickness from Dimensions while
 * thumbnails are visible, and the bound maximum thumbnail width while they are collapsed; missing
 * or mistyped input also gives the thickness.
 */
using GarraRio.Wpf.Helpers.Definitions;
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters;

/// <summary>
/// <see cref="IMultiValueConverter"/> that calculates the width of a viewport splitter based on the visible/collapsed state of the thumbnails.
/// </summary>
internal sealed class ViewportSplitterWidthConverter : IMultiValueConverter
{
    #region Members & Constructor
    private readonly Dimensions Dimensions = new Dimensions();
    #endregion

    #region Methods
    public object? Convert(object?[] values, Type targetType, object? parameter, CultureInfo culture)
    {
        var currentWidth = Dimensions.SplitterThickness;
        if (values.Length < 2)
            return currentWidth;
        if (values[0] is not bool areThumbnailsVisible)
            return currentWidth;
        if (values[1] is not double thumbnailMaxWidth)
            return currentWidth;
        // Unlike the height converter, a true flag keeps the thickness: true with 120.0 gives the
        // thickness, and false gives 120.0.
        return areThumbnailsVisible ? currentWidth : thumbnailMaxWidth;
    }
    public object?[] ConvertBack(object? value, Type?[] targetTypes, object? parameter, CultureInfo culture) => throw new NotImplementedException();
    #endregion
}
