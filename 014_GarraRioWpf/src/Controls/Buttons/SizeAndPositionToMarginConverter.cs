/*
 * Turns a position and a size, passed as a three-value binding, into a left and top margin. Any
 * input that does not fit gives a zero margin.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Size = Velbebex.Common.Types.Drawing.Size;
using Point = Velbebex.Common.Types.Drawing.Point;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal sealed class SizeAndPositionToMarginConverter : IMultiValueConverter
    {
        #region Implementation of IMultiValueConverter.
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // An array that is null or does not hold exactly three entries gives a zero margin
            // instead of throwing.
            if (values == null || values.Length != 3)
            {
                return new Thickness(0);
            }

            // A missing or differently typed size gives a zero margin rather than a cast failure.
            if (!(values[1] is Size size))
            {
                return new Thickness(0);
            }

            if (!(values[0] is Point point))
            {
                return new Thickness(0);
            }
            
            // The position is scaled by the size. A point of (2, 1) with a size of 50 by 30 gives
            // left 100 and top 30, with right and bottom at 0.
            return new Thickness(point.X * size.Width, point.Y * size.Height, 0, 0);
        }

        /// <summary>
        /// Only one-way binding is supported, so converting back throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => 
            throw new NotSupportedException();
        #endregion // Implementation of IMultiValueConverter.
    }
}
