/*
 * Rounds the outer corners of a SelectedButton among its siblings in a wrapping multi-state
 * control. It finds the first ItemsControl below the wrapping control, takes the button's position
 * and the item count there, and builds a GridCell. Each corner is rounded only when both GridCell
 * flags that border that corner hold.
 */
using ConverterSupport;
using GarraRio.Wpf.Controls.Buttons;
using GarraRio.Wpf.Controls.MultiState;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class MultiStateCornerRadiusConverter : IMultiValueConverter
    {
        public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            if (values.Length < 2)
                return new CornerRadius(3);

            if (values[0] is not SelectedButton button || values[1] is not WrappingMultiStateControl wrapping)
                return new CornerRadius(3);

            // Defaults to 3 columns rather than the control's Columns, unless an int third value
            // overrides it.
            var columns = 3;
            if (values.Length > 2 && values[2] is int columnsOverride)
                columns = columnsOverride;

            var items = VisualTreeSearch.FindDescendantOfType<ItemsControl>(wrapping);
            // IndexOf gives -1 when the button is not one of the ItemsControl's items.
            var index = items.Items.IndexOf(button);
            var count = items.Items.Count;

            var cell = new GridCell(index, count, columns, true);

            Double topLeft = !cell.IsRowStart || !cell.IsColumnStart ? 0 : CornerRadii.CornerRadiusNormal;
            Double topRight = !cell.IsColumnStart || !cell.HasPreviousCell ? 0 : CornerRadii.CornerRadiusNormal;
            Double bottomRight = !cell.HasPreviousCell || !cell.HasNextCell ? 0 : CornerRadii.CornerRadiusNormal;
            Double bottomLeft = !cell.HasNextCell || !cell.IsRowStart ? 0 : CornerRadii.CornerRadiusNormal;

            return new CornerRadius(topLeft, topRight, bottomRight, bottomLeft);
        }

        public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
