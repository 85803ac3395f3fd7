namespace GarraRio.Wpf.Toolbars;
using System;
using System.Globalization;
using System.Windows.Data;
using Velbebex.Helpers.Triggers;
using NorleFen.Triggers;

internal sealed class ReactiveTriggerModeToStringConverter : IValueConverter
{
    /// <summary>
    /// Null maps to the default trigger mode text rather than to an empty result.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // assign type to a trigger mode type
        TriggerMode triggerMode = default;

        try
        {
            // if value is not null
            // then assign 'value' to trigger mode.
            if (value != null)
            {
                // An unboxing cast needs the exact enum type; any other boxed type throws and is
                // turned into a null result below.
                triggerMode = (TriggerMode)value;
            }
        }
        catch (InvalidCastException)
        {
            // if error caused return null.
            return null;
        }

        // return a resources string from a trigger mode type.
        return TriggerLocalisations.ToResourceString(triggerMode);
    }

    /// <summary>
    /// One-way only; a two-way binding would throw here.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
