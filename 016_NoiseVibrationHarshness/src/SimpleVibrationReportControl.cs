/*
 * Shows vibration analyser results as two bar graphs with list views under them: one pair for
 * vibrations whose ID is marked known and one for the rest. New results come in through
 * OnResultsChanged and ShowResults. HandleAllChannelResults then takes the non-null channel
 * results and groups their report entries by vibration ID with CreateImpulse. It sizes the list
 * rows, clears the graphs and sets units through SetPrintUnits, and lets PrintStuff add one graph
 * group and one list row per vibration. The flags set by KnownEnabled and UnknownEnabled drive
 * ApplyDisplayMode, which enables the graphs and resizes the layout columns. The two graphs keep
 * their zoom in step, and a bar click selects the list row carrying the same vibration ID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QuavoRix;
using MelnoZa.Common;
using MelnoZa.Common.Controls;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.Gui.SimpleVibrationReport;
using NoiseVibrationHarshness.Help;
using NoiseVibrationHarshness.VibrationSettings;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Automotive.DSP;
using BrivaVik;
using BrivaVik.Ranges;
using BrivaVik.Units;
using Resources = NoiseVibrationHarshness.Properties.Resources;
using ToolTip = MelnoZa.Common.Controls.ToolTip.ToolTip;
using NoiseVibrationHarshness.Gui.FrequencyTracker.Controls;

internal class SimpleVibrationReportControl : SimpleFrequencyTrackerPanel
{
	/// <summary>
	/// Fixed row count for the unknown list in HandleAllChannelResults. Unknown groups past this
	/// count still get bars, but PrintListView skips any row index at or above Items.Count, so they
	/// get no list row.
	/// </summary>
	private const int TextBoxSize = 5;


	/// <summary>
	/// Both equals UnknownOnly | KnownOnly, so each setter can toggle its own bit without touching
	/// the other.
	/// </summary>
	[Flags]
	private enum DisplayMode
	{
		None = 0,
		UnknownOnly = 1,
		KnownOnly = 2,
		Both = 3
	}

	/// <summary>
	/// One channel's result for one vibration, plus the display data copied from that channel so
	/// graph and list code need not look the channel up again.
	/// </summary>
	private struct VibrationRow
	{
		public VibrationResultSet ResultSet;
		public Color Color;
		public string Name;
		public string TooltipHeader;
		public string Notes;
		/// <summary>
		/// True when the channel results object is a math-result type. Math rows get a plain column
		/// header instead of a coloured one.
		/// </summary>
		public bool IsMathResult;
		/// <summary>
		/// True when the channel's unit is not an acceleration unit. It picks the mic or accel unit
		/// and the mic or accel maximum.
		/// </summary>
		public bool IsMic;
	}

	/// <summary>
	/// Starts as None and changes only through the KnownEnabled and UnknownEnabled setters.
	/// </summary>
	private DisplayMode _state;
	/// <summary>
	/// ShowResults checks this flag and ignores incoming results while it is false. The
	/// DragStateChanged handler sets it.
	/// </summary>
	private bool _barGraphEnabled;
	/// <summary>
	/// Backing fields for SelectionRange and FrequencyRange. Those properties only store and return
	/// them here.
	/// </summary>
	private RangeD _barGraphAcceleration;
	private RangeD _barGraphMicrophone;
	private int? _selectedRowIndex;
	private IContainer components;
	private VibrationBarGraphView _barGraphKnownVibration;
	private VibrationBarGraphView _barGraphUnknownVibration;
	private PrintableListView _listViewKnownVibration;
	private PrintableListView _listViewUnknownVibrations;
	private DBTableLayoutPanelControl _dbTableLayoutPanelControl1;
	private TableLayoutPanel _topTableLayout;
	private TableLayoutPanel _bottomTableLayout;
	private readonly ToolTip HelpToolTip;

	public SimpleVibrationReportControl()
	{
		_barGraphEnabled = true;
		HelpToolTip = new ToolTip();
		// Double buffering together with user paint keeps redraws from flickering during frequent
		// result updates.
		SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
		InitializeComponent();
		_barGraphUnknownVibration.Text = Resources.UnknownVibrations;
		_barGraphKnownVibration.Text = Resources.KnownVibrations;
		_barGraphUnknownVibration.MathColor = Color.LightBlue;
		// The layout keeps its designer 50/50 columns until one of the Enabled setters calls
		// ApplyDisplayMode.
		_state = DisplayMode.None;
		// MakeListView ends with Reset, which also clears both graphs' data and units.
		MakeListView(_listViewKnownVibration);
		_barGraphKnownVibration.Title.Text = Resources.RelativeVibrationIndicesText;
		_barGraphKnownVibration.DisplaySimpleTitles = true;
		MakeListView(_listViewUnknownVibrations);
		_barGraphUnknownVibration.Title.Text = Resources.UnknownVibrationIndicesText;
		_barGraphUnknownVibration.DisplaySimpleTitles = true;
		_barGraphKnownVibration.BarClickedEvent += HandleKnownMicGraphBarClicked;
		_barGraphUnknownVibration.BarClickedEvent += HandleUnknownMicGraphBarClicked;
		// Each graph's scale change copies its ranges onto the other, so both stay zoomed alike.
		_barGraphUnknownVibration.ScaleChanged += HandleAccelGraphZoomChanged;
		_barGraphKnownVibration.ScaleChanged += Mic_HandleBarGraphZoomChanged;
		_barGraphUnknownVibration.DragStateChanged += OnChildEnabledChanged;
		_barGraphKnownVibration.DragStateChanged += OnChildEnabledChanged;
	}

	public override string UsageStatsTrackableName
	{
		get { return "Bar Graph"; }
	}

	public override string Title
	{
		get { return "BarGraph"; }
	}

	/// <summary>
	/// Sets both graphs, but reads only the unknown graph. This relies on the setters and zoom
	/// handlers keeping the two equal.
	/// </summary>
	public override RangeD ViewRange
	{
		get { return _barGraphUnknownVibration.AccelRange; }
		set { _barGraphUnknownVibration.AccelRange = _barGraphKnownVibration.AccelRange = value; }
	}

	public override RangeD ZoomRange
	{
		get { return _barGraphUnknownVibration.MicRange; }
		set { _barGraphUnknownVibration.MicRange = _barGraphKnownVibration.MicRange = value; }
	}

	public override RangeD SelectionRange
	{
		get { return _barGraphAcceleration; }
		set { _barGraphAcceleration = value; }
	}

	public override RangeD FrequencyRange
	{
		get { return _barGraphMicrophone; }
		set { _barGraphMicrophone = value; }
	}

	public int? SelectedRowIndex
	{
		get { return _selectedRowIndex; }
		set { _selectedRowIndex = value; }
	}

	/// <summary>
	/// Clears the KnownOnly bit and sets it again only when value is true. For example, from
	/// UnknownOnly, setting true gives Both and setting false leaves UnknownOnly.
	/// </summary>
	public bool KnownEnabled
	{
		set
		{
			_state &= ~DisplayMode.KnownOnly;
			_state |= value ? DisplayMode.KnownOnly : DisplayMode.None;
			ApplyDisplayMode();
		}
	}

	public bool UnknownEnabled
	{
		get { return _barGraphUnknownVibration.Enabled; }
		set
		{
			_state &= ~DisplayMode.UnknownOnly;
			_state |= value ? DisplayMode.UnknownOnly : DisplayMode.None;
			ApplyDisplayMode();
		}
	}

	public static void ApplySettings(IVibrationSettings settings)
	{
	}

	/// <summary>
	/// Enables each graph whose bit is set and hides both layout rows when no bit is set. It then
	/// rewrites the column styles of both inner tables so that the enabled side fills the width.
	/// </summary>
	public void ApplyDisplayMode()
	{
		_barGraphKnownVibration.Enabled = _state == DisplayMode.Both || _state == DisplayMode.KnownOnly;
		_barGraphUnknownVibration.Enabled = _state == DisplayMode.Both || _state == DisplayMode.UnknownOnly;
		_topTableLayout.Visible = _bottomTableLayout.Visible = _state != DisplayMode.None;

		switch (_state)
		{
			default:
				return;
			case DisplayMode.None:

				// Collapse both columns
				_topTableLayout.ColumnStyles[0] = new ColumnStyle(SizeType.Absolute, 000F);
				_topTableLayout.ColumnStyles[1] = new ColumnStyle(SizeType.Absolute, 000F);

				_bottomTableLayout.ColumnStyles[0] = new ColumnStyle(SizeType.Absolute, 000F);
				_bottomTableLayout.ColumnStyles[1] = new ColumnStyle(SizeType.Absolute, 000F);
				break;
			case DisplayMode.KnownOnly:

				// Give the whole width to the left column
				_topTableLayout.ColumnStyles[0] = new ColumnStyle(SizeType.Percent, 100F);
				_topTableLayout.ColumnStyles[1] = new ColumnStyle(SizeType.Absolute, 000F);

				_bottomTableLayout.ColumnStyles[0] = new ColumnStyle(SizeType.Percent, 100F);
				_bottomTableLayout.ColumnStyles[1] = new ColumnStyle(SizeType.Absolute, 000F);
				break;
			case DisplayMode.UnknownOnly:

				// Give the whole width to the right column
				_topTableLayout.ColumnStyles[0] = new ColumnStyle(SizeType.Absolute, 000F);
				_topTableLayout.ColumnStyles[1] = new ColumnStyle(SizeType.Percent, 100F);

				_bottomTableLayout.ColumnStyles[0] = new ColumnStyle(SizeType.Absolute, 000F);
				_bottomTableLayout.ColumnStyles[1] = new ColumnStyle(SizeType.Percent, 100F);
				break;
			case DisplayMode.Both:

				// Split the width 50% each between both columns
				_topTableLayout.ColumnStyles[0] = new ColumnStyle(SizeType.Percent, 50F);
				_topTableLayout.ColumnStyles[1] = new ColumnStyle(SizeType.Percent, 50F);

				_bottomTableLayout.ColumnStyles[0] = new ColumnStyle(SizeType.Percent, 50F);
				_bottomTableLayout.ColumnStyles[1] = new ColumnStyle(SizeType.Percent, 50F);
				break;
		}
	}

	public void OnResultsChanged(VibrationAnalyserAllChannelResults results)
	{
		ShowResults(results);
	}

	/// <summary>
	/// Stacks graph and list vertically. Each section gets the full height, or half when the
	/// unknown graph is enabled, and the graph takes 57% of it. For example, height 1000 with
	/// unknown enabled gives 500 per section: a 285 graph and a 215 list, with the unknown pair
	/// starting 500 lower.
	/// </summary>
	public override void Print(Graphics graphics, Rectangle bounds)
	{
		int width = bounds.Width;
		int x = bounds.X;
		int y = bounds.Y;
		int height = bounds.Height;
		int sectionHeight = _barGraphUnknownVibration.Enabled ? height / 2 : height;
		int graphHeight = sectionHeight * 57 / 100;
		int listHeight = sectionHeight - graphHeight;

		Rectangle knownGraphBounds = new Rectangle(x, y, width, graphHeight);
		_barGraphKnownVibration.Print(graphics, knownGraphBounds);
		y += knownGraphBounds.Height;
		Rectangle knownListBounds = new Rectangle(x, y, width, listHeight);
		_listViewKnownVibration.Print(graphics, knownListBounds);
		y += knownListBounds.Height;

		if (_barGraphUnknownVibration.Enabled)
		{
			Rectangle unknownGraphBounds = new Rectangle(x, y, width, graphHeight);
			_barGraphUnknownVibration.Print(graphics, unknownGraphBounds);
			y += unknownGraphBounds.Height;
			Rectangle unknownListBounds = new Rectangle(x, y, width, listHeight);
			_listViewUnknownVibrations.Print(graphics, unknownListBounds);
		}
	}

	/// <summary>
	/// Passing null units also empties both graphs' bar data. List rows are removed but their
	/// columns stay.
	/// </summary>
	public override void Reset()
	{
		SetPrintUnits(null, null);
		_listViewKnownVibration.Items.Clear();
		_listViewUnknownVibrations.Items.Clear();
		base.Reset();
	}

	/// <summary>
	/// Takes the largest finite accel and mic values across the enabled graphs and adds 10%
	/// headroom while keeping the current lows. For example, an accel max of 2.0 gives a high of
	/// 2.2. Returns false when neither maximum rose above zero.
	/// </summary>
	public override bool TryGetRanges(out RangeD accelRange, out RangeD micRange)
	{
		double accelMax = 0;
		double micMax = 0;
		if (_barGraphKnownVibration.Enabled)
		{
			CalculateMaxValues(_barGraphKnownVibration.Data, ref accelMax, ref micMax);
		}

		if (_barGraphUnknownVibration.Enabled)
		{
			CalculateMaxValues(_barGraphUnknownVibration.Data, ref accelMax, ref micMax);
		}

		micRange = new RangeD(ZoomRange.Low, micMax * 1.1);
		accelRange = new RangeD(ViewRange.Low, accelMax * 1.1);
		return accelMax > 0 || micMax > 0;
	}

	protected override void ShowResults(VibrationAnalyserAllChannelResults results)
	{
		// Results are dropped while the graphs report false through DragStateChanged, or when no
		// results are given.
		if (!_barGraphEnabled || results == null)
		{
			return;
		}

		HandleAllChannelResults(results);
	}

	/// <summary>
	/// Flattens report results across non-null channels and keeps those whose ID matches the known
	/// flag. It groups them by vibration ID, so each group holds one row per channel reporting that
	/// vibration. GroupBy keeps first-seen order, and that order becomes the list row order.
	/// Colours come from the channel index.
	/// </summary>
	private static IEnumerable<IGrouping<Vibration, VibrationRow>> CreateImpulse(IEnumerable<IVibrationAnalyserAllChannelResults> set, bool known)
	{
		return set.NotNull()
			.SelectMany(results => results.ReportResults.Where(result => result.ID.Known == known).Select(result => new VibrationRow
			{
				ResultSet = result,
				Color = RandomColors.GetColor(results.ChannelIndex),
				Name = results.ListViewTitle,
				TooltipHeader = results.TooltipHeader,
				Notes = results.Notes,
				IsMathResult = results is VibrationAnalyserAllChannelMathResultBase,
				IsMic = AccelerationUnitConverter.IsAcceleration(results.UnitBase) == false
			}))
			.GroupBy(results => results.ResultSet.ID);
	}

	/// <summary>
	/// Rebuilds the rows only when the count changes, so existing rows and their selection survive
	/// updates of the same size. New rows show their index as placeholder text.
	/// </summary>
	private static void MakeOrRedoHeaders(ListView listView, int rows)
	{
		if (listView.Items.Count == rows)
		{
			return;
		}

		listView.Items.Clear();
		for (int currentRow = 0; currentRow < rows; currentRow++)
		{
			listView.Items.Add(new ListViewItem(currentRow.ToString(), currentRow));
		}
	}

	/// <summary>
	/// Columns 0 and 1 are the fixed Vibration and Frequency columns, and every later column is one
	/// channel. The channel columns are rebuilt only when the sequence of channel names in this
	/// group differs from the current headers.
	/// </summary>
	private static void PrintListView(IGrouping<Vibration, VibrationRow> vibrations, PrintableListView listView, BarGraphView<Vibration> barGraph,
		IVibrationAnalyserAllChannelResults fftResult, int row)
	{
		IEnumerable<ColumnHeader> currentHeaders = listView.Columns.Cast<ColumnHeader>();
		string[] oldHeaders = currentHeaders.Where(header => header.Index > 1).Select(header => header.Text).ToArray();
		string[] newHeaders = vibrations.Select(result => result.Name).ToArray();

		if (!oldHeaders.SequenceEqual(newHeaders))
		{
			// Remove old channels
			foreach (ColumnHeader header in currentHeaders.Where(header => header.Index > 1))
			{
				listView.Columns.Remove(header);
			}
			
			// Add new channels
			foreach (VibrationRow data in vibrations)
			{
				// The header query is read live from Columns, so a name already added is skipped.
				// A repeated channel name therefore yields one column.
				if (currentHeaders.Select(header => header.Text).Contains(data.Name) == false)
				{
					// Text width plus 10 px padding, but never below 100 px.
					int width = listView.MeasureTextWidth(data.Name) + 10;
					if (data.IsMathResult == false)
					{
						// Colours only the first word of the name in the channel colour, and the
						// remaining words use the default fore colour.
						var colorText = data.Name.Split(' ')
							.Select(text => new TextColorPair()
							{
								Text = text,
								Color = Control.DefaultForeColor
							}).ToList();

						colorText[0].Color = data.Color;

						listView.Columns.Add(new TextPairColumnHeader
						{
							Text = data.Name,
							Width = width > 100 ? width : 100,
							TextColorPairs = colorText
						});
					}
					else
					{
						listView.Columns.Add(new ColumnHeader
						{
							Text = data.Name,
							Width = width > 100 ? width : 100
						});
					}
				}
			}
		}

		// A group is never empty, so its first row supplies the name, the frequency and the ID for
		// the whole list row.
		VibrationRow vibrationI = vibrations.First();

		if (row < listView.Items.Count)
		{
			listView.Items[row].SubItems.Clear();
			listView.Items[row].Text = vibrationI.ResultSet.Name;
			// Frequency is converted from Hz into the first channel's frequency unit and shown
			// with one decimal and the unit symbol.
			listView.Items[row].SubItems.Add(string.Format("{0:n1} {1}",
				FrequencyUnitConverter.HzToRpm(vibrationI.ResultSet.Freq, fftResult.FrequencyUnit),
				fftResult.FrequencyUnit.Symbol));

			foreach (VibrationRow result in vibrations)
			{
				VibrationRow data = result;
				UnitBase unit = data.IsMic ? barGraph.MicUnit : barGraph.AccelUnit;
				// Values below the nano threshold are filtered only when the row's unit is the
				// g-force unit instance.
				bool shouldFilter = ReferenceEquals(unit, GForceBase.Instance);
				double value;
				if (data.ResultSet.Freq > 0)
				{
					value = shouldFilter ? ProcessingFunctions.FilterLessThanNanoValue(data.ResultSet.ScaledAmplitude) : data.ResultSet.ScaledAmplitude;
				}
				else
				{
					// A zero or negative frequency gives NaN, shown as an empty cell, when the
					// graph's accel unit is the g dB unit. Otherwise it gives 0.
					value = ReferenceEquals(barGraph.AccelUnit, GForceDecibelBase.Instance) ? double.NaN : 0;

				}

				string txt;
				if (double.IsNaN(value))
				{
					txt = string.Empty;
				}
				else
				{
					// Without a unit on the first channel the value is shown with two decimals.
					// Otherwise the row's unit formats it.
					if(fftResult.UnitBase == null)
					{
						txt = value.ToString("#0.00");
					}
					else
					{
						txt = NumericFormatter.FormatValue(unit.Create(value));
					}

				}

				listView.Items[row].SubItems.Add(txt);
			}

			// The ID tag links this row to its bars in the click handlers and to the help tooltip
			// on the known list.
			listView.Items[row].Tag = vibrationI.ResultSet.ID;
		}
	}

	/// <summary>
	/// Appends one bar per channel to the graph without clearing it. SetPrintUnits has already
	/// cleared it. Bars of the same vibration share the group index so they are drawn together.
	/// </summary>
	private static void PrintGraph(IEnumerable<VibrationRow> results, BarGraphView<Vibration> graph, int group)
	{
		foreach (VibrationRow result in results)
		{
			VibrationRow data = result;
			bool shouldFilter = data.IsMic == false && ReferenceEquals(graph.AccelUnit, GForceBase.Instance);
			double value;
			if (data.ResultSet.Freq > 0)
			{
				value = shouldFilter ? ProcessingFunctions.FilterLessThanNanoValue(data.ResultSet.ScaledAmplitude) : data.ResultSet.ScaledAmplitude;
			}
			else
			{
				value = ReferenceEquals(graph.AccelUnit, GForceDecibelBase.Instance) ? double.NaN : 0;
			}

			graph.Data.Add(new BarGraphData<Vibration>(value, data.ResultSet.Name, data.Color)
			{
				SmallCaption = data.ResultSet.ID.Tag,
				Tag = data.ResultSet.ID,
				Group = group,
				TooltipHeader = data.TooltipHeader,
				Notes = data.Notes,
				IsMathResult = data.IsMathResult,
				IsMic = data.IsMic
			});
		}
	}

	/// <summary>
	/// Keeps running maxima, starting from the callers' values. Infinite values are skipped, and
	/// NaN fails every comparison, so it never changes a maximum. Non-mic items feed accelMax and
	/// mic items feed micMax.
	/// </summary>
	private static void CalculateMaxValues(ListOfChangeables<BarGraphData<Vibration>> results, ref double accelMax, ref double micMax)
	{
		foreach (BarGraphData<Vibration> item in results)
		{
			if (item.Value > accelMax && double.IsInfinity(item.Value) == false)
			{
				if (item.IsMic == false)
				{
					accelMax = item.Value;
				}
			}

			if (item.Value > micMax && double.IsInfinity(item.Value) == false && item.IsMic == true)
			{
				micMax = item.Value;
			}
		}
	} // CalculateMaxValues

	/// <summary>
	/// The group counter doubles as the list row index, so the first vibration fills row 0 and so
	/// on.
	/// </summary>
	private static void PrintStuff(IEnumerable<IGrouping<Vibration, VibrationRow>> data, BarGraphView<Vibration> graph, PrintableListView listView, IVibrationAnalyserAllChannelResults fftResults)
	{
		int group = 0;
		foreach (IGrouping<Vibration, VibrationRow> grouping in data)
		{
			PrintGraph(grouping, graph, group);
			PrintListView(grouping, listView, graph, fftResults, group);
			group++;
		}

		// Rows past the last group are reset to placeholders. For example, 3 groups in a 5-row
		// list clear rows 3 and 4 and drop their tags.
		for (int row = group; row < listView.Items.Count; row++)
		{
			listView.Items[row].SubItems.Clear();
			listView.Items[row].Text = row.ToString();
			listView.Items[row].Tag = null;
		}
	}

	private void OnChildEnabledChanged(bool enabled)
	{
		_barGraphEnabled = enabled;
	}


	/// <summary>
	/// Copies the unknown graph's ranges onto the known graph. The sibling handler copies the other
	/// way.
	/// </summary>
	private void HandleAccelGraphZoomChanged()
	{
		_barGraphKnownVibration.AccelRange = _barGraphUnknownVibration.AccelRange;
		_barGraphKnownVibration.MicRange = _barGraphUnknownVibration.MicRange;
	}

	private void Mic_HandleBarGraphZoomChanged()
	{
		_barGraphUnknownVibration.AccelRange = _barGraphKnownVibration.AccelRange;
		_barGraphUnknownVibration.MicRange = _barGraphKnownVibration.MicRange;
	}

	/// <summary>
	/// Clear removes both items and columns, so the two fixed columns are added back before Reset.
	/// </summary>
	private void MakeListView(ListView listView)
	{
		listView.Clear();
		listView.MultiSelect = false;
		listView.View = View.Details;
		listView.LabelEdit = true;
		listView.AllowColumnReorder = true;
		listView.FullRowSelect = true;
		listView.GridLines = true;
		listView.Sorting = SortOrder.Ascending;
		listView.Columns.Add(MelnoZa.Common.Properties.Resources.Vibration, MelnoZa.Common.Properties.Resources.Vibration, 200, HorizontalAlignment.Left, 0);
		listView.Columns.Add(MelnoZa.Common.Properties.Resources.Frequency, MelnoZa.Common.Properties.Resources.Frequency, 110, HorizontalAlignment.Left, 0);
		Reset();
	}

	/// <summary>
	/// Every call empties both graphs, so the PrintGraph calls that follow rebuild all bars under
	/// the new units.
	/// </summary>
	private void SetPrintUnits(SIUnitBase accelUnit, SIUnitBase micUnit)
	{
		_barGraphKnownVibration.Data.Clear();
		_barGraphUnknownVibration.Data.Clear();
		_barGraphUnknownVibration.AccelUnit = _barGraphKnownVibration.AccelUnit = accelUnit;
		_barGraphUnknownVibration.MicUnit = _barGraphKnownVibration.MicUnit = micUnit;
	}

	/// <summary>
	/// The first non-null channel supplies the frequency unit and unit check for both lists. The
	/// graph units are the first acceleration unit and the first non-acceleration unit found among
	/// the channels. With no non-null channel the method returns before anything is cleared, so the
	/// previous display stays.
	/// </summary>
	private void HandleAllChannelResults(VibrationAnalyserAllChannelResults channelResults)
	{
		IVibrationAnalyserAllChannelResults[] array = channelResults.FftResultsForCurrentDisplayMode.ToArray();
		IVibrationAnalyserAllChannelResults fftResult = array.FirstOrDefault(results => results != null);
		SIUnitBase[] units = channelResults.FftResultsForCurrentDisplayMode.ToArray().NotNull()
			.Select(results => results.UnitBase).ToArray();

		if (fftResult == null)
		{
			return;
		}

		IGrouping<Vibration, VibrationRow>[] known = CreateImpulse(array, true).ToArray();
		int newRows = known.Length;
		MakeOrRedoHeaders(_listViewKnownVibration, newRows);
		MakeOrRedoHeaders(_listViewUnknownVibrations, TextBoxSize);

		SetPrintUnits(units.FirstOrDefault(unit => AccelerationUnitConverter.IsAcceleration(unit)),
					 units.FirstOrDefault(unit => AccelerationUnitConverter.IsAcceleration(unit) == false));
		PrintStuff(known, _barGraphKnownVibration, _listViewKnownVibration, fftResult);
		PrintStuff(CreateImpulse(array, false), _barGraphUnknownVibration, _listViewUnknownVibrations, fftResult);
	}

	/// <summary>
	/// Selects the first known-list row whose tag equals the clicked bar's vibration ID and focuses
	/// that list.
	/// </summary>
	private void HandleKnownMicGraphBarClicked(Control sender, BarGraphData<Vibration> data)
	{
		foreach (ListViewItem item in _listViewKnownVibration.Items)
		{
			if (item.Tag.Equals(data.Tag))
			{
				item.Selected = true;
				_listViewKnownVibration.Focus();
				break;
			}
		}
	}

	private void HandleUnknownMicGraphBarClicked(Control sender, BarGraphData<Vibration> data)
	{
		foreach (ListViewItem item in _listViewUnknownVibrations.Items)
		{
			if (item.Tag.Equals(data.Tag))
			{
				item.Selected = true;
				_listViewUnknownVibrations.Focus();
				break;
			}
		}
	}

	private void _listView_MouseLeave(object sender, EventArgs e)
	{
		Cursor = Cursors.Default;
	}

	/// <summary>
	/// A click on a known-list row tagged with a Vibration opens that vibration's help.
	/// </summary>
	private void _listView_MouseClick(object sender, MouseEventArgs e)
	{
		ListViewItem listViewItem = _listViewKnownVibration.GetItemAt(e.X, e.Y);
		if (listViewItem != null)
		{
			if (listViewItem.Tag != null)
			{
				Vibration vibration = listViewItem.Tag as Vibration;
				if (vibration != null)
				{
					InformationDisplayController.LoadHelpFileForGivenVibration(this, vibration);
				}
			}
		}
	}

	/// <summary>
	/// While over a row tagged with a Vibration, shows the help cursor and a tooltip one cursor
	/// height below the pointer. Otherwise it restores the default cursor and hides the tooltip.
	/// </summary>
	private void _listView_MouseMove(object sender, MouseEventArgs e)
	{
		ListViewItem listViewItem = _listViewKnownVibration.GetItemAt(e.X, e.Y);
		if (listViewItem != null && listViewItem.Tag != null)
		{
			if (listViewItem.Tag is Vibration)
			{
				Cursor = Cursors.Help;
				Vibration t = listViewItem.Tag as Vibration;
				HelpToolTip.Show(t.ToolTipHeader, t.ToolTipText, _listViewKnownVibration, new Point(e.Location.X, e.Location.Y + Cursor.Size.Height));
				return;
			}
		}

		Cursor = Cursors.Default;
		HelpToolTip.Hide();
	}

	/// <summary>
	/// Releases designer components before the base class disposes the control.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}

		base.Dispose(disposing);
	}

	/// <summary>
	/// Builds an outer 2×2 table whose top row holds the two graphs and whose bottom row holds the
	/// two lists, each in an inner table spanning both columns. ApplyDisplayMode later rewrites the
	/// inner tables' column styles. MathColor is set here, and the constructor overrides it for the
	/// unknown graph.
	/// </summary>
	private void InitializeComponent()
	{
		RangeD rangeD1 = new RangeD();
		RangeD rangeD2 = new RangeD();
		RangeD rangeD3 = new RangeD();
		RangeD rangeD4 = new RangeD();
		RangeD rangeD5 = new RangeD();
		RangeD rangeD6 = new RangeD();
		RangeD rangeD7 = new RangeD();
		RangeD rangeD8 = new RangeD();
		this._barGraphKnownVibration = new VibrationBarGraphView();
		this._listViewKnownVibration = new PrintableListView();
		this._listViewUnknownVibrations = new PrintableListView();
		this._dbTableLayoutPanelControl1 = new DBTableLayoutPanelControl();
		this._bottomTableLayout = new TableLayoutPanel();
		this._topTableLayout = new TableLayoutPanel();
		this._barGraphUnknownVibration = new VibrationBarGraphView();
		this._dbTableLayoutPanelControl1.SuspendLayout();
		this._bottomTableLayout.SuspendLayout();
		this._topTableLayout.SuspendLayout();
		this.SuspendLayout();
		// 
		// _barGraphKnownVibration
		// 
		rangeD1.High = 1D;
		rangeD1.Length = 1D;
		rangeD1.Low = 0D;
		this._barGraphKnownVibration.AccelRangeY = rangeD1;
		this._barGraphKnownVibration.AccelUnit = null;
		rangeD2.High = 0.5D;
		rangeD2.Length = 0.5D;
		rangeD2.Low = 0D;
		this._barGraphKnownVibration.AccelRange = rangeD2;
		rangeD3.High = 0.5D;
		rangeD3.Length = 0.5D;
		rangeD3.Low = 0D;
		this._barGraphKnownVibration.MicRange = rangeD3;
		this._barGraphKnownVibration.Dock = DockStyle.Fill;
		this._barGraphKnownVibration.ErrorMessage = "Error Cannot Process Data";
		this._barGraphKnownVibration.ErrorOccurred = false;
		this._barGraphKnownVibration.HighContrastTextColor = Color.White;
		this._barGraphKnownVibration.Location = new Point(3, 3);
		this._barGraphKnownVibration.LowContrastTextColor = Color.Black;
		rangeD4.High = 1D;
		rangeD4.Length = 1D;
		rangeD4.Low = 0D;
		this._barGraphKnownVibration.MicRangeY = rangeD4;
		this._barGraphKnownVibration.MicUnit = null;
		this._barGraphKnownVibration.MinimumAxisWidth = 30;
		this._barGraphKnownVibration.Name = "_barGraphKnownVibration";
		this._barGraphKnownVibration.Padding = new Padding(5);
		this._barGraphKnownVibration.Page = 0;
		this._barGraphKnownVibration.PrintHeight = 0;
		this._barGraphKnownVibration.ShowStats = false;
		this._barGraphKnownVibration.ShrinkTextToFit = false;
		this._barGraphKnownVibration.MathColor = Color.LightGreen;
		this._barGraphKnownVibration.Size = new Size(388, 185);
		this._barGraphKnownVibration.TabIndex = 1;
		this._barGraphKnownVibration.Text = "Known Vibrations";
		this._barGraphKnownVibration.TextColorContrastThreshold = 130;
		// 
		// _listViewKnownVibration
		// 
		this._listViewKnownVibration.Dock = DockStyle.Fill;
		this._listViewKnownVibration.Font = new Font("Microsoft Sans Serif", 10F);
		this._listViewKnownVibration.HeaderStyle = ColumnHeaderStyle.Nonclickable;
		this._listViewKnownVibration.HideSelection = false;
		this._listViewKnownVibration.Location = new Point(3, 3);
		this._listViewKnownVibration.Name = "_listViewKnownVibration";
		this._listViewKnownVibration.OwnerDraw = true;
		this._listViewKnownVibration.Page = 0;
		this._listViewKnownVibration.PrintHeight = 0;
		this._listViewKnownVibration.Size = new Size(388, 185);
		this._listViewKnownVibration.TabIndex = 25;
		this._listViewKnownVibration.UseCompatibleStateImageBehavior = false;
		this._listViewKnownVibration.View = View.Details;
		this._listViewKnownVibration.MouseClick += new MouseEventHandler(this._listView_MouseClick);
		this._listViewKnownVibration.MouseLeave += new EventHandler(this._listView_MouseLeave);
		this._listViewKnownVibration.MouseMove += new MouseEventHandler(this._listView_MouseMove);
		// 
		// _listViewUnknownVibrations
		// 
		this._listViewUnknownVibrations.Dock = DockStyle.Fill;
		this._listViewUnknownVibrations.Font = new Font("Microsoft Sans Serif", 10F);
		this._listViewUnknownVibrations.HeaderStyle = ColumnHeaderStyle.Nonclickable;
		this._listViewUnknownVibrations.HideSelection = false;
		this._listViewUnknownVibrations.Location = new Point(397, 3);
		this._listViewUnknownVibrations.Name = "_listViewUnknownVibrations";
		this._listViewUnknownVibrations.OwnerDraw = true;
		this._listViewUnknownVibrations.Page = 0;
		this._listViewUnknownVibrations.PrintHeight = 0;
		this._listViewUnknownVibrations.Size = new Size(389, 185);
		this._listViewUnknownVibrations.TabIndex = 25;
		this._listViewUnknownVibrations.UseCompatibleStateImageBehavior = false;
		this._listViewUnknownVibrations.View = View.Details;
		// 
		// _dbTableLayoutPanelControl1
		// 
		this._dbTableLayoutPanelControl1.ColumnCount = 2;
		this._dbTableLayoutPanelControl1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
		this._dbTableLayoutPanelControl1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
		this._dbTableLayoutPanelControl1.Controls.Add(this._bottomTableLayout, 0, 1);
		this._dbTableLayoutPanelControl1.Controls.Add(this._topTableLayout, 0, 0);
		this._dbTableLayoutPanelControl1.Dock = DockStyle.Fill;
		this._dbTableLayoutPanelControl1.Location = new Point(0, 0);
		this._dbTableLayoutPanelControl1.Name = "_dbTableLayoutPanelControl1";
		this._dbTableLayoutPanelControl1.RowCount = 2;
		this._dbTableLayoutPanelControl1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
		this._dbTableLayoutPanelControl1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
		this._dbTableLayoutPanelControl1.Size = new Size(789, 382);
		this._dbTableLayoutPanelControl1.TabIndex = 2;
		// 
		// _bottomTableLayout
		// 
		this._bottomTableLayout.ColumnCount = 2;
		this._dbTableLayoutPanelControl1.SetColumnSpan(this._bottomTableLayout, 2);
		this._bottomTableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
		this._bottomTableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
		this._bottomTableLayout.Controls.Add(this._listViewUnknownVibrations, 1, 0);
		this._bottomTableLayout.Controls.Add(this._listViewKnownVibration, 0, 0);
		this._bottomTableLayout.Dock = DockStyle.Fill;
		this._bottomTableLayout.Location = new Point(0, 191);
		this._bottomTableLayout.Margin = new Padding(0);
		this._bottomTableLayout.Name = "_bottomTableLayout";
		this._bottomTableLayout.RowCount = 1;
		this._bottomTableLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
		this._bottomTableLayout.Size = new Size(789, 191);
		this._bottomTableLayout.TabIndex = 27;
		// 
		// _topTableLayout
		// 
		this._topTableLayout.ColumnCount = 2;
		this._dbTableLayoutPanelControl1.SetColumnSpan(this._topTableLayout, 2);
		this._topTableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
		this._topTableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
		this._topTableLayout.Controls.Add(this._barGraphKnownVibration, 0, 0);
		this._topTableLayout.Controls.Add(this._barGraphUnknownVibration, 1, 0);
		this._topTableLayout.Dock = DockStyle.Fill;
		this._topTableLayout.Location = new Point(0, 0);
		this._topTableLayout.Margin = new Padding(0);
		this._topTableLayout.Name = "_topTableLayout";
		this._topTableLayout.RowCount = 1;
		this._topTableLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
		this._topTableLayout.Size = new Size(789, 191);
		this._topTableLayout.TabIndex = 26;
		// 
		// _barGraphUnknownVibration
		// 
		rangeD5.High = 1D;
		rangeD5.Length = 1D;
		rangeD5.Low = 0D;
		this._barGraphUnknownVibration.AccelRangeY = rangeD5;
		this._barGraphUnknownVibration.AccelUnit = null;
		rangeD6.High = 0.5D;
		rangeD6.Length = 0.5D;
		rangeD6.Low = 0D;
		this._barGraphUnknownVibration.AccelRange = rangeD6;
		rangeD7.High = 0.5D;
		rangeD7.Length = 0.5D;
		rangeD7.Low = 0D;
		this._barGraphUnknownVibration.MicRange = rangeD7;
		this._barGraphUnknownVibration.Dock = DockStyle.Fill;
		this._barGraphUnknownVibration.ErrorMessage = "Error Cannot Process Data";
		this._barGraphUnknownVibration.ErrorOccurred = false;
		this._barGraphUnknownVibration.HighContrastTextColor = Color.White;
		this._barGraphUnknownVibration.Location = new Point(397, 3);
		this._barGraphUnknownVibration.LowContrastTextColor = Color.Black;
		rangeD8.High = 1D;
		rangeD8.Length = 1D;
		rangeD8.Low = 0D;
		this._barGraphUnknownVibration.MicRangeY = rangeD8;
		this._barGraphUnknownVibration.MicUnit = null;
		this._barGraphUnknownVibration.MinimumAxisWidth = 30;
		this._barGraphUnknownVibration.Name = "_barGraphUnknownVibration";
		this._barGraphUnknownVibration.Padding = new Padding(5);
		this._barGraphUnknownVibration.Page = 0;
		this._barGraphUnknownVibration.PrintHeight = 0;
		this._barGraphUnknownVibration.ShowStats = false;
		this._barGraphUnknownVibration.ShrinkTextToFit = false;
		this._barGraphUnknownVibration.MathColor = Color.LightGreen;
		this._barGraphUnknownVibration.Size = new Size(389, 185);
		this._barGraphUnknownVibration.TabIndex = 30;
		this._barGraphUnknownVibration.Text = "Unknown Vibrations";
		this._barGraphUnknownVibration.TextColorContrastThreshold = 130;
		// 
		// SimpleVibrationReportControl
		// 
		this.Controls.Add(this._dbTableLayoutPanelControl1);
		this.Name = "SimpleVibrationReportGui";
		this.Size = new Size(789, 382);
		this._dbTableLayoutPanelControl1.ResumeLayout(false);
		this._bottomTableLayout.ResumeLayout(false);
		this._topTableLayout.ResumeLayout(false);
		this.ResumeLayout(false);
	}
}
