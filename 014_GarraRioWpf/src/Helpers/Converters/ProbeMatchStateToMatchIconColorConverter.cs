/*
 * Maps each probe match state to a theme text colour for an icon. The return is the
 * ToResourcedHTMLColour result itself, not a brush built from it.
 */
using NorleFen.Probes;
using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.Services.Extensions;
using Velbebex.Services.Themes;
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class ProbeMatchStateToMatchIconColorConverter : IValueConverter
    {
        public object Convert(object arg, Type targettype, object parameter, CultureInfo culture)
        {
            ProbeMatchItemState state = default;

            // Null or a value that is not a state returns null.
            if (arg is not ProbeMatchItemState)
                return null;

            state = (ProbeMatchItemState)arg;

            switch (state)
            {
                // NotRequired uses the main text colour, NotLoaded the disabled colour, Matched
                // the success colour and NotMatched the warning colour.
                case ProbeMatchItemState.NotRequired:
                    return ThemeArgs.MainText.ToResourcedHTMLColour();
                case ProbeMatchItemState.NotLoaded:
                    return ThemeArgs.DisabledText.ToResourcedHTMLColour();
                case ProbeMatchItemState.Matched:
                    return ThemeArgs.SuccessText.ToResourcedHTMLColour();
                case ProbeMatchItemState.NotMatched:
                    return ThemeArgs.WarningText.ToResourcedHTMLColour();
                // Any other enum value gets the success colour, the same as Matched.
                default:
                    return ThemeArgs.SuccessText.ToResourcedHTMLColour();
            }
        }

        public object ConvertBack(object target, Type targettype, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
