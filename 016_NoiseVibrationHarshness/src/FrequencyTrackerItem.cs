using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using MelnoZa.Common;
using NoiseVibrationHarshness.AnalyserUnit;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using FftLineGraph = NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph.FftLineGraph;
using NoiseVibrationHarshness.Gui.FrequencyTracker.Controls;

/// <summary>
/// An item holding the graph and controls for the Frequency Tracker graph.
/// </summary>
internal class FrequencyTrackerItem : SimpleFrequencyTrackerPanel
{
	#region Constants

	/// <summary>
	/// Written before the graph state so a load can tell whether graph-specific data follows.
	/// </summary>
	private const int SpecificResultsMarker = 0x11111111;

	#endregion //Constants

	#region Private instance variables
	private IContainer _components = null;

	private FftLineGraph _lineGraph;

	#endregion

	/// <summary>
	/// Initialise and layout the form
	/// </summary>
	public FrequencyTrackerItem()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Exposes the FftLine graph completely (for calcs forms below)
	/// </summary>
	public FftLineGraph FftGraph
	{
		get { return _lineGraph; }
		private set { _lineGraph = value; }
	}

	/// <summary>
	/// Tracker Name.
	/// </summary>
	public override string UsageStatsTrackableName
	{
		get { return "Frequency"; }
	}

	/// <summary>
	/// Returns 'Frequency'.
	/// </summary>
	public override string Title
	{
		get { return "Frequency"; }
	}

	/// <summary>
	/// Allows access to the default acceleration display range.
	/// </summary>
	/// <remarks>This is set to displays default range from default display
	/// mode in chart settings form.</remarks>
	public override RangeD ViewRange
	{
		get { return _lineGraph.CurrentAccelDisplayRange; }
		set 
		{
			_lineGraph.CurrentAccelDisplayRange = value;
			// Changing a display range also drops any user zoom so the new range is shown in full.
			_lineGraph.UnZoomScreen();
		}
	}

	/// <summary>
	/// Allows access to the default microphone display range.
	/// </summary>
	/// <remarks>This is set to displays default range from default display
	/// mode in chart settings form.</remarks>
	public override RangeD ZoomRange
	{
		get { return _lineGraph.CurrentMicDisplayRange; }
		set
		{
			_lineGraph.CurrentMicDisplayRange = value;
			_lineGraph.UnZoomScreen();
		}
	}


	/// <summary>
	/// Allows access to the default horizontal display range.
	/// </summary>
	/// <remarks>This is set to displays default range from default display
	/// mode in chart settings form.</remarks>
	public override RangeD SelectionRange
	{
		get { return _lineGraph.HorizontalRange; }
		set { _lineGraph.HorizontalRange = value; }
	}

	/// <summary>
	/// Frequency range of Frequency display. Setting this also zooms out.
	/// </summary>
	public override RangeD FrequencyRange
	{
		get { return _lineGraph.RangeX; }
		set
		{
			_lineGraph.RangeX = value;
			// Display ranges are reset before unzooming so they match the new frequency axis.
			_lineGraph.ResetDisplayRanges();
			_lineGraph.UnZoomScreen();
		}
	}

	/// <summary>
	/// Print Graph to graphic object.
	/// </summary>
	/// <param name="g">Graph to set the print item to print onto.</param>
	/// <param name="printArea">Area within defined graph to print onto.</param>
	public override void Print(Graphics g, Rectangle printArea)
	{
		_lineGraph.Print(g, printArea);
	}

	/// <summary>
	/// Create a menu item for the acceleration reference waveform
	/// </summary>
	public ToolStripMenuItem CreateReferenceMenu()
	{
		return _lineGraph.CreateReferenceWaveformsMenuItem();
	}

	/// <summary>
	/// Create a menu item for the acceleration harmonic track
	/// </summary>
	public ToolStripMenuItem CreateFrequencyMaskMenu()
	{
		return _lineGraph.CreateFrequencyMaskMenuItem();
	}

	/// <summary>
	/// Save the FFT Graph Specific parameters to file.
	/// </summary>
	/// <param name="bw">File writer to save to.</param>
	/// <param name="vPieData">Dictionary to add variable data into.</param>
	public void SaveState(BinaryWriter bw, Dictionary<string, byte[]> vPieData)
	{
		// The marker must precede the graph data; LoadState relies on this order.
		bw.Write(SpecificResultsMarker);

		_lineGraph.Save(bw, vPieData);
	}

	/// <summary>
	/// Load the order graph specific parameters from file.
	/// </summary>
	/// <param name="br">File reader to load from.</param>
	/// <param name="afs">File access stream for getting variable data.</param>
	public void LoadState(BinaryReader br, AppendedFileDataReader afs)
	{
		// The position is remembered so a stream without the marker can be rewound and the four
		// bytes left for the next reader.
		long curPos = br.BaseStream.Position;
		int marker = br.ReadInt32();
		if (marker == SpecificResultsMarker)
		{
			_lineGraph.LoadObject(br, afs);
		}
		else
		{
			// No marker: the graph keeps its current state and the stream is restored as if
			// nothing was read.
			br.BaseStream.Position = curPos;
		}
	}

	/// <summary>
	/// Reset graph to orginal state.
	/// </summary>
	public override void Reset()
	{
		_lineGraph.Reset();

		base.Reset();
	}

	/// <summary>
	/// Find all max/min values of data and return them.
	/// </summary>
	/// <param name="accelRange">Returns all max/mins of acceleration values.</param>
	/// <param name="micRange">Returns all max/mins of microphone values.</param>
	/// <returns>True if any acceleration/microphone values found, otherwise false.</returns>
	public override bool TryGetRanges(out RangeD accelRange, out RangeD micRange)
	{
		accelRange = _lineGraph.GetMaxMinAccelRange();
		micRange = _lineGraph.GetMaxMinMicRange();
		// Succeeds if either range was found; the other may be null.
		return accelRange != null || micRange != null;
	}

	/// <summary>
	/// Reset zoom of graph.
	/// </summary>
	public override void Start()
	{
		_lineGraph.ResetUserZoom();
	}


	/// <summary>
	/// Create an acceleration reference waveform.
	/// </summary>
	/// <param name="id">Id of the reference waveform.</param>
	/// <param name="name">Name of the reference waveform.</param>
	/// <param name="correlationThreshold">Correlation threshold for matching the fft lines.</param>
	public void CreateReference(int id, string name, double correlationThreshold)
	{
		// Takes the first non-null result for the channel whose index matches the id; if none
		// matches, null is passed on.
		var allResults = LatestResults.FftResultsForCurrentDisplayMode.FirstOrDefault(i => i != null && i.ChannelIndex == id);
		_lineGraph.CreateReference(allResults, name, correlationThreshold);
	}


	/// <summary>
	/// Save the FFT Graph Specific parameters to file.
	/// </summary>
	/// <param name="xw">File path to save file to.</param>
	public void SaveXml(XmlWriter xw)
	{
		_lineGraph.SaveXml(xw);
	}

	/// <summary>
	/// Create order results object fom xml node.
	/// </summary>
	/// <param name="xn">Xml node to create from.</param>
	public void LoadXml(XmlNode xn)
	{
		_lineGraph.LoadXml(xn);
	}

	/// <summary>
	/// Update the unit base of the reference waveforms to ensure they match the y unit base of the loaded data.
	/// </summary>
	/// <param name="yUnitBase">New y unit base to update to.</param>
	/// <param name="xUnitBase">New x unit base to update to.</param>
	public void UpdateReferenceWaveformsUnits(SIUnitBase yUnitBase, SIUnitBase xUnitBase)
	{
		_lineGraph.UpdateReferenceWaveformsUnitBase(yUnitBase, xUnitBase);
	}

	/// <summary>
	/// Updates the graph with  new data
	/// </summary>
	protected override void ShowResults(VibrationAnalyserAllChannelResults results)
	{
		// Null results clear every channel's trace and markers are left untouched.
		if (results == null)
		{
			// turn off signal on data display
			for (int j = 0; j < _lineGraph.ChannelCount; j++)
			{
				_lineGraph.SetData(null, j, null);
			}
			return;
		}

		// Materialised once because the sequence is walked twice below.
		var allResults = results.FftResultsForCurrentDisplayMode.ToArray();

		foreach (var channelResult in allResults)
		{
			// While updates are not allowed, traces keep their last data but markers are still
			// refreshed.
			if (_lineGraph.UpdateAllowed && channelResult != null)
			{
				SignalF spectrum = channelResult.Spectrum;
				_lineGraph.SetData(spectrum, channelResult.ChannelIndex, channelResult.FrequencyUnit, channelResult.UnitBase);
			}
		}

		// Markers come only from the first non-null channel result; other channels' markers are
		// not drawn.
		var accelResult = allResults.FirstOrDefault(i => i != null);
		if (accelResult != null)
		{
			// Old markers are cleared first so markers missing from this result disappear. They
			// are kept on the graph's first channel (see UpdateFrequencyPoint), whatever the
			// result's channel index.
			_lineGraph.ClearFrequencyMarkers(0);
			foreach (SpectrumMarkerPoints frequencyMarker in accelResult.MarkerPoints)
			{
				 _lineGraph.UpdateFrequencyPoint(frequencyMarker.Key, frequencyMarker.Frequency, frequencyMarker.TagId, Color.Black, accelResult.FrequencyUnit);
			}
		}
	}

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (_components != null)
			{
				_components.Dispose();
			}
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Initializes the component and designs the layout
	/// </summary>
	private void InitializeComponent()
	{
		RangeD range = new RangeD();
		_components = new System.ComponentModel.Container();

		_lineGraph = new FftLineGraph(true);
		AutoScaleMode = AutoScaleMode.Font;
		SuspendLayout();
		// 
		// _lineGraph
		// 
		_lineGraph.ActivateBoundBoxes = false;
		_lineGraph.HarmonicTrailActive = true;
		_lineGraph.AllowVirtualChannels = true;
		_lineGraph.AllowZooming = true;
		_lineGraph.BorderStyle = BorderStyle.FixedSingle;
		range.High = 0.5D;
		range.Length = 0.5D;
		range.Low = 0D;
		_lineGraph.CurrentAccelDisplayRange = range;
		_lineGraph.Dock = DockStyle.Fill;
		_lineGraph.DrawColoredFillRectangle = false;
		_lineGraph.DrawLine = true;
		_lineGraph.Location = new System.Drawing.Point(3, 3);
		_lineGraph.Name = "FftLineGraph";
		range = new RangeD();
		range.High = 400D;
		range.Length = 400D;
		range.Low = 0D;
		_lineGraph.RangeX = range;
		_lineGraph.Size = new System.Drawing.Size(594, 357);
		_lineGraph.TabIndex = 0;
		_lineGraph.Text = "fftBarGraph";
		_lineGraph.Title = null;
		_lineGraph.UpdateAllowed = true;
		_lineGraph.XAxisTitle = null;
		_lineGraph.YAxisTitle = null;
		// 
		// FrequencyTrackerItem
		// 
		Controls.Add(_lineGraph);
		ResumeLayout();
	}
}
