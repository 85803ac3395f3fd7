/*
 * Translates a layout panel position into a WPF Dock value through a fixed static table. Positions
 * missing from the table, and any other kind of input, give null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using Velbebex.Services.Layouts;

namespace GarraRio.Wpf.MainView.Converters
{
    /// <summary>
    /// Panel docking to WPF dock converter.
    /// </summary>
    internal sealed class PanelPositionToDockConverter
        : IValueConverter
    {
        #region Fields

        /// <summary>
        /// This table is shared by all instances and is only read after it is initialized: Docked
        /// maps to Left and FloatingDialog maps to Bottom.
        /// </summary>
        private static readonly Dictionary<PanelPosition, Dock> positionDockMap
            = new()
            {
                [PanelPosition.Docked] = Dock.Left,
                [PanelPosition.FloatingDialog] = Dock.Bottom
            };

        #endregion Fields

        #region Methods

        public object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // A null or non-PanelPosition value fails the type pattern, and a position with no
            // entry fails the key check. Both cases fall through to the null return.
            if (value is PanelPosition pos
                && positionDockMap.ContainsKey(pos))
            {
                return positionDockMap[pos];
            }

            return null;
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion Methods
    }
}
