/*
 * Picks one of three colour values supplied through a five-value multi-binding and passes the
 * chosen bound object through unchanged.
 */
using NorleFen.Probes;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.GarraRio.Reactive.Probes;
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// Selects one of three supplied colours from the probe match state and a boolean indicating if matching applies.
    /// </summary>
    internal sealed class ProbeMatchStateToColorConverter : IMultiValueConverter
    {
        public object Convert(object[] arg, Type targetType, object parameter, CultureInfo culture)
        {
            ProbeMatchItemState state = default;

            // Exactly five values are required: the match state, the matching flag, then the
            // colours for a fine state, a not-matched state and the fallback; anything else
            // returns null.
            if (arg.Length != 5)
                return null;

            var param = arg[0];
            if (param is not ProbeMatchItemState)
                return null;

            state = (ProbeMatchItemState)param;

            if (arg[1] is not bool isMatched)
                return null;

            // When matching does not apply, the fallback colour wins whatever the state.
            if (!isMatched)
                return arg[4];

            switch (state)
            {
                case ProbeMatchItemState.NotRequired:
                case ProbeMatchItemState.NotLoaded:
                case ProbeMatchItemState.Matched:
                    return arg[2];
                case ProbeMatchItemState.NotMatched:
                    return arg[3];
            }

            // Enum values not named in the switch also get the fallback colour.
            return arg[4];
        }

        public object[] ConvertBack(object target, Type[] targettype, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
