/*
 * Computes a button's border inside a wrapping multi-state control from its grid position: the
 * button index, the child count and the column count (which an optional int third value overrides)
 * build a GridCell.
 */
using ConverterSupport;
using GarraRio.Wpf.Controls.Buttons;
using GarraRio.Wpf.Controls.MultiState;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class MultiStateBorderConverter : IMultiValueConverter
    {
        public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            if (values.Length < 2)
                return new Thickness(1);

            if (values[0] is not IIndexedButton button || values[1] is not IWrappingMultiStateControl wrapping)
                return new Thickness(1);

            var columns = wrapping.Columns;
            if (values.Length > 2 && values[2] is int columnsOverride)
                columns = columnsOverride;
            var cell = new GridCell(button.Index, wrapping.ChildrenCount, columns, true);

            // Only the right and top edges vary; the value named bottom is passed as Thickness's
            // top argument, so the left and bottom edges stay 1.
            Int32 right = cell.HasPreviousCell ? 1 : 0;
            Int32 bottom = cell.IsColumnStart ? 1 : 0;

            return new Thickness(1, bottom, right, 1);
        }

        public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
