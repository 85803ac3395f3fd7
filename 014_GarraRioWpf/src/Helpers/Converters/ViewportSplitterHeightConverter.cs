/*
 * Picks a splitter height from two bound values: the bound maximum thumbnail height while
 * thumbnails are visible, and otherwise the fixed splitter thickness from Dimensions, which is
 * also the result for any missing or mistyped input.
 */
using GarraRio.Wpf.Helpers.Definitions;
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters;

/// <summary>
/// <see cref="IMultiValueConverter"/> that calculates the height of a viewport splitter based on the visible/collapsed state of the thumbnails.
/// </summary>
internal sealed class ViewportSplitterHeightConverter : IMultiValueConverter
{
    #region Members & Constructor
    private readonly Dimensions Dimensions = new Dimensions();
    #endregion

    #region Methods
    public object? Convert(object?[] values, Type targetType, object? parameter, CultureInfo culture)
    {
        var currentHeight = Dimensions.SplitterThickness;
        if (values.Length < 2)
            return currentHeight;
        if (values[0] is not bool areThumbnailsVisible)
            return currentHeight;
        if (values[1] is not double thumbnailMaxHeight)
            return currentHeight;
        // A true flag switches to the thumbnail height: true with 120.0 gives 120.0, and false
        // gives the splitter thickness.
        return !areThumbnailsVisible ? currentHeight : thumbnailMaxHeight;
    }
    public object?[] ConvertBack(object? value, Type?[] targetTypes, object? parameter, CultureInfo culture) => throw new NotImplementedException();
    #endregion
}
