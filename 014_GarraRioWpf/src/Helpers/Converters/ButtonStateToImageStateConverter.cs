/*
 * Reduces a button's flags from a multi-binding into one ThemedIconState for its icon. Inputs are
 * read by index: 0 pressed, 1 enabled, 2 highlighted and 3 selected. At least five inputs must be
 * present, although index 4 is never read. A short array or any null or non-bool flag falls back
 * to Enabled.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Velbebex.Services.Themes;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class ButtonStateToImageStateConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            const ThemedIconState defaultState = ThemedIconState.Enabled;

            if (values.Length < 5)
            { return defaultState; }

            var isEnabled = values[1] as bool?;
            if (isEnabled == null)
            { return defaultState; }
            var isPressed = values[0] as bool?;
            if (isPressed == null)
            { return defaultState; }
            var isHighlighted = values[2] as bool?;
            if (isHighlighted == null)
            { return defaultState; }
            var isSelected = values[3] as bool?;
            if (isSelected == null)
            { return defaultState; }

            // The order of checks sets precedence: disabled beats highlighted, highlighted beats
            // selected, and selected beats pressed. For example, enabled, highlighted and pressed
            // all true yields Highlighted.
            if (isEnabled == false)
            { return ThemedIconState.Disabled; }
            else if (isHighlighted == true)
            { return ThemedIconState.Highlighted; }
            else if (isSelected == true)
            { return ThemedIconState.Selected; }
            else if (isPressed == true)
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
