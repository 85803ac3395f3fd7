using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// Converts <see cref="Int32"/> to <see cref="CornerRadius"/> <br />
    /// This is useful for when corners need to have different radius values and do not 
    /// have discrete properties. 
    /// </summary>
    /// <remarks>
    /// ConverterParameter is a number where each corner has a digit assigned to it.
    /// e.g.
    /// 1- TopLeft
    /// 2- TopRight
    /// 4- BottomLeft
    /// 8- BottomRight
    /// 
    /// Therefore a BorderControl with a radius of 3 is specified by 1 and 2 i.e. Top corners - so ConverterParameter = (Binding, ConverterParameter={1})
    /// And a TopLeft and BottomLeft of 5 is ConverterParameter = 5
    /// </remarks>
    internal sealed class IntToCornerRadiusConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-int value gives a radius of 0 on every corner.
            if (!(value is int radius))
                return new CornerRadius(0);

            var cornerMask = 0;

            // An unparsable or missing parameter leaves the mask at 0, so every corner is square.
            int.TryParse(parameter as string, out cornerMask);

            // Each bit selects one corner; a parameter of 5 sets bits 1 and 4, rounding the
            // top-left and bottom-left corners.
            var topLeftRad = (cornerMask & 1) > 0 ? radius : 0.0f;
            var topRightRad = (cornerMask & 2) > 0 ? radius : 0.0f;
            var bottomLeftRad = (cornerMask & 4) > 0 ? radius : 0.0f;
            var bottomRightRad = (cornerMask & 8) > 0 ? radius : 0.0f;
            
            // CornerRadius takes its corners clockwise from the top left, so bottom-right comes
            // before bottom-left.
            return new CornerRadius(topLeftRad, topRightRad, bottomRightRad, bottomLeftRad);
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
