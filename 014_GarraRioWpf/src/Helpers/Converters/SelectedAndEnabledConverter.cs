/*
 * Picks one of three brushes passed in the multi-binding (highlight, normal or disabled) from two
 * boolean flags in the same binding. Each entry is read at a fixed position taken from IntLookup,
 * so the binding order in the view must match those positions.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using ConverterSupport;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// Converter for determing the colour of a button state.
    /// </summary>
    internal sealed class SelectedAndEnabledConverter : IMultiValueConverter
    {
        #region Methods
        #region Methods.IMultiValueConverter

        /// <inheritdoc />
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The array must have exactly the looked-up length; any other count returns a new
            // HotPink brush instead of throwing.
            if (values.Length != IntLookup.GetInt(21))
            {
                return new SolidColorBrush(Colors.HotPink);
            }

            // A non-bool at either flag position, such as DependencyProperty.UnsetValue before a
            // binding resolves, is replaced by the same looked-up default for both flags.
            bool enabled = (values[IntLookup.GetInt(1)] is bool) ? (bool)values[IntLookup.GetInt(1)] : IntLookup.GetInt(1) != 0;
            bool selected = (values[IntLookup.GetInt(0)] is bool) ? (bool)values[IntLookup.GetInt(0)] : IntLookup.GetInt(1) != 0;
            // Missing or non-SolidColorBrush entries become new Transparent brushes, so the result
            // is never null; a fallback creates a new brush on every call.
            SolidColorBrush normalColour = values[IntLookup.GetInt(3)] as SolidColorBrush ??
                                           new SolidColorBrush(Colors.Transparent);
            SolidColorBrush higlightedColour = values[IntLookup.GetInt(2)] as SolidColorBrush ??
                                               new SolidColorBrush(Colors.Transparent);
            SolidColorBrush disabledColour = values[IntLookup.GetInt(5)] as SolidColorBrush ??
                                             new SolidColorBrush(Colors.Transparent);

            // Selected and enabled gives the highlight colour. Enabled but unselected gives the
            // normal colour. Disabled always gives the disabled colour, whether or not it is
            // selected.
            if (enabled && selected)
            {
                return higlightedColour;
            }
            else if (enabled)
            {
                return normalColour;
            }
            else
            {
                return disabledColour;
            }
        }

        /// <inheritdoc />
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion // Methods.IMultiValueConverter
        #endregion // Methods
    } // GarraRio.Wpf.Helpers.Converters.SelectedAndEnabledConverter
} // GarraRio.Wpf.Helpers.Converters
