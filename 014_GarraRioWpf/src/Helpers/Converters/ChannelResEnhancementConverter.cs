/*
 * Unpacks a ChannelResolution and hands its EffectiveBits and EnhancedBits to the service-layer
 * converter of the same name, returning its result for display.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Velbebex.GarraRio.Reactive.Channels;
using Velbebex.Services.Converters;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class ChannelResEnhancementConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or any other type returns null without calling the service converter.
            if (!(value is ChannelResolution resolution))
            { return null; }

            return Velbebex.Services.Converters.ChannelResEnhancementConverter.Convert
                (resolution.EffectiveBits, resolution.EnhancedBits);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
