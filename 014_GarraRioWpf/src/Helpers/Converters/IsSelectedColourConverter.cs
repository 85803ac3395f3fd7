using System;
using System.Globalization;
using System.Windows.Data;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Converters;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// Converts two values to a value outlining if the colours are the same
    /// [0] This Colour
    /// [1] Other Colour
    /// Returns true if both colours are the same
    /// </summary>
    internal sealed class IsSelectedColourConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Fewer than two values means no match; values beyond the second are ignored.
            if (values.Length < 2)
                return false;

            Color color2;
            
            if (!(values[0] is Color color1))
                return false;
            

            // A null or non-Color second value means no match.
            if (!(values[1] is Color))
                return false;
            
            color2 = (Color)values[1];

            // Equality is decided by Color.Equals, so two colours match only when that method says
            // they do.
            return color1.Equals(color2);
        }

        /// <inheritdoc />
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
