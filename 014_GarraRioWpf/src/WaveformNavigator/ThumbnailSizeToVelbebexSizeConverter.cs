/*
 * Adapts a ThumbnailSize value into a drawing Size for WPF bindings by delegating to the
 * service-level converter of the same name.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.WaveformNavigator;

namespace GarraRio.Wpf.WaveformNavigator
{
    internal sealed class ThumbnailSizeToVelbebexSizeConverter : IValueConverter
    {
        #region Methods

        public object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // Any value that is not a ThumbnailSize, including null, yields a zero-by-zero size.
            return value is ThumbnailSize size
                       ? Velbebex.Services.WaveformNavigator.ThumbnailSizeToVelbebexSizeConverter.Convert(size)
                       : new Size(0, 0);
        }


        public object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // Only one-way binding is supported.
            throw new NotSupportedException();
        }

        #endregion
    }
}
