/*
 * Shows an overlay with a vibration details table, driven by a DiagramTableViewModel. The
 * constructor builds a bordered detailsPanel holding a header label, a description label, a close
 * button and a CompactDataGridView, then listens to the view model's PropertyChanged. Those
 * notifications show or hide the panel, rebind the grid to DetailedTableData.Table, and set the
 * header colour and texts. Layout flows one way: grid size changes call LayoutForResize, which
 * sizes detailsPanel, and its SizeChanged then recentres it in this panel. Clicking this panel or
 * the close button asks the view model to hide, and clicking a row shows a tooltip for the
 * matching Vibration.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Common.Drawing;
using NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph;

// ReSharper disable once CheckNamespace
internal class VibrationTablePanel : Panel
{
    private readonly DiagramTableViewModel _viewModel;

    /// <summary>
    /// Pixel spacings used by LayoutForResize. Despite its name, _marginHeight is added on each
    /// side of the grid's width.
    /// </summary>
    private readonly int _marginHeight = 48;
    private readonly int _panelMargin = 16;
    private readonly int _spaceAfterDescription = 20;

    private readonly int _spaceBeforeDescription = 18;

    private readonly int _spaceBetweenButtonAndHeader = 12;

    /// <summary>
    /// Tooltip that shows details of the Vibration behind a clicked row.
    /// </summary>
    private readonly VibrationCustomToolTip _showDetailsToolTip = new VibrationCustomToolTip();

    private readonly int _spaceWindowEdge;
    private Button closeWindowButton;
    private Image closeWindowButtonImage;
    private CompactDataGridView dataGridView;
    private Panel detailsPanel;
    private Label labelHelpDescription;
    private Label labelHelpHeader;
    /// <summary>
    /// The vibration type the panel was last laid out for. It is cleared on hide, so the next
    /// layout after showing uses a fresh size instead of keeping a wider one.
    /// </summary>
    private VibrationType? lastDetailsForVibration;

    /// <summary>
    /// The order matters: InitializeLabels creates detailsPanel, which the button and the grid use
    /// as their parent, and InitializeDataGrid ends with LayoutForResize, which reads the button's
    /// size.
    /// </summary>
    internal VibrationTablePanel(DiagramTableViewModel viewModel)
    {
        _viewModel = viewModel;

        InitializeLabels();
        InitializeButton();
        InitializeDataGrid();
        RegisterEvents();
    }

    /// <summary>
    /// Together with the empty OnPaintBackground, this stops the panel from painting anything
    /// behind detailsPanel.
    /// </summary>
    protected override CreateParams CreateParams
    {
        get
        {
            var args = base.CreateParams;
            args.ExStyle = args.ExStyle | 0x00000020; // WS_EX_TRANSPARENT
            return args;
        }
    }

    /// <summary>
    /// Event handlers are detached before the child controls are disposed, so no handler runs
    /// against a disposed grid.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        UnRegisterEvents();
        DeinitializeDataGrid();
        DeinitializeButton();
        base.Dispose(disposing);
    }

    /// <summary>
    /// Any click on this panel outside detailsPanel closes the overlay through the view model.
    /// </summary>
    protected override void OnClick(EventArgs e)
    {
        CloseWindow();
    }

    protected override void OnResize(EventArgs e)
    {
        ResizePanel();
    }

    /// <summary>
    /// On show, the panel is laid out and centred for the current data. On hide, the remembered
    /// type is cleared and the widened column minimums are undone, so the next table can be
    /// narrower.
    /// </summary>
    protected override void OnVisibleChanged(EventArgs e)
    {
        if (Visible)
        {
            LayoutForResize();
            ResizePanel();
        }
        else
        {
            lastDetailsForVibration = null;
            CleanTables();
        }
    }

    protected override void OnPaintBackground(PaintEventArgs e)
    {
        //Do Nothing
    }

    /// <summary>
    /// Draws an X on a fully transparent 32-bit bitmap, inset by imageMargin on each side: 32x32
    /// with margin 10 runs from (10,10) to (21,21). The caller owns the returned image. If drawing
    /// fails, the bitmap is disposed before the exception is rethrown.
    /// </summary>
    private static Image CreateCloseButtonLeftToRightXImage(int imageWidth, int imageHeight, Color color,
        float imageMargin, float thickness)
    {
        Image image = new Bitmap(imageWidth, imageHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

        try
        {
            using (var graph = Graphics.FromImage(image))
            {
                graph.SmoothingMode = SmoothingMode.None;

                using (var brushBlank = new SolidBrush(Color.FromArgb(0, 0, 0, 0)))
                {
                    graph.FillRectangle(brushBlank, 0, 0, imageWidth, imageHeight);
                }

                using (var pen = new Pen(color))
                {
                    pen.Width = thickness;
                    graph.SmoothingMode = SmoothingMode.HighQuality;

                    //Draw an X
                    graph.DrawLine(pen, imageMargin, imageMargin, imageWidth - 1 - imageMargin,
                        imageHeight - 1 - imageMargin);
                    graph.DrawLine(pen, imageWidth - 1 - imageMargin, imageMargin, imageMargin,
                        imageHeight - 1 - imageMargin);
                }
            }
        }
        catch (Exception)
        {
            image.Dispose();
            throw;
        }


        return image;
    }

    /// <summary>
    /// Computes a position that centres the control in its parent on the requested axes, without
    /// moving it. A 500 px panel in an 800 px parent gets X 150. The control must already have a
    /// Parent.
    /// </summary>
    private static Point SetAbsolutePanelPosition(Control panel, bool horizontal, bool vertical)
    {
        Point position = panel.Location;

        if (horizontal)
        {
            position.X = (panel.Parent.Width - panel.Width) / 2;
        }
        if (vertical)
        {
            position.Y = (panel.Parent.Height - panel.Height) / 2;
        }

        return position;
    }

    private static void AdjustOnePanel(Control panel, bool horizontal, bool vertical)
    {
        if (!(horizontal || vertical))
        {
            return;
        }
        Point position = SetAbsolutePanelPosition(panel, horizontal, vertical);
        panel.Location = position;
    }

    private void RegisterEvents()
    {
        _viewModel.PropertyChanged += OnViewModelOnPropertyChanged;
    }

    private void UnRegisterEvents()
    {
        _viewModel.PropertyChanged -= OnViewModelOnPropertyChanged;
    }

    private void DeinitializeDataGrid()
    {
        dataGridView.SizeChanged -= DataGridViewSizeChanged;
        dataGridView.ColumnAdded -= DataGridOnColumnAdded;
        dataGridView.CellClick -= DataGridOnCellClick;
        dataGridView.CellMouseMove -= DataGridOnCellMouseMove;
        dataGridView.MouseLeave -= DataGridOnMouseLeave;

        detailsPanel.SizeChanged -= DetailsPanelSizeChanged;

        dataGridView.Dispose();
        detailsPanel.Dispose();
    }

    /// <summary>
    /// With zero size and AutoSize on, the grid grows to fit its content. AllowSelection false
    /// keeps it from taking focus, and AutoExpandMinimumWidth makes columns only ever widen while
    /// data changes.
    /// </summary>
    private void InitializeDataGrid()
    {
        dataGridView = new CompactDataGridView
        {
            Parent = detailsPanel,
            Width = 0,
            Height = 0,

            AutoSize = true,
            RowHeadersVisible = false,
            AutoGenerateColumns = true,

            Anchor = AnchorStyles.Top | AnchorStyles.Left,

            BorderStyle = BorderStyle.FixedSingle,
            ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single,
            EnableHeadersVisualStyles = false,
            ScrollBars = ScrollBars.None,

            ShowCellToolTips = false,

            AllowUserToAddRows = false,
            AllowUserToResizeRows = false,
            AllowUserToResizeColumns = false,
            ReadOnly = true,

            AllowSelection = false,
            AutoExpandMinimumWidth = true,

            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells,
            ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing
        };

        // Selected cells reuse the normal colours, so a clicked cell does not look highlighted.
        dataGridView.DefaultCellStyle.SelectionBackColor = dataGridView.DefaultCellStyle.BackColor;
        dataGridView.DefaultCellStyle.SelectionForeColor = dataGridView.DefaultCellStyle.ForeColor;

        InitializeDataGridEvents();
        LayoutForResize();
    }

    private void InitializeDataGridEvents()
    {
        dataGridView.SizeChanged += DataGridViewSizeChanged;
        dataGridView.ColumnAdded += DataGridOnColumnAdded;
        dataGridView.CellClick += DataGridOnCellClick;
        dataGridView.CellMouseMove += DataGridOnCellMouseMove;
        dataGridView.MouseLeave += DataGridOnMouseLeave;

        detailsPanel.SizeChanged += DetailsPanelSizeChanged;
    }

    /// <summary>
    /// Columns cannot be sorted, so the row order stays the same as DetailedTableData.Vibrations,
    /// which DataGridOnCellClick relies on.
    /// </summary>
    private void DataGridOnColumnAdded(object sender, DataGridViewColumnEventArgs e)
    {
        e.Column.SortMode = DataGridViewColumnSortMode.NotSortable;
    }

    private void DataGridOnMouseLeave(object sender, EventArgs e)
    {
        Cursor = Cursors.Default;
    }

    /// <summary>
    /// The header row reports index -1 and keeps the default cursor. Data rows show the help cursor
    /// to hint that they can be clicked.
    /// </summary>
    private void DataGridOnCellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
    {
        int rowIndex = e.RowIndex;
        Cursor = rowIndex < 0 ? Cursors.Default : Cursors.Help;
    }

    /// <summary>
    /// Header clicks, which report row index -1, are ignored. The row index is used directly as an
    /// index into Vibrations, so table rows and the array must be in the same order.
    /// </summary>
    private void DataGridOnCellClick(object sender, DataGridViewCellEventArgs e)
    {
        int rowIndex = e.RowIndex;

        if (rowIndex < 0)
        {
            return;
        }

        var vib = _viewModel?.DetailedTableData?.Vibrations[rowIndex];
        // The tooltip is anchored at the sender's top-left corner on screen, moved down by the
        // grid height plus 5 px, so it appears just under the grid.
        var p = ((Control)sender).PointToScreen(new Point(0, 0));
        p.Offset(0, dataGridView.Height + 5);
        _showDetailsToolTip.Show(vib, this, p, false);
    }

    private void InitializeLabels()
    {
        // Creates detailsPanel, the container for every other control; it starts at zero size
        // until LayoutForResize sizes it.
        detailsPanel = new Panel
        {
            BackColor = SystemColors.Window,
            BorderStyle = BorderStyle.FixedSingle,

            Width = 0,
            Height = 0
        };

        labelHelpHeader = new Label
        {
            AutoSize = true,
            Font = Fonts.StandardFont(16, FontStyle.Bold)
        };

        detailsPanel.Controls.Add(labelHelpHeader);

        labelHelpDescription = new Label
        {
            AutoSize = true,
            Font = Fonts.StandardFont()
        };

        detailsPanel.Controls.Add(labelHelpDescription);

        // Parenting to this panel is done last, after both labels have been added.
        detailsPanel.Parent = this;
    }

    private void InitializeButton()
    {
        //Create a close button image
        Color trasparentCloseButtonColor = Color.Black;
        Color closeButtonColor = detailsPanel.BackColor;
        // Black X on a 32x32 image with a 10 px margin and a 1.75 px stroke.
        closeWindowButtonImage = CreateCloseButtonLeftToRightXImage(32, 32, trasparentCloseButtonColor, 10f, 1.75f);

        closeWindowButton = new Button
        {
            Size = new Size(closeWindowButtonImage.Width, closeWindowButtonImage.Height),
            BackColor = closeButtonColor,
            FlatStyle = FlatStyle.Flat,
            Text = string.Empty,
            Image = closeWindowButtonImage,
            Parent = detailsPanel
        };
        // The border, hover and pressed colours all match the panel background, so the button
        // shows only the X, with no flat-style highlight.
        closeWindowButton.FlatAppearance.BorderSize = 0;
        closeWindowButton.FlatAppearance.BorderColor = closeButtonColor;
        closeWindowButton.FlatAppearance.MouseDownBackColor = closeButtonColor;
        closeWindowButton.FlatAppearance.MouseOverBackColor = closeButtonColor;

        closeWindowButton.Click += OnCloseWindowButtonOnClick;
    }

    private void DeinitializeButton()
    {
        closeWindowButton.Click -= OnCloseWindowButtonOnClick;
        closeWindowButton.Dispose();
    }

    /// <summary>
    /// Each property name is checked on its own. Showing also takes focus, and a new description
    /// triggers a relayout because the label's height changes.
    /// </summary>
    private void OnViewModelOnPropertyChanged(object o, PropertyChangedEventArgs properyChangedEventArgs)
    {
        if (properyChangedEventArgs.PropertyName == nameof(DiagramTableViewModel.Visible))
        {
            Visible = _viewModel.Visible;

            if (Visible)
            {
                Focus();
            }
        }

        if (properyChangedEventArgs.PropertyName == nameof(DiagramTableViewModel.DetailedTableData))
        {
            RebindData();
        }

        if (properyChangedEventArgs.PropertyName == nameof(DiagramTableViewModel.VibrationTableColor))
        {
            dataGridView.ColumnHeadersDefaultCellStyle.BackColor = _viewModel.VibrationTableColor;
        }

        if (properyChangedEventArgs.PropertyName == nameof(DiagramTableViewModel.VibrationTableHeader))
        {
            labelHelpHeader.Text = _viewModel.VibrationTableHeader;
        }

        if (properyChangedEventArgs.PropertyName == nameof(DiagramTableViewModel.VibrationTableDescription))
        {
            labelHelpDescription.Text = _viewModel.VibrationTableDescription;
            LayoutForResize();
        }
    }

    /// <summary>
    /// A null table leaves the previous binding in place. Setting DataSource to null first makes
    /// the grid regenerate its columns even when the same table instance comes back.
    /// </summary>
    private void RebindData()
    {
        var dataTable = _viewModel.DetailedTableData?.Table;
        if (dataTable == null)
        {
            return;
        }

        dataGridView.DataSource = null;
        dataGridView.DataSource = dataTable;
        
    }

    private void DataGridViewSizeChanged(object sender, EventArgs e)
    {
        LayoutForResize();
    }

    private void OnCloseWindowButtonOnClick(object sender, EventArgs e)
    {
        CloseWindow();
    }

    private void CloseWindow()
    {
        _viewModel.Hide();
    }

    /// <summary>
    /// Auto-expand is turned off while minimums are reset, so OnColumnWidthChanged cannot push them
    /// back up to the current widths. 2 is the lowest MinimumWidth a DataGridView column accepts.
    /// </summary>
    private void CleanTables()
    {
        dataGridView.AutoExpandMinimumWidth = false;
        foreach (DataGridViewColumn column in dataGridView.Columns)
        {
            column.MinimumWidth = 2;
        }
        dataGridView.AutoExpandMinimumWidth = true;
    }

    private void ResizePanel()
    {
        AdjustOnePanel(detailsPanel, true, true);
    }

    /// <summary>
    /// Recentres detailsPanel whenever LayoutForResize changes its size.
    /// </summary>
    private void DetailsPanelSizeChanged(object sender, EventArgs e)
    {
        ResizePanel();
    }

    private void LayoutForResize()
    {
        // A change of selected type, including the first layout after a hide, triggers a fresh
        // size. Otherwise the width may only grow.
        bool reposition = lastDetailsForVibration != _viewModel.SelectedVibrationType;
        lastDetailsForVibration = _viewModel.SelectedVibrationType;

        int joyfulButtonWidth = closeWindowButton.Width + _spaceWindowEdge*2;
        int fullContentsWidth = dataGridView.Width + _marginHeight*2 + _spaceWindowEdge*2;
        // The width is the larger of the button's needs and the grid plus 48 px each side, with a
        // floor of 500. For example, a 600 px grid gives 696 plus twice _spaceWindowEdge.
        int minWidth = Math.Max(joyfulButtonWidth, fullContentsWidth);

        minWidth = Math.Max(minWidth, 500);
        // The description wraps inside the panel width minus the side margins, and this limit is
        // set before the height sum below reads the label's Height.
        labelHelpDescription.MaximumSize = new Size(minWidth - _spaceWindowEdge*2 - _panelMargin*2, int.MaxValue);

        // The height stacks the close button, a 12 px gap, the description, 18 px, the grid and 20
        // px.
        int minHeight = closeWindowButton.Height + dataGridView.Height + _spaceWindowEdge*2 + _spaceAfterDescription +
                        _spaceBeforeDescription + labelHelpDescription.Height + _spaceBetweenButtonAndHeader;

        if (reposition)
        {
            detailsPanel.Size = new Size(minWidth, minHeight);
        }
        else
        {
            // For the same type, the current width is kept if it is wider, so the panel does not
            // shrink while the table changes.
            var currentSize = detailsPanel.Size;

            minWidth = Math.Max(minWidth, currentSize.Width);

            detailsPanel.Size = new Size(minWidth, minHeight);
        }

        // Pins the close button to the top-right corner, a further 12 px in from the right edge.
        Point closeButtonLocation = new Point(detailsPanel.Width - _spaceWindowEdge - closeWindowButton.Width + -12,
            _spaceWindowEdge);
        closeWindowButton.Location = closeButtonLocation;

        Point descriptionPos = new Point(_spaceWindowEdge + _panelMargin,
            closeWindowButton.Bottom + _spaceBetweenButtonAndHeader);
        labelHelpDescription.Location = descriptionPos;

        // Centres the grid horizontally within detailsPanel and places it 18 px below the
        // description.
        Point dataGridViewPos = SetAbsolutePanelPosition(dataGridView, true, false);
        dataGridViewPos.Y = labelHelpDescription.Bottom + _spaceBeforeDescription;
        dataGridView.Location = dataGridViewPos;

        int headerDataGridOffset = 3;
        // The header sits at the top, 3 px left of the description.
        Point headerLabelPos = new Point(descriptionPos.X - headerDataGridOffset, 0);
        labelHelpHeader.Location = headerLabelPos;
    }
}
