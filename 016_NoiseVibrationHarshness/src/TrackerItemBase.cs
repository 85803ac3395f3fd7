using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NoiseVibrationHarshness.Gui.FrequencyTracker.Controls;
using static NoiseVibrationHarshness.VibrationAnalyser;
using BrivaVik.Ranges;
using Velbebex.UsageStats.Trackable;
using BrivaVik;

/// <summary>
/// A base for the trackable frequency analysis controls.
/// </summary>
internal abstract class TrackerItemBase : UserControl, IAnalyserViewPage, IPrintable, IUsageStatsTrackable
{
	#region Private instance variables

	private FrequencyTrackerPanel _detailsTrackerPage;
	private RangeD _accelRange;
	private RangeD _micRange;
	private RangeD _horizontalRange;
	private RangeD _rangeX;

	private string _statsChartName;

	private int _page;
	private int _printHeight;

	private bool _hasNewData;

	private IContainer _components = null;

	private BusyCalculatingForm _busyPanel;

	#endregion

	/// <summary>
	/// The name of the trackable item.
	/// </summary>
	public abstract string Title { get; }

	/// <summary>
	/// Reset the trackable item.
	/// </summary>
	public abstract void Reset();

	/// <summary>
	/// Update the data displayed in the frequency tracker.
	/// </summary>
	public abstract bool RequestData(RangeD range, float scanTime, bool skipIfNotAvailable, RequestDataDelegate requestVibrationData);

	/// <summary>
	/// Display the data displayed in the frequency tracker.
	/// </summary>
	protected abstract bool IsCalculationComplete();

	/// <summary>
	/// Initialise the controls on this form.
	/// </summary>
	protected TrackerItemBase()
	{
		InitializeComponent();
		// The busy panel timer polls IsCalculationComplete, a virtual call made from the base
		// constructor before the derived constructor body runs, so derived state may not be ready.
		_busyPanel.SetupTimer(IsCalculationComplete);
	}

	/// <summary>
	/// The details tracker parent to control trackable.
	/// </summary>
	public FrequencyTrackerPanel Source
	{
		get { return _detailsTrackerPage; }
		set { _detailsTrackerPage = value; }
	}

	/// <summary>
	/// Allows access to the default acceleration display range.
	/// </summary>
	/// <remarks>This is set to displays default range from default display
	/// mode in chart settings form.</remarks>
	public virtual RangeD ViewRange
	{
		get { return _accelRange; }
		set { _accelRange = value; }
	}

	/// <summary>
	/// Allows access to the default microphone display range.
	/// </summary>
	/// <remarks>This is set to displays default range from default display
	/// mode in chart settings form.</remarks>
	public virtual RangeD ZoomRange
	{
		get { return _micRange; }
		set { _micRange = value; }
	}


	/// <summary>
	/// Allows access to the default horizontal display range.
	/// </summary>
	/// <remarks>This is set to displays default range from default display
	/// mode in chart settings form.</remarks>
	public virtual RangeD SelectionRange
	{
		get { return _horizontalRange; }
		set { _horizontalRange = value; }
	}

	/// <summary>
	/// Frequency range of Frequency display. Setting this also zooms out.
	/// </summary>
	public virtual RangeD FrequencyRange
	{
		get { return _rangeX; }
		set { _rangeX = value; }
	}

	/// <summary>
	/// Usage Tracker Chart Name.
	/// </summary>
	public virtual string UsageStatsTrackableName
	{
		get { return _statsChartName; }
		set { _statsChartName = value; }
	}

	/// <summary>
	/// The Page number to print this graph
	/// </summary>
	public int Page
	{
		get { return _page; }
		set { _page = value; }
	}

	/// <summary>
	/// The Print Height of the graph.
	/// </summary>
	public int PrintHeight
	{
		get { return _printHeight; }
		set { _printHeight = value; }
	}

	/// <summary>
	/// Indicates whether the current data has been updated.
	/// </summary>
	protected bool IsDirty
	{
		get { return _hasNewData; }
		set { _hasNewData = value; }
	}

	/// <summary>
	/// Indicate that we have new data and prepare the display for drawing.
	/// </summary>
	public void Stop()
	{
		// Only marks the data as new; redrawing is left to code that checks IsDirty.
		IsDirty = true;
	}

	/// <summary>
	/// Gets the side on which the given control is placed.
	/// </summary>
	public virtual ControlSide GetControlSide(Control forControl)
	{
		// The base places every control on the right, after the others; derived items override to
		// change this.
		return ControlSide.Right;
	}

	/// <summary>
	/// Gets where the given control is placed relative to the others.
	/// </summary>
	public virtual ControlPlacement GetControlPlacement(Control forControl)
	{
		return ControlPlacement.After;
	}


	/// <summary>
	/// Find all max/min values of data and return them.
	/// </summary>
	/// <param name="accelRange">Returns all max/mins of acceleration values.</param>
	/// <param name="micRange">Returns all max/mins of microphone values.</param>
	/// <returns>True if any acceleration/microphone values found, otherwise false.</returns>
	public virtual bool TryGetRanges(out RangeD accelRange, out RangeD micRange)
	{
		// Default ranges are empty and false is returned, meaning no data is available in the base
		// class.
		accelRange = new RangeD();
		micRange = new RangeD();

		return false;
	}

	/// <summary>
	/// Reset the user zoom.
	/// </summary>
	public virtual void Start()
	{
	}


	/// <summary>
	/// Print Graph to graphic object.
	/// </summary>
	public virtual void Print(Graphics g, Rectangle printArea)
	{
	}

	/// <summary>
	/// Refresh the busy panel.
	/// </summary>
	protected void RefreshBusyPanel()
	{
		_busyPanel.Refresh();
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
		_components = new System.ComponentModel.Container();
		_busyPanel = new BusyCalculatingForm();
		SuspendLayout();
		// 
		// _busyPanel
		// 
		_busyPanel.Anchor = AnchorStyles.None;
		_busyPanel.BackColor = Color.Transparent;
		_busyPanel.BorderStyle = BorderStyle.FixedSingle;
		_busyPanel.Location = new System.Drawing.Point(153, 131);
		_busyPanel.MaximumSize = new System.Drawing.Size(323, 118);
		_busyPanel.MinimumSize = new System.Drawing.Size(323, 118);
		_busyPanel.Name = "_busyPanel";
		_busyPanel.Size = new System.Drawing.Size(323, 118);
		_busyPanel.TabIndex = 0;
		_busyPanel.Visible = false;
		Controls.Add(_busyPanel);
		Name = "FrequencyTrackerItem";
		ResumeLayout(false);
	}
}
