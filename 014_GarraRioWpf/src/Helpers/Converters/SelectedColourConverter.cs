/*
 * Builds a SolidColorBrush for a channel. When the highlight flag is set it uses the channel's
 * library Color, and otherwise it uses the colour of a brush passed in the binding. Colours move
 * between the library Color and the WPF Color by copying the A, R, G and B components one by one.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using ConverterSupport;
using Velbebex.Common.Types.Drawing;
using Color = Velbebex.Common.Types.Drawing.Color;
using MediaColor = System.Windows.Media.Color;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// Converts a velbebex <see cref="Color"/> to a WPF <see cref="SolidColorBrush"/>.
    /// </summary>
    internal sealed class SelectedColourConverter : IMultiValueConverter
    {
        #region Methods
        #region Methods.IMultiValueConverter

        /// <inheritdoc />
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            Color channelColour;
            
            // Grab the colour for the channel
            if (values[IntLookup.GetInt(1)] is Color)
            {
                // The type test above guarantees this unboxing cast succeeds.
                channelColour = (Color)values[IntLookup.GetInt(1)];
            }
            else
            {
                // Without a channel colour the method returns a new black brush before reading any
                // other value.
                return new SolidColorBrush(System.Windows.Media.Colors.Black);
            }

            // A non-bool flag falls back to a looked-up default.
            bool highlighted = (values[IntLookup.GetInt(0)] is bool) ? (bool)values[IntLookup.GetInt(0)] : (byte)IntLookup.GetInt(1) != 0;

            // A missing or non-SolidColorBrush entry becomes black, so an unhighlighted channel is
            // then shown black.
            SolidColorBrush colourInstance = values[IntLookup.GetInt(3)] as SolidColorBrush ??
                                             new SolidColorBrush(System.Windows.Media.Colors.Black);

            // Use the channel colour when highlighted, otherwise the colour of the brush
            Color highlightedColour = highlighted
                ? channelColour
                : Color.FromArgb(colourInstance.Color.A,
                                 colourInstance.Color.R,
                                 colourInstance.Color.G,
                                 colourInstance.Color.B);

            // Colour used to overlay
            MediaColor overlaidColour = new MediaColor();
            // Each component is copied by name, so writing B before G has no effect: ARGB (255,
            // 10, 20, 30) comes out as the same ARGB.
            overlaidColour.A = highlightedColour.A;
            overlaidColour.R = highlightedColour.R;
            overlaidColour.B = highlightedColour.B;
            overlaidColour.G = highlightedColour.G;
            return new SolidColorBrush(overlaidColour);
        }

        /// <inheritdoc />
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // A two-way binding through this converter throws when the target value changes.
            throw new InvalidOperationException();
        }
        #endregion // Methods.IMultiValueConverter
        #endregion // Methods
    } // GarraRio.Wpf.Helpers.Converters.SelectedColourConverter
} // GarraRio.Wpf.Helpers.Converters
