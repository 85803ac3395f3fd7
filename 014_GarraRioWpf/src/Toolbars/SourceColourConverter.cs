namespace GarraRio.Wpf.Toolbars;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Velbebex.Common.Types.Drawing;

using WpfColor = System.Windows.Media.Color;
using WpfSolidColorBrush = System.Windows.Media.SolidColorBrush;

/// <summary>
/// Expects values[0] to be a source colour and values[1] a flag saying whether the source is set;
/// fewer than two values throws IndexOutOfRangeException.
/// </summary>
internal sealed class SourceColourConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // check if source has been set.
        bool? sourceSet = values[1] as bool?;
        // A null or false flag returns the application resource directly, without wrapping it in a
        // brush.
        if (!sourceSet.GetValueOrDefault())
        {
            // source has not been set...
            // therefore return an unset source colour.
            object? unSetSourceColor = Application.Current.FindResource(GarraRio.Wpf.Resources.UnsetSourceColourKey);
            // Falls back to a drawing colour, not a WPF brush, when the resource lookup yields
            // null.
            if (unSetSourceColor is null)
            {
                unSetSourceColor = Color.Black;
            }

            return unSetSourceColor;
        }

        // otherwise continue and return source colour

        // read the source colour.
        Color? sourceColour = values[0] as Color?;
        // A missing or non-colour value is drawn black.
        Color actualValue = sourceColour.HasValue ? sourceColour.GetValueOrDefault() : Color.Black;

        // convert to windows media colour.
        WpfColor colourMatch = default;
        // Each channel is copied one by one so alpha is kept, e.g. A=128 stays half transparent.
        colourMatch.A = actualValue.A;
        colourMatch.B = actualValue.B;
        colourMatch.G = actualValue.G;
        colourMatch.R = actualValue.R;

        // return a matching colour as a WPF brush.
        return new WpfSolidColorBrush(colourMatch);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
