/*
 * Picks the icon path for a power state. Connected gets the Information message icon, and any
 * other state gets the Warning icon. Anything else gets a fixed severe-warning icon.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Velbebex.Common.Types.Messaging;
using Velbebex.Helpers.Messaging;
using NorleFen.DalDefinitions.Probes;

namespace GarraRio.Wpf.Dialogs
{
    internal sealed class PowerIssueToImageResourceStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ProbePowerState state)
            {
                return ModalMessageLocalisations.ToImageResourceString(
                    state == ProbePowerState.Connected ? MessageType.Information : MessageType.Warning);
            }

            // Reached for null or any value that is not a ProbePowerState.
            return "/GarraRio;component/Wpf/Themes/Icons/SevereWarningIcon.png";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
