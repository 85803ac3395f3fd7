/*
 * Looks up table cell values for WPF bindings. SetSourceArray stores the row array, and each
 * Convert call picks a row by the bound index and a cell by the converter parameter. Whenever any
 * lookup step fails, the call yields an empty string. Conversion works one way only.
 */
using NorleFen.Table;
using GarraRio.Wpf.Controls.Table;
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.SerialDecoding.Table
{
    internal sealed class SerialDecodingTableCellValueConverter : ILookupConverter, IMultiValueConverter, IValueConverter
    {
        /// <summary>
        /// Starts empty and is never null, so lookups made before SetSourceArray simply return
        /// empty strings.
        /// </summary>
        private ITableRow[] rows = new ITableRow[0];


        public SerialDecodingTableCellValueConverter()
        {
        }
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the count is checked and the second value is never read, which is why the
            // single-value form pads with null.
            if (values.Length < 2)
                return string.Empty;

            var rowValue = values[0];
            if (!(rowValue is int))
                return string.Empty;

            int rowIndex = (int)rowValue;
            if (rowIndex < 0 || rowIndex >= rows.Length)
                return string.Empty;

            ITableRow row = rows[rowIndex];
            if (row == null || row.Cells.Length == 0)
                return string.Empty;

            if (!(parameter is int))
                return string.Empty;

            int cellIndex = (int)parameter;
            // Example: parameter 2 on a row with two cells fails here and yields an empty string.
            if (cellIndex < 0 || cellIndex >= row.Cells.Length)
                return string.Empty;

            return row.Cells[cellIndex];
        }

        /// <summary>
        /// The cell of the row index <paramref name="value"/>, as the multi-value form gives it.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(new[] { value, null }, targetType, parameter, culture);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }


        public void SetSourceArray(ITableRow[] sourceRows)
        {
            // Keeps the given array itself rather than a copy.
            rows = sourceRows ?? new ITableRow[0];
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
