/*
 * Shows cylinder balance results for captured sensor signals in a chart and a plot view. Capture
 * events end in SetAnalysisData, which sorts the captured arrays into primary, secondary and crank
 * buffers by analyseMode. RunAnalysis then picks one analyser, and SetResults passes the result to
 * channelSet before redrawing. StopEngine is the shared shutdown path for the recorder, the device
 * and the progress form. Playback steps through channelSet on a background thread, controlled by
 * the playing flag under threadLock. Settings go to a versioned binary file, while saved data
 * holds a name and version header, an options block and the channel set.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Velbebex.Automotive;
using CylinderBalance;
using CylinderBalance.Properties;

public sealed partial class CylinderBalancePlugin : PluginBase
{
	public override Control Control => this;
	public override bool ConverterSupported
	{
		get
		{
			Log.Write(TraceLevel.Info, "CylinderBalance.ConverterSupported.get()");
			return true;
		}
	}
	/// <summary>
	/// Stops capture, then the playback loop, then writes settings. StopPlayback only clears the
	/// playing flag, so the thread ends after its current step.
	/// </summary>
	public override void Abort()
	{
		StopEngine();
		StopPlayback();
		SaveSettings();
	}
	public override bool PrintingSupported => true;
	/// <summary>
	/// Depends only on whether the channel set holds results, and it also gates printing and
	/// clipboard copy through HasCopyData.
	/// </summary>
	public override bool HasData
	{
		get
		{
			if (channelSet.Results == null)
			{
				return false;
			}
			return true;
		}
	}
	public override PrintSource PrintDocument
	{
		get
		{
			if (!HasData)
			{
				return null;
			}
			return new ChartPrintDocument(channelSet, chartControl);
		}
	}
	public override bool CopyToClipboardSupported => true;
	public override bool HasCopyData => HasData;
	/// <summary>
	/// Clears the status text first so StopEngine reports code 0 with no message. The stop is
	/// marshalled to the UI thread with Invoke, which blocks the raising thread until it finishes.
	/// </summary>
	private void ActiveForm_HasLoopTdcFound(object sender, EventArgs e)
	{
		statusText = null;
		base.Control.Invoke(new MethodInvoker(StopEngine));
	}
	private void OnDeviceStatusChanged(object sender, EventArgs e)
	{
		device.UpdateStatus();
	}
	/// <summary>
	/// The analysis runs on the thread that raised the event, and only the stop is marshalled to
	/// the UI thread.
	/// </summary>
	private void ActiveForm_DownloadCompleted(ISignalData[] sensorData)
	{
		SetAnalysisData(sensorData);
		base.Control.Invoke(new MethodInvoker(StopEngine));
	}
	/// <summary>
	/// Two entries are read in every mode. Both puts index 0 in primary and 1 in secondary.
	/// CrankSensor puts 0 in secondary and 1 in crank. BatteryAcRipple puts 0 in primary and 1 in
	/// crank.
	/// </summary>
	private void SetAnalysisData(ISignalData[] sensorData)
	{
		secondarySignal = null;
		primarySignal = null;
		if (analyseMode == AnalyseSignal.Both)
		{
			primarySignal = SignalBuffer.Create(sensorData[0]);
			secondarySignal = SignalBuffer.Create(sensorData[1]);
		}
		else if (analyseMode == AnalyseSignal.CrankSensor)
		{
			secondarySignal = SignalBuffer.Create(sensorData[0]);
			crankSignal = SignalBuffer.Create(sensorData[1]);
		}
		else if (analyseMode == AnalyseSignal.BatteryAcRipple)
		{
			primarySignal = SignalBuffer.Create(sensorData[0]);
			crankSignal = SignalBuffer.Create(sensorData[1]);
		}
		// WriteSignals stores both values, so they mark when and whether this analysis was
		// started.
		startTime = DateTime.UtcNow;
		analysisPending = true;
		// Any exception from the analysis becomes a status message instead of escaping into the
		// capture event.
		try
		{
			RunAnalysis();
		}
		catch (Exception)
		{
			OnMessage(this, new StatusMessageEventArgs(Resources.AnalysisFailed));
		}
	}
	/// <summary>
	/// Calls itself again on the UI thread when it is raised elsewhere. It then shows the elapsed
	/// time as a share of timeoutSeconds: 15 s of a 60 s timeout gives 25 %. Once the timeout is
	/// reached, or at once if timeoutSeconds is 0, the bar is pinned at 100 and the processing
	/// message is shown.
	/// </summary>
	private void OnProgressTick(object sender, EventArgs e)
	{
		MethodInvoker methodInvoker = null;
		object obj = sender;
		EventArgs e2 = e;
		if (base.Control.InvokeRequired)
		{
			Control control = base.Control;
			if (methodInvoker == null)
			{
				methodInvoker = delegate
				{
					OnProgressTick(obj, e2);
				};
			}
			control.Invoke(methodInvoker);
			return;
		}
		double num = (DateTime.Now - progressStart).TotalSeconds;
		if (progressForm != null && progressVisible)
		{
			if (num < timeoutSeconds)
			{
				progressForm.SetProgress(num / timeoutSeconds * 100.0);
				progressForm.SetMessage(string.Format(Resources.TimeRemainingFormat, progressForm.SecondToGo().ToString("0")));
				return;
			}
			progressForm.SetMessage(Resources.ProcessingData);
			progressForm.SetProgress(100.0);
		}
	}
	/// <summary>
	/// Closes the progress form on the UI thread. Unlike StopEngine, it neither disposes the form
	/// nor clears the reference.
	/// </summary>
	private void ActiveForm_ProgressBarSetComplete(object sender, EventArgs e)
	{
		MethodInvoker methodInvoker = null;
		object obj = sender;
		EventArgs e2 = e;
		if (base.Control.InvokeRequired)
		{
			Control control = base.Control;
			if (methodInvoker == null)
			{
				methodInvoker = delegate
				{
					ActiveForm_ProgressBarSetComplete(obj, e2);
				};
			}
			control.Invoke(methodInvoker);
			return;
		}
		if (progressForm != null)
		{
			progressForm.Close();
		}
	}
	private void EnableExport(object sender, EventArgs e)
	{
		exportMenuItem.Enabled = true;
	}
	private void PlotView_MouseClick(object sender, MouseEventArgs e)
	{
		if (e.Button == MouseButtons.Right)
		{
			plotView.ContextMenu.Show(plotView, e.Location);
		}
	}
	/// <summary>
	/// Acts only while the split is closed. It sets the flag and the menu check together, unlocks
	/// the splitter and halves the height, so a 600 px container splits at 300.
	/// </summary>
	private void ShowSplit(object sender, EventArgs e)
	{
		if (!splitterFixed)
		{
			splitterMenuItem.Checked = (splitterFixed = true);
			splitContainer.IsSplitterFixed = false;
			splitContainer.SplitterDistance = splitContainer.Size.Height / 2;
		}
	}
	private void OnCaptureCancelled(object sender, EventArgs e)
	{
		StopEngine();
		OnMessage(this, new StatusMessageEventArgs(Resources.CaptureCancelled));
	}
	private void RefreshItem_Click(object sender, EventArgs e)
	{
		RefreshResults();
	}
	/// <summary>
	/// Removes all chart series, resets the axis to 0..1, and clears and blanks the plot.
	/// </summary>
	private void ClearResult()
	{
		Log.Write(TraceLevel.Info, "CylinderBalance.ClearResult()");
		chartControl.Series.Clear();
		chartControl.SetRange(new AxisRange(0.0, 1.0));
		plotView.ClearPlot();
		plotView.SetBlank(true);
	}
	/// <summary>
	/// The bounds are strict: exactly 0.94 gives Green, exactly 0.7 gives Yellow, and 0.4 or less,
	/// negatives included, gives Red.
	/// </summary>
	private static Color GetBalanceColor(double value)
	{
		if (value > 0.94)
		{
			return Color.DarkGreen;
		}
		if (value > 0.7)
		{
			return Color.Green;
		}
		if (value > 0.4)
		{
			return Color.Yellow;
		}
		return Color.Red;
	}
	/// <summary>
	/// Larger deviations get stronger colours. The bounds are strict, so exactly 0.5 gives Red and
	/// 0.1 or less gives Orange.
	/// </summary>
	private static Color GetDeviationColor(double value)
	{
		if (value > 0.5)
		{
			return Color.DarkRed;
		}
		if (value > 0.2)
		{
			return Color.Red;
		}
		if (value > 0.1)
		{
			return Color.OrangeRed;
		}
		return Color.Orange;
	}
	/// <summary>
	/// The channel set and both analysers are sized from device.ChannelCount as it stands at the
	/// time of the call.
	/// </summary>
	private void InitialiseData()
	{
		channelSet = new ChannelSet(device.ChannelCount);
		channelController.Reset();
		CreateAnalysers();
	}
	private void CreateAnalysers()
	{
		batteryAnalyser = new SignalAnalyser(InputSignal.BatteryAcRipple, device.ChannelCount);
		crankAnalyser = new SignalAnalyser(InputSignal.CrankSensor, device.ChannelCount);
	}
	/// <summary>
	/// Halts the recorder before the device, re-enables the controls, and resets statusCode to 0
	/// before that code and statusText are pushed to the device.
	/// </summary>
	private void StopEngine()
	{
		recorder.Stop();
		device.Stop();
		device.ControlsEnabled = true;
		statusCode = 0;
		if (progressForm != null && progressVisible)
		{
			progressForm.Close();
			progressForm.Dispose();
			progressForm = null;
			// Lets pending window messages run so the closed form is processed before the status
			// update.
			Application.DoEvents();
		}
		device.SetStatus(statusCode, statusText);
	}
	/// <summary>
	/// Only one branch runs. BatteryAcRipple and Both send the primary signal to the battery
	/// analyser, and CrankSensor sends the secondary signal to the crank analyser. Both results
	/// start as null and the finally block always passes them to SetResults, so a failed or skipped
	/// analysis still replaces the old result and redraws.
	/// </summary>
	public void RunAnalysis()
	{
		AnalysisResult primaryAnalysis = null;
		AnalysisResult secondaryAnalysis = null;
		try
		{
			// A cylinder selection goes into the request only while the selector is enabled;
			// otherwise null is passed.
			int[] array = (device.CylinderSelector.Enabled ? device.CylinderSelector.Selection.GetValues() : null);
			if (analyseMode == AnalyseSignal.BatteryAcRipple || analyseMode == AnalyseSignal.Both)
			{
				if (batteryAnalyser != null)
				{
					if (analyseMode == AnalyseSignal.CrankSensor && primarySignal == null && secondarySignal != null)
					{
						primarySignal = secondarySignal;
						secondarySignal = null;
					}
					if (primarySignal != null)
					{
						primaryAnalysis = batteryAnalyser.Analyse(new AnalysisRequest(primarySignal, crankSignal, cylinderCount, device.ChannelCount, array));
					}
				}
			}
			else if ((analyseMode == AnalyseSignal.CrankSensor || analyseMode == AnalyseSignal.Both) && crankAnalyser != null)
			{
				// In crank mode, a signal left only in the primary slot is moved to the secondary
				// slot so the crank analyser still receives it.
				if (analyseMode == AnalyseSignal.CrankSensor && secondarySignal == null && primarySignal != null)
				{
					secondarySignal = primarySignal;
					primarySignal = null;
				}
				if (secondarySignal != null)
				{
					secondaryAnalysis = crankAnalyser.Analyse(new AnalysisRequest(secondarySignal, crankSignal, cylinderCount, device.ChannelCount, array));
				}
			}
		}
		finally
		{
			SetResults(primaryAnalysis, secondaryAnalysis, redraw: true);
		}
	}
	/// <summary>
	/// Renders the chart at its current on-screen size into a bitmap and puts that bitmap on the
	/// clipboard as an image.
	/// </summary>
	public override void CopyToClipboard()
	{
		Size size = chartControl.Size;
		System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(size.Width, chartControl.Size.Height);
		chartControl.DrawToBitmap(bitmap, new Rectangle(new Point(0, 0), bitmap.Size));
		Clipboard.SetImage(bitmap);
	}
	public override void PostSetupFinalise()
	{
		if (autoStart)
		{
			Log.Write(TraceLevel.Info, "Cylinder Balance Called");
			ShowConfigDialog();
		}
	}
	private void Support_menuItems()
	{
		int num = 0;
		settingsGrid.Items[num].Value = autoStart;
	}
	public override bool LoadSaveSupported => true;
	/// <summary>
	/// Reads the option fields in stream order. The trigger value is converted but not stored, the
	/// two trailing ints are skipped, and an IOException, such as reaching the end of the stream,
	/// keeps whatever was read before it.
	/// </summary>
	private void ReadOptions(BinaryReader reader)
	{
		try
		{
			ToTriggerType(reader.ReadInt32());
			rawMode = reader.ReadBoolean();
			reader.ReadInt32();
			reader.ReadInt32();
		}
		catch (IOException)
		{
		}
	}
	private void ReadData(BinaryReader reader, Version version)
	{
		channelSet = ChannelSet.Load(reader, version);
	}
	/// <summary>
	/// Stops capture before writing. The header holds the descriptor name and the major and minor
	/// version, followed by the options block and the channel set.
	/// </summary>
	public override void SaveToBinaryWriter(BinaryWriter bw)
	{
		StopEngine();
		bw.Write(base.Descriptor.Name);
		bw.Write(fileVersion.Major);
		bw.Write(fileVersion.Minor);
		WriteData(bw);
	}
	private void WriteData(BinaryWriter writer)
	{
		WriteOptions(writer);
		channelSet.Save(writer);
	}
	/// <summary>
	/// After the state block come the cylinder count as an int, rawMode, and two zero ints.
	/// </summary>
	private void WriteOptions(BinaryWriter writer)
	{
		WriteState(writer);
		writer.Write((int)cylinderCount);
		writer.Write(rawMode);
		writer.Write(0);
		writer.Write(0);
	}
	/// <summary>
	/// Always writes three buffers in primary, secondary, crank order, using an empty SignalBuffer
	/// for any missing one, so the layout stays fixed. ToBinary keeps the DateTimeKind of
	/// startTime.
	/// </summary>
	private void WriteSignals(BinaryWriter writer)
	{
		writer.Write(device.ChannelCount);
		writer.Write((int)analyseMode);
		writer.Write(analysisPending);
		writer.Write(startTime.ToBinary());
		if (primarySignal != null)
		{
			primarySignal.Save(writer);
		}
		else
		{
			new SignalBuffer().Save(writer);
		}
		if (secondarySignal != null)
		{
			secondarySignal.Save(writer);
		}
		else
		{
			new SignalBuffer().Save(writer);
		}
		if (crankSignal != null)
		{
			crankSignal.Save(writer);
		}
		else
		{
			new SignalBuffer().Save(writer);
		}
	}
	private void ExportItem_Click(object sender, EventArgs e)
	{
		ExportResults();
	}
	/// <summary>
	/// Each view toggle flips its flag, copies it to the menu check, and redraws so the chart
	/// matches.
	/// </summary>
	private void ShowGridItem_Click(object sender, EventArgs e)
	{
		showGrid = !showGrid;
		showGridItem.Checked = showGrid;
		RedrawChart();
	}
	private void ShowLegendItem_Click(object sender, EventArgs e)
	{
		showLegend = !showLegend;
		showLegendItem.Checked = showLegend;
		RedrawChart();
	}
	private void ShowLabelsItem_Click(object sender, EventArgs e)
	{
		showLabels = !showLabels;
		showLabelsItem.Checked = showLabels;
		RedrawChart();
	}
	/// <summary>
	/// splitterFixed is the inverse of the container's IsSplitterFixed. True opens a movable split
	/// at half the height, and false locks the splitter at distance 0.
	/// </summary>
	private void SplitterItem_Click(object sender, EventArgs e)
	{
		splitterFixed = !splitterFixed;
		splitterMenuItem.Checked = splitterFixed;
		if (splitterFixed)
		{
			splitContainer.IsSplitterFixed = false;
			splitContainer.SplitterDistance = splitContainer.Size.Height / 2;
		}
		else
		{
			splitContainer.IsSplitterFixed = true;
			splitContainer.SplitterDistance = 0;
		}
	}
	/// <summary>
	/// The config form is built once and reused, so later clicks only show it again.
	/// </summary>
	private void SetupItem_Click(object sender, EventArgs e)
	{
		CreateConfigForm();
		ShowConfigDialog();
	}
	private void CreateConfigForm()
	{
		// ConfigChanged is subscribed only when the form is first created, so the handler is
		// attached once.
		if (configForm == null)
		{
			configForm = new ConfigForm(configData, recorder, device.ChannelCount);
			configForm.ConfigChanged += new ConfigForm.ConfigChangedHandler(ConfigForm_ConfigChanged);
		}
	}
	/// <summary>
	/// Needs configForm to have been created by CreateConfigForm. Only OK applies the settings; any
	/// other result leaves them unchanged.
	/// </summary>
	private void ShowConfigDialog()
	{
		configForm.SetStatus(statusText);
		DialogResult dialogResult = configForm.ShowDialog(this);
		if (dialogResult == DialogResult.OK)
		{
			ApplySettings();
		}
	}
	private void PlayItem_Click(object sender, EventArgs e)
	{
		TogglePlayback();
	}
	/// <summary>
	/// Any state other than Running leads to StartPlayback. During the 500 ms pause the state is
	/// WaitSleepJoin, so StartPlayback is called, and its else branch stops playback instead.
	/// </summary>
	private void TogglePlayback()
	{
		if (playbackThread == null || playbackThread.ThreadState != System.Threading.ThreadState.Running)
		{
			StartPlayback();
		}
		else
		{
			StopPlayback();
		}
	}
	/// <summary>
	/// Only clears the flag under threadLock. The loop notices after its current redraw and pause,
	/// so stopping can take about 500 ms.
	/// </summary>
	private void StopPlayback()
	{
		bool lockTaken = false;
		try
		{
			Monitor.Enter(threadLock, ref lockTaken);
			playing = false;
			device.SetPlaybackText(Resources.PlayText);
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(threadLock);
			}
		}
	}
	/// <summary>
	/// A finished Thread cannot be started again, so a Stopped thread is replaced before Start.
	/// playing is set before Start so the loop's first check sees true.
	/// </summary>
	private void StartPlayback()
	{
		device.SetPlaybackText(Resources.StopText);
		if (playbackThread == null)
		{
			playbackThread = new Thread(PlayForwardData);
		}
		bool lockTaken = false;
		if (playbackThread.ThreadState == System.Threading.ThreadState.Unstarted || playbackThread.ThreadState == System.Threading.ThreadState.Stopped)
		{
			if (playbackThread.ThreadState == System.Threading.ThreadState.Stopped)
			{
				playbackThread = new Thread(PlayForwardData);
			}
			try
			{
				Monitor.Enter(threadLock, ref lockTaken);
				Log.Write(TraceLevel.Info, "Starting Playback thread");
				playing = true;
				playbackThread.Start();
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(threadLock);
				}
			}
		}
		else
		{
			StopPlayback();
		}
	}
	/// <summary>
	/// Runs on the playback thread. Index -1 makes the first Next land on the first entry. Each
	/// step redraws and pauses 500 ms, and the loop ends when Next returns false or playing is
	/// cleared. PlaybackFinished is then marshalled to the UI thread, and an
	/// InvalidOperationException from Invoke is logged and swallowed.
	/// </summary>
	private void PlayForwardData()
	{
		MethodInvoker methodInvoker = null;
		channelSet.CurrentIndex = -1;
		while (channelSet.Next())
		{
			RedrawChart();
			Thread.Sleep(500);
			if (playing)
			{
				continue;
			}
			Log.Write(TraceLevel.Info, "Finishing Playback thread");
			break;
		}
		try
		{
			Control control = base.Control;
			if (methodInvoker == null)
			{
				methodInvoker = PlaybackFinished;
			}
			control.Invoke(methodInvoker);
		}
		catch (InvalidOperationException)
		{
			Log.Write(TraceLevel.Info, "InvalidOperationException PlayForwardData() Most likly incorrect exit");
		}
	}
	/// <summary>
	/// Writes format version 2: channel count, timeout as a double, cylinder count, two zero ints,
	/// false, autoStart and a final zero int. This matches the sequence of types that case 2 of
	/// LoadSettings reads.
	/// </summary>
	private void SaveSettings()
	{
		using (FileStream output = System.IO.File.Create(PluginSettings.GetSettingsFileName()))
		{
			using (BinaryWriter binaryWriter = new BinaryWriter(output))
			{
				try
				{
					binaryWriter.Write(2);
					binaryWriter.Write(device.ChannelCount);
					binaryWriter.Write(timeoutSeconds);
					binaryWriter.Write((int)cylinderCount);
					binaryWriter.Write(0);
					binaryWriter.Write(0);
					binaryWriter.Write(value: false);
					binaryWriter.Write(autoStart);
					binaryWriter.Write(0);
				}
				catch (IOException)
				{
					Log.Write(TraceLevel.Info, "Failed To Save Settings Data");
				}
			}
		}
	}
	/// <summary>
	/// The leading int selects the layout. Version 1 has one extra boolean before autoStart,
	/// version 2 matches SaveSettings, and any other value throws IOException. Every read failure
	/// falls back to RestoreDefaults, and the finally block syncs the grid and refreshes results
	/// either way. A missing file only restores defaults.
	/// </summary>
	private void LoadSettings()
	{
		Log.Write(TraceLevel.Info, "CylinderBalanc::Loading Settings");
		string settingsFileName = PluginSettings.GetSettingsFileName();
		if (System.IO.File.Exists(settingsFileName))
		{
			using (FileStream input = System.IO.File.Open(settingsFileName, FileMode.Open))
			{
				using (BinaryReader binaryReader = new BinaryReader(input))
				{
					try
					{
						switch (binaryReader.ReadInt32())
						{
						case 1:
						{
							int value = binaryReader.ReadInt32();
							device.ChannelCount = value;
							double num2 = (timeoutSeconds = binaryReader.ReadDouble());
							ToTriggerType(binaryReader.ReadInt32());
							binaryReader.ReadInt32();
							binaryReader.ReadInt32();
							binaryReader.ReadBoolean();
							binaryReader.ReadBoolean();
							autoStart = binaryReader.ReadBoolean();
							binaryReader.ReadInt32();
							break;
						}
						case 2:
						{
							int value = binaryReader.ReadInt32();
							device.ChannelCount = value;
							double num3 = (timeoutSeconds = binaryReader.ReadDouble());
							ToTriggerType(binaryReader.ReadInt32());
							binaryReader.ReadInt32();
							binaryReader.ReadInt32();
							binaryReader.ReadBoolean();
							autoStart = binaryReader.ReadBoolean();
							binaryReader.ReadInt32();
							break;
						}
						default:
							throw new IOException();
						}
					}
					catch (IOException)
					{
						Log.Write(TraceLevel.Info, "Failed To Load Settings Data");
						RestoreDefaults();
					}
					catch (Exception)
					{
						RestoreDefaults();
					}
					finally
					{
						Support_menuItems();
						RefreshResults();
					}
				}
			}
		}
		else
		{
			Log.Write(TraceLevel.Info, "Aborting Load!, no file settings file exits");
			RestoreDefaults();
		}
	}
	protected override void OnHandleCreated(EventArgs e)
	{
		base.OnHandleCreated(e);
		Control.Refresh();
	}
	/// <summary>
	/// Returns the value as a TriggerTypes only if it equals a defined member; an undefined code
	/// such as 99 yields None. The argument must be a boxed int because it is unboxed with (int).
	/// </summary>
	private static TriggerTypes ToTriggerType(object value)
	{
		Array values = Enum.GetValues(typeof(TriggerTypes));
		foreach (int item in values)
		{
			if ((int)value == item)
			{
				return (TriggerTypes)value;
			}
		}
		return TriggerTypes.None;
	}
	/// <summary>
	/// The animation timer is disposed only during explicit disposal, before the base releases the
	/// control.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing && animationTimer != null)
		{
			animationTimer.Dispose();
		}
		base.Dispose(disposing);
	}
	/// <summary>
	/// Both results are kept, but the channel set receives only one: primary if present, otherwise
	/// secondary, which may be null.
	/// </summary>
	private void SetResults(AnalysisResult primary, AnalysisResult secondary, bool redraw)
	{
		primaryResult = primary;
		secondaryResult = secondary;
		channelSet.SetResult(primary ?? secondary, viewOptions);
		if (redraw)
		{
			RedrawChart();
		}
	}
	/// <summary>
	/// Reached through Invoke from PlayForwardData, so the button text is reset on the UI thread.
	/// </summary>
	private void PlaybackFinished()
	{
		device.SetPlaybackText(Resources.PlayText);
	}
}
