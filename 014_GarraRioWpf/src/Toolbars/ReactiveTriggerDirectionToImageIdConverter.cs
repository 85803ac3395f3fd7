/*
 * Maps a bound ReactiveTriggerThresholdDirection to its toolbar direction image through
 * TriggerLocalisations; conversion runs one way only.
 */
namespace GarraRio.Wpf.Toolbars;
using System;
using System.Globalization;
using System.Windows.Data;
using Velbebex.Helpers.Triggers;
using NorleFen.Triggers;

internal sealed class ReactiveTriggerDirectionToImageIdConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Null input keeps this default enum value, so null still maps to the default direction's
        // image.
        var reactiveTriggerThresholdDirection = default(ReactiveTriggerThresholdDirection);
        try
        {
            if (value != null)
            {
                reactiveTriggerThresholdDirection = (ReactiveTriggerThresholdDirection)value;
            }
        }
        catch (InvalidCastException)
        {
            // A value of another type falls back to the default direction's image, because the
            // failed cast never assigned the variable.
            return TriggerLocalisations.ToTriggerToolbarDirectionImage(reactiveTriggerThresholdDirection);
        }

        return TriggerLocalisations.ToTriggerToolbarDirectionImage(reactiveTriggerThresholdDirection);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
