/*
 * Formats a channel's resolution text through CombiningConverter, with two stages set in the
 * constructor: Converter1 is the nested input stage and Converter2 is a LocalizedFormatConverter.
 * The nested stage reads the bound values by index: 0 is an enhanced flag, 1 is the active
 * resolution string and 2 is the ChannelResolution. It then loads a bits format string from
 * resources and delegates to the service-layer ChannelResolutionConverter.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.WPF.Converters;
using Velbebex.GarraRio.Reactive.Channels;
using Velbebex.Services.Converters;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class ChannelResolutionConverter : CombiningConverter
    {
        public ChannelResolutionConverter()
        {
            Converter1 = new ResolutionFormatInputConverter();
            Converter2 = new LocalizedFormatConverter();    // Stage 2: format effective bits/resolution
        }

        private class ResolutionFormatInputConverter : IMultiValueConverter
        {
            /// <summary>
            /// The localizer is resolved under the same key it later looks up, once for each
            /// nested-converter instance.
            /// </summary>
            private readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>
                ("Legacy.PerChannelPropertiesSmartView_X_Bits");

            private const string BitsFormatKey = "Legacy.PerChannelPropertiesSmartView_X_Bits";

            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // Every guard must pass: exactly three values, a string at index 1, a bool at
                // index 0 and a ChannelResolution at index 2. Failing any of them returns null.
                // The index 1 string is only checked for presence and is not passed on.
                if (values != null && values.Length == 3)
                {
                    var activeResolution = values[1] as string;

                    if (activeResolution != null)
                    {
                        var enhancedValue = values[0] as bool?;
                        var resolution = values[2] as ChannelResolution;

                        if (enhancedValue != null)
                        {
                            var enhanced = enhancedValue.Value;
                            if (resolution != null)
                            {
                                var bitsFormat = _localizer.GetObject(BitsFormatKey) as string;

                                // A missing or empty format string also yields null, so the
                                // service converter is called only with a usable format. It
                                // receives the enhanced flag, both bit counts and that format.
                                return string.IsNullOrEmpty(bitsFormat)
                                    ? null
                                    : Velbebex.Services.Converters.ChannelResolutionConverter.Convert
                                        (enhanced, resolution.EffectiveBits, resolution.EnhancedBits, bitsFormat);
                            }
                        }
                    }
                }
                return null;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }
    }
}
