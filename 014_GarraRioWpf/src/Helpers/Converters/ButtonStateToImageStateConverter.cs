using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Velbebex.Services.Themes;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// Derives an icon state from five inputs, although only values[0] to values[3] are read.
    /// values[4] only counts towards the length check.
    /// </summary>
    internal sealed class ButtonStateToImageStateConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            const ThemedIconState defaultState = ThemedIconState.Enabled;

            // With missing or non-bool inputs the icon shows as Enabled instead of throwing.
            if (values.Length < 5)
            { return defaultState; }

            var value1 = values[1];
            var boolValue1 = value1 as bool?;
            if (boolValue1 == null)
            { return defaultState; }
            var value0 = values[0];
            var boolValue0 = value0 as bool?;
            if (boolValue0 == null)
            { return defaultState; }
            var value2 = values[2];
            var boolValue2 = value2 as bool?;
            if (boolValue2 == null)
            { return defaultState; }
            var value3 = values[3];
            var boolValue3 = value3 as bool?;
            if (boolValue3 == null)
            { return defaultState; }

            // Priority order: not enabled (values[1]) beats highlighted (values[2]), then selected
            // (values[3]), then pressed (values[0]). For example enabled, highlighted and pressed
            // all true gives Highlighted.
            if (boolValue1 == false)
            { return ThemedIconState.Disabled; }
            else if (boolValue2 == true)
            { return ThemedIconState.Highlighted; }
            else if (boolValue3 == true)
            { return ThemedIconState.Selected; }
            else if (boolValue0 == true)
            { return ThemedIconState.Pressed; }
            else
            { return ThemedIconState.Enabled; }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo cultureInfo)
        {
            throw new NotImplementedException();
        }
    }
}
