using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

// ReSharper disable once CheckNamespace
internal sealed class CompactDataGridView : DataGridView
{
    private bool m_AutoSizeAllColumnsMinimumWidths;

    private readonly bool _DoubleBuffered = true;

    //This flag helps us to decide whether or not the control can be focused
    private bool m_Focusable = true;

    //It helps us to restore ExStyle back to the original style.
    private int m_ExStyle = -1;

    internal CompactDataGridView()
    {
        //These styles help us to have a flicker free resize row size or column size in DataGridView.
        SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer,
            true);
        // WS_EX_COMPOSITED is added to the window style in CreateParams because _DoubleBuffered is
        // always true, so the else branch never runs.
        DoubleBuffered = true;
    }

    public bool AllowSelection
    {
        get { return m_Focusable; }
        set
        {
            if (m_Focusable != value)
            {
                m_Focusable = value;
                SetStyle(ControlStyles.Selectable, value);
            }
        }
    }

    public bool AutoExpandMinimumWidth
    {
        get { return m_AutoSizeAllColumnsMinimumWidths; }
        set { m_AutoSizeAllColumnsMinimumWidths = value; }
    }

    protected override CreateParams CreateParams
    {
        get
        {
            //Initialize the m_ExStyle value by the style of the base skin!
            if (m_ExStyle == -1)
            {
                m_ExStyle = base.CreateParams.ExStyle;
            }

            //Get the original parameters used to creating the control
            CreateParams args = base.CreateParams;

            //While double buffering is activated, set the flag!
            if (_DoubleBuffered)
            {
                args.ExStyle = args.ExStyle | 0x02000000; // WS_EX_COMPOSITED
            }

            //Set the original style before double buffering if it was deactivated!
            else
            {
                args.ExStyle = m_ExStyle;
            }

            //Return the modified CreateParams
            return args;
        }
    }

    public static bool IsCellEmpty(DataGridViewCell cell)
    {
        object value = cell.Value;
        // Null, DBNull and the empty string all count as empty, so a column holding only these is
        // hidden.
        return value is null || value is System.DBNull || value as string == string.Empty;
    }

    protected override void OnColumnWidthChanged(DataGridViewColumnEventArgs e)
    {
        base.OnColumnWidthChanged(e);
        if (AutoExpandMinimumWidth)
        {
            // Lets columns only grow: the minimum follows the widest width seen so far, so the
            // grid does not shrink back between refreshes.
            e.Column.MinimumWidth = Math.Max(e.Column.MinimumWidth, e.Column.Width);
        }
    }

    protected override void WndProc(ref Message msg)
    {
        // When selection is off, WM_SETFOCUS is dropped so the grid never takes keyboard focus.
        if (m_Focusable)
        {
            base.WndProc(ref msg);
        }
        else
        {
            const int wmSetFocus = 0x7;
            if (msg.Msg != wmSetFocus)
            {
                base.WndProc(ref msg);
            }
        }
    }

    protected override void OnRowsAdded(DataGridViewRowsAddedEventArgs e)
    {
        base.OnRowsAdded(e);
        AutoSizeCellsIfRequired();
        UpdateGridSize();
    }

    protected override void OnRowsRemoved(DataGridViewRowsRemovedEventArgs e)
    {
        base.OnRowsRemoved(e);
        UpdateGridSize();
    }

    /// <summary>
    /// Caps the control at the height of the header plus all rows and the width of the visible
    /// columns, so AutoSize cannot grow past the content. An empty grid keeps its last limit.
    /// </summary>
    private void UpdateGridSize()
    {
        if (DesignMode || RowCount == 0)
        {
            return;
        }

        int rowHeight = ColumnHeadersHeight;

        for (int i = 0; i < RowCount; i++)
        {
            rowHeight += Rows[i].Height;
        }

        // Extra 2 pixels, most likely for the grid border.
        const int extraWidthPadding = 2;
        int colWidths = extraWidthPadding;

        for (int i = 0; i < ColumnCount; i++)
        {
            var dataGridViewColumn = Columns[i];

            if (!dataGridViewColumn.Visible)
            {
                continue;
            }
            
            int columnPreferredWidth = Math.Max(
                dataGridViewColumn.GetPreferredWidth(DataGridViewAutoSizeColumnMode.DisplayedCells, true),
                dataGridViewColumn.MinimumWidth);
            colWidths += columnPreferredWidth;
        }


        MaximumSize = new Size(colWidths, rowHeight);

    }

    private IEnumerable<DataGridViewColumn> GetAllEmptyColumns()
    {
        return CastToColumns().Where(IsColumnEmpty);
    }

    private IEnumerable<DataGridViewColumn> CastToColumns()
    {
        return Columns.Cast<DataGridViewColumn>();
    }

    /// <summary>
    /// Runs after each add, so a column that gains a value becomes visible again.
    /// </summary>
    private void AutoSizeCellsIfRequired()
    {
        var emptyColumns = GetAllEmptyColumns().ToArray();

        foreach (var dataGridViewColumn in CastToColumns())
        {
            bool hidden = emptyColumns.Contains(dataGridViewColumn);
            dataGridViewColumn.Visible = !hidden;
        }
    }

    private bool IsColumnEmpty(DataGridViewColumn column)
    {
        //Check all of the cells that belong to this column
        return Rows.Cast<DataGridViewRow>().All(row => IsCellEmpty(row.Cells[column.Index]));
    }
}
