using System;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using BatteryTest.Properties;

/// <summary>
/// Start test plugin control.
/// </summary>
public sealed partial class StartTestControl : PrintableControlBase, IBounds, IWin32Window {
  #region Properties

  /// <summary>
  /// Gets the control.
  /// </summary>
  public override Control Control {
    get {
      return this;
    }
  }

  /// <summary>
  /// Gets a value indicating whether conversion is supported.
  /// </summary>
  public override bool ConverterSupported {
    get {
      return true;
    }
  }

  /// <summary>
  /// Gets a value indicating whether printing is supported.
  /// </summary>
  public override bool PrintingSupported {
    get {
      return true;
    }
  }

  /// <summary>
  /// Gets a value indicating whether analysed data is available.
  /// </summary>
  public override bool HasData {
    get {
      // Printing and previews need the edit object, a finished worker and detected system voltage
      // information; without any of them there is no report.
      return this.m_oPassportEdit != null && this.m_oBackgroundWorker != null && this.m_oBackgroundWorker.DetectedBatterySystemVoltage.SystemVoltageInfo != null;
    }
  }

  /// <summary>
  /// Gets the print document.
  /// </summary>
  public override ReportPrintDocument PrintDocument {
    get {
      // Builds a new printer on every read, and gives null when HasData is false.
      return this.DisplayPreview();
    }
  }
  #endregion

  #region Event Handlers

  /// <summary>
  /// Handles the CheckedChanged event of the dockIn control.
  /// </summary>
  /// <param name="sender">The source of the event.</param>
  /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
  private void chkDockIn_CheckedChanged(object sender, EventArgs e) {
    SelectedItem activeView = this.m_oPassportManager.Current as SelectedItem;
    // Analysis runs only when the current selection has both a passport and an edit object.
    if (activeView != null && activeView.Passport != null && activeView.PassportEdit != null) {
      this.Analyse();
    }
  }

  /// <summary>
  /// Handles the StateChanged event of the worker control.
  /// </summary>
  /// <param name="sender">The source of the event.</param>
  /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
  private void worker_StateChanged(object sender, EventArgs e) {
  }

  /// <summary>
  /// System Voltages the changed.
  /// </summary>
  /// <param name="ev">The <see cref="SignalChangedArgs"/> instance containing the event data.</param>
  private void SystemVoltageChanged(SignalChangedArgs ev) {
    // The current clamp probe is the only system voltage shown with infinity and marked with 68;
    // every other kind gets 22.
    m_oPassportEdit.ShowInfinity = ev.SystemVoltage is CurrentClampProbe;
    m_oMarkChanger.Mark(ev.SystemVoltage.Description);
    m_oMarkChanger.Value = ev.SystemVoltage is CurrentClampProbe ? 68 : 22;
  }


  /// <summary>
  /// Determines whether the configured OEM is the battery door event OEM.
  /// </summary>
  /// <returns><c>true</c> if the configured OEM matches; otherwise, <c>false</c>.</returns>
  private bool IsBatteryDoorEvent() {
    string oemGuidString = AppConfig.GetValue("OemGuid");
    if (!string.IsNullOrEmpty(oemGuidString)) {
      Guid processingOemGuid = new Guid(oemGuidString);
      // Compares parsed values, so letter case and format of the configured text do not matter;
      // text that is not a valid GUID throws a FormatException.
      return processingOemGuid == new Guid("0FAE21AB-5F2E-427a-BEAA-B237F2C6A923");
    }
    return false;
  }

  /// <summary>
  /// Schedules an option change on the UI thread once the handle exists.
  /// </summary>
  private void FixCapture() {
    // BeginInvoke needs a window handle, so before the handle exists the option change is dropped,
    // not queued.
    if (this.IsHandleCreated) {
      this.BeginInvoke(new MethodInvoker(this.OnOptionChange));
    }
  }

  /// <summary>
  /// On Option Change.
  /// </summary>
  private void OnOptionChange() {
    AppLog.WriteLine(TraceLevel.Info, "StartTest.OnOptionChange()");
    if (this.m_oDataFinder != null) {
      this.m_oDataFinder.AdjustDeviceStatus();
    }
    // Lets pending window messages run after the device status change before analysis reads the
    // selection.
    Application.DoEvents();
    SelectedItem hcPlugin = this.m_oPassportManager.Current as SelectedItem;
    if (hcPlugin != null) {
      // Unlike the dock check, either a passport or an edit object is enough here.
      if (hcPlugin.Passport != null || hcPlugin.PassportEdit != null) {
        this.Analyse();
      }
    }
  }

  /// <summary>
  /// Starts the background analysis of the captured data.
  /// </summary>
  private void Analyse() {
    AppLog.WriteLine(TraceLevel.Info, "StartTest.Analyse()");
    // Disabled before the busy check, so a call made while the worker is busy leaves the control
    // disabled until the running analysis re-enables it.
    this.Enabled = false;
    if (this.m_oBackgroundWorker != null && this.m_oBackgroundWorker.IsBusy) {
      return;
    }
    this.OnMessage(this, new MessageEventArgs(Resources.BatteryTestForm_Analysing_Please_wait));
    // A new worker is made per run, so the old one's completion handler is never added a second
    // time.
    this.m_oBackgroundWorker = new AnalysisWorker();
    this.m_oBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.AnalysisBatteryComplete);
    this.m_oBackgroundWorker.RunWorkerAsync(this.m_oPassportEdit);
  }

  /// <summary>
  /// Shows the result of a finished analysis.
  /// </summary>
  /// <param name="newResult">New result.</param>
  private void SetResult(AnalysisWorker newResult) {
    if (newResult == null) {
      throw new ArgumentNullException("newResult");
    }

    // The worker completes on another thread, so the call is moved onto the UI thread before any
    // control is touched.
    if (this.InvokeRequired) {
      this.Invoke(new MethodInvoker(delegate() {
        this.SetResult(newResult);
      }));
      return;
    }

    this.ClearResult();
    this.m_oResult = newResult;
    // The high current warning shows at most once per capture; CaptureComplete clears m_bReady so
    // the next capture can warn again.
    if (this.m_oResult.BatteryCurrentLowPass.Value > 580 && this.m_bReady == false) {
      MessageBox.Show(this,
          string.Format(MelnoZa.Common.Properties.Resources.BatteryTestForm_SetResult_current_peaked_at_X_Please_ensure_your_current_clamp_is_capable, this.m_oResult.BatteryCurrentLowPass.StringValue), 
          MelnoZa.Common.Properties.Resources.BatteryTestForm_SetResult_High_Current);
      this.m_bReady = true;
    }
    // The traces must be set before DisplayEvents and the result list, because ClearResult above
    // has just reset the chart area.
    this.DisplayRawSignals(
        this.m_oResult.DetectedBatterySystemVoltage.BatterySystemVoltage, 
        (SignalTrace)this.m_oResult.TestData.BatteryVoltage, 
        (SignalTrace)this.m_oResult.TestData.BatteryVoltageLowPass, 
        (SignalTrace)this.m_oResult.TestData.BatteryCurrent, 
        (SignalTrace)this.m_oResult.TestData.BatteryCurrentLowPass);
    this.DisplayEvents();
    this.DisplayExtraVoltage();
    foreach (IResultItem item in this.m_oResult.GetResultList()) {
      this.AddResult(item);
    }
  }

  /// <summary>
  /// Adds a result item to the list view.
  /// </summary>
  /// <param name="step">The item.</param>
  private void AddResult(IResultItem step) {
    IResultSection valueItem = step as IResultSection;
    IResultRated ratedItem = step as IResultRated;
    IResultComment commentItem = step as IResultComment;

    if (valueItem == null) {
      return;
    }

    int imgIndex = 3;
    int groupIndex = this.GetGroupIndex(valueItem.Section);
    string title = valueItem.Description;
    string message = string.Empty;
    string comment = string.Empty;

    if (!valueItem.Error) {
      imgIndex = -1;
      if (ratedItem != null) {
        imgIndex = this.GetImageIndex(ratedItem.Result);
      }

      if (commentItem != null) {
        comment = commentItem.Comment;
      }

      message = valueItem.StringValue;
    }

    m_olstView.Items.Add(new ListViewItem(new string[] { title, message, comment }, imgIndex, m_olstView.Groups[groupIndex]));
  }

  /// <summary>
  /// Clears the results.
  /// </summary>
  public void ClearResult() {
    this.m_oRealTimeArea.Reset();
    this.m_olstView.Items.Clear();
    this.InitializeResult();
  }

  /// <summary>
  /// Displays the presence signals.
  /// </summary>
  private void DisplayEvents() {
    // Both presence arrays need at least one trace before the first chart pair is set, and at
    // least two before the second.
    if (this.m_oResult.DetectedLeds.BatteryPresence == null || this.m_oResult.DetectedLeds.AdapterPresence == null) {
      return;
    }
    
    if (this.m_oResult.DetectedLeds.AdapterPresence.Length <= 0 
        || this.m_oResult.DetectedLeds.BatteryPresence.Length <= 0) {
      return;
    }
    this.m_oRealTimeArea.RealTimeUi[SignalChartKind.ACDetect_1].Signal = (SignalTrace)this.m_oResult.DetectedLeds.AdapterPresence[0];
    this.m_oRealTimeArea.RealTimeUi[SignalChartKind.BatteryManage1_1].Signal = (SignalTrace)this.m_oResult.DetectedLeds.BatteryPresence[0];

    if (this.m_oResult.DetectedLeds.AdapterPresence.Length <= 1
        || this.m_oResult.DetectedLeds.BatteryPresence.Length <= 1) {
      return;
    }

    this.m_oRealTimeArea.RealTimeUi[SignalChartKind.ACDetect_2].Signal = (SignalTrace)this.m_oResult.DetectedLeds.AdapterPresence[1];
    this.m_oRealTimeArea.RealTimeUi[SignalChartKind.BatteryManage1_2].Signal = (SignalTrace)this.m_oResult.DetectedLeds.BatteryPresence[1];
  }

  /// <summary>
  /// Renders the input signals.
  /// </summary>
  /// <param name="sysVoltage">System Voltage</param>
  /// <param name="volts">Battery voltage</param>
  /// <param name="voltsLp">Battery voltage  low pass</param>
  /// <param name="current">Battery Current</param>
  /// <param name="currentLp">Battery Current Low Pass</param>
  private void DisplayRawSignals(BatteryTest.SystemVoltage sysVoltage, SignalTrace volts, SignalTrace voltsLp, SignalTrace current, SignalTrace currentLp) {
    if (this.InvokeRequired) {
      this.Invoke(new MethodInvoker(delegate() {
        this.DisplayRawSignals(sysVoltage, volts, voltsLp, current, currentLp);
      }));
      return;
    }

    if (volts != null) {
      this.m_oRealTimeArea.RealTimeUi[SignalChartKind.Battery_Voltage].Signal = volts;
    }

    if (voltsLp != null) {
      this.m_oRealTimeArea.RealTimeUi[SignalChartKind.Battery_Voltage_LowPass].Signal = voltsLp;

      // The voltage axis top is whichever is higher, 1.2 times the system voltage or 1.1 times the
      // filtered maximum; for a 12 V system with a 13.5 V maximum that is max(14.4, 14.85) =
      // 14.85.
      this.m_oRealTimeArea.RealTimeUi[SignalChartKind.Battery_Voltage].RangeY = new AxisRange(voltsLp.RangeY.AutoScaleMinimum, Math.Max(1.2 * (int)sysVoltage, voltsLp.RangeY.AutoScaleMaximum * 1.1));
    }

    if (current != null) {
      this.m_oRealTimeArea.RealTimeUi[SignalChartKind.Battery_Current].Signal = current;
    }

    if (currentLp != null) {
      this.m_oRealTimeArea.RealTimeUi[SignalChartKind.Battery_Current_LowPass].Signal = currentLp;

      // The current axis always covers -60 to 600 at least; a filtered range of -100 to 400 gives
      // max(600, 840) = 840 on top and min(-130, -60) = -130 at the bottom.
      this.m_oRealTimeArea.RealTimeUi[SignalChartKind.Battery_Current].RangeY = new AxisRange(Math.Min(currentLp.RangeY.AutoScaleMinimum * 1.1 - 20, -60), Math.Max(600, currentLp.RangeY.AutoScaleMaximum * 2.1));
    }
  }

  /// <summary>
  /// Create Preview.
  /// </summary>
  /// <returns>Preview.</returns>
  private ReportPrintDocument DisplayPreview() {
    if (this.HasData) {
      ReportPrinter print = new ReportPrinter(this.m_oBackgroundWorker.GetResultList(), this.m_oBackgroundWorker.DetectedBatterySystemVoltage.SystemVoltageInfo, this.m_oRealTimeArea);
      return print;
    }

    return null;
  }

  /// <summary>
  /// Gets a value indicating whether there is data to copy.
  /// </summary>
  public override bool HasCopyData {
    get {
      return this.m_bCopied;
    }
  }

  /// <summary>
  /// Start.
  /// </summary>
  /// <param name="sender">The sender.</param>
  /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
  private void btnStart_Click(object sender, EventArgs e) {
    this.m_oBtnSave.Enabled = true;
  }

  /// <summary>
  /// Resets the chart view and the signal ranges.
  /// </summary>
  private void InitializeResult() {
    // Zooms first, then reapplies the same ranges SetResult uses, so a reset view matches a
    // freshly shown result.
    this.m_oRealTimeArea.ZoomToFit(true);
    this.m_oBtnSave.Enabled = false;
    if (this.m_oResult != null && this.m_oResult.TestData.BatteryVoltageLowPass != null) {
      this.m_oRealTimeArea.RealTimeUi[SignalChartKind.Battery_Voltage].RangeY = new AxisRange(((SignalTrace)this.m_oResult.TestData.BatteryVoltageLowPass).RangeY.AutoScaleMinimum, Math.Max(1.2 * (int)this.m_oResult.DetectedBatterySystemVoltage.BatterySystemVoltage, ((SignalTrace)this.m_oResult.TestData.BatteryVoltageLowPass).RangeY.AutoScaleMaximum * 1.1));
    }
    if (this.m_oResult != null && this.m_oResult.TestData.BatteryCurrentLowPass != null) {
      this.m_oRealTimeArea.RealTimeUi[SignalChartKind.Battery_Current].RangeY = new AxisRange(Math.Min(((SignalTrace)this.m_oResult.TestData.BatteryCurrentLowPass).RangeY.AutoScaleMinimum * 1.1 - 20, -60), Math.Max(600, ((SignalTrace)this.m_oResult.TestData.BatteryCurrentLowPass).RangeY.AutoScaleMaximum * 2.1));
    }
  }

  /// <summary>
  /// Analyses again when a passport is available.
  /// </summary>
  /// <param name="sender">The sender.</param>
  /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
  private void btnRefresh_Click(object sender, EventArgs e) {
    if (this.m_oPassportEdit.Passport != null) {
      this.Analyse();
    }
  }

  /// <summary>
  /// Stretches the last column of the list view.
  /// </summary>
  /// <param name="sender">The sender.</param>
  /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
  private void lstView_Resize(object sender, EventArgs e) {
    if (this.m_olstView.View == View.Details && this.m_olstView.Columns.Count > 0) {
      // A width of -2 makes the ListView size the last column to fill the rest of the control.
      this.m_olstView.Columns[this.m_olstView.Columns.Count - 1].Width = -2;
    }
  }

  /// <summary>
  /// Creates the context menu item.
  /// </summary>
  /// <returns>The menu item.</returns>
  private ToolStripMenuItem CreateMenuItem() {
    return new ToolStripMenuItem(Resources.MenuItemCaption, null, new EventHandler(this.menuItem_Click));
  }

  /// <summary>
  /// Resets the chart view.
  /// </summary>
  /// <param name="sender">The sender.</param>
  /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
  private void btnReset_Click(object sender, EventArgs e) {
    this.InitializeResult();
  }

  /// <summary>
  /// Updates the controls when the running state changes.
  /// </summary>
  /// <param name="running"><c>true</c> if the capture is running; otherwise, <c>false</c>.</param>
  /// <param name="deviceOpen">Whether the device is open.</param>
  public void RunningChanged(bool running, bool deviceOpen) {
    this.m_oBtnStart.Text = !running ? Resources.StartCaption : Resources.StopCaption;
    this.m_oBtnStart.Enabled = deviceOpen;
    this.m_oBtnSaveAndChange.Enabled = true;
  }

  /// <summary>
  /// Gets a value indicating whether loading and saving is supported.
  /// </summary>
  public override Boolean LoadSaveSupported {
    get {
      return true;
    }
  }

  /// <summary>
  /// Copies the result list to the clipboard as tab separated text.
  /// </summary>
  public override void CopyToClipboard() {
    StringBuilder sb = new StringBuilder();
    foreach (System.Windows.Forms.ListViewGroup group in this.m_olstView.Groups) {
      // Each group header sits between blank lines, and every sub item, including the last, is
      // followed by a tab.
      sb.AppendLine(string.Concat(Environment.NewLine, group.Header, Environment.NewLine));
      foreach (System.Windows.Forms.ListViewItem item in group.Items) {
        foreach (ListViewItem.ListViewSubItem subItem in item.SubItems) {
          sb.Append(string.Concat(subItem.Text, "\t"));
        }
        sb.Append(Environment.NewLine);
      }
    }
    // Clipboard calls need an STA thread, so this must run on the UI thread.
    System.Windows.Forms.Clipboard.Clear();
    System.Windows.Forms.Clipboard.SetText(sb.ToString());
  }

  /// <summary>
  /// Gets a value indicating whether copying to the clipboard is supported.
  /// </summary>
  public override bool CopyToClipboardSupported {
    get {
      return true;
    }
  }

  /// <summary>
  /// Renders the live signals.
  /// </summary>
  /// <param name="batteryVoltage">Battery Voltage</param>
  /// <param name="batteryCurrent">Battery Current</param>
  /// <param name="extraVoltage">Detecting led voltage.</param>
  public void UpdateSignalView(SignalSource batteryVoltage, SignalSource batteryCurrent, SignalSource[] extraVoltage) {
    if (batteryVoltage != null) {
      this.m_oRealTimeArea.RealTimeUi[SignalChartKind.Battery_Voltage].Signal = (SignalTrace)batteryVoltage;
      // Under 10 the voltage axis is fixed from -1 to one above the maximum, so a small or missing
      // signal is not stretched across the full height.
      if (((SignalTrace)batteryVoltage).RangeY.Maximum < 10) {
        this.m_oRealTimeArea.RealTimeUi[SignalChartKind.Battery_Voltage].AutoScaleY = false;
        this.m_oRealTimeArea.RealTimeUi[SignalChartKind.Battery_Voltage].RangeY = new AxisRange(-1, ((SignalTrace)batteryVoltage).RangeY.AutoScaleMaximum + 1);
      } else {
        this.m_oRealTimeArea.RealTimeUi[SignalChartKind.Battery_Voltage].AutoScaleY = true;
        this.m_oRealTimeArea.RealTimeUi[SignalChartKind.Battery_Voltage].AutoScale = true;
      }
      // Zooms to fit only once the trace has filled its buffer and calibration is not running.
      if (!this.m_oRealTimeArea.IsCalibrating && ((SignalTrace)batteryVoltage).Length == ((SignalTrace)batteryVoltage).Buffer.Length) {
        this.m_oRealTimeArea.ZoomToFit(true);
      }
    }
    if (batteryCurrent != null) {
      this.m_oRealTimeArea.RealTimeUi[SignalChartKind.Battery_Current].Signal = (SignalTrace)batteryCurrent;
      // Below 300 the current axis is fixed from -50 to at least 300; a 120 maximum gives -50 to
      // 300, a 280 maximum gives -50 to 330.
      if (((SignalTrace)batteryCurrent).RangeY.Maximum < 300) {
        this.m_oRealTimeArea.RealTimeUi[SignalChartKind.Battery_Current].AutoScaleY = false;
        this.m_oRealTimeArea.RealTimeUi[SignalChartKind.Battery_Current].RangeY = new AxisRange(-50, Math.Max(((SignalTrace)batteryCurrent).RangeY.AutoScaleMaximum + 50, 300));
      } else {
        this.m_oRealTimeArea.RealTimeUi[SignalChartKind.Battery_Current].AutoScaleY = true;
        this.m_oRealTimeArea.RealTimeUi[SignalChartKind.Battery_Current].AutoScale = true;
      }
    }
    // The extra voltages are drawn only when exactly two are given; any other count is ignored.
    if (extraVoltage != null && extraVoltage.Length == 2) {
      if (extraVoltage[0] != null) {
        this.m_oRealTimeArea.RealTimeUi[SignalChartKind.BatteryManage1_1].Signal = (SignalTrace)extraVoltage[0];
      }

      if (extraVoltage[1] != null) {
        this.m_oRealTimeArea.RealTimeUi[SignalChartKind.BatteryManage1_2].Signal = (SignalTrace)extraVoltage[1];
      }
    }
  }

  /// <summary>
  /// Clears the live signals.
  /// </summary>
  public void ClearSignalView() {
    this.m_oRealTimeArea.RealTimeUi[SignalChartKind.Battery_Voltage].Signal = null;
    this.m_oRealTimeArea.RealTimeUi[SignalChartKind.Battery_Current].Signal = null;
    this.m_oRealTimeArea.RealTimeUi[SignalChartKind.BatteryManage1_1].Signal = null;
    this.m_oRealTimeArea.RealTimeUi[SignalChartKind.BatteryManage1_2].Signal = null;
  }

  /// <summary>
  /// Stores the captured channels and starts the analysis.
  /// </summary>
  public void CaptureComplete() {
    // The capture is saved with the local time before analysis starts on this edit object.
    this.m_oPassportEdit.DateTime(DateTime.Now);
    this.m_oPassportEdit.BatteryVoltage((SignalTrace)this.m_oDataFinder.VoltsChannel);
    this.m_oPassportEdit.BatteryCurrent((SignalTrace)this.m_oDataFinder.CurrentChannel);
    if (this.m_oPassportEdit.TemperatureEnabled) {
      this.m_oPassportEdit.BatteryTemperature((SignalTrace[])this.m_oDataFinder.TemperatureSamples);
    }
    // Cleared so the high current warning can show once for this new capture.
    this.m_bReady = false;
    this.Analyse();
  }

  /// <summary>
  /// Forwards a message to the host.
  /// </summary>
  /// <param name="sender">The sender.</param>
  /// <param name="args">The <see cref="MessageEventArgs"/> instance containing the event data.</param>
  public void OnMessage(object sender, MessageEventArgs args) {
    base.OnMessage(sender, args);
  }

  /// <summary>
  /// Sets the live value captions.
  /// </summary>
  /// <param name="captionChannelA">The caption channel A.</param>
  /// <param name="captionChannelB">The caption channel B.</param>
  public void SetRealtimeValues(string captionChannelA, string captionChannelB) {
    if (!string.IsNullOrEmpty(captionChannelA)) {
      this.m_lblVoltage.Text = captionChannelA;
    }
    if (!string.IsNullOrEmpty(captionChannelB)) {
      this.m_lblCurrent.Text = captionChannelB;
    }
  }

  /// <summary>
  /// Applies the system voltage manually.
  /// </summary>
  /// <param name="sender">The sender.</param>
  /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
  private void m_oSaveAndChange_Click(object sender, EventArgs e) {
    if (this.m_oDataFinder != null) {
      // Passes the system voltage multiplied by 1.084, so a 12 V system gives about 13.0.
      this.m_oDataFinder.GenerateManually((int)this.m_oPassportEdit.BatterySystemVoltage * 1.084); 
      // The save and change button stays enabled only while the data finder reports it can save.
      this.m_oBtnSaveAndChange.Enabled = this.m_oDataFinder.CanSave;
    }
  }


  /// <summary>
  /// Handles the Click event of the copyToClipboard control.
  /// </summary>
  /// <param name="sender">The source of the event.</param>
  /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
  private void m_oCopyToClipboard_Click(object sender, EventArgs e) {
    this.CopyToClipboard();
  }
  #endregion

  /// <summary>
  /// Releases the resources used by the control.
  /// </summary>
  /// <param name="disposing"><c>true</c> to release managed resources.</param>
  protected override void Dispose(bool disposing) {
    // Only managed components are released here, and only when disposing is true.
    if (disposing && this.components != null) {
      this.components.Dispose();
    }
    base.Dispose(disposing);
  }

  #region IBounds Members
  int IBounds.Left {
    get {
      return this.Left;
    }
  }

  int IBounds.Top {
    get {
      return this.Top;
    }
  }

  int IBounds.Width {
    get {
      return this.Width;
    }
  }

  int IBounds.Height {
    get {
      return this.Height;
    }
  }
  #endregion

  /// <summary>
  /// Enables the control.
  /// </summary>
  private void EnableView() {
    this.Enabled = true;
  }
}
