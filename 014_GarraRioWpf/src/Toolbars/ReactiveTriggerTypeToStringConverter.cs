namespace GarraRio.Wpf.Toolbars;
using System;
using System.Globalization;
using System.Windows.Data;
using Velbebex.Helpers.Triggers;
using NorleFen.Triggers;

internal sealed class ReactiveTriggerTypeToStringConverter : IValueConverter
{
    /// <summary>
    /// Null maps to the default trigger type text rather than to an empty result.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // assign type to a reactive trigger type
        TriggerType triggerType = default;

        try
        {
            // if value is not null
            // then assign 'value' to trigger type.
            if (value != null)
            {
                // An unboxing cast needs the exact enum type; any other boxed type throws and is
                // turned into a null result below.
                triggerType = (TriggerType)value;
            }
        }
        catch (InvalidCastException)
        {
            // if error caused return null.
            return null;
        }

        // return a resources string from a trigger type.
        return TriggerLocalisations.ToResourceString(triggerType);
    }

    /// <summary>
    /// One-way only; a two-way binding would throw here.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
