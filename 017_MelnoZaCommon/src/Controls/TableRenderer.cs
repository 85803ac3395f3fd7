/*
 * Lays out a DataTable as a text grid on a Graphics surface. An optional header row is followed by
 * one line per row in an inclusive row range. ColumnSizes measures every column for that range,
 * and Size, SizeF and Draw all rely on it. Draw places cells at the stored offset, and
 * DrawAlignedText truncates each cell with an ellipsis to fit its column.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Velbebex.Common.Drawing;

namespace MelnoZa.Common.Controls
{
    public class TableRenderer
    {
        private static readonly Font defaultCellFont = Fonts.StandardFont(8);
        private static readonly Font defaultTitleFont = Fonts.StandardFont(8, FontStyle.Bold);

        private readonly Font cellFont;
        private readonly Font titleFont;

        private readonly DataTable data;
        private readonly System.Collections.Generic.Dictionary<string, HorizontalAlignment> collumnAlignment;

        /// <summary>
        /// The surface used for measuring and drawing can be swapped with SetNewGraphicsContext.
        /// Sizes measured on one surface may differ on another.
        /// </summary>
        private Graphics drawingContext;

        private float top;
        private float left;
        /// <summary>
        /// A value of -1 or any non-positive value means column widths are not capped.
        /// </summary>
        private float columnLimit = -1;
        private bool showHeader = true;

        public TableRenderer(Graphics graphics, DataTable data, Font mainFont = null, Font titleFont = null)
        {
            this.data = data;
            this.drawingContext = graphics;
            collumnAlignment = new System.Collections.Generic.Dictionary<string, HorizontalAlignment>();
            this.cellFont = mainFont ?? defaultCellFont;
            this.titleFont = titleFont ?? defaultTitleFont;
        }

        #region Public Interface

        public bool ShowHeader
        {
            set { showHeader = value; }
        }

        public int RowCount
        {
            get
            {
                if (data == null)
                {
                    return 0;
                }
                return data.Rows.Count;
            }
        }

        public Point Location
        {
            get
            {
                return new Point((int)left, (int)top);
            }
        }

        public void TranslateTransform(float dx, float dy)
        {
            // Both values replace the stored origin rather than adding to it.
            this.top = dy;
            this.left = dx;
        }

        public void SetColumnAlignment(string column, HorizontalAlignment alignment)
        {
            collumnAlignment[column] = alignment;
        }

        public void SetLimitedColumnWidth(float width)
        {
            columnLimit = width;
        }

        public void SetNewGraphicsContext(Graphics graphics)
        {
            drawingContext = graphics;
        }

        public Size Size(int fromRow, int toRow)
        {
            var f = SizeF(fromRow, toRow);
            return new Size((int)f.Width, (int)f.Height);
        }

        public Size Size()
        {
            if (data == null) return new Size();
            // With an empty table, toRow is -1, so the row loops are skipped and only the header
            // is measured.
            return Size(0, data.Rows.Count - 1);
        }

        public SizeF SizeF(int fromRow, int toRow)
        {
            var size = new SizeF();
            foreach (var columnSize in ColumnSizes(fromRow, toRow))
            {
                size.Width += columnSize.Width;
                // Column widths add up across the table, and the height is the tallest column,
                // which includes the header when it is shown.
                size.Height = Math.Max(size.Height, columnSize.Height);
            }
            return size;
        }

        public SizeF SizeF()
        {
            if (data == null) return new SizeF();
            return SizeF(0, data.Rows.Count - 1);
        }

        public void Draw()
        {
            if (data == null)
            {
                return;
            }
            Draw(0, data.Rows.Count - 1);
        }

        public void Draw(int fromRow, int toRow)
        {
            if (data == null)
            {
                return;
            }
            // The horizontal cursor is held in y and the vertical cursor in x, starting at the
            // stored left and top.
            float y = left;
            float x = top;

            if (showHeader)
            {
                //Draw collumns
                for (int i = 0; i < data.Columns.Count; i++)
                {
                    HorizontalAlignment align;
                    if (!collumnAlignment.TryGetValue(data.Columns[i].ColumnName, out align))
                    {
                        align = HorizontalAlignment.Left;
                    }
                    // Widths are measured again for the same row range, so drawn columns match
                    // what Size and SizeF report for that range.
                    var width = ColumnSizes(fromRow, toRow)[i].Width;
                    DrawAlignedText(
                        drawingContext,
                        data.Columns[i].Caption,
                        Brushes.Black,
                        titleFont,
                        width,
                        new PointF(y, x),
                        align);
                    y += width;
                }
                if (data.Rows.Count > 0)
                {
                    // The header line advances by the height of one line measured in the cell
                    // font. It is skipped when the table has no rows.
                    x += drawingContext.MeasureString(data.Rows[0].ToString(), cellFont).Height;
                }
            }
            //Data

            for (var r = fromRow; r <= toRow; r++)
            {
                y = left;
                for (var j = 0; j < data.Columns.Count; j++)
                {
                    HorizontalAlignment align;
                    if (!collumnAlignment.TryGetValue(data.Columns[j].ColumnName, out align))
                    {
                        align = HorizontalAlignment.Left;
                    }
                    var width = ColumnSizes(fromRow, toRow)[j].Width;
                    DrawAlignedText(
                        drawingContext,
                        data.Rows[r][j].ToString(),
                        Brushes.Black,
                        cellFont,
                        width,
                        new PointF(y, x),
                        align);
                    y += width;
                }
                x += drawingContext.MeasureString(data.Rows[r].ToString(), cellFont).Height;
            }
        }

        private static void DrawAlignedText(Graphics g, string text, Brush brush, Font font, float width, PointF location, HorizontalAlignment alignment)
        {
            int length;
            // Each pass drops one character and keeps a trailing "...". For example, "abcdefgh"
            // becomes "abcd..." and then "abc...". Texts of four characters or fewer just lose
            // their last character. The loop ends at an empty string.
            while (text.Length > 0 && g.MeasureString(text, font).Width > width)
            {
                length = text.Length;
                text = length > 4 ? text.Insert(length - 4, "...").Remove(length - 1) : text.Remove(length - 1);
            }
            if (alignment != HorizontalAlignment.Left)
            {
                var textwidth = g.MeasureString(text, font).Width;
                if (alignment == HorizontalAlignment.Center)
                {
                    // Alignment uses the width left after truncation. For example, a column 100
                    // wide with text 60 wide shifts by 20 when centred and by 40 when
                    // right-aligned.
                    location.X += (width - textwidth) / 2;
                }
                else
                {
                    location.X += width - textwidth;
                }
            }
            g.DrawString(text, font, brush, location);
        }

        #endregion Public Interface

        private SizeF[] ColumnSizes(int fromRow, int toRow)
        {
            if (data == null)
            {
                return Array.Empty<SizeF>();
            }
            var sizes = new ArrayList();
            var g = drawingContext;
            for (var i = 0; i < data.Columns.Count; i++)
            {
                // A column starts from its header's size, or from empty when the header is hidden.
                // Row heights are then added, and the width grows to the widest cell.
                var columnSize = showHeader ? g.MeasureString(data.Columns[i].Caption, titleFont) : System.Drawing.SizeF.Empty;
                for (var r = fromRow; r <= toRow; r++)
                {
                    var cellSize = g.MeasureString(data.Rows[r][i].ToString(), cellFont);
                    columnSize.Height += cellSize.Height;
                    columnSize.Width = Math.Max(columnSize.Width, cellSize.Width);
                    // The cap is applied inside the row loop, so with no rows in range a header
                    // wider than the cap keeps its full width.
                    if (columnLimit > 0)
                    {
                        columnSize.Width = Math.Min(columnSize.Width, columnLimit);
                    }
                }
                //margin
                columnSize.Width = columnSize.Width + g.MeasureString(" ", cellFont).Width;
                // Every column gets one space's width in the cell font as a margin after capping,
                // so a capped column ends up slightly wider than the cap.
                sizes.Add(columnSize);
            }
            return (SizeF[])sizes.ToArray(typeof(SizeF));
        }
    }
}
