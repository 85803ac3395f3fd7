/*
 * Displays a details-view list whose column headers are drawn by hand, and prints its contents as
 * a table. On screen, only the headers are custom-drawn: a plain header is drawn in black, while a
 * TextPairColumnHeader is drawn as a row of differently coloured text pieces. For printing, the
 * items are copied into a string DataTable and handed to TableRenderer, which is placed at the top
 * of the given bounds. The stored header alignment affects only where the printed table is placed.
 */
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using MelnoZa.Common.Controls;
using NoiseVibrationHarshness.Gui.SimpleVibrationReport;
using Velbebex.Common.Drawing;
using BrivaVik;

using TextColorPair = NoiseVibrationHarshness.Gui.SimpleVibrationReport.TextColorPair;

internal class PrintableListView : ListView, IPrintable
{
    /// <summary>
    /// Read only by Print. Center centres the printed table horizontally; any other value aligns it
    /// to the left edge of the bounds. It does not change how headers are drawn on screen.
    /// </summary>
    private HorizontalAlignment headerAlignment;
    private int page;
    private int printHeight;
    public PrintableListView()
    {
        // OwnerDraw is needed to raise DrawColumnHeader, but items and subitems still fall back to
        // default drawing, so only the headers are drawn by this class.
        OwnerDraw = true;
        View = View.Details;
        DrawItem += (sender, e) => e.DrawDefault = true;
        DrawSubItem += (sender, e) => e.DrawDefault = true;
        DrawColumnHeader += OnDrawColumnHeader;
        headerAlignment = HorizontalAlignment.Left;
        SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        // Needed so that OnNotifyMessage is called and can filter messages.
        SetStyle(ControlStyles.EnableNotifyMessage, true);
    }
    public int Page
    {
        get
        {
            return page;
        }
        set
        {
            page = value;
        }
    }
    public int PrintHeight
    {
        get
        {
            return printHeight;
        }
        set
        {
            printHeight = value;
        }
    }
    public void SetHeaderAlignment(HorizontalAlignment alignment)
    {
        headerAlignment = alignment;
    }
    public int MeasureTextWidth(string text)
    {
        // Measures with the control's own Font and truncates the float width towards zero.
        using (Graphics graphics = CreateGraphics())
        {
            return (int) graphics.MeasureString(text, Font).Width;
        }
    }
    public void Print(Graphics graphics, Rectangle bounds)
    {
        // Each column is named after its header text, so header texts must be distinct because
        // DataTable column names must be unique.
        var table = new DataTable(Name);
        int columnIndex;
        for (columnIndex = 0; columnIndex < Columns.Count; columnIndex++)
        {
            table.Columns.Add(Columns[columnIndex].Text, typeof(string));
        }
        foreach (ListViewItem item in Items)
        {
            var values = new string[item.SubItems.Count];
            int valueIndex = 0;
            foreach (ListViewItem.ListViewSubItem subItem in item.SubItems)
            {
                values[valueIndex++] = subItem.Text;
            }
            // Items with no subitems add no row.
            if (valueIndex > 0)
            {
                table.Rows.Add(values);
            }
        }
        Font cellFont = Fonts.StandardFont(6.5f);
        try
        {
            Font headerFont = Fonts.StandardFont(6.5f, FontStyle.Bold);
            try
            {
                var renderer = new TableRenderer(graphics, table, cellFont, headerFont);
                // Caps each column at a third of the bounds width, for example 200 for a width of
                // 600.
                renderer.SetLimitedColumnWidth(bounds.Width / 3);
                if (headerAlignment == HorizontalAlignment.Center)
                {
                    // Example: bounds Left 50 and Width 600 give centerX 350; with a table width
                    // of 200, the table starts at 250.
                    int centerX = bounds.Left + bounds.Width / 2;
                    int tableWidth = renderer.Size().Width;
                    int left = centerX - tableWidth / 2;
                    renderer.TranslateTransform(left, bounds.Top);
                }
                else
                {
                    renderer.TranslateTransform(bounds.Left, bounds.Top);
                }
                // Draws rows from the first to the last, so all rows are drawn in one call
                // regardless of the available height.
                renderer.Draw(0, table.Rows.Count - 1);
                return;
            }
            finally
            {
                // The two fonts are disposed in the reverse order of their creation, including
                // when drawing throws.
                headerFont.Dispose();
            }
        }
        finally
        {
            cellFont.Dispose();
        }
    }
    protected override void OnNotifyMessage(Message m)
    {
        // Messages with code 20 are not passed to the base handler; all other messages are.
        if (m.Msg != 20)
        {
            base.OnNotifyMessage(m);
        }
    }
    private void OnDrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
    {
        e.DrawBackground();
        var format = new StringFormat();
        format.LineAlignment = StringAlignment.Center;
        switch (e.Header.TextAlign)
        {
        case HorizontalAlignment.Center:
            format.Alignment = StringAlignment.Center;
            break;
        case HorizontalAlignment.Left:
            format.Alignment = StringAlignment.Near;
            break;
        case HorizontalAlignment.Right:
            format.Alignment = StringAlignment.Far;
            break;
        }
        if (e.Header is TextPairColumnHeader)
        {
            TextPairColumnHeader header = (TextPairColumnHeader) e.Header;
            Rectangle textBounds = e.Bounds;
            foreach (TextColorPair pair in header.TextColorPairs)
            {
                using (var brush = new SolidBrush(pair.Color))
                {
                    e.Graphics.DrawString(pair.Text, Font, brush, textBounds, format);
                }
                // Moves each following piece right by the measured width of the previous one, so
                // the pieces sit side by side.
                textBounds.X = textBounds.X + (int) e.Graphics.MeasureString(pair.Text, Font).Width;
            }
        }
        else
        {
            e.Graphics.DrawString(e.Header.Text, Font, Brushes.Black, e.Bounds, format);
        }
    }
}
