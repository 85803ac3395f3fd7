/*
 * Hosts seven graph views behind one row of radio buttons, where each button's Tag holds its view,
 * and the checked button decides which view is shown and which one receives data requests. The
 * range properties read from the current view but write to every view, so scales carry over when
 * the user switches graphs. The last data request is stored and replayed whenever the selection,
 * display mode, channels, PIDs or vibration controller change. Context menus are rebuilt each time
 * they open, from the settings passed to SetVibrationSettings, which must be called before menus
 * open or ranges are set. State is saved as a graph name plus frequency-graph data in binary form,
 * and as per-view elements in XML.
 */
using QuavoRix;
using MelnoZa.Common;
using MelnoZa.Common.Loading;
using MelnoZa.Common.Saving;
using MelnoZa.Common.Security;
using NoiseVibrationHarshness;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Vibrations;
using NoiseVibrationHarshness.VibrationSettings;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration;
using Velbebex.UsageStats.Trackable;
using BrivaVik.Ranges;
using BrivaVik.Units;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

internal partial class FrequencyTrackerPanel : UserControl, IAnalyserRangeControl, ISavable, ILoadable
{
    /// <summary>
    /// Element names used by WriteXml and ReadXml; FrequencyElement is also the usage-stats name
    /// given to the frequency graph.
    /// </summary>
    public const string FrequencyElement = "Frequency";

    public const string EngineOrderElement = "EngineOrder";

    public const string RoadSpeedElement = "RoadSpeed";

    /// <summary>
    /// Default vertical view ranges, one per acceleration unit, chosen by ApplyDefaultViewRange.
    /// </summary>
    private static readonly RangeD gViewRange = new RangeD(0, 0.04f);

    private static readonly RangeD ms2ViewRange = new RangeD(0d, 0.4f);

    /// <summary>
    /// Vibration range that ResetScales applies to every view.
    /// </summary>
    private static readonly RangeD defaultVibrationRange = new RangeD(-30d, 60);

    private static readonly RangeD dbGViewRange = new RangeD(-2, 12);

    /// <summary>
    /// Content of the vibration selection drop-down; its events switch the known and unknown bars
    /// of the bar graph on and off.
    /// </summary>
    private readonly ResetAccelerationRange vibrationSelector;
    /// <summary>
    /// The controls of the graph selection panel; every entry is a RadioButton whose Tag is the
    /// graph view it shows, and most members loop over this collection.
    /// </summary>
    private readonly Control.ControlCollection graphButtons;
    private readonly ToolStripMenuItem channelsMenuItem;
    /// <summary>
    /// True only while the constructor syncs each view to its button, so that sync does not record
    /// view usage.
    /// </summary>
    private readonly bool initialising;
    private readonly ToolStripMenuItem displayModeMenuItem;
    private readonly ToolStripMenuItem pidsMenuItem;
    private readonly ToolStripDropDown vibrationSelectionDropDown;
    private readonly ToolStripMenuItem referenceMenuItem;
    private readonly ToolStripMenuItem frequencyMaskMenuItem;
    /// <summary>
    /// Horizontal range of the last request; null means no request can be replayed yet, and
    /// ResetView sets it back to null.
    /// </summary>
    private RangeD horizontalRange;
    private InterfaceManager interfaceManager;
    /// <summary>
    /// The display mode the toggle button switches to, always the opposite of the mode last
    /// reported to DisplayModeChanged.
    /// </summary>
    private DisplayMode toggleDisplayMode;
    /// <summary>
    /// The remaining arguments of the last RequestData call, kept so RepeatLastRequest can send the
    /// same request again.
    /// </summary>
    private bool lastSkipIfNotAvailable;
    private VibrationAnalyser.RequestDataDelegate lastRequestData;
    private float lastScanTime;
    private IVibrationSettings vibrationSettings;
    private IContainer components;
    private Panel _panelButtons;
    private FrequencyTrackerItem _frequencyGraph;
    private DiagramTab _diagramGraph;
    private SimpleVibrationReportControl _barGraph;
    private FrequencyOrderTrace _rpmOrderGraph;
    private FrequencyOrderTrace _roadSpeedGraph;
    private FrequencySpectrogramControl _spectrogramGraph;
    private TimeDomainGraph timeDomainGraph;
    private Label _debugLabel;
    private ContextMenuStrip _contextMenu;
    private ToolStripMenuItem autoScaleToolStripMenuItem;
    private Button _buttonVibrationSelection;
    private ToolStripMenuItem resetScaleToolStripMenuItem;
    private Button btnPrint;
    private Button btnCustomerDetails;
    private FlowLayoutPanel graphTypeSelectionButtonsLayoutPanel;
    private RadioButton _buttonFreq;
    private RadioButton _buttonSpectrogram;
    private RadioButton _buttonRoadSpeed;
    private RadioButton _buttonOrder;
    private RadioButton _buttonBarGraph;
    private RadioButton _buttonDiagram;
    private FlowLayoutPanel flowLayoutPanel2;
    private Button _buttonToggleDisplayMode;
    private MelnoZa.Common.Controls.ToolTip.ToolTip _tooltip;
    private RadioButton _buttonTimeDomain;
    private ToolStripMenuItem scaleToFitMenuItem;
    private ToolStripMenuItem displayPidConfigurationMenuItem;
    private ToolStripMenuItem linkScalesMenuItem;
    private ToolStripSeparator divider1MenuItem;

    /// <summary>
    ///     Creates the panel, links each graph view to its selection button and builds the context menus.
    /// </summary>
    public FrequencyTrackerPanel()
    {
        InitializeComponent();
        // Tags must be set before DisableViews and SelectDefaultGraph, which find views only
        // through the buttons' Tag values.
        graphButtons = graphTypeSelectionButtonsLayoutPanel.Controls;

        _buttonFreq.Tag = _frequencyGraph;
        _buttonOrder.Tag = _rpmOrderGraph;
        _buttonRoadSpeed.Tag = _roadSpeedGraph;
        _buttonBarGraph.Tag = _barGraph;
        _buttonSpectrogram.Tag = _spectrogramGraph;
        _buttonTimeDomain.Tag = timeDomainGraph;
        _buttonDiagram.Tag = _diagramGraph;

        // Views are hidden first so the default selection can only land on a button that is still
        // visible.
        DisableViews();
        SelectDefaultGraph();
        // Each view gets this panel as its Source.
        _frequencyGraph.Source = this;
        _rpmOrderGraph.Source = this;
        _roadSpeedGraph.Source = this;
        _barGraph.Source = this;
        _spectrogramGraph.Source = this;
        timeDomainGraph.Source = this;
        _diagramGraph.Source = this;
        _tooltip.SetTooltipHeading(_buttonToggleDisplayMode, MelnoZa.Common.Properties.Resources.VibrationAnalysiser_FreqTrackPanel_ContextMenu_DisplayMode);
        // Runs the checked-changed handler once per button so every view's Visible matches its
        // button and every view gets the shared context menu; usage tracking is suppressed
        // meanwhile.
        initialising = true;
        foreach (Control button in graphButtons)
        {
            GraphButtonCheckedChanged(button, EventArgs.Empty);
        }

        initialising = false;
        vibrationSelector = new ResetAccelerationRange();
        vibrationSelector.AnyEnabledChanged += OnShowAllVibrationsChanged;
        vibrationSelector.Modified += OnUnknownEnabledChanged;
        // Unknown vibration bars are shown unless the feature flag asks for them to be hidden.
        vibrationSelector.DisplayUnknownVibrations = !FeaturesLookup.GetInstance().GetFeatureBool(
            "HideUnknownVibrationBars",
            false);
        btnCustomerDetails.Text = MelnoZa.Common.Properties.Resources.Caption_Details;
        // The drop-down is sized to the selector it hosts; the host keeps that size because its
        // AutoSize is turned off.
        vibrationSelectionDropDown = new ToolStripDropDown { AutoSize = true, Size = vibrationSelector.Size, Margin = Padding.Add(new Padding(10), new Padding(10)) };
        var host = new ToolStripControlHost(vibrationSelector) { AutoSize = false };
        vibrationSelectionDropDown.BackColor = host.BackColor;
        vibrationSelectionDropDown.Items.Add(host);
        // The reference and mask menus come from the frequency graph; UpdateFrequencyMaskMenu then
        // enables the mask menu only if the frequency button is checked.
        referenceMenuItem = _frequencyGraph.CreateReferenceMenu();
        frequencyMaskMenuItem = _frequencyGraph.CreateFrequencyMaskMenu();
        UpdateFrequencyMaskMenu();
        displayModeMenuItem = new ToolStripMenuItem(MelnoZa.Common.Properties.Resources.VibrationAnalysiser_FreqTrackPanel_ContextMenu_DisplayMode)
        { AutoSize = true, DropDown = { AutoSize = true } };
        channelsMenuItem = new ToolStripMenuItem(MelnoZa.Common.Properties.Resources.VibrationAnalysiser_FreqTrackPanel_ContextMenu_ChannelsInView)
        { AutoSize = true, DropDown = { AutoSize = true } };
        // Both closing handlers keep the drop-down open after an item is clicked, so several
        // channels or PIDs can be toggled in one go.
        channelsMenuItem.DropDown.Closing += ChannelsDropDownClosing;
        pidsMenuItem = new ToolStripMenuItem(
            MelnoZa.Common.Properties.Resources.VibrationAnalysiser_FreqTrackPanel_ContextMenu_PidsInView)
        { AutoSize = true, DropDown = { AutoSize = true } };
        pidsMenuItem.DropDown.Closing += PidsDropDownClosing;
        ToolStripMenuItem[] menuItems = new[] { referenceMenuItem, frequencyMaskMenuItem, channelsMenuItem, pidsMenuItem, displayModeMenuItem };
        _contextMenu.Items.AddRange(menuItems);
        // Menus are rebuilt on every opening, so their contents follow the current settings and
        // view.
        _contextMenu.Opening += ContextMenuOpening;
    }

    /// <summary>
    ///     Raised when the print button is clicked.
    /// </summary>
    public event PrintPreviewDataEvent PrintPreviewRequested;

    /// <summary>
    ///     Raised when the customer details button is clicked.
    /// </summary>
    public event ShowDetailsEvent ShowDetailsRequested;

    /// <summary>
    /// Reads the current view's ZoomRange and writes ZoomRange on every view.
    /// </summary>
    public RangeD VibrationRange
    {
        get => CurrentView.ZoomRange;
        set
        {
            foreach (Control button in graphButtons)
            {
                if (!(button.Tag is IAnalyserViewPage page))
                {
                    continue;
                }

                // Views that already hold an equal range are skipped, so their setters run only on
                // a real change.
                if (page.ZoomRange != value)
                {
                    page.ZoomRange = value;
                }
            }
        }
    }

    /// <summary>
    /// Mirrors the check state of the link-scales menu item.
    /// </summary>
    public bool LinkScales
    {
        get => linkScalesMenuItem.Checked;
        set => linkScalesMenuItem.Checked = value;
    }

    /// <summary>
    /// Mirrors the check state of the scale-to-fit menu item.
    /// </summary>
    public bool ScaleToFit
    {
        get => scaleToFitMenuItem.Checked;
        set => scaleToFitMenuItem.Checked = value;
    }

    /// <summary>
    /// Passes through to the time domain graph.
    /// </summary>
    public bool ShowPidConfiguration
    {
        get => timeDomainGraph.ShowPidConfig;
        set => timeDomainGraph.ShowPidConfig = value;
    }

    /// <summary>
    ///     Gets and sets the range that this form's graph will display on its vertical axis.
    /// </summary>
    public RangeD ViewRange
    {
        // The getter reads only the current view; the setter writes every view.
        get => CurrentView.ViewRange;
        set
        {
            foreach (Control button in graphButtons)
            {
                if (!(button.Tag is IAnalyserViewPage page))
                {
                    continue;
                }

                if (page.ViewRange != value)
                {
                    page.ViewRange = value;
                }
            }
        }
    }

    /// <summary>
    /// Reads the current view's SelectionRange and writes SelectionRange on every view.
    /// </summary>
    public RangeD ZoomRange
    {
        get => CurrentView.SelectionRange;
        set
        {
            // Needs SetVibrationSettings first, because the FFT graph's x-axis unit is taken from
            // the maximum frequency of interest before the range is spread.
            _frequencyGraph.FftGraph.XAxisDisplayUnit = vibrationSettings.AdvancedOptions.MaxFrequencyOfInterest.Units;
            foreach (Control button in graphButtons)
            {
                if (!(button.Tag is IAnalyserViewPage page))
                {
                    continue;
                }

                if (page.SelectionRange != value)
                {
                    page.SelectionRange = value;
                }
            }
        }
    }

    /// <summary>
    /// Reads the current view's FrequencyRange and writes FrequencyRange on every view.
    /// </summary>
    public RangeD SelectionRange
    {
        get => CurrentView.FrequencyRange;
        set
        {
            foreach (object button in graphButtons)
            {
                if (!(((Control)button).Tag is IAnalyserViewPage page))
                {
                    continue;
                }

                if (page.FrequencyRange != value)
                {
                    page.FrequencyRange = value;
                }
            }
        }
    }

    internal IAnalyserViewPage RpmOrderGraph => _rpmOrderGraph;

    internal IAnalyserViewPage RoadSpeedGraph => _roadSpeedGraph;

    /// <summary>
    ///     Shows a line of diagnostic text (capture and display rates) in the button panel.
    /// </summary>
    internal void ShowDebugText(string text)
    {
        _debugLabel.Text = text;
    }

    /// <summary>
    /// Returns the view of the first checked button and throws ArgumentException when no button is
    /// checked.
    /// </summary>
    internal IAnalyserViewPage CurrentView
    {
        get
        {
            foreach (RadioButton button in graphButtons)
            {
                if (button.Checked)
                {
                    return button.Tag as IAnalyserViewPage;
                }
            }

            throw new ArgumentException("Current Item cannot be null.");
        }
    }

    /// <summary>
    /// The diagram tab is never returned: when it is current, the bar graph is refreshed with the
    /// current results set and returned in its place.
    /// </summary>
    internal IAnalyserViewPage SelectedGraphOrResults
    {
        get
        {
            var view = CurrentView;
            if (!(view is DiagramTab))
            {
                return view;
            }

            _barGraph.OnResultsChanged(vibrationSettings.CurrentResultsSet);
            return _barGraph;
        }
    }

    /// <summary>
    /// Control names of the views whose buttons are visible, in button order; SelectGraph uses this
    /// to validate saved and default names.
    /// </summary>
    private IEnumerable<string> VisibleGraphNames
    {
        get
        {
            var names = new List<string>();
            foreach (RadioButton button in graphButtons)
            {
                if (!(button.Tag is Control graph))
                {
                    continue;
                }

                if (!button.Visible)
                {
                    continue;
                }

                names.Add(graph.Name);
            }

            return names.ToArray();
        }
    }

    private string SelectedGraphName
    {
        // The getter needs a checked button, as CurrentView does.
        get => ((Control)CurrentView).Name;
        set
        {
            foreach (RadioButton button in graphButtons)
            {
                if (!(button.Tag is Control graph))
                {
                    continue;
                }

                if (graph.Name == value)
                {
                    // Unchecking first makes CheckedChanged fire even when the button was already
                    // checked, so that view is shown and the last request is sent to it again.
                    button.Checked = false;
                    button.Checked = true;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Resets every view and forgets the horizontal range, so RepeatLastRequest does nothing until
    /// RequestData is called again.
    /// </summary>
    public void ResetView()
    {
        foreach (Control button in graphButtons)
        {
            if (!(button.Tag is IAnalyserViewPage page))
            {
                continue;
            }

            page.Reset();
        }

        horizontalRange = null;
    }

    /// <summary>
    ///     Stores the request and passes it on to the graph view that is currently selected.
    /// </summary>
    public bool RequestData(RangeD range, float scanTime, bool skipIfNotAvailable, VibrationAnalyser.RequestDataDelegate requestFunction)
    {
        // The arguments are stored before dispatch so a later switch of view can replay the same
        // request.
        horizontalRange = range;
        lastSkipIfNotAvailable = skipIfNotAvailable;
        lastScanTime = scanTime;
        lastRequestData = requestFunction;
        foreach (Control control in graphTypeSelectionButtonsLayoutPanel.Controls)
        {
            if (control is RadioButton button)
            {
                if (button.Checked)
                {
                    if (control.Tag is IAnalyserViewPage page)
                    {
                        // Only the checked view receives the request, and its answer is returned.
                        return page.RequestData(horizontalRange, scanTime, lastSkipIfNotAvailable, lastRequestData);
                    }
                }
            }
        }

        // Reached only when no checked button carries a view.
        return false;
    }

    /// <summary>
    ///     Starts each of the graph views.
    /// </summary>
    public void Finish()
    {
        foreach (Control button in graphButtons)
        {
            (button.Tag as IAnalyserViewPage)?.Start();
        }
    }

    /// <summary>
    /// Reads in the same order Save writes: graph name first, then the frequency graph's state.
    /// </summary>
    public void LoadObject(BinaryReader reader, AppendedFileDataReader appendedFileDataReader)
    {
        LoadGraphType(reader);
        _frequencyGraph.LoadState(reader, appendedFileDataReader);
    }

    /// <summary>
    ///     Save section of the customer save file.
    /// </summary>
    public void Save(BinaryWriter binWriter, Dictionary<string, byte[]> filesData)
    {
        // The name written is the selected view's control name, which SelectGraph matches on load.
        binWriter.Write(SelectedGraphName);
        _frequencyGraph.SaveState(binWriter, filesData);
    }

    /// <summary>
    ///     Load section of the customer save file
    /// </summary>
    public void LoadGraphType(BinaryReader streamReader)
    {
        var graphType = streamReader.ReadString();
        // An unknown or hidden name falls back to the first visible view.
        SelectGraph(graphType);
    }

    /// <summary>
    /// Only the order, road speed and diagram views and the vibration selector take the controller;
    /// its Changed event replays the last request.
    /// </summary>
    public void SetVibrationController(VibrationController controller)
    {
        _rpmOrderGraph.SetVibrationController(controller);
        _roadSpeedGraph.SetVibrationController(controller);
        _diagramGraph.SetVibrationController(controller);
        vibrationSelector.SetController(controller);
        controller.Changed += VibrationControllerChanged;
    }

    /// <summary>
    /// Works on the first visible view, which is the selected one, since each view's visibility
    /// follows its button.
    /// </summary>
    public void AutoScale()
    {
        foreach (Control button in graphButtons)
        {
            if (!(button.Tag is Control graph))
            {
                continue;
            }

            if (!graph.Visible)
            {
                continue;
            }

            // If that view is not an analyser page or cannot supply ranges, scaling stops without
            // change.
            if (!(graph is IAnalyserViewPage page) || !page.TryGetRanges(out var viewRange, out var vibrationRange))
            {
                break;
            }

            // Null or zero-length ranges are ignored, so a view with no data keeps the current
            // scale.
            if ((viewRange != null) && (viewRange.Length > 0))
            {
                ViewRange = viewRange;
            }

            if ((vibrationRange != null) && (vibrationRange.Length > 0))
            {
                VibrationRange = vibrationRange;
            }

            // Off the UI thread the redraw is queued with BeginInvoke when a handle exists; with
            // no handle yet, the redraw is skipped.
            if (IsHandleCreated && InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(graph.Refresh));
                return;
            }

            if (InvokeRequired)
            {
                break;
            }

            graph.Refresh();
            return;
        }
    }

    public void UpdateStatus(string status)
    {
    }

    /// <summary>
    ///     Sets the view range to the default for the current acceleration unit.
    /// </summary>
    public void ApplyDefaultViewRange()
    {
        // Picks one of the static ranges by unit and applies it to every view; a unit outside the
        // three listed throws ArgumentOutOfRangeException.
        RangeD ro;
        switch (vibrationSettings.AdvancedOptions.AccelerationUnitType)
        {
            case AccelerationUnitType.G:
                ro = gViewRange;
                break;
            case AccelerationUnitType.DbG:
                ro = dbGViewRange;
                break;
            case AccelerationUnitType.Ms2:
                ro = ms2ViewRange;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        ViewRange = ro;
    }

    /// <summary>
    /// Forwards the print and details button events to the analyser.
    /// </summary>
    public void AttachAnalyser(VibrationAnalyser analyser)
    {
        PrintPreviewRequested += analyser.InvokePrintPreviewData;
        ShowDetailsRequested += analyser.InvokeShowDetails;
    }

    /// <summary>
    ///     Take a reference to the settings that feed this form into its private field.
    /// </summary>
    /// <param name="vs">Vibration settings.</param>
    public void SetVibrationSettings(IVibrationSettings vs)
    {
        // Stored first because the menus, the toggle button handlers and ZoomRange read this
        // field.
        vibrationSettings = vs;
        SimpleVibrationReportControl.ApplySettings(vs);
        timeDomainGraph.SetVibrationSettings(vs);
        _rpmOrderGraph.SetVibrationSettings(vs);
        _roadSpeedGraph.SetVibrationSettings(vs);
        _diagramGraph.SetVibrationSettings(vs);
        // The listeners keep the toggle button, its visibility and the horizontal ranges in step
        // with the settings.
        vibrationSettings.AddDisplayModeListener(DisplayModeChanged);
        vibrationSettings.AddConfigurationListener(ConfigurationChanged);
        vibrationSettings.AddHorizontalRangeListener(HorizontalRangeChanged);
    }

    public void SetInterfaceManager(InterfaceManager manager)
    {
        interfaceManager = manager;
        timeDomainGraph.SetInterfaceManager(manager);
    }

    /// <summary>
    ///     Save section of the customer graph file
    /// </summary>
    public void WriteXml(XmlWriter writer, FileSavingDestination destination)
    {
        // Writes a GraphViews element holding the time domain graph's own XML, then one named
        // element each for the frequency, engine order and road speed views.
        writer.WriteStartElement("GraphViews");
        timeDomainGraph.WriteXml(writer, destination);
        writer.WriteStartElement(FrequencyElement);
        _frequencyGraph.SaveXml(writer);
        writer.WriteEndElement();
        writer.WriteStartElement(EngineOrderElement);
        _rpmOrderGraph.SaveState(writer);
        writer.WriteEndElement();
        writer.WriteStartElement(RoadSpeedElement);
        _roadSpeedGraph.SaveState(writer);
        writer.WriteEndElement();
        writer.WriteEndElement();
    }

    /// <summary>
    ///     Load customer graph file
    /// </summary>
    public void ReadXml(XmlNode node, bool mustApplyChanges)
    {
        // Expects the GraphViews element; a missing time domain child is skipped, while the other
        // three views receive whatever SelectSingleNode returns, null included.
        var timeDomainNode = node.SelectSingleNode("TimeDomainView");
        if (timeDomainNode != null)
        {
            timeDomainGraph.ReadXml(timeDomainNode, mustApplyChanges, mustApplyChanges);
        }

        _frequencyGraph.LoadXml(node.SelectSingleNode(FrequencyElement));
        _rpmOrderGraph.LoadState(node.SelectSingleNode(EngineOrderElement));
        _roadSpeedGraph.LoadState(node.SelectSingleNode(RoadSpeedElement));
    }

    /// <summary>
    ///     The folder the user last saved to or loaded from.
    /// </summary>
    internal string LastDirectory { get; private set; }

    internal void SetDirectory(string directory)
    {
        LastDirectory = directory;
    }

    public void UpdateReferenceWaveformsUnits(SIUnitBase yUnitBase, SIUnitBase xUnitBase)
    {
        _frequencyGraph.UpdateReferenceWaveformsUnits(yUnitBase, xUnitBase);
    }

    /// <summary>
    ///     Stops each of the graph views.
    /// </summary>
    internal void ClearAllGraphs()
    {
        // Stops each view; Finish starts them again.
        foreach (Control button in graphButtons)
        {
            if (!(button.Tag is IAnalyserViewPage page))
            {
                continue;
            }

            page.Stop();
        }
    }

    /// <summary>
    /// Clears time domain data, then puts every view back on the default scales for the current
    /// unit.
    /// </summary>
    internal void ResetAllGraphs()
    {
        ClearGraphTimeDomain();
        ResetScales();
    }

    internal void ClearGraphTimeDomain()
    {
        // Only views that implement ITimeDomainGraph are cleared.
        foreach (Control button in graphButtons)
        {
            if (!(button.Tag is ITimeDomainGraph graph))
            {
                continue;
            }

            graph.ClearGraphs();
        }
    }

    private void DisableViews()
    {
        // A view is hidden when its page title appears in the NvhDisableViews feature list.
        var flist = FeaturesLookup.GetFeatureList("NvhDisableViews", true);
        foreach (RadioButton button in graphButtons)
        {
            if (!(button.Tag is IAnalyserViewPage page))
            {
                continue;
            }

            if (flist.Contains(page.Title))
            {
                button.Visible = false;
            }
        }
    }

    private void SelectDefaultGraph()
    {
        // The default name matches the frequency graph's control name, so without the feature the
        // frequency view is chosen.
        var feature = FeaturesLookup.GetInstance().GetFeature("NVHDefaultGraph", "_frequencyGraph");

        SelectGraph(feature);
    }

    private void SelectGraph(string graphType)
    {
        // If the name is not visible, the first visible view is chosen; with none visible the
        // selection stays unchanged.
        if (VisibleGraphNames.Contains(graphType))
        {
            SelectedGraphName = graphType;
        }
        else
        {
            var chosenChartName = VisibleGraphNames.FirstOrDefault();
            if (chosenChartName != null)
            {
                SelectedGraphName = chosenChartName;
            }
        }
    }

    /// <summary>
    /// Cancels only closings caused by an item click; other reasons close the drop-down as usual.
    /// </summary>
    private void PidsDropDownClosing(object sender, ToolStripDropDownClosingEventArgs e)
    {
        if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked)
        {
            e.Cancel = true;
        }
    }

    private void ChannelsDropDownClosing(object sender, ToolStripDropDownClosingEventArgs e)
    {
        if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked)
        {
            e.Cancel = true;
        }
    }

    /// <summary>
    ///     Rebuilds the menu of available display modes.
    /// </summary>
    private void RebuildDisplayModeMenu()
    {
        // With a single sensor setup the Single entry is checked whatever the current display mode
        // is.
        var isInSingleDisplayMode = vibrationSettings.NvhHardwareConfiguration.SensorSetup == SensorSetup.Single;
        // Old items are disposed before clearing, since clearing alone does not release them; the
        // same pattern is used in each rebuild.
        displayModeMenuItem.DropDownItems.OfType<IDisposable>().ToList().ForEach(dj => dj.Dispose());
        displayModeMenuItem.DropDownItems.Clear();
        foreach (var dn in vibrationSettings.GetAvailableDisplayModes())
        {
            var mode = dn.EDisplayMode;
            var item = new ToolStripMenuItem(dn.Name)
            {
                AutoSize = true,
                Checked = isInSingleDisplayMode ? dn.EDisplayMode == DisplayMode.Single : vibrationSettings.CurrentDisplayMode == dn.EDisplayMode,
                Enabled = dn.Enabled,
            };
            // The click changes the mode, refreshes the graphs and rebuilds every menu so the
            // checks match the new mode.
            item.Click += (a, b) =>
            {
                item.Checked = true;
                SetDisplayMode(mode);
                RebuildMenus();
            };
            displayModeMenuItem.DropDownItems.Add(item);
        }
    }

    /// <summary>
    ///     Rebuilds the menu of channels that a reference can be created from.
    /// </summary>
    private void RebuildReferenceMenu()
    {
        // Channel entries live under the first item of the reference menu, not under the reference
        // menu itself.
        var superItem = (ToolStripMenuItem)referenceMenuItem.DropDownItems[0];
        superItem.DropDownItems.OfType<IDisposable>().ToList().ForEach(dj => dj.Dispose());
        superItem.DropDownItems.Clear();
        var frequencyResults = vibrationSettings.CurrentResultsSet;
        if (frequencyResults != null)
        {
            // One entry per non-null FFT result of the current display mode; with no results set
            // the submenu stays empty.
            foreach (var result in frequencyResults.FftResultsForCurrentDisplayMode.NotNull())
            {
                var label = result.ListViewTitle;
                var item = new ToolStripMenuItem(label) { AutoSize = true };
                item.Click += (as1, iwas) =>
                {
                    // The result's channel index is converted to a box index to read that box's
                    // calibration value, which the new reference uses.
                    var rr = VibrationAnalyserResultsHelpers.ConvertVibrationResultsChannelIndexToBoxIndex(vibrationSettings, result.ChannelIndex);
                    var boa = vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations[rr].CalibrationValue;
                    _contextMenu.Close();
                    _frequencyGraph.CreateReference(result.ChannelIndex, label, boa);
                    RebuildMenus();
                };
                superItem.DropDownItems.Add(item);
            }
        }

        // The submenu is disabled when it has no entries.
        superItem.Enabled = superItem.DropDownItems.Count > 0;
    }

    /// <summary>
    ///     Rebuilds the menu of display channels that can be shown or hidden.
    /// </summary>
    private void RebuildChannelsMenu()
    {
        channelsMenuItem.DropDownItems.OfType<IDisposable>().ToList().ForEach(dj => dj.Dispose());
        channelsMenuItem.DropDownItems.Clear();
        foreach (var channelInfo in vibrationSettings.DisplayChannels)
        {
            // Counts enabled channels so the last one cannot be turned off: with three channels
            // and one enabled, the enabled channel's item gets enabled = (1 != 1) || false =
            // false, while the other two stay clickable.
            var enabledDisplayChannels = vibrationSettings.DisplayChannels.Count(dj => dj.Enabled);
            var item = new ToolStripMenuItem($"{channelInfo.ChannelName}")
            {
                AutoSize = true,
                Checked = channelInfo.Enabled,
                Enabled = (enabledDisplayChannels != 1) || !channelInfo.Enabled
            };
            // Toggling a channel redraws the graphs, restarts forward playback and rebuilds the
            // menus so the last-channel rule is checked again.
            item.Click += (x, y) =>
            {
                channelInfo.Enabled = !channelInfo.Enabled;
                RefreshGraphs();
                RebuildChannelsMenu();
                RestartPlayback();
                RebuildMenus();
            };
            channelsMenuItem.DropDownItems.Add(item);
        }
    }

    /// <summary>
    /// Rebuilds all four dynamic menus together so they reflect one consistent state.
    /// </summary>
    private void RebuildMenus()
    {
        RebuildChannelsMenu();
        RebuildDisplayModeMenu();
        RebuildReferenceMenu();
        UpdatePidMenu();
    }

    private void RestartPlayback()
    {
        // Does nothing when no interface manager was set.
        interfaceManager?.IfPlayingForwardsThenStopAndImmediatelyPlayAgain();
    }

    /// <summary>
    /// The new mode is stored in the settings before the graphs are refreshed, so the replayed
    /// request uses it.
    /// </summary>
    private void SetDisplayMode(DisplayMode k)
    {
        vibrationSettings.CurrentDisplayMode = k;
        RefreshGraphs();
    }

    private void RefreshGraphs()
    {
        // ResetView clears the horizontal range, so it is saved here and restored before the last
        // request is replayed.
        var lastHorizontalRange = horizontalRange;
        _spectrogramGraph.Reset();
        ResetView();
        horizontalRange = lastHorizontalRange;
        RepeatLastRequest();
    }

    #region EventTriggers

    /// <summary>
    /// Tied to the vibration selector's AnyEnabledChanged event.
    /// </summary>
    private void OnShowAllVibrationsChanged(bool enabled)
    {
        _barGraph.KnownEnabled = enabled;
    }


    private void ContextMenuOpening(object sender, CancelEventArgs e)
    {
        RebuildMenus();
    }

    private void UpdatePidMenu()
    {
        // The scale-to-fit, link-scales and PID configuration items and the divider only show
        // while the time domain graph is current.
        var tdg = CurrentView as TimeDomainGraph;
        pidsMenuItem.Enabled =
            displayPidConfigurationMenuItem.Visible =
            scaleToFitMenuItem.Visible =
            linkScalesMenuItem.Visible = divider1MenuItem.Visible = tdg != null;

        if (tdg == null)
        {
            return;
        }

        displayPidConfigurationMenuItem.Checked = timeDomainGraph.ShowPidConfig;
        // Linking scales is disabled when the menu was opened over an OBDII time domain sub-graph.
        linkScalesMenuItem.Enabled = !(_contextMenu.SourceControl is NoiseVibrationHarshness.Gui.TimeDomainGraph.ObdiiTimeDomainSubGraph);
        var bew = tdg.CapturingPids.ToArray();
        // PID items are enabled only when the time domain graph is capturing at least one PID.
        pidsMenuItem.Enabled =
            displayPidConfigurationMenuItem.Enabled =
            bew.Length > 0;
        pidsMenuItem.DropDownItems.OfType<IDisposable>().ToList().ForEach(dj => dj.Dispose());
        pidsMenuItem.DropDownItems.Clear();
        foreach (var iod in bew)
        {
            var item = new ToolStripMenuItem(iod.Name ?? "") { AutoSize = true, Checked = iod.VisibleInTimeDomainGraph };
            // Flips the PID's visibility, stores it through the settings and redraws, with layout
            // suspended until the refresh is done; menus are rebuilt after the layout resumes.
            item.Click += (s, a) =>
            {
                SuspendLayout();
                try
                {
                    iod.VisibleInTimeDomainGraph = !iod.VisibleInTimeDomainGraph;
                    vibrationSettings.CustomObdiiStoringClass.SetPidVisibility(iod);
                    item.Checked = !item.Checked;
                    RefreshGraphs();
                }
                finally
                {
                    ResumeLayout();
                }

                RebuildMenus();
            };
            pidsMenuItem.DropDownItems.Add(item);
        }
    }

    /// <summary>
    /// Tied to the vibration selector's Modified event.
    /// </summary>
    private void OnUnknownEnabledChanged()
    {
        _barGraph.UnknownEnabled = vibrationSelector.DisplayUnknownVibrations;
    }

    /// <summary>
    /// Handles a button being checked or unchecked; both cases end by replaying the last request.
    /// </summary>
    private void GraphButtonCheckedChanged(object sender, EventArgs e)
    {
        var rb = sender as RadioButton;
        var ctrl = rb?.Tag as Control;
        if (ctrl != null)
        {
            // When a view is left, its vertical and zoom ranges are copied to every view so the
            // next view opens at the same scale; time domain views are excluded.
            if (!rb.Checked)
            {
                if (rb.Tag is IAnalyserViewPage cg)
                {
                    // don't try to save itd's scale
                    var itd = cg is ITimeDomainGraph;
                    if (((cg != null) && !itd))
                    {
                        if (cg.ViewRange != null)
                        {
                            ViewRange = cg.ViewRange;
                        }

                        if (cg.ZoomRange != null)
                        {
                            VibrationRange = cg.ZoomRange;
                        }
                    }
                }
            }
            else if (!initialising)
            {
                // Usage is recorded only for a user selection, not during the constructor's
                // initial sync.
                if (rb.Tag is IAnalyserViewPage cg)
                {
                    MelnozaUsageStats.TrackViewUsed(cg.UsageStatsTrackableName);
                }
            }

            // Each view is visible exactly while its button is checked, and each gets the shared
            // context menu.
            ctrl.Visible = rb.Checked;
            ctrl.ContextMenuStrip = _contextMenu;
        }

        RepeatLastRequest();
    }

    /// <summary>
    /// The reference menu is usable only while the frequency button is checked.
    /// </summary>
    private void UpdateReferenceMenu(object sender, EventArgs e)
    {
        var rb = sender as RadioButton;
        if (rb == null)
        {
            return;
        }

        // The null check covers button events raised while the constructor selects the default
        // graph, before the menu items exist.
        if (referenceMenuItem != null)
        {
            referenceMenuItem.Enabled = rb.Checked;
        }
    }

    private void RepeatLastRequest()
    {
        // No replay until RequestData has supplied a range, or after ResetView has cleared it.
        if (horizontalRange != null)
        {
            RequestData(horizontalRange, lastScanTime, lastSkipIfNotAvailable, lastRequestData);
        }
    }

    private void AutoScaleMenuItemClick(object sender, EventArgs e)
    {
        // Acts only when the current view reports the menu's source control as placed After.
        if (CurrentView.GetControlPlacement(_contextMenu.SourceControl) == ControlPlacement.After)
        {
            AutoScale();
        }
    }

    private void VibrationSelectionButtonClick(object sender, EventArgs e)
    {
        var kg = vibrationSelectionDropDown.GetPreferredSize(Size.Empty);
        // Opens the drop-down above the button with its right edge near the button's: for a button
        // 80 wide, a drop-down of 200 by 150 and a grip margin of 4, x = 80 - 200 + 4 = -116 and y
        // = -150.
        vibrationSelectionDropDown.Show(_buttonVibrationSelection, (_buttonVibrationSelection.Width - kg.Width) + vibrationSelectionDropDown.GripMargin.Horizontal, -kg.Height);
    }

    private void ResetScaleMenuItemClick(object sender, EventArgs e)
    {
        // Acts only when the current view reports the menu's source control on the Right side.
        if (CurrentView.GetControlSide(_contextMenu.SourceControl) == ControlSide.Right)
        {
            ResetScales();
        }
    }

    /// <summary>
    /// Sets the vertical view range for the current unit and the fixed default vibration range on
    /// every view.
    /// </summary>
    private void ResetScales()
    {
        ApplyDefaultViewRange();
        VibrationRange = defaultVibrationRange;
    }

    private void PrintButtonClick(object sender, EventArgs e)
    {
        PrintPreviewRequested?.Invoke();
    }

    private void CustomerDetailsButtonClick(object sender, EventArgs e)
    {
        ShowDetailsRequested?.Invoke();
    }

    private void DisplayModeChanged(DisplayMode k)
    {
        // VectorSum toggles to Single and any other mode toggles to VectorSum; for a current mode
        // of Single the button gets ToggleToDefaultViewText and a tooltip naming VectorSum.
        toggleDisplayMode = k == DisplayMode.VectorSum ? DisplayMode.Single : DisplayMode.VectorSum;
        string ool;
        string oom;
        if (toggleDisplayMode == DisplayMode.VectorSum)
        {
            ool = Resources.ToggleToDefaultViewText;
            oom = MelnoZa.Common.Properties.Resources.VibrationSettings_FreqTrackUI_GetDisplayModes_VectorSum;
        }
        else
        {
            ool = Resources.ToggleToChannelsViewText;
            oom = MelnoZa.Common.Properties.Resources.VibrationSettings_FreqTrackUI_GetDisplayModes_Single;
        }

        var n = string.Format(Resources.ToggleDisplayModeTooltipFormat, oom);
        _buttonToggleDisplayMode.Text = ool;
        _tooltip.SetTooltip(_buttonToggleDisplayMode, n);
    }

    private void ConfigurationChanged()
    {
        // The toggle button shows only when at least one box is configured as three-axis.
        _buttonToggleDisplayMode.Visible = vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations.Find(dj => dj.NvhBoxMode == NvhBoxMode.ThreeAxis) != null;
    }

    private void ToggleDisplayModeButtonClick(object sender, EventArgs e)
    {
        SetDisplayMode(toggleDisplayMode);
    }

    /// <summary>
    /// The frequency button also drives the reference and mask menus' enabled state.
    /// </summary>
    private void FreqButtonCheckedChanged(object sender, EventArgs e)
    {
        GraphButtonCheckedChanged(sender, e);
        UpdateReferenceMenu(sender, e);
        UpdateFrequencyMaskMenu();
    }

    private void UpdateFrequencyMaskMenu()
    {
        // Null while the constructor selects the default graph, before the mask menu is created.
        if (frequencyMaskMenuItem != null)
        {
            var rb = _buttonFreq;
            frequencyMaskMenuItem.Enabled = rb.Checked;
        }
    }

    private void ScaleToFitMenuItemClick(object sender, EventArgs e)
    {
        ScaleToFit = !ScaleToFit;
    }

    private void DisplayPidConfigurationMenuItemClick(object sender, EventArgs e)
    {
        ShowPidConfiguration = !ShowPidConfiguration;
    }

    private void LinkScalesMenuItemClick(object sender, EventArgs e)
    {
        LinkScales = !LinkScales;
    }

    /// <summary>
    /// A change in the vibration controller resends the last request so the current view is
    /// redrawn.
    /// </summary>
    private void VibrationControllerChanged(object sender, EventArgs e)
    {
        RepeatLastRequest();
    }

    /// <summary>
    /// One horizontal range from the settings becomes both the SelectionRange and the
    /// FrequencyRange of every view.
    /// </summary>
    private void HorizontalRangeChanged(RangeD range)
    {
        ZoomRange = range;
        SelectionRange = range;
    }

    #endregion

    #region UI

    /// <summary>
    ///     Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Disposes the components container, which owns the context menu.
            components?.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    ///     Required method for Designer support - do not modify
    ///     the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(FrequencyTrackerPanel));
        var range4 = new RangeD();
        var range5 = new RangeD();
        var range = new RangeD();
        var range2 = new RangeD();
        var range6 = new RangeD();
        var range3 = new RangeD();
        var range7 = new RangeD();
        var range8 = new RangeD();
        var range9 = new RangeD();
        var range10 = new RangeD();
        var range11 = new RangeD();
        var range12 = new RangeD();
        var range13 = new RangeD();
        _panelButtons = new Panel();
        flowLayoutPanel2 = new FlowLayoutPanel();
        _buttonToggleDisplayMode = new Button();
        btnCustomerDetails = new Button();
        btnPrint = new Button();
        _buttonVibrationSelection = new Button();
        graphTypeSelectionButtonsLayoutPanel = new FlowLayoutPanel();
        _buttonFreq = new RadioButton();
        _buttonSpectrogram = new RadioButton();
        _buttonRoadSpeed = new RadioButton();
        _buttonOrder = new RadioButton();
        _buttonBarGraph = new RadioButton();
        _buttonDiagram = new RadioButton();
        _buttonTimeDomain = new RadioButton();
        _debugLabel = new Label();
        _contextMenu = new ContextMenuStrip(components);
        scaleToFitMenuItem = new ToolStripMenuItem();
        linkScalesMenuItem = new ToolStripMenuItem();
        displayPidConfigurationMenuItem = new ToolStripMenuItem();
        divider1MenuItem = new ToolStripSeparator();
        autoScaleToolStripMenuItem = new ToolStripMenuItem();
        resetScaleToolStripMenuItem = new ToolStripMenuItem();
        _tooltip = new MelnoZa.Common.Controls.ToolTip.ToolTip();
        _frequencyGraph = new FrequencyTrackerItem();
        _barGraph = new SimpleVibrationReportControl();
        _rpmOrderGraph = new FrequencyOrderTrace(false);
        _roadSpeedGraph = new FrequencyOrderTrace(true);
        _spectrogramGraph = new FrequencySpectrogramControl();
        timeDomainGraph = new TimeDomainGraph();
        _diagramGraph = new DiagramTab();
        _panelButtons.SuspendLayout();
        flowLayoutPanel2.SuspendLayout();
        graphTypeSelectionButtonsLayoutPanel.SuspendLayout();
        _contextMenu.SuspendLayout();
        this.SuspendLayout();
        // 
        // _panelButtons
        // 
        resources.ApplyResources(_panelButtons, "_panelButtons");
        _panelButtons.Controls.Add(flowLayoutPanel2);
        _panelButtons.Controls.Add(graphTypeSelectionButtonsLayoutPanel);
        _panelButtons.Controls.Add(_debugLabel);
        _panelButtons.Name = "_panelButtons";
        // 
        // flowLayoutPanel2
        // 
        resources.ApplyResources(flowLayoutPanel2, "flowLayoutPanel2");
        flowLayoutPanel2.Controls.Add(_buttonToggleDisplayMode);
        flowLayoutPanel2.Controls.Add(btnCustomerDetails);
        flowLayoutPanel2.Controls.Add(btnPrint);
        flowLayoutPanel2.Controls.Add(_buttonVibrationSelection);
        flowLayoutPanel2.Name = "flowLayoutPanel2";
        // 
        // _buttonToggleDisplayMode
        // 
        resources.ApplyResources(_buttonToggleDisplayMode, "_buttonToggleDisplayMode");
        _buttonToggleDisplayMode.Name = "_buttonToggleDisplayMode";
        _buttonToggleDisplayMode.UseVisualStyleBackColor = true;
        _buttonToggleDisplayMode.Click += ToggleDisplayModeButtonClick;
        // 
        // btnCustomerDetails
        // 
        resources.ApplyResources(btnCustomerDetails, "btnCustomerDetails");
        btnCustomerDetails.Name = "btnCustomerDetails";
        btnCustomerDetails.UseVisualStyleBackColor = true;
        btnCustomerDetails.Click += CustomerDetailsButtonClick;
        // 
        // btnPrint
        // 
        resources.ApplyResources(btnPrint, "btnPrint");
        btnPrint.Name = "btnPrint";
        btnPrint.UseVisualStyleBackColor = true;
        btnPrint.Click += PrintButtonClick;
        // 
        // _buttonVibrationSelection
        // 
        resources.ApplyResources(_buttonVibrationSelection, "_buttonVibrationSelection");
        _buttonVibrationSelection.Name = "_buttonVibrationSelection";
        _buttonVibrationSelection.UseVisualStyleBackColor = true;
        _buttonVibrationSelection.Click += VibrationSelectionButtonClick;
        // 
        // graphTypeSelectionButtonsLayoutPanel
        // 
        resources.ApplyResources(graphTypeSelectionButtonsLayoutPanel, "graphTypeSelectionButtonsLayoutPanel");
        graphTypeSelectionButtonsLayoutPanel.Controls.Add(_buttonFreq);
        graphTypeSelectionButtonsLayoutPanel.Controls.Add(_buttonSpectrogram);
        graphTypeSelectionButtonsLayoutPanel.Controls.Add(_buttonRoadSpeed);
        graphTypeSelectionButtonsLayoutPanel.Controls.Add(_buttonOrder);
        graphTypeSelectionButtonsLayoutPanel.Controls.Add(_buttonBarGraph);
        graphTypeSelectionButtonsLayoutPanel.Controls.Add(_buttonDiagram);
        graphTypeSelectionButtonsLayoutPanel.Controls.Add(_buttonTimeDomain);
        graphTypeSelectionButtonsLayoutPanel.Name = "graphTypeSelectionButtonsLayoutPanel";
        // 
        // _buttonFreq
        // 
        resources.ApplyResources(_buttonFreq, "_buttonFreq");
        _buttonFreq.Name = "_buttonFreq";
        _buttonFreq.UseVisualStyleBackColor = true;
        _buttonFreq.CheckedChanged += FreqButtonCheckedChanged;
        // 
        // _buttonSpectrogram
        // 
        resources.ApplyResources(_buttonSpectrogram, "_buttonSpectrogram");
        _buttonSpectrogram.Name = "_buttonSpectrogram";
        _buttonSpectrogram.UseVisualStyleBackColor = true;
        _buttonSpectrogram.CheckedChanged += GraphButtonCheckedChanged;
        // 
        // _buttonRoadSpeed
        // 
        resources.ApplyResources(_buttonRoadSpeed, "_buttonRoadSpeed");
        _buttonRoadSpeed.Name = "_buttonRoadSpeed";
        _buttonRoadSpeed.UseVisualStyleBackColor = true;
        _buttonRoadSpeed.CheckedChanged += GraphButtonCheckedChanged;
        // 
        // _buttonOrder
        // 
        resources.ApplyResources(_buttonOrder, "_buttonOrder");
        _buttonOrder.Name = "_buttonOrder";
        _buttonOrder.UseVisualStyleBackColor = true;
        _buttonOrder.CheckedChanged += GraphButtonCheckedChanged;
        // 
        // _buttonBarGraph
        // 
        resources.ApplyResources(_buttonBarGraph, "_buttonBarGraph");
        _buttonBarGraph.Name = "_buttonBarGraph";
        _buttonBarGraph.UseVisualStyleBackColor = true;
        _buttonBarGraph.CheckedChanged += GraphButtonCheckedChanged;
        // 
        // _buttonDiagram
        // 
        resources.ApplyResources(_buttonDiagram, "_buttonDiagram");
        _buttonDiagram.Name = "_buttonDiagram";
        _buttonDiagram.TabStop = true;
        _buttonDiagram.UseVisualStyleBackColor = true;
        _buttonDiagram.CheckedChanged += GraphButtonCheckedChanged;
        // 
        // _buttonTimeDomain
        // 
        resources.ApplyResources(_buttonTimeDomain, "_buttonTimeDomain");
        _buttonTimeDomain.Name = "_buttonTimeDomain";
        _buttonTimeDomain.UseVisualStyleBackColor = true;
        _buttonTimeDomain.CheckedChanged += GraphButtonCheckedChanged;
        // 
        // _debugLabel
        // 
        resources.ApplyResources(_debugLabel, "_debugLabel");
        _debugLabel.Name = "_debugLabel";
        // 
        // _contextMenu
        // 
        _contextMenu.Items.AddRange(new ToolStripItem[] { scaleToFitMenuItem, linkScalesMenuItem, displayPidConfigurationMenuItem, divider1MenuItem, autoScaleToolStripMenuItem, resetScaleToolStripMenuItem });
        _contextMenu.Name = "_contextMenu";
        resources.ApplyResources(_contextMenu, "_contextMenu");
        // 
        // scaleToFitMenuItem
        // 
        scaleToFitMenuItem.Checked = true;
        scaleToFitMenuItem.CheckState = CheckState.Checked;
        scaleToFitMenuItem.Name = "scaleToFitMenuItem";
        resources.ApplyResources(scaleToFitMenuItem, "scaleToFitMenuItem");
        scaleToFitMenuItem.Click += ScaleToFitMenuItemClick;
        // 
        // linkScalesMenuItem
        // 
        linkScalesMenuItem.Checked = true;
        linkScalesMenuItem.CheckState = CheckState.Checked;
        linkScalesMenuItem.Name = "linkScalesMenuItem";
        resources.ApplyResources(linkScalesMenuItem, "linkScalesMenuItem");
        linkScalesMenuItem.Click += LinkScalesMenuItemClick;
        // 
        // displayPidConfigurationMenuItem
        // 
        displayPidConfigurationMenuItem.Checked = true;
        displayPidConfigurationMenuItem.CheckState = CheckState.Checked;
        displayPidConfigurationMenuItem.Name = "displayPidConfigurationMenuItem";
        resources.ApplyResources(displayPidConfigurationMenuItem, "displayPidConfigurationMenuItem");
        displayPidConfigurationMenuItem.Click += DisplayPidConfigurationMenuItemClick;
        // 
        // divider1MenuItem
        // 
        divider1MenuItem.Name = "divider1MenuItem";
        resources.ApplyResources(divider1MenuItem, "divider1MenuItem");
        // 
        // autoScaleToolStripMenuItem
        // 
        autoScaleToolStripMenuItem.Name = "autoScaleToolStripMenuItem";
        resources.ApplyResources(autoScaleToolStripMenuItem, "autoScaleToolStripMenuItem");
        autoScaleToolStripMenuItem.Click += AutoScaleMenuItemClick;
        // 
        // resetScaleToolStripMenuItem
        // 
        resetScaleToolStripMenuItem.Name = "resetScaleToolStripMenuItem";
        resources.ApplyResources(resetScaleToolStripMenuItem, "resetScaleToolStripMenuItem");
        resetScaleToolStripMenuItem.Click += ResetScaleMenuItemClick;
        // 
        // _tooltip
        // 
        _tooltip.InitialDelay = 1000;
        // 
        // _frequencyGraph
        // 
        range4.High = 0.5d;
        range4.Length = 0.5d;
        range4.Low = 0d;
        _frequencyGraph.ViewRange = range4;
        resources.ApplyResources(_frequencyGraph, "_frequencyGraph");
        _frequencyGraph.Source = null;
        _frequencyGraph.SelectionRange = null;
        range5.High = 0.5d;
        range5.Length = 0.5d;
        range5.Low = 0d;
        _frequencyGraph.ZoomRange = range5;
        _frequencyGraph.Name = "_frequencyGraph";
        _frequencyGraph.UsageStatsTrackableName = FrequencyElement;
        range.High = 400d;
        range.Length = 400d;
        range.Low = 0d;
        _frequencyGraph.FrequencyRange = range;
        // 
        // _diagramGraph
        // 
        _diagramGraph.Name = "_diagramGraph";
        _diagramGraph.UsageStatsTrackableName = "Diagram";
        _diagramGraph.Dock = DockStyle.Fill;
        // 
        // _barGraph
        // 
        range2.High = 1d;
        range2.Length = 1d;
        range2.Low = 0d;
        _barGraph.ViewRange = range2;
        resources.ApplyResources(_barGraph, "_barGraph");
        _barGraph.Source = null;
        _barGraph.SelectedRowIndex = 540;
        _barGraph.SelectionRange = null;
        range6.High = 0.5d;
        range6.Length = 0.5d;
        range6.Low = 0d;
        _barGraph.ZoomRange = range6;
        _barGraph.Name = "_barGraph";
        _barGraph.UsageStatsTrackableName = "Bar Graph";
        _barGraph.FrequencyRange = null;
        // 
        // _rpmOrderGraph
        // 
        range3.High = 0.5d;
        range3.Length = 0.5d;
        range3.Low = 0d;
        _rpmOrderGraph.ViewRange = range3;
        resources.ApplyResources(_rpmOrderGraph, "_rpmOrderGraph");
        _rpmOrderGraph.Source = null;
        _rpmOrderGraph.SelectionRange = null;
        range7.High = 0.5d;
        range7.Length = 0.5d;
        range7.Low = 0d;
        _rpmOrderGraph.ZoomRange = range7;
        _rpmOrderGraph.Name = "_rpmOrderGraph";
        _rpmOrderGraph.FrequencyRange = null;
        // 
        // _roadSpeedGraph
        // 
        range8.High = 0.5d;
        range8.Length = 0.5d;
        range8.Low = 0d;
        _roadSpeedGraph.ViewRange = range8;
        resources.ApplyResources(_roadSpeedGraph, "_roadSpeedGraph");
        _roadSpeedGraph.Source = null;
        _roadSpeedGraph.SelectionRange = null;
        range9.High = 0.5d;
        range9.Length = 0.5d;
        range9.Low = 0d;
        _roadSpeedGraph.ZoomRange = range9;
        _roadSpeedGraph.Name = "_roadSpeedGraph";
        _roadSpeedGraph.UsageStatsTrackableName = "RPM Order";
        _roadSpeedGraph.FrequencyRange = null;
        // 
        // _spectrogramGraph
        // 
        range10.High = 1d;
        range10.Length = 1d;
        range10.Low = 0d;
        _spectrogramGraph.ViewRange = range10;
        resources.ApplyResources(_spectrogramGraph, "_spectrogramGraph");
        _spectrogramGraph.Source = null;
        range11.High = 1000d;
        range11.Length = 1000d;
        range11.Low = 0d;
        _spectrogramGraph.SelectionRange = range11;
        range12.High = 1d;
        range12.Length = 1d;
        range12.Low = 0d;
        _spectrogramGraph.ZoomRange = range12;
        _spectrogramGraph.Name = "_spectrogramGraph";
        _spectrogramGraph.UsageStatsTrackableName = "3D Frequency";
        range13.High = 1000d;
        range13.Length = 1000d;
        range13.Low = 0d;
        _spectrogramGraph.FrequencyRange = range13;
        // 
        // timeDomainGraph
        // 
        timeDomainGraph.ViewRange = null;
        resources.ApplyResources(timeDomainGraph, "_timeDomainGraph");
        timeDomainGraph.Source = null;
        timeDomainGraph.SelectionRange = null;
        timeDomainGraph.LinkScales = false;
        timeDomainGraph.ZoomRange = null;
        timeDomainGraph.Name = "_timeDomainGraph";
        timeDomainGraph.ScaleToFit = false;
        timeDomainGraph.ShowPidConfig = false;
        timeDomainGraph.UsageStatsTrackableName = "Time Domain";
        timeDomainGraph.FrequencyRange = null;
        // 
        // $this
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(_frequencyGraph);
        this.Controls.Add(_barGraph);
        this.Controls.Add(_rpmOrderGraph);
        this.Controls.Add(_roadSpeedGraph);
        this.Controls.Add(_spectrogramGraph);
        this.Controls.Add(timeDomainGraph);
        this.Controls.Add(_diagramGraph);
        this.Controls.Add(_panelButtons);
        this.Name = "FrequencyTrackerPanel";
        _panelButtons.ResumeLayout(false);
        _panelButtons.PerformLayout();
        flowLayoutPanel2.ResumeLayout(false);
        flowLayoutPanel2.PerformLayout();
        graphTypeSelectionButtonsLayoutPanel.ResumeLayout(false);
        graphTypeSelectionButtonsLayoutPanel.PerformLayout();
        _contextMenu.ResumeLayout(false);
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion
}
