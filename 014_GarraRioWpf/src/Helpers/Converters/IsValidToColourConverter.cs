using Velbebex.Services.Extensions;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Velbebex.Services.Themes;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// Only ConvertBack is shown here; it throws because the colour cannot be turned back into a
    /// validity flag.
    /// </summary>
    internal sealed class IsValidToColourConverter : IValueConverter
    {
        /// <summary>
        /// Valid input gets the theme's border colour, invalid input its validation-error colour; a
        /// brush when the target is a brush.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var colour = (value is bool isValid && !isValid ? ThemeArgs.ValidationError : ThemeArgs.Border).ToResourcedHTMLColour();
            var mediaColour = Color.FromArgb(colour.A, colour.R, colour.G, colour.B);
            return typeof(Brush).IsAssignableFrom(targetType) ? new SolidColorBrush(mediaColour) : (object)mediaColour;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException();
        }
    }
}
