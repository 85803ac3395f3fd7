/*
 * Displays a vertical stack of strip charts: one for each time-domain signal that has data, and
 * one for each capturing PID flagged visible in the time-domain graph. ShowResults is the entry
 * point. It compares the incoming labels and PIDs with those already shown, drops graphs that went
 * away and creates graphs for new ones. It then rebuilds the table rows, loads signals from the
 * signal history and rescales the Y axes according to LinkScales and ScaleToFit. Settings
 * round-trip through XML, and ReadXml can defer them until the next ShowResults, once graphs
 * exist. SetInterfaceManager and SetVibrationSettings must be called before non-null results
 * arrive, because the loading code dereferences both.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using QuavoRix;
using MelnoZa.Common;
using MelnoZa.Common.Controls;
using NoiseVibrationHarshness;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Gui.TimeDomainGraph;
using NoiseVibrationHarshness.SignalHistory;
using NoiseVibrationHarshness.VibrationSettings;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration;
using Velbebex.Automotive.DSP;
using Velbebex.Automotive.OBD.Commands;
using BrivaVik;
using BrivaVik.Controls;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using NoiseVibrationHarshness.Gui.FrequencyTracker.Controls;

/// <summary>
/// Hosts the graphs in a one-column TableLayoutPanel, with one row per graph, inside an
/// auto-scrolling panel. Acceleration graphs (AccelerationViewGraph) and PID graphs
/// (ObdiiTimeDomainSubGraph) share the single graphs list.
/// </summary>
internal class TimeDomainGraph : SimpleFrequencyTrackerPanel, ITimeDomainGraph
{
    /// <summary>
    /// Default Y ranges restored by ResetToDefaultRange. The Full variant is used when a graph
    /// spans negative values and the Positive variant when StartsAtZero is set: g-force ±0.5, m/s²
    /// ±5 and pressure ±1.
    /// </summary>
    private static readonly RangeD gForceFullRange = new RangeD(-0.5, 0.5);

    private static readonly RangeD gForcePositiveRange = new RangeD(0d, 0.5);

    private static readonly RangeD siAccelerationFullRange = new RangeD(-5d, 5d);

    private static readonly RangeD siAccelerationPositiveRange = new RangeD(0d, 5d);

    private static readonly RangeD pressureFullRange = new RangeD(-1d, 1d);

    private static readonly RangeD pressurePositiveRange = new RangeD(0d, 1d);

    private InterfaceManager interfaceManager;

    private IVibrationSettings vibrationSettings;

    /// <summary>
    /// Holds both kinds of graph. After LayoutGraphs it is sorted by each graph's Index, and that
    /// position is the index written to and read from saved graph scales.
    /// </summary>
    private List<IChannelAxisView> graphs;

    /// <summary>
    /// Labels of the time-domain signals currently shown, in result order. It is compared element
    /// by element with each new result set to detect changes.
    /// </summary>
    private List<string> labelsShown;

    /// <summary>
    /// Minimum size of every graph. Its height times the row count gives the container's minimum
    /// height.
    /// </summary>
    private Size graphSize;

    /// <summary>
    /// Fixed width of every Y axis, so the plot areas line up. It only grows as PIDs with wider
    /// maximum-value text are added, and ClearGraphs restores the floor of 75.
    /// </summary>
    private int minimumYAxisWidth;

    /// <summary>
    /// PIDs currently graphed, in the capture list's order, compared the same way as labelsShown.
    /// </summary>
    private List<ObdiiCustom> pidsShown;

    private bool showPidConfig;

    /// <summary>
    /// Outer XML saved by a deferred ReadXml. It is applied and cleared at the end of the next
    /// ShowResults.
    /// </summary>
    private string pendingSettingsXml;

    /// <summary>
    /// The readScales flag passed to the deferred ReadXml, replayed when the pending XML is
    /// applied.
    /// </summary>
    private bool scaleToFitPending;

    private RangeD xRange;

    private IContainer disposableResource;

    private TableLayoutPanel signalViewContainer;

    private Panel scrollPanel;

    public TimeDomainGraph()
    {
        // A 668 by 100 minimum graph size and a 75-pixel axis width are set before
        // InitializeComponent builds the container and scroll panel.
        graphSize = new Size(668, 100);
        minimumYAxisWidth = 75;
        pidsShown = new List<ObdiiCustom>();
        InitializeComponent();
        labelsShown = new List<string>();
        graphs = new List<IChannelAxisView>();
    }

    public int GraphCount
    {
        get
        {
            return graphs.Count;
        }
    }

    public override string UsageStatsTrackableName
    {
        get
        {
            return "Time Domain";
        }
    }

    public override string Title
    {
        get
        {
            return "TimeDomain";
        }
    }

    public bool ShowPidConfig
    {
        get
        {
            return showPidConfig;
        }
        set
        {
            // Titles are rebuilt only on an actual change. They switch between the bare PID name
            // and "name, hex PID, formula".
            if (showPidConfig != value)
            {
                showPidConfig = value;
                UpdatePidTitles();
            }
        }
    }

    public override RangeD SelectionRange
    {
        get
        {
            return xRange;
        }
        set
        {
            xRange = value;
        }
    }

    /// <summary>
    /// 	<para>Represents the setting to link or unlink the scale of all graphs in the
    /// view. True means that they will all have the same scale - False means they will be independent.</para>
    /// </summary>
    public bool LinkScales
    {
        get
        {
            // Without a Source this reads as false, and the setter discards the value.
            return Source != null && Source.LinkScales;
        }
        set
        {
            if (Source != null)
            {
                Source.LinkScales = value;
            }
        }
    }

    /// <summary>
    /// 	<para>Indicates whether the graph displayed within this view will resize each
    ///  time new results are loaded so that all the data is visible.</para>
    /// </summary>
    public bool ScaleToFit
    {
        get
        {
            // Like LinkScales, this reads false and ignores writes until a Source is attached.
            return Source != null && Source.ScaleToFit;
        }
        set
        {
            if (Source != null)
            {
                Source.ScaleToFit = value;
            }
        }
    }

    public IEnumerable<ObdiiCustom> CapturingPids
    {
        get
        {
            lock (interfaceManager.SignalHistory.CapturingPidListLockObject)
            {
                // Includes every capturing PID, not only those visible in this graph.
                return CapturingPidArrays.Select(pidArray => pidArray.ObdiiCustom);
            }
        }
    }

    private IEnumerable<ObdiiCustomPidArray> CapturingPidArrays
    {
        get
        {
            return interfaceManager.SignalHistory.CapturingPidList;
        }
    }

    /// <summary>
    /// Always returns Left. As a side effect, any channel view passed in has its Y scale reset to
    /// its default.
    /// </summary>
    public override ControlSide GetControlSide(Control control)
    {
        IChannelAxisView view = control as IChannelAxisView;
        if (view != null)
        {
            ResetYScale(view);
        }
        return ControlSide.Left;
    }

    /// <summary>
    /// Always returns Before. As a side effect, an acceleration or PID graph passed in has its Y
    /// axis fitted to its data.
    /// </summary>
    public override ControlPlacement GetControlPlacement(Control control)
    {
        AccelerationViewGraph accelerationGraph = control as AccelerationViewGraph;
        if (accelerationGraph != null)
        {
            ScaleYToFitData(accelerationGraph);
        }
        else
        {
            ObdiiTimeDomainSubGraph pidGraph = control as ObdiiTimeDomainSubGraph;
            if (pidGraph != null)
            {
                ScaleYToFitData(pidGraph);
            }
        }
        return ControlPlacement.Before;
    }

    /// <summary>
    /// Splits the print height evenly among as many graphs as fit at 80 pixels each, in list order.
    /// Graphs past that count are not printed.
    /// </summary>
    public override void Print(Graphics graphics, Rectangle bounds)
    {
        if (graphs.Count == 0)
        {
            return;
        }
        List<IPrintable> printables = new List<IPrintable>();
        int top = bounds.Y;
        // Heights below 80 yield zero, so nothing is printed. This check also keeps the division
        // below from dividing by zero.
        int maximumGraphs = MaximumNumberOfGraphs(bounds.Height);
        if (maximumGraphs == 0)
        {
            return;
        }
        if (graphs.Count > maximumGraphs)
        {
            printables.AddRange(graphs.Take(maximumGraphs).Cast<IPrintable>());
        }
        else
        {
            printables.AddRange(graphs.Cast<IPrintable>());
        }
        // Integer division leaves the remainder unused at the bottom. For example, 250 pixels for
        // 3 graphs gives 83 each with 1 pixel spare.
        int graphHeight = bounds.Height / printables.Count;
        foreach (IPrintable printable in printables)
        {
            Point location = new Point(bounds.X, top);
            Rectangle graphBounds = new Rectangle(location, new Size(bounds.Width, graphHeight));
            printable.Print(graphics, graphBounds);
            top += graphHeight;
        }
    }

    /// <summary>
    /// Empties the table before disposing the graphs, then resets every tracking list. The next
    /// ShowResults therefore treats every signal and PID as newly added.
    /// </summary>
    public void ClearGraphs()
    {
        signalViewContainer.Controls.Clear();
        signalViewContainer.RowStyles.Clear();
        signalViewContainer.RowCount = 0;
        foreach (IChannelAxisView graph in graphs)
        {
            // These handlers were attached when each graph was created in AddNewTimeDomainPlots or
            // AddNewObdiiPlots.
            if (graph is AccelerationViewGraph)
            {
                (graph as AccelerationViewGraph).UserAdjustedYScale -= OnUserAdjustedYScale;
            }
            else
            {
                (graph as ObdiiTimeDomainSubGraph).UserAdjustedYScale -= OnUserAdjustedYScale;
            }
            // Detaches the panel-wide context menu that ConfigureSignalView assigned before the
            // graph is disposed.
            if (graph is SignalView)
            {
                (graph as SignalView).ContextMenuStrip = null;
            }
            graph.Dispose();
        }
        // Restores the axis-width floor, so widths for the next PID set are measured again from
        // 75.
        minimumYAxisWidth = 75;
        graphs.Clear();
        labelsShown.Clear();
        pidsShown.Clear();
    }

    public void SetInterfaceManager(InterfaceManager manager)
    {
        interfaceManager = manager;
    }

    public void SetVibrationSettings(IVibrationSettings settings)
    {
        vibrationSettings = settings;
    }

    /// <summary>
    /// Writes ShowPidConfig as "1" or "0" for every destination. ScaleToFit, LinkScales and the
    /// per-graph ranges are written only when saving to a Pddata file.
    /// </summary>
    public void WriteXml(XmlWriter writer, FileSavingDestination destination)
    {
        writer.WriteStartElement("TimeDomainView");
        writer.WriteElementString("ShowPidConfig", ShowPidConfig ? "1" : "0");
        if (destination == FileSavingDestination.SavingToPddataFile)
        {
            writer.WriteElementString("ScaleToFit", ScaleToFit ? "1" : "0");
            writer.WriteElementString("LinkScales", LinkScales ? "1" : "0");
            WriteGraphScales(writer);
        }
        writer.WriteEndElement();
    }

    /// <summary>
    /// With defer set, nothing is parsed yet. The node's outer XML and readScales are stored, and
    /// ApplyPendingSettings replays them after the next ShowResults has built the graphs.
    /// </summary>
    public void ReadXml(XmlNode node, bool readScales, bool defer)
    {
        if (defer)
        {
            scaleToFitPending = readScales;
            pendingSettingsXml = node.OuterXml;
            return;
        }
        XmlNode showPidConfigNode = node.SelectSingleNode("ShowPidConfig");
        if (showPidConfigNode != null)
        {
            // An absent element leaves the current value unchanged. Any trimmed text other than
            // "1" means false.
            ShowPidConfig = (showPidConfigNode.InnerText.Trim() == "1");
        }
        if (readScales)
        {
            XmlNode scaleToFitNode = node.SelectSingleNode("ScaleToFit");
            if (scaleToFitNode != null)
            {
                ScaleToFit = (scaleToFitNode.InnerText.Trim() == "1");
            }
            XmlNode linkScalesNode = node.SelectSingleNode("LinkScales");
            if (linkScalesNode != null)
            {
                LinkScales = (linkScalesNode.InnerText.Trim() == "1");
            }
            // Graph scales are matched by position in graphs, so they only take effect once those
            // graphs exist.
            XmlNode graphScalesNode = node.SelectSingleNode("GraphScales");
            if (graphScalesNode != null)
            {
                ReadGraphScales(graphScalesNode);
            }
        }
    }

    public void ReadGraphScales(XmlNode node)
    {
        XmlNodeList scaleNodes = node.SelectNodes("GraphScale");
        if (scaleNodes != null)
        {
            foreach (XmlNode scaleNode in scaleNodes)
            {
                ReadGraphScale(scaleNode);
            }
        }
    }

    /// <summary>
    /// Restores one saved Y range. An entry whose Index, Low or High is missing or fails to parse
    /// is skipped, as is an Index at or above the current graph count.
    /// </summary>
    public void ReadGraphScale(XmlNode node)
    {
        XmlNode indexNode = node.SelectSingleNode("Index");
        int index;
        if (indexNode == null || !int.TryParse(indexNode.InnerText.Trim(), NumberStyles.Integer,
            CultureInfo.InvariantCulture.NumberFormat, out index))
        {
            return;
        }
        XmlNode lowNode = node.SelectSingleNode("Low");
        double low;
        // Low and High are parsed with the invariant culture, matching WriteGraphScale, so a
        // decimal point reads the same under any locale.
        if (lowNode == null || !double.TryParse(lowNode.InnerText, NumberStyles.Any,
            CultureInfo.InvariantCulture.NumberFormat, out low))
        {
            return;
        }
        XmlNode highNode = node.SelectSingleNode("High");
        double high;
        if (highNode == null || !double.TryParse(highNode.InnerText, NumberStyles.Any,
            CultureInfo.InvariantCulture.NumberFormat, out high))
        {
            return;
        }
        if (index < graphs.Count)
        {
            RangeD range = new RangeD(low, high);
            graphs[index].SetFirstChannelRange(range);
        }
    }

    /// <summary>
    /// Rebuilds the graph set for a new result set. The steps run in this order: diff, remove,
    /// size, measure axis width, add, lay out, resize, load signals, apply unit ranges, optionally
    /// fit, refresh, then apply deferred settings.
    /// </summary>
    protected override void ShowResults(VibrationAnalyserAllChannelResults results)
    {
        // Null results, or results without time-domain signals, remove every graph.
        if (results == null || results.TimeDomainSignals == null)
        {
            ClearGraphs();
            return;
        }
        List<string> removedLabels = new List<string>();
        List<string> keptLabels = new List<string>();
        List<string> addedLabels = new List<string>();
        List<ObdiiCustom> removedPids = new List<ObdiiCustom>();
        List<ObdiiCustom> keptPids = new List<ObdiiCustom>();
        List<ObdiiCustom> addedPids = new List<ObdiiCustom>();
        // Signals whose Data is null are not shown and get no row.
        List<string> newLabels = results.TimeDomainSignals
            .Where(signalResults => signalResults.Data != null)
            .Select(signalResults => signalResults.Label)
            .ToList();
        // The comparison is order-sensitive. For example, shown [A, B] and new [B, C] give kept
        // [B], removed [A] and added [C]. A pure reordering updates labelsShown without adding or
        // removing anything.
        if (!labelsShown.SequenceEqual(newLabels))
        {
            keptLabels.AddRange(labelsShown.Intersect(newLabels).ToList());
            removedLabels.AddRange(labelsShown.Where(label => !newLabels.Contains(label)).ToList());
            addedLabels.AddRange(newLabels.Where(label => !labelsShown.Contains(label)).ToList());
            labelsShown = newLabels;
        }
        List<ObdiiCustom> newPids;
        // With no time-domain signal shown, no PID graphs are shown either, even while PIDs are
        // capturing.
        if (newLabels.Count == 0)
        {
            newPids = new List<ObdiiCustom>();
        }
        else
        {
            lock (interfaceManager.SignalHistory.CapturingPidListLockObject)
            {
                newPids = CapturingPidArrays
                    .Select(pidArray => pidArray.ObdiiCustom)
                    .Where(pid => pid.VisibleInTimeDomainGraph)
                    .ToList();
            }
        }
        if (!pidsShown.SequenceEqual(newPids))
        {
            // Shown PIDs whose visibility flag has since been cleared are also treated as removed.
            removedPids = pidsShown.Where(pid => !newPids.Contains(pid) || !pid.VisibleInTimeDomainGraph).ToList();
            addedPids = newPids.Where(pid => !pidsShown.Contains(pid)).ToList();
            keptPids = pidsShown.Intersect(newPids).ToList();
            pidsShown = newPids;
        }
        // Any removal empties the table. LayoutGraphs below then adds every remaining graph back
        // in Index order.
        if (removedLabels.Count > 0 || removedPids.Count > 0)
        {
            signalViewContainer.Controls.Clear();
            signalViewContainer.RowStyles.Clear();
            signalViewContainer.RowCount = 0;
        }
        RemoveTimeDomainSignalsByLabels(removedLabels);
        RemoveObdiiPidGraphs(removedPids);
        // Reserves 100 pixels per row. For example, 3 signals plus 2 PIDs give a 500-pixel minimum
        // height.
        signalViewContainer.MinimumSize =
            new Size(graphSize.Width, graphSize.Height * (labelsShown.Count + pidsShown.Count));
        // Measures each new PID's maximum value, formatted with its unit, in the default font on a
        // scratch 1×1 bitmap. It keeps 90% of the widest measurement if that exceeds the current
        // width, so a 100-pixel string gives 90. This must happen before AddNewObdiiPlots, which
        // reads the width when configuring each graph.
        using (Graphics graphics = Graphics.FromImage(new Bitmap(1, 1)))
        {
            foreach (ObdiiCustom pid in addedPids)
            {
                minimumYAxisWidth = Math.Max(minimumYAxisWidth, (int)(graphics.MeasureString(
                    pid.Units.ToString(pid.MaxValue), SystemFonts.DefaultFont).Width * 0.9));
            }
        }
        AddNewTimeDomainPlots(addedLabels, keptLabels);
        AddNewObdiiPlots(addedPids, keptPids);
        LayoutGraphs();
        ResizeGraphs();
        UpdateTimeDomainSignals();
        // The X range of the first time-domain signal with data becomes the fallback X range for
        // PID graphs when no selection applies. It is null when there is none.
        ITimeDomainResults firstResults = IEnumerableTools.NotNull<ITimeDomainResults>(
                LatestResults.TimeDomainSignals.ToList())
            .FirstOrDefault(signalResults => signalResults.Data != null);
        RangeD dataRange = null;
        if (firstResults != null)
        {
            dataRange = firstResults.Data.RangeX;
        }
        UpdatePidSignals(dataRange);
        ApplyUnitRangesToAccelerationGraphs();
        if (ScaleToFit)
        {
            ScaleGraphsToFit(results);
        }
        RefreshGraphs();
        // Runs last, so restored graph scales override the defaults and fitted ranges set above.
        ApplyPendingSettings();
    }

    protected override void OnResize(EventArgs e)
    {
        ResizeGraphs();
        base.OnResize(e);
    }

    /// <summary>
    /// Returns the union of the ranges, or null for none. For example, [0, 2] and [1, 5] give [0,
    /// 5].
    /// </summary>
    private static RangeD CombineRanges(RangeD[] ranges)
    {
        if (ranges.Length == 0)
        {
            return null;
        }
        double low = double.MaxValue;
        double high = double.MinValue;
        foreach (RangeD range in ranges)
        {
            low = Math.Min(range.Low, low);
            high = Math.Max(range.High, high);
        }
        return new RangeD(low, high);
    }

    /// <summary>
    /// Combines the data ranges of the non-null FFT results for the current display mode. The
    /// result serves as the X window in which ScaleToRange and ScaleObdiiGraphsToRange look for Y
    /// extremes.
    /// </summary>
    private static RangeD GetFftDataRange(VibrationAnalyserAllChannelResults results)
    {
        if (results == null)
        {
            return null;
        }
        return CombineRanges(IEnumerableTools.NotNull<IVibrationAnalyserAllChannelResults>(
                results.FftResultsForCurrentDisplayMode)
            .Select(channelResults => new RangeD(channelResults.DataRange))
            .ToArray());
    }

    /// <summary>
    /// For example, [-3, 3] becomes [0, 3] for a zero-start graph and is returned as a new range
    /// otherwise.
    /// </summary>
    private static RangeD AdjustForZeroStart(RangeD range, bool startsAtZero = true)
    {
        if (startsAtZero)
        {
            return new RangeD(0d, range.High);
        }
        return new RangeD(range);
    }

    /// <summary>
    /// Converts every raw sample of every view's signal through ConvertY, tracks the minimum and
    /// maximum, and mirrors them around zero. For example, samples from -2 to 3 give [-3, 3]. It
    /// returns null when no view contributed a sample.
    /// </summary>
    private static RangeD GetSymmetricDataRange(AccelerationViewGraph[] views)
    {
        double low = double.MaxValue;
        double high = double.MinValue;
        bool hasData = false;
        foreach (AccelerationViewGraph view in views)
        {
            SignalS signal = GetSignal(view);
            if (signal != null)
            {
                for (int length = signal.Data.Length, index = 0; index < length; index++)
                {
                    short rawValue = signal.Data[index];
                    double value = signal.ConvertY(rawValue);
                    low = Math.Min(low, value);
                    high = Math.Max(high, value);
                    hasData = true;
                }
            }
        }
        RangeD range = new RangeD(low, high);
        range = MakeSymmetric(range);
        if (hasData)
        {
            return range;
        }
        return null;
    }

    /// <summary>
    /// Mirrors the larger magnitude. For example, [-1, 4] gives [-4, 4] and [-6, 2] gives [-6, 6].
    /// </summary>
    private static RangeD MakeSymmetric(RangeD range)
    {
        double high = Math.Abs(range.High);
        double low = Math.Abs(range.Low);
        if (high >= low)
        {
            return new RangeD(-high, high);
        }
        return new RangeD(-low, low);
    }

    /// <summary>
    /// Union of the views' current Y ranges. ScaleToRange starts from it, so a fit can widen the
    /// displayed range but never narrow it.
    /// </summary>
    private static RangeD GetCombinedYRange(AccelerationViewGraph[] views)
    {
        double low = double.MaxValue;
        double high = double.MinValue;
        foreach (AccelerationViewGraph view in views)
        {
            RangeD range = view.Channel[0].RangeY;
            low = Math.Min(range.Low, low);
            high = Math.Max(range.High, high);
        }
        return new RangeD(low, high);
    }

    /// <summary>
    /// True only for non-microphone channels set to m/s². Those graphs show axis values without a
    /// unit prefix.
    /// </summary>
    private static bool UsesSiAcceleration(bool isMicrophone, AccelerationUnitType unitType)
    {
        return !isMicrophone && unitType == AccelerationUnitType.Ms2;
    }

    /// <summary>
    /// Values are written with the invariant culture so ReadGraphScale parses them the same way on
    /// any locale.
    /// </summary>
    private static void WriteGraphScale(XmlWriter writer, RangeD range, int index)
    {
        writer.WriteStartElement("GraphScale");
        writer.WriteElementString("Index", index.ToString(CultureInfo.InvariantCulture));
        writer.WriteElementString("Low", range.Low.ToString(CultureInfo.InvariantCulture));
        writer.WriteElementString("High", range.High.ToString(CultureInfo.InvariantCulture));
        writer.WriteEndElement();
    }

    /// <summary>
    /// Fits the views to one shared symmetric Y range built from their current ranges plus the
    /// samples inside the X window. For example, current ranges of ±1 and a peak of -2.5 within the
    /// window give ±2.5, or [0, 2.5] for zero-start views.
    /// </summary>
    private static void ScaleToRange(AccelerationViewGraph[] views, RangeD range)
    {
        if (views.Length == 0)
        {
            return;
        }
        RangeD combined = GetCombinedYRange(views);
        double low = combined.Low;
        double high = combined.High;
        foreach (AccelerationViewGraph view in views)
        {
            SignalS signal = GetSignal(view);
            if (signal != null)
            {
                // Intersects the signal's X extent with the window. For example, a 0–10 signal and
                // a 2–20 window give 2–10. Views with no overlap add nothing.
                double start = Math.Max(signal.RangeX.Low, range.Low);
                double end = Math.Min(signal.RangeX.High, range.High);
                if (!(end - start <= 0d))
                {
                    // Converts the overlap to sample indices, clamped to the data array, so the
                    // loop stays in bounds.
                    int first = Math.Max(signal.ConvertX(start), 0);
                    int last = Math.Min(signal.Data.Length, signal.ConvertX(end));
                    if (last - first > 0)
                    {
                        for (int index = first; index < last; index++)
                        {
                            short rawValue = signal.Data[index];
                            double value = signal.ConvertY(rawValue);
                            low = Math.Min(low, value);
                            high = Math.Max(high, value);
                        }
                    }
                }
            }
        }
        RangeD symmetric = MakeSymmetric(new RangeD(low, high));
        foreach (AccelerationViewGraph view in views)
        {
            view.Channel[0].RangeY = AdjustForZeroStart(symmetric, view.StartsAtZero);
        }
    }

    /// <summary>
    /// Returns null when the view has no signal or its signal is not a SignalS.
    /// </summary>
    private static SignalS GetSignal(AccelerationViewGraph view)
    {
        SignalS signal = null;
        if (HasSignal(view))
        {
            signal = view.Channel[0].Signal as SignalS;
        }
        return signal;
    }

    /// <summary>
    /// Gives every view that has a signal the same symmetric data range, trimmed to start at zero
    /// where the view requires it.
    /// </summary>
    private static void ScaleToData(AccelerationViewGraph[] views)
    {
        RangeD range = GetSymmetricDataRange(views);
        foreach (AccelerationViewGraph view in views)
        {
            if (HasSignal(view))
            {
                view.Channel[0].RangeY = AdjustForZeroStart(range, view.StartsAtZero);
            }
        }
    }

    /// <summary>
    /// A view without a signal counts as none of the unit kinds, so GetDefaultRange returns null
    /// for it.
    /// </summary>
    private static bool IsGForce(AccelerationViewGraph view)
    {
        return HasSignal(view) && view.Channel[0].Signal.UnitY is GForceBase;
    }

    private static bool IsSiAcceleration(AccelerationViewGraph view)
    {
        return HasSignal(view) && view.Channel[0].Signal.UnitY is SiAccelerationBase;
    }

    private static bool IsPressure(AccelerationViewGraph view)
    {
        return HasSignal(view) && view.Channel[0].Signal.UnitY is PressureBase;
    }

    /// <summary>
    /// Only SignalViewGearChange views with at least one channel and a non-null first signal count
    /// as having a signal.
    /// </summary>
    private static bool HasSignal(IChannelAxisView view)
    {
        SignalViewGearChange gearChangeView = view as SignalViewGearChange;
        if (gearChangeView != null && gearChangeView.Channel.Count > 0)
        {
            return gearChangeView.Channel[0].Signal != null;
        }
        return false;
    }

    /// <summary>
    /// Picks the static default for the view's Y unit and zero-start setting. It returns null for
    /// other units or when there is no signal.
    /// </summary>
    private static RangeD GetDefaultRange(AccelerationViewGraph view)
    {
        if (IsGForce(view))
        {
            return view.StartsAtZero ? new RangeD(gForcePositiveRange) : new RangeD(gForceFullRange);
        }
        if (IsSiAcceleration(view))
        {
            return view.StartsAtZero ? new RangeD(siAccelerationPositiveRange) : new RangeD(siAccelerationFullRange);
        }
        if (IsPressure(view))
        {
            return view.StartsAtZero ? new RangeD(pressurePositiveRange) : new RangeD(pressureFullRange);
        }
        return null;
    }

    /// <summary>
    /// When no default applies, the current range is kept.
    /// </summary>
    private static void ResetToDefaultRange(AccelerationViewGraph view)
    {
        view.Channel[0].RangeY = GetDefaultRange(view) ?? view.Channel[0].RangeY;
    }

    /// <summary>
    /// Allows at least 80 pixels per printed graph. For example, a height of 250 gives 3 graphs.
    /// </summary>
    private static int MaximumNumberOfGraphs(int height)
    {
        return height / 80;
    }

    /// <summary>
    /// Acceleration graphs return to their unit default, and so do their same-unit peers when
    /// scales are linked. PID graphs return to MaximumRange, but only if some sample is non-zero
    /// and not NaN.
    /// </summary>
    private void ResetYScale(IChannelAxisView graph)
    {
        AccelerationViewGraph accelerationGraph = graph as AccelerationViewGraph;
        if (accelerationGraph != null)
        {
            ResetToDefaultRange(accelerationGraph);
            if (LinkScales)
            {
                foreach (AccelerationViewGraph linkedGraph in GetGraphsWithSameUnit(accelerationGraph))
                {
                    ResetToDefaultRange(linkedGraph);
                }
            }
        }
        else
        {
            ObdiiTimeDomainSubGraph pidGraph = graph as ObdiiTimeDomainSubGraph;
            if (pidGraph != null && pidGraph.Channel[0].Signal != null)
            {
                if ((pidGraph.Channel[0].Signal as XYSignalD).Data.Any(point => !double.IsNaN(point.Y) && point.Y != 0d))
                {
                    pidGraph.Channel[0].RangeY = pidGraph.MaximumRange;
                }
            }
        }
    }

    private void ApplyUnitRangesToAccelerationGraphs()
    {
        // PID graphs map to null here and are skipped by the null-conditional call.
        foreach (AccelerationViewGraph graph in graphs.Select(view => view as AccelerationViewGraph))
        {
            graph?.ApplyUnitRanges();
        }
    }

    /// <summary>
    /// Acceleration graphs get a symmetric fit to their samples, shared with same-unit peers when
    /// linked. PID graphs get the plain minimum and maximum of their non-NaN Y values, with no
    /// mirroring or margin. This only happens when at least one value is non-zero, so an all-zero
    /// or all-NaN PID keeps its range.
    /// </summary>
    private void ScaleYToFitData(IChannelAxisView graph)
    {
        if (graph is AccelerationViewGraph)
        {
            AccelerationViewGraph accelerationGraph = graph as AccelerationViewGraph;
            AccelerationViewGraph[] views;
            if (LinkScales)
            {
                List<AccelerationViewGraph> linkedGraphs = GetGraphsWithSameUnit(accelerationGraph).ToList();
                linkedGraphs.Add(accelerationGraph);
                views = linkedGraphs.ToArray();
            }
            else
            {
                views = new AccelerationViewGraph[] { accelerationGraph };
            }
            ScaleToData(views);
            return;
        }
        ObdiiTimeDomainSubGraph pidGraph = graph as ObdiiTimeDomainSubGraph;
        if (pidGraph != null && pidGraph.Channel.Count > 0)
        {
            XYSignalD signal = pidGraph.Channel[0].Signal as XYSignalD;
            if (signal != null && signal.Data != null)
            {
                if (signal.Data.Any(point => !double.IsNaN(point.Y) && point.Y != 0d))
                {
                    double low = double.MaxValue;
                    double high = double.MinValue;
                    for (int length = signal.Data.Length, index = 0; index < length; index++)
                    {
                        double value = signal.Data[index].Y;
                        if (double.IsNaN(value))
                        {
                            continue;
                        }
                        low = Math.Min(low, value);
                        high = Math.Max(high, value);
                    }
                    pidGraph.Channel[0].RangeY = new RangeD(low, high);
                }
            }
        }
    }

    /// <summary>
    /// The field is cleared before parsing, so the settings are applied once. The replay passes
    /// defer as false, so it cannot queue itself again.
    /// </summary>
    private void ApplyPendingSettings()
    {
        if (pendingSettingsXml != null)
        {
            string xml = pendingSettingsXml;
            pendingSettingsXml = null;
            XmlDocument document = new XmlDocument();
            // With no resolver, loading does not fetch any external resource referenced by the
            // XML.
            document.XmlResolver = null;
            document.LoadXml(xml);
            XmlNode node = document.SelectSingleNode("TimeDomainView");
            if (node != null)
            {
                ReadXml(node, scaleToFitPending, false);
            }
        }
    }

    private void RemoveObdiiPidGraphs(List<ObdiiCustom> pids)
    {
        // Iterates backwards so that RemoveAt does not shift entries not yet visited.
        for (int index = graphs.Count - 1; index >= 0; index--)
        {
            ObdiiTimeDomainSubGraph pidGraph = graphs[index] as ObdiiTimeDomainSubGraph;
            if (pidGraph != null && pids.Contains(pidGraph.ObdiiCustomPid))
            {
                graphs.RemoveAt(index);
            }
        }
    }

    /// <summary>
    /// Sets one row per shown signal and PID, each taking an equal percentage; 4 rows get 25% each.
    /// Graphs are placed in Index order, and the list is replaced by that order.
    /// </summary>
    private void LayoutGraphs()
    {
        signalViewContainer.RowStyles.Clear();
        signalViewContainer.RowCount = labelsShown.Count + pidsShown.Count;
        IChannelAxisView[] orderedGraphs = graphs.OrderBy(graph => graph.Index).ToArray();
        for (int row = 0; row < orderedGraphs.Length; row++)
        {
            signalViewContainer.RowStyles.Add(new RowStyle(SizeType.Percent, 100f / signalViewContainer.RowCount));
            SignalViewGearChange view = orderedGraphs[row] as SignalViewGearChange;
            signalViewContainer.Controls.Add(view, 0, row);
        }
        graphs = orderedGraphs.ToList();
    }

    /// <summary>
    /// Off the UI thread with a handle, the refresh is posted to the UI thread. On the UI thread it
    /// runs directly. Off the UI thread without a handle, nothing happens.
    /// </summary>
    private void RefreshGraphs()
    {
        if (IsHandleCreated && InvokeRequired)
        {
            BeginInvoke(new MethodInvoker(Refresh));
            return;
        }
        if (!InvokeRequired)
        {
            Refresh();
        }
    }

    /// <summary>
    /// A selection applies only while not capturing. Its start is clamped at 0, so Time -1 with
    /// Duration 5 gives [0, 4]. Otherwise the method returns null and callers fall back to other X
    /// ranges.
    /// </summary>
    private RangeD GetCurrentSelectionRange()
    {
        RangeD range = null;
        if (interfaceManager.CurrentSelection != null && !interfaceManager.Capturing)
        {
            double start = Math.Max(0d, interfaceManager.CurrentSelection.Time);
            double end = interfaceManager.CurrentSelection.Time + interfaceManager.CurrentSelection.Duration;
            RangeD selection = new RangeD(start, end);
            range = new RangeD(selection.Low, selection.High);
        }
        return range;
    }

    /// <summary>
    /// Does nothing until the signal history has a range. It takes the history lock first and then
    /// the PID list lock, and iterates a snapshot of the list.
    /// </summary>
    private void UpdatePidSignals(RangeD dataRange)
    {
        if (interfaceManager.SignalHistory.Range == null)
        {
            return;
        }
        RangeD selectionRange = GetCurrentSelectionRange();
        lock (interfaceManager.SignalHistory.SignalHistoryLockObject)
        {
            lock (interfaceManager.SignalHistory.CapturingPidListLockObject)
            {
                // Loads every capturing PID, including hidden ones. Those have no graph, but their
                // recorded data is still written back.
                CapturingPidArrays.ToList().ForEach(pidArray => LoadPidSignal(pidArray, selectionRange, dataRange));
            }
        }
    }

    /// <summary>
    /// Builds a signal from the PID's recorded points and stores the recorded list that GetSignal
    /// returns back on the pid array. It then attaches the signal to the graph whose ObdiiCustomPid
    /// equals this PID, if any.
    /// </summary>
    private void LoadPidSignal(ObdiiCustomPidArray pidArray, RangeD selectionRange, RangeD fallbackRange)
    {
        ImmutableList<PointD> recordedData;
        Signal signal = interfaceManager.SignalHistory.GetSignal(pidArray.RecordedPidData, out recordedData, 1f);
        pidArray.RecordedPidData = recordedData;
        signal.Length = pidArray.RecordedPidData.Count;
        signal.ScaleY = 1d;
        signal.UnitY = pidArray.ObdiiCustom.Units;
        ObdiiTimeDomainSubGraph pidGraph = IEnumerableTools.NotNull<ObdiiTimeDomainSubGraph>(
                graphs.Select(graph => graph as ObdiiTimeDomainSubGraph))
            .SingleOrDefault(graph => graph.ObdiiCustomPid.Equals(pidArray.ObdiiCustom));
        if (pidGraph != null)
        {
            pidGraph.Channel[0].Signal = signal;
            // Prefers the user's selection; otherwise uses the fallback range, which can be null.
            if (selectionRange == null)
            {
                pidGraph.RangeX = fallbackRange;
                return;
            }
            pidGraph.RangeX = selectionRange;
        }
    }

    /// <summary>
    /// Attaches a calibrated copy of each non-empty time-domain signal to the acceleration graph
    /// whose title equals its label. Nothing happens until the signal history has a range.
    /// </summary>
    private void UpdateTimeDomainSignals()
    {
        if (interfaceManager.SignalHistory.Range == null)
        {
            return;
        }
        RangeD selectionRange = GetCurrentSelectionRange();
        foreach (ITimeDomainResults signalResults in LatestResults.TimeDomainSignals)
        {
            if (signalResults.Data != null && signalResults.Data.Length != 0)
            {
                NvhBoxConfiguration boxConfiguration = GetBoxConfiguration(signalResults.ChannelIndex);
                bool isMicrophone = boxConfiguration.Sensor.IsMicrophone;
                // Microphones use a fixed 0.045. Accelerometers use their channel calibration,
                // converted to the SI scale when m/s² is selected.
                double calibration = isMicrophone ? 0.045 : boxConfiguration.CalibrationValue;
                if (!isMicrophone && vibrationSettings.AdvancedOptions.AccelerationUnitType == AccelerationUnitType.Ms2)
                {
                    calibration = AccelerationUnitConverter.ConvertGScaleValueToSiAccelerationValue(calibration);
                }
                Signal signal = signalResults.Data.Clone();
                signal.Length = signalResults.Data.Length;
                // Dividing the Y scale by the calibration turns raw counts into the display unit.
                // For example, ScaleY 1 with calibration 0.5 gives 2 units per count.
                signal.ScaleY /= calibration;
                if (isMicrophone)
                {
                    signal.UnitY = StaticUnits.Pressure;
                }
                else if (vibrationSettings.AdvancedOptions.AccelerationUnitType == AccelerationUnitType.Ms2)
                {
                    signal.UnitY = SiAccelerationBase.Instance;
                }
                else
                {
                    signal.UnitY = GForceBase.Instance;
                }
                AccelerationViewGraph accelerationGraph = IEnumerableTools.NotNull<AccelerationViewGraph>(
                        graphs.Select(graph => graph as AccelerationViewGraph))
                    .SingleOrDefault(graph => graph.Title.Text == signalResults.Label);
                if (accelerationGraph != null)
                {
                    accelerationGraph.Channel[0].Signal = signal;
                    // With a selection the X axis is fixed to it; otherwise the graph auto-scales
                    // X.
                    if (selectionRange != null)
                    {
                        accelerationGraph.RangeX = selectionRange;
                    }
                    else
                    {
                        accelerationGraph.AutoScaleX = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Does nothing when no FFT data range exists. Acceleration graphs are fitted per unit group
    /// when linked and one by one otherwise; PID graphs are always fitted one by one.
    /// </summary>
    private void ScaleGraphsToFit(VibrationAnalyserAllChannelResults results)
    {
        RangeD range = GetFftDataRange(results);
        if (range != null)
        {
            if (LinkScales)
            {
                ScaleLinkedGraphsToRange(range);
            }
            else
            {
                ScaleEachGraphToRange(range);
            }
            ScaleObdiiGraphsToRange(range);
        }
    }

    /// <summary>
    /// For each PID graph with a signal, widens its current Y range to cover the in-window samples
    /// scaled by 1.1. For example, a current [0, 100] and a peak of 120 give [0, 132], and a sample
    /// of -10 pulls the low end to -11.
    /// </summary>
    private void ScaleObdiiGraphsToRange(RangeD range)
    {
        ObdiiTimeDomainSubGraph[] pidGraphs = IEnumerableTools.NotNull<ObdiiTimeDomainSubGraph>(
                GetGraphsWithSignal().Select(graph => graph as ObdiiTimeDomainSubGraph))
            .ToArray();
        if (pidGraphs.Length == 0)
        {
            return;
        }
        foreach (ObdiiTimeDomainSubGraph pidGraph in pidGraphs)
        {
            double low = pidGraph.Channel[0].RangeY.Low;
            double high = pidGraph.Channel[0].RangeY.High;
            XYSignalD signal = pidGraph.Channel[0].Signal as XYSignalD;
            if (signal != null)
            {
                double start = Math.Max(signal.RangeX.Low, range.Low);
                double end = Math.Min(signal.RangeX.High, range.High);
                if (!(end - start <= 0d))
                {
                    int first = Math.Max(signal.ConvertX(start), 0);
                    int last = Math.Min(signal.Data.Length, signal.ConvertX(end));
                    if (last - first > 0)
                    {
                        for (int index = first; index < last; index++)
                        {
                            double value = signal.Data[index].Y * 1.1;
                            low = Math.Min(low, value);
                            high = Math.Max(high, value);
                        }
                        pidGraph.SetFirstChannelRange(new RangeD(low, high));
                    }
                }
            }
        }
    }

    private IChannelAxisView[] GetGraphsWithSignal()
    {
        return graphs.Where(graph => HasSignal(graph)).ToArray();
    }

    /// <summary>
    /// Each acceleration graph gets its own symmetric range from its own samples.
    /// </summary>
    private void ScaleEachGraphToRange(RangeD range)
    {
        foreach (AccelerationViewGraph graph in IEnumerableTools.NotNull<AccelerationViewGraph>(
            GetGraphsWithSignal().Select(view => view as AccelerationViewGraph)))
        {
            ScaleToRange(new AccelerationViewGraph[] { graph }, range);
        }
    }

    /// <summary>
    /// Groups graphs by the runtime type of their Y unit, so g-force, m/s² and pressure graphs are
    /// scaled separately and each group shares one range.
    /// </summary>
    private void ScaleLinkedGraphsToRange(RangeD range)
    {
        foreach (IGrouping<Type, AccelerationViewGraph> unitGroup in IEnumerableTools.NotNull<AccelerationViewGraph>(
                GetGraphsWithSignal().Select(view => view as AccelerationViewGraph))
            .GroupBy(graph => graph.Channel[0].Signal.UnitY.GetType()))
        {
            ScaleToRange(unitGroup.ToArray(), range);
        }
    }

    /// <summary>
    /// Maps a result channel index to its position in the current channel configuration. That
    /// entry's Tag is parsed as an integer, mapped to an interface index, and used to pick the box
    /// configuration. int.Parse throws if the Tag text is not an integer.
    /// </summary>
    private NvhBoxConfiguration GetBoxConfiguration(int channelIndex)
    {
        NvhChannelConfigurationBehaviour behaviour = vibrationSettings.ChannelConfig.ConfigurationBehaviour;
        int channelTag = int.Parse(behaviour.GetCurrentConfiguration().ToArray()[channelIndex].Tag.ToString());
        int interfaceIndex = behaviour.GetInterfaceIndex(channelTag);
        return vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations[interfaceIndex];
    }

    /// <summary>
    /// Skipped when no signal is shown. Each graph gets the control's height minus 20, split
    /// evenly, and its width minus 20. For example, 257 pixels over 3 rows gives 79 each. Row
    /// percentages are reset to equal shares.
    /// </summary>
    private void ResizeGraphs()
    {
        if (labelsShown != null && labelsShown.Count != 0)
        {
            int graphHeight = (Size.Height - 20) / (labelsShown.Count + pidsShown.Count);
            int row = 0;
            foreach (Control control in signalViewContainer.Controls)
            {
                signalViewContainer.RowStyles[row++] = new RowStyle(SizeType.Percent, 100f / signalViewContainer.RowCount);
                control.Size = new Size(Size.Width - 20, graphHeight);
            }
        }
    }

    /// <summary>
    /// All new PID graphs share one indigo pen. Each starts at its MaximumRange, and the hex PID in
    /// the title is two-digit uppercase, so 13 becomes "0D". Kept graphs only have their minimum
    /// size restored.
    /// </summary>
    private void AddNewObdiiPlots(List<ObdiiCustom> addedPids, List<ObdiiCustom> keptPids)
    {
        Pen pen = new Pen(Color.Indigo);
        foreach (ObdiiCustom pid in addedPids)
        {
            ObdiiTimeDomainSubGraph pidGraph = new ObdiiTimeDomainSubGraph(pid);
            ConfigureSignalView(pidGraph, pen);
            pidGraph.Channel[0].RangeY = pidGraph.MaximumRange;
            pidGraph.Title.Text = showPidConfig
                ? string.Format("{0}, {1}, {2} ", pid.Name, pid.Pid.ToString("X02"), pid.Formula)
                : pid.Name;
            pidGraph.UserAdjustedYScale += OnUserAdjustedYScale;
            graphs.Add(pidGraph);
        }
        foreach (ObdiiCustom pid in keptPids)
        {
            ObdiiTimeDomainSubGraph pidGraph = IEnumerableTools.NotNull<ObdiiTimeDomainSubGraph>(
                    graphs.Select(graph => graph as ObdiiTimeDomainSubGraph))
                .SingleOrDefault(graph => graph.ObdiiCustomPid != null && graph.ObdiiCustomPid.Equals(pid));
            if (pidGraph != null)
            {
                pidGraph.MinimumSize = graphSize;
            }
        }
    }

    /// <summary>
    /// Sets up a single-channel graph with one left Y axis in the pen's colour and a fixed axis
    /// width, so all plot areas align. Automatic scaling is turned off so the ranges this class
    /// sets stay in place. The panel's context menu is shared.
    /// </summary>
    private void ConfigureSignalView(SignalViewGearChange view, Pen pen)
    {
        view.SetFixedWidthForAllYAxes(minimumYAxisWidth);
        view.LabelX.Visible = false;
        view.LabelY.Visible = false;
        view.Padding = new Padding(0);
        view.Margin = new Padding(0);
        view.BackColor = Color.White;
        view.BorderStyle = BorderStyle.None;
        view.ChannelBackColor = Color.White;
        view.ChannelLayout = default(ChannelLayouts);
        view.MinimumSize = graphSize;
        view.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        view.ChannelCount = 1;
        view.AxesY.Clear();
        view.AxesY.Add(true, LeftRightAlignment.Left, SystemFonts.DefaultFont, pen.Color, ContentAlignment.MiddleRight, true);
        view.Channel[0].AxisYIndex = 0;
        view.Channel[0].AutoScaleY = false;
        view.Channel[0].Pen = pen;
        view.AutoScale = false;
        view.ContextMenuStrip = ContextMenuStrip;
    }

    /// <summary>
    /// Creates a graph for each added label and restores the minimum size of kept ones. Signals
    /// without data are skipped.
    /// </summary>
    private void AddNewTimeDomainPlots(List<string> addedLabels, List<string> keptLabels)
    {
        for (int index = 0; index < LatestResults.TimeDomainSignals.ToList().Count; index++)
        {
            ITimeDomainResults signalResults = LatestResults.TimeDomainSignals.ToList()[index];
            if (signalResults.Data != null && signalResults.Data.Length != 0)
            {
                if (addedLabels.Contains(signalResults.Label))
                {
                    bool isMicrophone = GetBoxConfiguration(signalResults.ChannelIndex).Sensor.IsMicrophone;
                    double threshold = GraphScales.GetYAxisThresholdValueForTimeDomainGraphs(
                        isMicrophone, vibrationSettings.AdvancedOptions.AccelerationUnitType);
                    bool withoutUnitPrefix = UsesSiAcceleration(isMicrophone, vibrationSettings.AdvancedOptions.AccelerationUnitType);
                    // A label starting with the VectorSum display mode's name marks a vector-sum
                    // graph.
                    bool isVectorSum = signalResults.Label.StartsWith(
                        UIDisplayMode.GetUIDisplayMode(NoiseVibrationHarshness.VibrationSettings.DisplayMode.VectorSum).Name);
                    AccelerationViewGraph accelerationGraph = new AccelerationViewGraph(signalResults.ChannelIndex, isVectorSum);
                    Pen pen = new Pen(RandomColors.GetColor(signalResults.ChannelIndex));
                    ConfigureSignalView(accelerationGraph, pen);
                    foreach (SignalViewAxis axis in accelerationGraph.AxesY)
                    {
                        axis.DisplayValuesWithoutUnitPrefix = withoutUnitPrefix;
                    }
                    // The initial range comes from the unit threshold: [-t, t], or [0, t] for
                    // zero-start graphs.
                    accelerationGraph.Channel[0].RangeY = new RangeD(accelerationGraph.StartsAtZero ? 0d : -threshold, threshold);
                    accelerationGraph.Title.Text = signalResults.Label;
                    accelerationGraph.UserAdjustedYScale += OnUserAdjustedYScale;
                    graphs.Add(accelerationGraph);
                }
                else if (keptLabels.Contains(signalResults.Label))
                {
                    AccelerationViewGraph existingGraph = IEnumerableTools.NotNull<AccelerationViewGraph>(
                            graphs.Select(graph => graph as AccelerationViewGraph))
                        .SingleOrDefault(graph => graph.Title.Text == signalResults.Label);
                    if (existingGraph != null)
                    {
                        existingGraph.MinimumSize = graphSize;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the other acceleration graphs with a signal whose Y unit has the same runtime type.
    /// The graph itself is excluded, and the result is empty when it has no signal.
    /// </summary>
    private AccelerationViewGraph[] GetGraphsWithSameUnit(AccelerationViewGraph graph)
    {
        if (HasSignal(graph))
        {
            Type unitType = graph.Channel[0].Signal.UnitY.GetType();
            IEnumerable<AccelerationViewGraph> candidates = IEnumerableTools.NotNull<AccelerationViewGraph>(
                GetGraphsWithSignal().Select(view => view as AccelerationViewGraph));
            List<AccelerationViewGraph> sameUnitGraphs = new List<AccelerationViewGraph>();
            foreach (AccelerationViewGraph candidate in candidates)
            {
                if (!ReferenceEquals(candidate, graph) && candidate.Channel[0].Signal.UnitY.GetType() == unitType)
                {
                    sameUnitGraphs.Add(candidate);
                }
            }
            return sameUnitGraphs.ToArray();
        }
        return Array.Empty<AccelerationViewGraph>();
    }

    /// <summary>
    /// When linked, copies the adjusted graph's upper bound to same-unit peers, mirrored or
    /// zero-start. For example, an adjusted [-2, 3] gives peers [-3, 3] or [0, 3]. Any manual
    /// adjustment, including on PID graphs, turns ScaleToFit off so the next results do not
    /// override it.
    /// </summary>
    private void OnUserAdjustedYScale(object sender, EventArgs e)
    {
        if (LinkScales)
        {
            AccelerationViewGraph adjustedGraph = sender as AccelerationViewGraph;
            if (adjustedGraph != null)
            {
                foreach (AccelerationViewGraph linkedGraph in GetGraphsWithSameUnit(adjustedGraph))
                {
                    RangeD range = linkedGraph.StartsAtZero
                        ? new RangeD(0d, adjustedGraph.Channel[0].RangeY.High)
                        : new RangeD(-adjustedGraph.Channel[0].RangeY.High, adjustedGraph.Channel[0].RangeY.High);
                    linkedGraph.Channel[0].RangeY = range;
                }
            }
        }
        ScaleToFit = false;
    }

    private void RemoveTimeDomainSignalsByLabels(List<string> labels)
    {
        // Iterates backwards so removals do not skip entries. Graphs are matched by title, which
        // for acceleration graphs is the signal label.
        for (int index = graphs.Count - 1; index >= 0; index--)
        {
            SignalViewGearChange view = graphs[index] as SignalViewGearChange;
            if (labels.Contains(view.Title.Text))
            {
                AccelerationViewGraph accelerationGraph = view as AccelerationViewGraph;
                if (accelerationGraph != null)
                {
                    accelerationGraph.UserAdjustedYScale -= OnUserAdjustedYScale;
                }
                view.ContextMenuStrip = null;
                view.Dispose();
                graphs.RemoveAt(index);
            }
        }
    }

    /// <summary>
    /// Each index is the graph's position in graphs, which LayoutGraphs keeps sorted by Index, so
    /// ReadGraphScale maps entries back in the same order.
    /// </summary>
    private void WriteGraphScales(XmlWriter writer)
    {
        writer.WriteStartElement("GraphScales");
        for (int index = 0; index < graphs.Count; index++)
        {
            RangeD range = graphs[index].GetFirstChannelRange();
            WriteGraphScale(writer, range, index);
        }
        writer.WriteEndElement();
    }

    /// <summary>
    /// Attached to MouseEnter in InitializeComponent, so pointing at the panel gives it focus.
    /// </summary>
    private void OnMouseEnterFocus(object sender, EventArgs e)
    {
        Focus();
    }

    /// <summary>
    /// Uses the same title format as AddNewObdiiPlots.
    /// </summary>
    private void UpdatePidTitles()
    {
        foreach (IChannelAxisView graph in graphs)
        {
            ObdiiTimeDomainSubGraph pidGraph = graph as ObdiiTimeDomainSubGraph;
            if (pidGraph == null)
            {
                continue;
            }
            ObdiiCustom pid = pidGraph.ObdiiCustomPid;
            pidGraph.Title.Text = showPidConfig
                ? string.Format("{0}, {1}, {2} ", pid.Name, pid.Pid.ToString("X02"), pid.Formula)
                : pid.Name;
        }
    }

    protected override void Dispose(bool disposing)
    {
        // Only the optional container is released here; graphs are disposed through ClearGraphs or
        // when their labels are removed.
        if (disposing && disposableResource != null)
        {
            disposableResource.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// The table auto-sizes to its rows inside an anchored, auto-scrolling panel. When the rows'
    /// minimum heights exceed the visible area, the graphs scroll.
    /// </summary>
    private void InitializeComponent()
    {
        signalViewContainer = new TableLayoutPanel();
        scrollPanel = new Panel();
        scrollPanel.SuspendLayout();
        SuspendLayout();
        signalViewContainer.AutoSize = true;
        signalViewContainer.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        signalViewContainer.ColumnCount = 1;
        signalViewContainer.ColumnStyles.Add(new ColumnStyle());
        signalViewContainer.Location = new Point(0, 0);
        signalViewContainer.Margin = new Padding(0);
        signalViewContainer.Name = "SignalViewContainer";
        signalViewContainer.Size = new Size(0, 0);
        signalViewContainer.TabIndex = 1;
        scrollPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        scrollPanel.AutoScroll = true;
        scrollPanel.Controls.Add(signalViewContainer);
        scrollPanel.Location = new Point(10, 0);
        scrollPanel.Margin = new Padding(0);
        scrollPanel.Name = "panel1";
        scrollPanel.Size = new Size(934, 257);
        scrollPanel.TabIndex = 2;
        AutoScaleDimensions = new SizeF(6f, 13f);
        AutoScaleMode = AutoScaleMode.Font;
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        Controls.Add(scrollPanel);
        Margin = new Padding(0);
        Name = "TimeDomainGraph";
        Size = new Size(937, 257);
        MouseEnter += OnMouseEnterFocus;
        Controls.SetChildIndex(scrollPanel, 0);
        scrollPanel.ResumeLayout(false);
        scrollPanel.PerformLayout();
        ResumeLayout(false);
    }
}
