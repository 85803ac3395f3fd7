/*
 * Shows the frequency tracker's diagram: one read-only grid per table vibration type in a
 * right-hand column, the car picture beside it, and a hidden detail panel stacked over the
 * picture. Results, the vibration controller and the settings are passed on to the panel view
 * model. Changes come back as PropertyChanged events, which are marshalled to the UI thread before
 * they touch controls. Clicking any table asks the view model for that table's detailed view.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.Gui.Diagram;
using NoiseVibrationHarshness.Gui.Diagram.ViewModels;
using NoiseVibrationHarshness.Gui.FrequencyTracker.Controls;
using NoiseVibrationHarshness.Vibrations;
using NoiseVibrationHarshness.VibrationSettings;

/// <summary>
/// The diagram view of the frequency tracker: the car picture for the vehicle's drive type, one table
/// of vibration amplitudes per vibration source beside it, and the detailed table over it when a
/// table is clicked. It hosts the diagram view models (<see cref="DiagramPanelViewModel"/>,
/// <see cref="DiagramViewModel"/>) and the <see cref="VibrationTablePanel"/>.
/// </summary>
internal class DiagramTab : SimpleFrequencyTrackerPanel
{
    private readonly DiagramViewModel _diagramViewModel;
    private readonly DiagramPanelViewModel _viewModel;
    private readonly PictureBox _carPicture;
    private readonly FlowLayoutPanel _tables;
    private readonly VibrationTablePanel _detailsPanel;

    public DiagramTab()
    {
        // The panel view model wraps the same diagram view model the grids listen to, so updates
        // fed to it reach this tab's controls.
        _diagramViewModel = new DiagramViewModel(new VibrationAggregation());
        _viewModel = new DiagramPanelViewModel(_diagramViewModel);

        _detailsPanel = new VibrationTablePanel(_diagramViewModel.DetailedView) { Dock = DockStyle.Fill, Visible = false };
        _carPicture = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.White };
        _tables = new FlowLayoutPanel { Dock = DockStyle.Right, Width = 320, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true, BackColor = Color.White };
        // Grids are created once, in the order the view model lists the table types.
        foreach (VibrationType vibrationType in _diagramViewModel.GetTableVibrationTypes())
            _tables.Controls.Add(CreateTableGrid(_diagramViewModel.GetVibrationTable(vibrationType)));

        // Docking is laid out from the last-added control back, so the right-docked tables take
        // their strip first and the two fill controls share the rest. BringToFront keeps the
        // detail panel above the picture.
        Controls.Add(_detailsPanel);
        Controls.Add(_carPicture);
        Controls.Add(_tables);
        _detailsPanel.BringToFront();

        _diagramViewModel.PropertyChanged += OnDiagramPropertyChanged;
    }

    public override string Title => "Diagram";

    public void SetVibrationController(VibrationController controller)
    {
        _viewModel.SetVibrationController(controller);
    }

    public void SetVibrationSettings(IVibrationSettings vibrationSettings)
    {
        _viewModel.SetVibrationSettings(vibrationSettings);
    }

    protected override void ShowResults(VibrationAnalyserAllChannelResults results)
    {
        // A null result set is ignored, and the last shown values stay in place.
        if (results != null)
            _viewModel.Update(results);
    }

    private DataGridView CreateTableGrid(VibrationTable table)
    {
        var grid = new DataGridView
        {
            Width = 300,
            Height = 130,
            ReadOnly = true,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            RowHeadersVisible = false,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
            BackgroundColor = Color.White,
            DataSource = table.Rows,
            Visible = table.IsVisible,
            Tag = table.VibrationType
        };
        // Table changes may be raised on another thread, so visibility goes through SetVisible.
        table.PropertyChanged += (sender, e) => SetVisible(grid, table.IsVisible);
        // The grid's Tag carries its vibration type, so the click maps back to the right table.
        grid.CellClick += (sender, e) => _diagramViewModel.ShowDetailedView((VibrationType)grid.Tag);
        return grid;
    }

    private void OnDiagramPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(DiagramViewModel.CarImage))
        {
            // BeginInvoke queues the image change on the UI thread without blocking the thread
            // that raised the event.
            if (InvokeRequired)
                BeginInvoke(new MethodInvoker(() => _carPicture.Image = _diagramViewModel.CarImage));
            else
                _carPicture.Image = _diagramViewModel.CarImage;
        }
    }

    private void SetVisible(Control control, bool visible)
    {
        if (control.InvokeRequired)
            control.BeginInvoke(new MethodInvoker(() => control.Visible = visible));
        else
            control.Visible = visible;
    }
}
