/*
 * Maps a device state value to a fixed English status label for one-way WPF binding. Four states
 * give "Ready", Sampling gives "Capturing...", UpdatingFirmware and Faulting have their own texts,
 * and null, the reconnect states, Missing and anything unlisted give "Not Available".
 */
using System;
using System.Windows.Data;
using Velbebex.GarraRio.Reactive.Enums;

namespace ConverterSupport
{
    /// <summary>
    /// Converts the <see cref="DeviceInstanceState"/> to the text shown for the state of the device.
    /// </summary>
    internal sealed class DeviceStateTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
System.Globalization.CultureInfo culture)
        {
            // The fallback is set first so a null value can return it without reaching the cast
            // below.
            String t = "Not Available";

            if (value == null)
                return t;

            // A non-null value of an unrelated type, such as a string, makes this cast throw.
            switch ((DeviceInstanceState)value)
            {
                // Unconfigured and Starting share the "Ready" text with Closed and Configuring.
                case DeviceInstanceState.Unconfigured:
                case DeviceInstanceState.Starting:
                    t = "Ready";
                    break;

                case DeviceInstanceState.UpdatingFirmware:
                    t = "Updating Firmware...";
                    break;

                // Closed and Configuring both show "Ready".
                case DeviceInstanceState.Closed:
                case DeviceInstanceState.Configuring:
                    t = "Ready";
                    break;

                case DeviceInstanceState.Sampling:
                    t = "Capturing...";
                    break;

                case DeviceInstanceState.Faulting:
                    t = "Device Error!";
                    break;

                case DeviceInstanceState.AttemptingReconnect:
                case DeviceInstanceState.Reconnecting:
                    t = "Not Available";
                    break;

                case DeviceInstanceState.Missing:
                    t = "Not Available";
                    break;

                // Any enum value not named above lands here.
                default:
                    t = "Not Available";
                    break;
            }

            return t;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way binding is supported; a two-way binding throws here.
            throw new NotSupportedException();
        }
    }
}
