/*
 * Works out where one item sits in a tile grid, and handles ellipsis trimming for text controls.
 * GridCell computes everything once in its constructor from the item's position, the total item
 * count and how many items fill one line, filling down columns first by default. EllipsisHelper
 * reads a control's font into a Typeface and maps a TextTrimming to an EllipsisPosition. It also
 * shortens a string one character at a time until its measured width fits.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Velbebex.Common.Types;
using Velbebex.Helpers.Extensions;
using Velbebex.Helpers.Extensions.Ellipsis;
using GarraRio.Wpf.Controls.Buttons.OptionPanel;

namespace ConverterSupport
{
    /// <summary>
    ///     used to keep track of the grid position in the tile view
    /// </summary>
    internal struct GridCell
    {
        private readonly int row;
        private readonly int column;
        public bool IsRowStart;
        public bool IsColumnStart;
        public bool HasPreviousCell;
        public bool HasNextCell;

        public int Row
        {
            get => row;
        }

        public int Column
        {
            get => column;
        }


        /// <summary>
        /// In column-major order, items fill down switchesPerPanel rows before moving right; in
        /// row-major order they fill across switchesPerPanel columns. A switchesPerPanel of zero
        /// throws DivideByZeroException.
        /// </summary>
        public GridCell(
            int position,
            int itemCount,
            int switchesPerPanel = 3,
            bool isColumnMajor = true)
        {
            // Column-major example: switchesPerPanel 3 and position 4 give row 4 % 3 = 1 and
            // column 4 / 3 = 1.
            int remainder = isColumnMajor
                ? position % switchesPerPanel
                : position / switchesPerPanel;
            row = remainder;
            int quotient = isColumnMajor
                ? position / switchesPerPanel
                : position % switchesPerPanel;
            column = quotient;
            // The line count along the growing axis is the rounded-up quotient: 7 items at 3 per
            // panel give 6 / 3 + 1 = 3 columns, and an itemCount of zero still gives 1.
            int columnCount = isColumnMajor ? (itemCount - 1) / switchesPerPanel + 1 : switchesPerPanel;
            int rowCount = isColumnMajor ? switchesPerPanel : (itemCount - 1) / switchesPerPanel + 1;
            IsRowStart = remainder == 0;
            int lastRow = rowCount - 1;
            int lastColumn = columnCount - 1;
            // checks for being last in the column/row
            bool hasPrevious;
            // HasPreviousCell is true when the cell is last down its column: in the bottom row, or
            // the lowest item of a partly filled last line. With 7 items column-major, position 6
            // sits at row 0 and 7 % 3 - 1 = 0, so it is true.
            if (remainder == lastRow)
            {
                hasPrevious = true;
            }
            else if (itemCount % switchesPerPanel != 0
                     && (isColumnMajor ? quotient == lastColumn : remainder == lastRow - 1))
            {
                hasPrevious = isColumnMajor
                    ? remainder == itemCount % rowCount - 1
                    : quotient > itemCount % columnCount - 1;
            }
            else
            {
                hasPrevious = false;
            }
            HasPreviousCell = hasPrevious;
            IsColumnStart = quotient == 0;
            // checks for being last in the column/row
            bool hasNext;
            // HasNextCell is true when nothing lies to the right. With 7 items column-major,
            // position 4 is in the next-to-last column and 1 > 7 % 3 - 1 = 0, so it is true,
            // because the last column holds only row 0.
            if (quotient == lastColumn)
            {
                hasNext = true;
            }
            else if (itemCount % switchesPerPanel != 0
                     && (isColumnMajor ? quotient == lastColumn - 1 : remainder == lastRow))
            {
                hasNext = isColumnMajor
                    ? remainder > itemCount % rowCount - 1
                    : quotient == itemCount % columnCount - 1;
            }
            else
            {
                hasNext = false;
            }
            HasNextCell = hasNext;
        }
    }

    internal static class EllipsisHelper
    {
        /// <summary>
        /// A TextBlock is tried before a ContentControl. Any other item returns false with a null
        /// typeface, so callers must check the result.
        /// </summary>
        public static bool TryGetTypeface(object item, out Typeface typeface)
        {
            TextBlock textBlock = item as TextBlock;
            ContentControl control;
            if (textBlock == null)
            {
                control = item as ContentControl;
                if (control == null)
                {
                    typeface = null;
                    return false;
                }
            }
            else
            {
                typeface = new Typeface(
                    textBlock.FontFamily,
                    textBlock.FontStyle,
                    textBlock.FontWeight,
                    textBlock.FontStretch
                );
                return true;
            }

            typeface = new Typeface(
                control.FontFamily,
                control.FontStyle,
                control.FontWeight,
                control.FontStretch
            );
            return true;
        }

        /// <summary>
        /// The labelled button's LabelTextTrimming is read after the TextBlock check, so it decides
        /// the result for such a button. Other items keep None and get TopLeft; otherwise the
        /// mapping matches the TextTrimming overload below.
        /// </summary>
        public static EllipsisPosition GetEllipsisPosition(object item)
        {
            EllipsisPosition position = default(EllipsisPosition);
            TextTrimming textTrimming = TextTrimming.None;
            if (item is TextBlock textBlock)
            {
                textTrimming = textBlock.TextTrimming;
            }

            ThemedImageLabelledButton labelledButton = item as ThemedImageLabelledButton;
            if (labelledButton != null)
            {
                textTrimming = labelledButton.LabelTextTrimming;
            }

            if (textTrimming != TextTrimming.None)
            {
                if (textTrimming != TextTrimming.CharacterEllipsis)
                {
                    position = EllipsisPosition.MiddleCenter;
                }
                else
                {
                    position = EllipsisPosition.BottomRight;
                }
            }
            else
            {
                position = EllipsisPosition.TopLeft;
            }
            return position;
        }

        /// <summary>
        ///     makes a ellipsis position from a text trimming value
        /// </summary>
        /// <param name="trimming"> the value to make </param>
        /// <returns> the position an ellipsis should have </returns>
        public static EllipsisPosition GetEllipsisPosition(TextTrimming trimming)
        {
            if (trimming != TextTrimming.None)
            {
                if (trimming != TextTrimming.CharacterEllipsis)
                {
                    return EllipsisPosition.MiddleCenter;
                }
                return EllipsisPosition.BottomRight;
            }
            return EllipsisPosition.TopLeft;
        }

        /// <summary>
        ///     inserts an "..." into a string such that it fits in a
        ///     specified length
        /// </summary>
        /// <param name="text">
        ///     The text to insert an ellipsis into
        /// </param>
        /// <param name="maxWidth">
        ///     The maximum length the string is allowed to be
        /// </param>
        /// <param name="typeface">
        ///     the font of the text
        /// </param>
        /// <param name="size">
        ///     The font size in pixels
        /// </param>
        /// <param name="position"> where in the string to put the ellipsis </param>
        /// <returns>
        ///     The original string with an inserted ellipsis
        /// </returns>
        public static string TrimTextToWidth(string text, double maxWidth, Typeface typeface, double size, EllipsisPosition position,
            System.Globalization.CultureInfo culture)
        {
            string previous = text + StringVault.GetString(60168);
            double width = maxWidth + IntLookup.bqz(4);
            // The loop ends once the width fits, or once a pass leaves text equal to the previous
            // pass, so text that cannot shrink further still stops.
            while (width > maxWidth && text != previous)
            {
                previous = text;
                // Trimming after each removal means a pass can drop more than one character when
                // whitespace ends up at either end.
                string shortened = StringExtension.RemoveCharsFromString(text, position, 1);
                text = shortened?.Trim();
                // The text is measured as a single line; only Width is read, so the brush does not
                // affect the result.
                FormattedText formattedText = new FormattedText(
                    text,
                    culture,
                    FlowDirection.LeftToRight,
                    typeface,
                    size,
                    Brushes.Black,
                    new NumberSubstitution(),
                    TextFormattingMode.Ideal,
                    IntLookup.bqz(4)
                )
                {
                    MaxLineCount = 1
                };
                formattedText.SetFontSize(size);
                width = formattedText.Width;
            }
            return text;
        }
    }
}
