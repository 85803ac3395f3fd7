/*
 * Chooses a Visibility from a window's ResizeMode: one value for any mode that allows resizing and
 * another for NoResize.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ConverterSupport;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// A converter for resize mode the visibility of the window
    /// </summary>
    internal sealed class ResizeModeToVisibilityConverter : IValueConverter
    {
        #region Methods
        #region Methods.IValueConverter
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a ResizeMode, including null, gives an empty nullable here.
            ResizeMode? resizeMode = value as ResizeMode?;
            
            // GetValueOrDefault turns an empty nullable into NoResize, the enum's zero value, so a
            // missing or wrong-typed value takes the else branch.
            if (resizeMode.GetValueOrDefault() != ResizeMode.NoResize)
            {
                // The Visibility is cast from a looked-up integer, so that integer must match a
                // defined Visibility member.
                return (Visibility)IntLookup.GetInt(1);
            }
            else
            {
                return (Visibility)IntLookup.GetInt(3);
            }
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion // Methods.IValueConverter
        #endregion // Methods
    } // GarraRio.Wpf.Helpers.Converters.ResizeModeToVisibilityConverter
} // GarraRio.Wpf.Helpers.Converters
