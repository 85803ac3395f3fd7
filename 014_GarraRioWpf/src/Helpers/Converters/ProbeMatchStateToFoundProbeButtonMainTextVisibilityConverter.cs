/*
 * Reports, as a boxed bool rather than a Visibility, whether a probe match state is NotLoaded.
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
    internal sealed class ProbeMatchStateToFoundProbeButtonMainTextVisibilityConverter : IValueConverter
    {
        public object Convert(object arg, Type targettype, object parameter, CultureInfo culture)
        {
            // Null or a value that is not a state returns true, the same result as NotLoaded;
            // every other state returns false.
            if (arg is not ProbeMatchItemState)
                return true;

            var state = (ProbeMatchItemState)arg;

            return state == ProbeMatchItemState.NotLoaded;
        }

        public object ConvertBack(object target, Type targettype, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
