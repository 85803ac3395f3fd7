using System;
using System.Windows.Data;
using Velbebex.GarraRio.Reactive.Enums;

namespace GarraRio.Wpf.Dialogs
{
    /// <summary>
    /// Converts the variant, model and <see cref="DeviceInstanceState"/> to the model string with its
    /// series prefixes removed, unless the model is a 6000a or the device is missing, in which case the
    /// variant string is returned with its series prefixes removed.
    /// </summary>
    internal sealed class ModelOrVariantConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Expects three values: the variant, then the model, then the device state.
            if (values == null)
                return null;

            if (values.Length == 3)
            {
                // Sampling is used when the third value is not a DeviceInstanceState, so only an
                // explicit Missing state moves the result over to the variant.
                var state = DeviceInstanceState.Sampling;

                if (values[2] is DeviceInstanceState deviceInstanceState)
                {
                    state = deviceInstanceState;
                }

                // The model is used when it is present, is not "6000a" and the device is not
                // Missing. Example: "ps4000A" becomes "A", and "velbebexQ2" becomes "Q2".
                if (values[1] != null && !((values[1] as string) == "6000a") && state != DeviceInstanceState.Missing)
                {
                    // A model that is not a string returns null here and does not fall back to the
                    // variant.
                    var s = values[1] as string;
                    if (s == null) return null;
                    return s.Replace("ps4000", "").Replace("ps5000", "").Replace("ps6000", "").Replace("velbebexQ", "Q");
                }

                else
                {
                    var s = values[0] as string;
                    if (s == null) return null;
                    // Only the ps4000 and ps5000 prefixes are stripped from the variant.
                    return s.Replace("ps4000", "").Replace("ps5000", "");
                }
            }

            // Returned for any count other than three.
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
