/*
 * Gives a button an equal share of its wrapping control's actual width, plus one unit for the last
 * button of an unfilled final row.
 */
using GarraRio.Wpf.Controls.Buttons;
using GarraRio.Wpf.Controls.MultiState;
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class MultiStateButtonWidthConverter : IMultiValueConverter
    {
        public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            if (values.Length != 2)
                return 1D;

            if (values[0] is not MultiStateButton button || values[1] is not WrappingMultiStateControl wrapping)
                return 1D;

            var index = button.Index;
            // Must be non-zero, because count % columns below is an integer modulo.
            var columns = wrapping.Columns;
            // A width of 300 over 3 columns gives 100 per button; with 7 children the last button
            // (index 6, 7 % 3 = 1) gets 101.
            var length = wrapping.ActualWidth / columns;

            var count = wrapping.ChildrenCount;

            // Check if last item and if width should expand to fit
            if (index + 1 == count && count % columns != 0)
                return length + 1D;

            return length;
        }

        public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
