/*
 * Multi-binding converter that looks up a theme resource named by its first value, parses the
 * resulting color string into bytes, and returns a Color, or a SolidColorBrush when the target
 * type is Brush.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using Velbebex.Services.Themes;

namespace ConverterSupport
{
    internal sealed class ThemeColorConverter : IMultiValueConverter
    {
        #region Methods

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // With any count other than two, the first value, or null for an empty array, passes
            // through unconverted. The second value is never read below.
            if (values.Length != 2)
            {
                return values.FirstOrDefault();
            }

            var resource = ThemeHelpers.ResolveResource(Theme.Instance.GetFullResourcePath(values[0].ToString()));
            if (resource == null)
            {
                return default(Color);
            }

            var bytes = ResourceColorStringConverter.ToByteArray(resource as string);
            // Fewer than four bytes are read as RGB with full opacity; otherwise the first byte is
            // alpha, so bytes 80 FF 00 00 (hex) give half-transparent red.
            var converted = bytes.Length < 4
                    ? Color.FromArgb(0xFF, bytes[0], bytes[1], bytes[2])
                    : Color.FromArgb(bytes[0], bytes[1], bytes[2], bytes[3]);
            if (targetType != typeof(Brush))
            {
                return converted;
            }

            return new SolidColorBrush(converted);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
