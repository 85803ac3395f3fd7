/*
 * Works out how many rows of four an ItemCollection of tab items needs.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class OptionsPanelTabItemsToRowsConverter : IValueConverter
    {
        /// <summary>
        /// By the formula, 5 items give 4/4+1 = 2 rows, 4 items give 1, and 0 items give 1 because
        /// -1/4 truncates to 0.
        /// </summary>
        private const int COLUMNS = 4;

        /// <summary>Formula: (<see cref="ItemCollection.Count"/>-1)/<see cref="COLUMNS"/>+1</summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is not ItemCollection collection ? 1 : (collection.Count - 1) / COLUMNS + 1;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
