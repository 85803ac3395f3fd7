/*
 * Runs a cylinder compression test and shows its results, printing, clipboard copy and saved
 * settings. A settings object drives the engine selection, the cylinder-count and reference
 * buttons, the chart presenter and each background read. Starting a test clears old results and
 * calls StartTest, and each refresh tick starts a new CompressionWorker run unless one is still
 * busy. Stopping, closing, loading and saving all pass through OpenCar, which halts the timer, the
 * live form and the device before the start/stop button is refreshed.
 */
using System;

using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using CylinderCompression;
using CylinderCompression.Properties;

public sealed partial class CompressionTestControl
    : ReportControl
{
    /// <summary>
    /// Returns null when the resource stream is missing, when the deserialized object is not a
    /// List&lt;PreDefinedEngine&gt; (the as cast), or on ArgumentException. Other exceptions, such
    /// as the InvalidOperationException that XmlSerializer throws for malformed XML, reach the
    /// caller.
    /// </summary>
    private List<PreDefinedEngine> LoadPredefinedEngines()
    {
        try
        {
            // The using block disposes the resource stream once deserialization finishes or
            // throws.
            using (Stream stream = ResourceLoader.OpenResource("CompressionDefinitions", true))
            {
                if (stream == null)
                    return null;
                return (new XmlSerializer(typeof(List<PreDefinedEngine>))).Deserialize(stream) as List<PreDefinedEngine>;
            }
        }
        catch (ArgumentException)
        {
            return null;
        }
    }

    public override Control Control
    {
        get
        {
            return this;
        }
    }

    public override bool ConverterSupported
    {
        get
        {
            return true;
        }
    }

    public override bool PrintingSupported
    {
        get
        {
            return true;
        }
    }

    public override bool HasData
    {
        get
        {
            return this.settings.HasData();
        }
    }

    public override PrintSource PrintDocument
    {
        get
        {
            return this.CreatePrintDocument();
        }
    }

    public override bool CopyToClipboardSupported
    {
        get
        {
            return true;
        }
    }

    public override bool HasCopyData
    {
        get
        {
            // Copy data exists only while a result is stored; ClearResults sets lastResult back to
            // null.
            return null != lastResult;
        }
    }

    /// <summary>
    /// The order matters: settings are stored first so the has-data flag, engine index, reference
    /// mode and new presenter all read the new object.
    /// </summary>
    private void SetSettings(CompressionSettings value)
    {
        settings = value;
        settings.SetHasDataSource(dataSource != null);
        // An engine index at or past the combo's item count is ignored, so the current selection
        // stays.
        if (engineComboBox.Items.Count > settings.GetEngineIndex())
            engineComboBox.SelectedIndex = settings.GetEngineIndex();

        // Reference mode is switched on, never off, when the stored chart has data and its Y
        // maximum exceeds 0.3: a maximum of 0.5 turns it on, while 0.3 exactly does not.
        if (settings.GetChart() != null &&
            settings.GetChart().GetData() != null &&
           ((ResultChart)settings.GetChart()).RangeY.GetMaximum() > 0.3)
            settings.SetReferenceMode(true);

        // Detaching the handler from the old presenter keeps a render failure there from calling
        // UpdateDisplay after it has been replaced.
        if (presenter.RenderException != null)
            presenter.RenderException -= new EventHandler(this.OnDisplayRenderException);
        presenter = new ResultPresenter(settings);
        presenter.RenderException += new EventHandler(this.OnDisplayRenderException);
    }

    /// <summary>
    /// At most one button is highlighted, the one matching the cylinder count; any count other than
    /// 3, 4, 5, 6, 8, 10 or 12 leaves every button in the normal style.
    /// </summary>
    private void UpdateCylinderButtons()
    {
        threeCylinderButton.FlatStyle = settings.GetCylinderCount() == 3 ? FlatStyle.Flat : FlatStyle.Standard;
        threeCylinderButton.BackColor = settings.GetCylinderCount() == 3 ? selectedColor : normalColor;
        fourCylinderButton.FlatStyle = settings.GetCylinderCount() == 4 ? FlatStyle.Flat : FlatStyle.Standard;
        fourCylinderButton.BackColor = settings.GetCylinderCount() == 4 ? selectedColor : normalColor;
        fiveCylinderButton.FlatStyle = settings.GetCylinderCount() == 5 ? FlatStyle.Flat : FlatStyle.Standard;
        fiveCylinderButton.BackColor = settings.GetCylinderCount() == 5 ? selectedColor : normalColor;
        sixCylinderButton.FlatStyle = settings.GetCylinderCount() == 6 ? FlatStyle.Flat : FlatStyle.Standard;
        sixCylinderButton.BackColor = settings.GetCylinderCount() == 6 ? selectedColor : normalColor;
        eightCylinderButton.FlatStyle = settings.GetCylinderCount() == 8 ? FlatStyle.Flat : FlatStyle.Standard;
        eightCylinderButton.BackColor = settings.GetCylinderCount() == 8 ? selectedColor : normalColor;
        tenCylinderButton.FlatStyle = settings.GetCylinderCount() == 10 ? FlatStyle.Flat : FlatStyle.Standard;
        tenCylinderButton.BackColor = settings.GetCylinderCount() == 10 ? selectedColor : normalColor;
        twelveCylinderButton.FlatStyle = settings.GetCylinderCount() == 12 ? FlatStyle.Flat : FlatStyle.Standard;
        twelveCylinderButton.BackColor = settings.GetCylinderCount() == 12 ? selectedColor : normalColor;
    }

    /// <summary>
    /// The chart range falls back to 0.0–1.0, and afterwards HasCopyData is false.
    /// </summary>
    private void ClearResults()
    {
        lastResult = null;
        chart.GetPlots().Clear();
        chart.SetRange(new PointRange(0.0, 1.0));
        resultsView.Reset();
    }

    private PrintSource CreatePrintDocument()
    {
        if (settings.GetEngine() != null)
        {
            // lastResult may be null here if no test has finished since the last clear.
            return new CompressionPrintDocument(lastResult, chart);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// A ratio of 0.94 or above is green whatever goodThreshold holds. Below that it is green at or
    /// above goodThreshold, yellow at or above warningThreshold and red otherwise.
    /// </summary>
    private Color GetPercentColor(double ratio)
    {
        if (ratio >= 0.94)
            return Color.FromArgb(255, 0, 180, 0);
        else if (ratio >= goodThreshold)
            return Color.FromArgb(255, 0, 180, 0);
        else if (ratio >= warningThreshold)
            return Color.Yellow;
        else
            return Color.Red;
    }

    /// <summary>
    /// Stops the test the same way as the stop button but reports it as aborted.
    /// </summary>
    private void OnCloseTest(object sender, EventArgs e)
    {
        OpenCar();
        OnMessage(this, new PluginMessage(Resources.TestAbortedMessage));
    }


    /// <summary>
    /// The timer is disabled first so no tick starts another read during shutdown. DoEvents lets
    /// messages queued by closing the live form run before the device is stopped. isStopped must be
    /// set before OpenClosePic so the button shows the start text.
    /// </summary>
    private void OpenCar()
    {
        refreshTimer.Enabled = false;
        if (liveForm != null)
        {
            liveForm.Close();
            liveForm.Dispose();
            liveForm = null;
            Application.DoEvents();
        }
        if (device != null)
        {
            device.Stop();
        }
        isStopped = true;
        OpenClosePic();
    }

    private void StartLiveDataRead()
    {
        // Returning while the worker is busy keeps refresh ticks from overlapping reads; with no
        // engine nothing is read.
        if (settings.GetEngine() == null ||
            (worker != null && worker.IsBusy))
        {
            return;
        }
        if (worker != null)
        {
            // The old worker's completion handler is removed before it is replaced by a new
            // worker.
            worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(this.OnLiveDataReadCompleted);
        }

        worker = new CompressionWorker();
        worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.OnLiveDataReadCompleted);
        worker.RunWorkerAsync(settings);
    }

    /// <summary>
    /// Only the chart image is copied, at the chart's current size, not the result data.
    /// </summary>
    public override void CopyToClipboard()
    {
        Bitmap image;
        Size size = chart.Size;
        image = new Bitmap(size.Width, chart.Size.Height);

        chart.DrawToBitmap(image, new Rectangle(new Point(0, 0), image.Size));

        Clipboard.SetImage(image);
    }


    private void OnCylinderButtonClick(object sender, EventArgs e)
    {
        Button button = sender as Button;
        // The button's Tag must hold a boxed int or the cast throws; the display updates only when
        // the count actually changes.
        if (null != button &&
            settings.GetCylinderCount() != (int)button.Tag)
        {
            settings.SetCylinderCount((int)button.Tag);
            UpdateDisplay();
        }
    }

    private new void OpenClosePic()
    {
        startStopButton.Text = isStopped ? Resources.StartText : Resources.StopText;
        // The button is enabled only when a device exists and reports itself available.
        startStopButton.Enabled = device != null && device.IsAvailable();
    }

    private void OnStartStopClick(object sender, EventArgs e)
    {
        if (isStopped)
        {
            // With no options object the throttle prompt is always shown.
            if (options == null || !options.DontPromptForThrottle)
            {
                MessageBox.Show(this, Resources.ReleasePedelForTest, Resources.CompressionTestCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            ClearResults();
            StartTest();
        }
        else
        {
            OpenCar();
            OnMessage(this, new PluginMessage(Resources.TestStoppedMessage));
        }
    }

    private ToolStripMenuItem CompoistionCaptureMenu()
    {
        TraceLogger.Trace(TraceLevel.Info, "CompressionTest.CreateMenu()");
        return new ToolStripMenuItem(Resources.CompositionCaptureText, null, new EventHandler(this.OnCompositionCapture));
    }

    /// <summary>
    /// A running test is stopped before the capture popup opens, anchored at referenceButton.
    /// </summary>
    private void OnCompositionCapture(object sender, EventArgs e)
    {
        if (!isStopped)
        {
            OpenCar();
            OnMessage(this, new PluginMessage(Resources.TestStoppedMessage));
        }
        OnStartCompositionCapture(referenceButton, e);
    }

    private void OnZoomChanged(object sender, EventArgs e)
    {
        // Any zoom change enables the reset button, and resetting disables it again.
        resetZoomButton.Enabled = true;
    }

    private void OnResetZoomClick(object sender, EventArgs e)
    {
        resultsView.ResetView(true);
        resetZoomButton.Enabled = false;
    }

    public override bool LoadSaveSupported
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Loading stops any running test, replaces the settings (rebuilding the presenter), clears old
    /// results and then redraws.
    /// </summary>
    public override void LoadFromBinaryReader(BinaryReader br)
    {
        OpenCar();
        this.SetSettings(CompressionSettingsSerializer.Read(br));
        this.ClearResults();
        this.UpdateDisplay();
    }

    /// <summary>
    /// Saving also stops a running test before the settings are written.
    /// </summary>
    public override void SaveToBinaryWriter(BinaryWriter bw)
    {
        OpenCar();
        CompressionSettingsSerializer.Write(bw, settings);
    }

    private void OpenOptionsPanel(object sender, EventArgs e)
    {
        // Only opens the panel when it is hidden, so a repeat call does nothing.
        if (!optionsVisible)
        {
            // Toggle show options
            this.ToggleShowOptions(null, null);
        }
    }

    private void CloseOptionsPanel(object sender, EventArgs e)
    {
        // Options are applied before the panel is toggled.
        this.OnApplyOptions(null, EventArgs.Empty);
        this.ToggleShowOptions(null, EventArgs.Empty);
    }

    private void ToggleShowOptions(object sender, EventArgs e)
    {
        optionsVisible = !optionsVisible;
        showOptionsButton.Checked = optionsVisible;
        splitContainer.IsSplitterFixed = !optionsVisible;
        // When shown, the splitter sits at half height and can be moved, and table row 0 collapses
        // to zero height; when hidden, the splitter is fixed at 0 and row 0 sizes to its content.
        splitContainer.SplitterDistance = optionsVisible ? splitContainer.Height / 2 : 0;
        layoutPanel.RowStyles[0] = optionsVisible ? new RowStyle(SizeType.Absolute, 0) : new RowStyle(SizeType.AutoSize);
    }

    private void OnStartCompositionCapture(object sender, EventArgs e)
    {
        // A sender that is not a Button passes null to ShowPopup.
        Button button = sender as Button;
        presenter.ShowPopup(button, settings.GetCylinderCount());
    }

    private void OnDisplayRenderException(object sender, EventArgs e)
    {
        this.UpdateDisplay();
    }

    private void UpdateReferenceButton()
    {
        referenceButton.FlatStyle = settings.IsReferenceMode() ? FlatStyle.Flat : FlatStyle.Standard;
        referenceButton.BackColor = settings.IsReferenceMode() ? selectedColor : normalColor;
    }

    /// <summary>
    /// Item 0 is "Relative" and item i+1 is cylinder i, so the selected index is the reference
    /// cylinder plus one: −1 selects "Relative" and cylinder 0 selects "Cyl 1".
    /// </summary>
    private void PopulateReferenceSelector()
    {
        referenceSelector.Items.Clear();
        referenceSelector.Items.Add("Relative");
        for (int i = 0; i < settings.GetCylinderCount(); i++)
        {
            referenceSelector.Items.Add(string.Format("Cyl {0}", i + 1));
        }
        referenceSelector.SetSelectedIndex(settings.GetReferenceCylinder() + 1);
    }

    private void OnRefreshTick(object sender, EventArgs e)
    {
        this.StartLiveDataRead();
    }

    private void OnReferenceSelectionChanged(object sender, EventArgs e)
    {
        // Changes are ignored while the selector is hidden.
        if (!referenceSelector.Visible)
            return;
        // This reverses PopulateReferenceSelector's mapping: index 0 gives −1 and turns reference
        // mode off, while index 2 gives cylinder 1 and turns it on.
        settings.SetReferenceCylinder(referenceSelector.GetSelectedIndex() - 1);
        settings.SetReferenceMode(settings.GetReferenceCylinder() >= 0);
        this.UpdateDisplay();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (components != null)
            {
                components.Dispose();
            }
        }
        base.Dispose(disposing);
    }

}
