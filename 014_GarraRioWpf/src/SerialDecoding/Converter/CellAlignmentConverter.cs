/*
 * Picks the WPF alignment of a table cell from a multi-binding whose values[0] holds per-column
 * alignments and values[1] the column index. A stored Left gives Left, any other stored value
 * gives Right, and missing or unusable input falls back to Left.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Data;
using Velbebex.Helpers.ExtensionMethods;
using GarraRio.ViewModels.SerialDecoding.Box;
using GarraRio.Wpf.SerialDecoding.Table;

namespace GarraRio.Wpf.SerialDecoding.Converter
{
    internal sealed class CellAlignmentConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // With fewer than two values there is no index, so default to Left.
            if (values.Length < 2)
            {
                return TextAlignment.Left;
            }

            var textAlignments = values[0] as Velbebex.Common.Types.DataPresentation.TextAlignment[];
            // Anything other than a boxed int gives -1, which falls outside the array.
            var index = values[1] is int i ? i : -1;
            if (textAlignments == null)
            {
                return TextAlignment.Left;
            }

            // Example: with three alignments, index 3 is past the end and gives Left.
            if (index < 0 || index >= textAlignments.Length)
            {
                return TextAlignment.Left;
            }

            if (textAlignments[index] == Velbebex.Common.Types.DataPresentation.TextAlignment.Left)
            {
                return TextAlignment.Left;
            }

            return TextAlignment.Right;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
