/*
 * Stacks a frequency-tracker panel above a time-signal view and a playback/capture toolbar, and
 * passes settings, vehicle readings and toolbar clicks on to those children, the interface manager
 * and the vibration analyser. Initialize must run before any toolbar handler or state method,
 * because they use the manager and analyser fields it sets. Saved state is a binary stream that
 * starts with a tag string; SaveState writes one layout, and LoadState branches on the tag to read
 * that layout or older ones, then restores ranges and the playback position. Display ranges also
 * go to XML, and the control registers itself with a tach controller and unregisters on dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using QuavoRix;
using MelnoZa.Common;
using MelnoZa.Common.Controls;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Options;
using NoiseVibrationHarshness;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Gui.FrequencyTracker.Controls;
using NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph;
using NoiseVibrationHarshness.Gui.FrequencyTrackerBasic;
using NoiseVibrationHarshness.SignalHistory;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.VibrationSettings;
using NoiseVibrationHarshness.Vibrations;
using Velbebex;
using Velbebex.Common;
using TorleLia.BrivaVik.Core.Units;
using BrivaVik;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;

internal partial class FrequencyTrackerUserInterface : UserControl, ITachControllerListener
{
	/// <summary>
	/// Name of the XML element that ReadViewXml hands to the panel's ReadXml.
	/// </summary>
	public const string GraphViewsElement = "GraphViews";

	/// <summary>
	/// These keys match the literal element names written by WriteViewXml and looked up by
	/// ReadViewXml.
	/// </summary>
	private const string SFrequencyGraphRangesKey = "FrequencyViewRanges";

	private const string SFrequencyGraphMicrophoneRangeKey = "MicDisplayRange";

	private const string SFrequencyGraphAccelRangeKey = "AccelDisplayRange";

	private InterfaceManager _interfaceManager;

	private VibrationAnalyser _vibrationAnalyser;

	/// <summary>
	/// Stays null until SetTachController runs; it is passed into every signal-history load and
	/// used to unregister this listener.
	/// </summary>
	private ITachController _tachController;

	/// <summary>
	/// Hosts _channelInfoForm; both are created in Initialize, so the channel-info button needs
	/// Initialize to have run.
	/// </summary>
	private Popup _channelInfoPopup;

	private ChannelInfoForm _channelInfoForm;

	private IContainer components;

	private FrequencyTrackerPanel _freqTrackerPanel;

	private AudioStyleControls _signalControlToolbar;

	private TableLayoutPanel tableLayoutPanel1;

	private SplitContainer _splitHoriz;

	private TimeSignalControl _timeSignalUserControl;

	/// <summary>
	/// Whichever graph or result view the panel has selected at the moment of the call.
	/// </summary>
	public IPrintable Printable => _freqTrackerPanel.SelectedGraphOrResults;

	public TimeSignalControl TimeSignal => _timeSignalUserControl;

	internal IPrintable ChannelInfoPrintable => _channelInfoForm;

	/// <summary>
	/// Raised with the on/off state reported by the time-signal control's ContextMenuToggled event.
	/// </summary>
	public event Action<bool> ActiveChanged;

	public void SetVibrationController(VibrationController vC)
	{
		_freqTrackerPanel.SetVibrationController(vC);
		_timeSignalUserControl.SetVibrationController(vC);
	}

	public void ApplySettings(IVibrationSettings newSettings)
	{
		_signalControlToolbar.SetVibrationSettings(newSettings);
		_freqTrackerPanel.SetVibrationSettings(newSettings);
		_timeSignalUserControl.ApplySettings(newSettings);
	}

	/// <summary>
	/// Each of these graph-wide setters searches for FftLineGraph children at call time, so graphs
	/// added after an earlier call are still reached.
	/// </summary>
	public void DiscardFrequencyMasks()
	{
		foreach (FftLineGraph item in ControlSearching.FindChildControlsOfType<FftLineGraph>(this))
		{
			item.DiscardFrequencyMask();
		}
	}

	public void ResetAllUserMarkers()
	{
		foreach (FftLineGraph item in ControlSearching.FindChildControlsOfType<FftLineGraph>(this))
		{
			item.ResetUserMarkers();
		}
	}

	/// <summary>
	/// No range check is done here; the value goes unchanged to every graph found.
	/// </summary>
	public void SetHarmonicMarkerCount(int newCount)
	{
		foreach (FftLineGraph item in ControlSearching.FindChildControlsOfType<FftLineGraph>(this))
		{
			item.HarmonicMarkerCount = newCount;
		}
	}

	/// <summary>
	/// Calling this a second time adds a second LabelRequested handler and replaces the
	/// channel-info form and popup.
	/// </summary>
	public void Initialize(InterfaceManager interfaceManager, VibrationAnalyser analyser)
	{
		_interfaceManager = interfaceManager;
		_vibrationAnalyser = analyser;
		_timeSignalUserControl.AttachInterfaceManager(interfaceManager);
		_timeSignalUserControl.LabelRequested += analyser.GetLastDirectory;
		_freqTrackerPanel.AttachAnalyser(analyser);
		_freqTrackerPanel.SetInterfaceManager(_interfaceManager);
		_channelInfoForm = new ChannelInfoForm(_interfaceManager);
		_channelInfoPopup = new Popup(_channelInfoForm, false);
	}

	public void ScrollToBackMarker()
	{
		Tracer.WriteLine(TraceLevel.Info, "FrequencyTrackerUserInterface::ScrollToBackMarker", true);
		_timeSignalUserControl.StepBack();
	}

	public void ScrollToNextMarker()
	{
		Tracer.WriteLine(TraceLevel.Info, "FrequencyTrackerUserInterface::ScrollToNextMarker", true);
		_timeSignalUserControl.StepForward();
	}

	/// <summary>
	/// Layout: tag, an Int32, selection Low/High, view Low/High, the panel's own data, then the
	/// playback location. LoadState reads this order back under the same tag.
	/// </summary>
	public void SaveState(BinaryWriter writer, Dictionary<string, byte[]> mAudioToWrite)
	{
		writer.Write("SaveFrequencyTracker");
		// LoadState reads this Int32 as the signal-history count, so this stream holds zero
		// histories at this point.
		writer.Write(0);
		RangeD selectionRange = _freqTrackerPanel.SelectionRange;
		writer.Write(selectionRange.Low);
		writer.Write(selectionRange.High);
		RangeD viewRange = _freqTrackerPanel.ViewRange;
		writer.Write(viewRange.Low);
		writer.Write(viewRange.High);
		_freqTrackerPanel.Save(writer, mAudioToWrite);
		SignalHistoryPlaybackEventArgs.Save(writer, _interfaceManager.CurrentSelection);
	}

	/// <summary>
	/// The microphone key stores VibrationRange and the accel key stores ViewRange; each range
	/// becomes two same-named elements, High first and then Low.
	/// </summary>
	public void WriteViewXml(XmlWriter xmlWriter, FileSavingDestination destination)
	{
		xmlWriter.WriteStartElement("FrequencyViewRanges");
		WriteDisplayRangeToXml(_freqTrackerPanel.VibrationRange, xmlWriter, "MicDisplayRange");
		WriteDisplayRangeToXml(_freqTrackerPanel.ViewRange, xmlWriter, "AccelDisplayRange");
		xmlWriter.WriteEndElement();
		_freqTrackerPanel.WriteXml(xmlWriter, destination);
	}

	/// <summary>
	/// The two zoom-aware tags take the same path. The two plain history tags load only signals and
	/// clear the graphs, and only "SingleSignalHistory" reads a single history with no count in
	/// front.
	/// </summary>
	public void LoadState(BinaryReader reader, IVibrationSettings settings, NvhFileVersion nvhFileVersion, AppendedFileDataReader appendedFileReader)
	{
		switch (reader.ReadString())
		{
		case "SaveFrequencyTracker":
			LoadSignals(reader, settings, repeat: true, appendedFileReader);
			ReadSelectionRangeBinary(reader);
			ReadViewRangeBinary(reader, nvhFileVersion);
			_freqTrackerPanel.LoadObject(reader, appendedFileReader);
			LoadPlaybackLocation(reader);
			break;
		case "SaveSignalHistoryWithZoom":
			LoadSignals(reader, settings, repeat: true, appendedFileReader);
			ReadSelectionRangeBinary(reader);
			ReadViewRangeBinary(reader, nvhFileVersion);
			_freqTrackerPanel.LoadObject(reader, appendedFileReader);
			LoadPlaybackLocation(reader);
			break;
		case "SaveSignalHistory":
			LoadSignals(reader, settings, repeat: true, appendedFileReader);
			_freqTrackerPanel.ClearAllGraphs();
			break;
		case "SingleSignalHistory":
			LoadSignals(reader, settings, repeat: false, appendedFileReader);
			_freqTrackerPanel.ClearAllGraphs();
			break;
		default:
			// Graphs are cleared before the throw, so a stream with an unknown tag still leaves
			// the view empty, and the frequency limit below is not updated.
			_freqTrackerPanel.ClearAllGraphs();
			throw new IOException();
		}
		// The cast truncates, so a zoom high of 2000.7 stores 2000.
		settings.FileLoadingBehavior.AnalyserFrequencyLimit = (int)_freqTrackerPanel.ZoomRange.High;
	}

	public void ResetView()
	{
		_timeSignalUserControl.ClearView();
		_freqTrackerPanel.ResetView();
		_freqTrackerPanel.ResetAllGraphs();
	}

	public void SetDisplayRange(RangeD range)
	{
		// A single range drives both the vibration and view ranges.
		_freqTrackerPanel.ViewRange = (_freqTrackerPanel.VibrationRange = range);
	}

	public void SetSavedRange(RangeD range)
	{
		_freqTrackerPanel.ZoomRange = range;
		_freqTrackerPanel.SelectionRange = range;
	}

	public void SetDirectory(string s)
	{
		_freqTrackerPanel.SetDirectory(s);
	}

	/// <summary>
	/// The time signal is refreshed whether or not the panel made a request.
	/// </summary>
	public bool RequestData(RangeD seekRange, float scanTime, bool skipIfNotAvailable, VibrationAnalyser.RequestDataDelegate requestFunction)
	{
		bool requested = _freqTrackerPanel.RequestData(seekRange, scanTime, skipIfNotAvailable, requestFunction);
		UpdateTimeSignal();
		return requested;
	}

	public void UpdateTimeSignal()
	{
		_timeSignalUserControl.RefreshSignals();
	}

	public void UpdatePlaybackButtons(bool encoderConnected, bool journalLoaded, bool isPlaying, bool isTachConfigured)
	{
		_signalControlToolbar.UpdatePlaybackButtonEnabledState(encoderConnected, journalLoaded, isPlaying, isTachConfigured);
	}

	/// <summary>
	/// The sender itself carries the value and must be a boxed int, or the unboxing cast throws
	/// InvalidCastException.
	/// </summary>
	public void HandleOverVoltage(object s, EventArgs e)
	{
		int overVoltage = (int)s;
		_signalControlToolbar.SetOverVoltage(overVoltage);
	}

	public void UpdateRpm(double rpm)
	{
		_signalControlToolbar.SetRpm(rpm);
		_timeSignalUserControl.SetRpmRange(rpm);
	}

	public void UpdateRoadSpeed(VehicleSpeed roadSpeed)
	{
		_signalControlToolbar.DisplayRoadSpeed(roadSpeed);
		_timeSignalUserControl.SetRoadSpeed(roadSpeed);
	}

	public void UpdateGear(int gear)
	{
		_signalControlToolbar.SetGearDisplay(gear);
	}

	/// <summary>
	/// InitializeComponent has to run first because the subscriptions below need the child controls
	/// it creates.
	/// </summary>
	public FrequencyTrackerUserInterface(Action<Func<ISignalHistorySavable>> getSignalSaver)
	{
		InitializeComponent(getSignalSaver);
		_timeSignalUserControl.ContextMenuToggled += OnContextMenuToggled;
		_signalControlToolbar.RewindButtonClicked += RewindButtonClicked;
		_signalControlToolbar.PlayBackwardsButtonClicked += PlayBackwardsButtonClicked;
		_signalControlToolbar.StopPlaybackButtonClicked += StopPlaybackButtonClicked;
		_signalControlToolbar.PlayButtonClicked += PlayButtonClicked;
		_signalControlToolbar.FastForwardButtonClicked += FastForwardButtonClicked;
		_signalControlToolbar.ScrollMarkerBackClick += Back5sClick;
		_signalControlToolbar.ScrollMarkerForwardClick += Forward5sClick;
		_signalControlToolbar.StepForwardButtonClicked += StepForwardButtonClicked;
		_signalControlToolbar.StepBackwardButtonClicked += StepBackwardButtonClicked;
		_signalControlToolbar.PlaceMarkerClick += PlaceMarkClick;
		_signalControlToolbar.StartCaptureClick += StartCaptureClick;
		_signalControlToolbar.StopCaptureClick += StopCaptureClick;
		_signalControlToolbar.ResetCaptureClick += ResetCaptureClick;
		_signalControlToolbar.GearDownClick += GearDownClick;
		_signalControlToolbar.GearUpClick += GearUpClick;
		_signalControlToolbar.ChannelInfoClick += ViewChannelInfoClick;
		_signalControlToolbar.RoadSpeedButtonClick += RoadSpeedButtonClick;
	}

	protected override void Dispose(bool disposing)
	{
		// Components is created in InitializeComponent, so after construction this branch runs on
		// every disposing call.
		if (disposing && components != null)
		{
			if (_tachController != null)
			{
				Tracer.WriteLine(TraceLevel.Info, "FrequencyTrackerUserInterface: Removing ObdiiDecoder Events", true);
				_tachController.RemoveEventListener(this);
			}
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Builds a horizontal split with the frequency panel on top and, below it, a table whose row 0
	/// holds the time signal and row 1 the toolbar; the ContextMenuStrip is added to components and
	/// is disposed with them.
	/// </summary>
	private void InitializeComponent(Action<Func<ISignalHistorySavable>> getSignalSaver)
	{
		components = new Container();
		tableLayoutPanel1 = new TableLayoutPanel();
		_signalControlToolbar = new AudioStyleControls();
		_timeSignalUserControl = new TimeSignalControl(getSignalSaver);
		_splitHoriz = new SplitContainer();
		_freqTrackerPanel = new FrequencyTrackerPanel();
		new ContextMenuStrip(components);
		new ToolStripMenuItem();
		new ToolStripMenuItem();
		new ToolStripMenuItem();
		tableLayoutPanel1.SuspendLayout();
		_splitHoriz.Panel1.SuspendLayout();
		_splitHoriz.Panel2.SuspendLayout();
		_splitHoriz.SuspendLayout();
		SuspendLayout();
		tableLayoutPanel1.ColumnCount = 1;
		tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
		tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20f));
		tableLayoutPanel1.Controls.Add(_signalControlToolbar, 0, 1);
		tableLayoutPanel1.Controls.Add(_timeSignalUserControl, 0, 0);
		tableLayoutPanel1.Dock = DockStyle.Fill;
		tableLayoutPanel1.Location = new Point(0, 0);
		tableLayoutPanel1.Name = "tableLayoutPanel1";
		tableLayoutPanel1.RowCount = 2;
		tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 71.06796f));
		tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 33f));
		tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
		tableLayoutPanel1.Size = new Size(600, 190);
		tableLayoutPanel1.TabIndex = 2;
		_signalControlToolbar.Dock = DockStyle.Fill;
		_signalControlToolbar.Location = new Point(3, 3);
		_signalControlToolbar.Name = "_signalControlToolbar";
		_signalControlToolbar.Size = new Size(245, 21);
		_signalControlToolbar.TabIndex = 1;
		_timeSignalUserControl.Dock = DockStyle.Fill;
		_timeSignalUserControl.Location = new Point(3, 3);
		_timeSignalUserControl.Name = "_timeSignalUserControl";
		_timeSignalUserControl.Size = new Size(594, 131);
		_timeSignalUserControl.TabIndex = 22;
		_freqTrackerPanel.BorderStyle = BorderStyle.FixedSingle;
		_freqTrackerPanel.Dock = DockStyle.Fill;
		_freqTrackerPanel.Location = new Point(0, 0);
		_freqTrackerPanel.Name = "_freqTrackerPanel";
		_freqTrackerPanel.Size = new Size(600, 350);
		_freqTrackerPanel.TabIndex = 0;
		_splitHoriz.Dock = DockStyle.Fill;
		_splitHoriz.Location = new Point(0, 0);
		_splitHoriz.Name = "_splitHoriz";
		_splitHoriz.Orientation = Orientation.Horizontal;
		_splitHoriz.Panel1.Controls.Add(_freqTrackerPanel);
		_splitHoriz.Panel2.Controls.Add(tableLayoutPanel1);
		_splitHoriz.Size = new Size(600, 544);
		_splitHoriz.SplitterDistance = 350;
		_splitHoriz.TabIndex = 3;
		base.AutoScaleDimensions = new SizeF(6f, 13f);
		base.AutoScaleMode = AutoScaleMode.Font;
		base.Controls.Add(_splitHoriz);
		base.Name = "FrequencyTrackerUserInterface";
		base.Size = new Size(803, 544);
		tableLayoutPanel1.ResumeLayout(false);
		_splitHoriz.Panel1.ResumeLayout(false);
		_splitHoriz.Panel2.ResumeLayout(false);
		_splitHoriz.ResumeLayout(false);
		ResumeLayout(false);
	}

	/// <summary>
	/// The sign of the argument sets the direction of the seek.
	/// </summary>
	private void StepBackwardButtonClicked(object sender, EventArgs e)
	{
		_interfaceManager.SeekData(-1.0);
	}

	private void StepForwardButtonClicked(object sender, EventArgs e)
	{
		_interfaceManager.SeekData(1.0);
	}

	private void Back5sClick(object sender, EventArgs e)
	{
		_interfaceManager.ScrollMarkersLeft();
	}

	private void Forward5sClick(object sender, EventArgs e)
	{
		_interfaceManager.ScrollMarkersRight();
	}

	private void PlaceMarkClick(object sender, EventArgs e)
	{
		_interfaceManager.PlaceSignalMark();
	}

	/// <summary>
	/// Writes High before Low under the same tag name, and the text is formatted with the current
	/// culture.
	/// </summary>
	private static void WriteDisplayRangeToXml(RangeD range, XmlWriter xmlWriter, string tagName)
	{
		xmlWriter.WriteElementString(tagName, range.High.ToString());
		xmlWriter.WriteElementString(tagName, range.Low.ToString());
	}

	/// <summary>
	/// Either section may be missing. A missing ranges section leaves both ranges as they are,
	/// because the current values serve as defaults.
	/// </summary>
	public void ReadViewXml(XmlNode node, bool onlyReadLinkedZoom)
	{
		XmlNode xmlNode = node.SelectSingleNode("FrequencyViewRanges");
		if (xmlNode != null)
		{
			_freqTrackerPanel.VibrationRange = ReadDisplayRangeFromXml(xmlNode, "MicDisplayRange", _freqTrackerPanel.VibrationRange);
			_freqTrackerPanel.ViewRange = ReadDisplayRangeFromXml(xmlNode, "AccelDisplayRange", _freqTrackerPanel.ViewRange);
		}
		XmlNode xmlNode2 = node.SelectSingleNode("GraphViews");
		if (xmlNode2 != null)
		{
			_freqTrackerPanel.ReadXml(xmlNode2, onlyReadLinkedZoom);
		}
	}

	private static RangeD ReadDisplayRangeFromXml(XmlNode node, string key, RangeD defaultRange)
	{
		// Only exactly two matches are accepted; any other count returns the default. Texts are
		// parsed in document order with the current culture, and text that does not parse throws
		// FormatException.
		XmlNodeList xmlNodeList = node.SelectNodes(key);
		if (xmlNodeList == null || xmlNodeList.Count != 2)
		{
			return defaultRange;
		}
		return new RangeD(Convert.ToDouble(xmlNodeList[0].InnerText), Convert.ToDouble(xmlNodeList[1].InnerText));
	}

	public void ResetFrequencyView()
	{
		_freqTrackerPanel.ResetView();
		_freqTrackerPanel.ClearGraphTimeDomain();
	}

	/// <summary>
	/// The value is passed to ScrollByAmount, so the time-signal control treats it as an amount to
	/// scroll.
	/// </summary>
	internal void SetTimeSignalPosition(double position)
	{
		_timeSignalUserControl.ScrollByAmount(position);
	}

	internal void ClearRangeState()
	{
		_freqTrackerPanel.ResetAllGraphs();
	}

	internal void SetTimeSignalUnit(UnitBase newUnit)
	{
		TimeSignal.SetRoadSpeedUnit(newUnit);
	}

	internal void SetAxisUnits(SIUnitBase speedUnit, SIUnitBase accelUnit)
	{
		_freqTrackerPanel.UpdateReferenceWaveformsUnits(speedUnit, accelUnit);
	}

	internal void SetContinuousGearMode(TransmissionGearType transmissionGearType)
	{
		// Capturing is turned on only for CVT or Hybrid transmissions and turned off for every
		// other type.
		_signalControlToolbar.SetCapturing(transmissionGearType is TransmissionGearType.CVT or TransmissionGearType.Hybrid);
	}

	internal void SetToolbarState(bool hasAutomation)
	{
		_signalControlToolbar.SetGearLocked(hasAutomation);
	}

	internal void AddMarkerListener(Action<double, double, int, Point> a)
	{
		_timeSignalUserControl.PlaybackMarkerClicked += a;
	}

	/// <summary>
	/// Registers this control with the new controller; an earlier controller is not unregistered
	/// here.
	/// </summary>
	internal void SetTachController(ITachController newTachController)
	{
		_tachController = newTachController;
		_tachController.AddEventListener(this);
	}

	internal void RemoveTachListener()
	{
		_tachController?.RemoveEventListener(this);
	}

	private void RoadSpeedButtonClick(object sender, EventArgs e)
	{
		ToggleRoadSpeedDisplayUnits();
	}

	/// <summary>
	/// Mph switches to kph, and any other value, including kph, switches to mph. The zero-speed
	/// instance only carries the unit, which is written to the shared option first and then shown
	/// on the toolbar.
	/// </summary>
	private void ToggleRoadSpeedDisplayUnits()
	{
		ICommonOptions commonOptions = Velbebex.SimpleIoC.Current.Resolve<ICommonOptions>();
		Option roadSpeedOption = commonOptions.Option("unit.roadspeed");
		RoadSpeedBase roadSpeedBase;
		if (roadSpeedOption.Value is RoadSpeedMph)
		{
			roadSpeedBase = new RoadSpeedKph(0.0);
		}
		else
		{
			roadSpeedBase = new RoadSpeedMph(0.0);
		}
		roadSpeedOption.Value = roadSpeedBase;
		_signalControlToolbar.UpdateDisplayedRoadSpeedUnits(roadSpeedBase.Base);
	}

	private void ViewChannelInfoClick(object sender, EventArgs e)
	{
		// Only clicks from a ToolStripButton open the popup. Items are refreshed before the popup
		// takes the form's size, and the popup is placed so its right edge lines up with the
		// toolbar's right edge and it opens upward from the toolbar's top.
		if (sender is ToolStripButton toolStripButton)
		{
			Control currentParent = toolStripButton.GetCurrentParent();
			_channelInfoForm.UpdateChannelItems();
			_channelInfoForm.Refresh();
			_channelInfoPopup.Size = _channelInfoForm.Size;
			_channelInfoPopup.Show(currentParent, currentParent.Right - _channelInfoForm.Width, currentParent.Top - _channelInfoForm.Height, ToolStripDropDownDirection.AboveRight);
		}
	}

	private void OnContextMenuToggled(bool newState)
	{
		ActiveChanged?.Invoke(newState);
	}

	/// <summary>
	/// No range check is done here; whatever limits apply come from the analyser's CurrentGear
	/// property.
	/// </summary>
	private void GearDownClick(object sender, EventArgs e)
	{
		_vibrationAnalyser.CurrentGear--;
	}

	private void GearUpClick(object sender, EventArgs e)
	{
		_vibrationAnalyser.CurrentGear++;
	}

	private void ResetCaptureClick(object sender, EventArgs e)
	{
		// Nothing is stopped or reset unless the user confirms; after confirmation the capture
		// stops, the analyser resets, and user markers on every graph are cleared.
		if (_vibrationAnalyser.ConfirmResettingCaptureWithUser())
		{
			_vibrationAnalyser.Stop(false);
			_vibrationAnalyser.ResetButton();
			ResetAllUserMarkers();
		}
	}

	private void StopCaptureClick(object sender, EventArgs e)
	{
		_vibrationAnalyser.Stop(true);
	}

	private void StartCaptureClick(object sender, EventArgs e)
	{
		_vibrationAnalyser.StartCapture();
	}

	private void RewindButtonClicked(object sender, EventArgs e)
	{
		Tracer.WriteLine(TraceLevel.Info, "FrequencyTrackerUserInterface::RewindButtonClicked()", true);
		_interfaceManager.RewindPlayback();
	}

	private void PlayBackwardsButtonClicked(object sender, EventArgs e)
	{
		Tracer.WriteLine(TraceLevel.Info, "FrequencyTrackerUserInterface::PlayBackwardsButtonClicked()", true);
		_interfaceManager.ThreadedPlayBackwards();
	}

	private void StopPlaybackButtonClicked(object sender, EventArgs e)
	{
		Tracer.WriteLine(TraceLevel.Info, "FrequencyTrackerUserInterface::StopPlaybackButtonClicked", true);
		_interfaceManager.Stop(false);
	}

	private void PlayButtonClicked(object sender, EventArgs e)
	{
		Tracer.WriteLine(TraceLevel.Info, "FrequencyTrackerUserInterface::PlayButtonClicked", true);
		_interfaceManager.ThreadedPlayForward();
	}

	private void FastForwardButtonClicked(object sender, EventArgs e)
	{
		Tracer.WriteLine(TraceLevel.Info, "FrequencyTrackerUserInterface::Stop()", true);
		_interfaceManager.FastForward();
	}

	/// <summary>
	/// Jumps back to the saved time window when the first loaded signal's X range includes it; with
	/// no stored window, or one the range does not include, it fast-forwards instead, and with no
	/// loaded signal at all it does nothing.
	/// </summary>
	private void LoadPlaybackLocation(BinaryReader reader)
	{
		SignalHistoryPlaybackEventArgs args = SignalHistoryPlaybackEventArgs.Load(reader);
		RangeD range = null;
		if (args != null)
		{
			range = new RangeD(args.Time, args.Time + args.Duration);
		}
		IEnumerable<AggregateArray> aggregates = _interfaceManager.SignalHistory.AggregatedSignals.NotNull();
		Signal firstSignal = null;
		if (aggregates != null)
		{
			// Aggregates without a signal are skipped, so the first non-null signal decides the
			// range test.
			firstSignal = aggregates.Select((AggregateArray a) => a.Signal).NotNull().FirstOrDefault();
		}
		if (firstSignal == null)
		{
			return;
		}
		if (range == null || !firstSignal.RangeX.Includes(range))
		{
			_interfaceManager.FastForward();
			return;
		}
		_interfaceManager.ScrollData(args.Time, args.Duration);
	}

	private void LoadSignals(BinaryReader reader, IVibrationSettings newSettings, bool repeat, AppendedFileDataReader appendedFileReader)
	{
		// The current road-speed unit's base is read once and used for every history loaded by
		// this call.
		UnitBase parentUnit = ((Unit)Velbebex.SimpleIoC.Current.Resolve<ICommonOptions>().Option("unit.roadspeed").Value).Base;
		if (repeat)
		{
			// A count of zero, as SaveState writes, loads no histories and leaves the reader right
			// at the selection range.
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				SignalHistory.LoadV2(reader, newSettings, _tachController, parentUnit, appendedFileReader);
			}
		}
		else
		{
			SignalHistory.Load(reader, newSettings, _tachController, parentUnit, appendedFileReader);
		}
	}

	private void ReadSelectionRangeBinary(BinaryReader reader)
	{
		double low = reader.ReadDouble();
		double high = reader.ReadDouble();
		_freqTrackerPanel.SelectionRange = new RangeD(low, high);
	}

	/// <summary>
	/// Versions without the binary accel range carry no doubles here, so nothing is read. Otherwise
	/// both doubles are always consumed to keep the stream aligned, but they are applied only when
	/// the ranges are not also kept in XML.
	/// </summary>
	private void ReadViewRangeBinary(BinaryReader reader, NvhFileVersion nvhFileVersion)
	{
		if (!nvhFileVersion.CanReadAccelBinaryRange)
		{
			return;
		}
		double low = reader.ReadDouble();
		double high = reader.ReadDouble();
		if (!nvhFileVersion.DisplayRangesAddedToXML)
		{
			// A negative value on either end, such as low -1 and high 500, clears the graphs
			// instead of setting a range.
			if (low < 0.0 || high < 0.0)
			{
				_freqTrackerPanel.ClearAllGraphs();
			}
			else
			{
				SetDisplayRange(new RangeD(low, high));
			}
		}
	}
}
