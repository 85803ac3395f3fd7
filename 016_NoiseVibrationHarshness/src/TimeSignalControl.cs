/*
 * Shows a recorded vibration history as a four-channel signal plot (accelerometer, microphone,
 * road speed, rpm) and lets the user pick a time region on it by dragging. AttachInterfaceManager
 * must run before RefreshSignals, SetSelection, the mouse handlers or the context menu, because
 * all of them dereference interfaceManager. SetVibrationController supplies the rpm and road speed
 * bounds that RefreshSignals and ClearView read. The mouse down, move and up handlers share
 * dragStartRange and the three dragging flags to move or resize the selection range in place.
 * SetSelection then redraws the line, playback and time markers. Setters that may be called off
 * the UI thread repost themselves with BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using MelnoZa.Common.Controls;
using MelnoZa.Common.Interfaces;
using NoiseVibrationHarshness;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Gui.TimeSignal.SignalViewMarkers;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.SignalHistory;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.VibrationSettings;
using NoiseVibrationHarshness.Vibrations;
using Velbebex;
using Velbebex.Common.Controls;
using Velbebex.Common.ExtensionMethods;
using Velbebex.Common.Interfaces;
using BrivaVik;
using BrivaVik.Controls;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using NoiseVibrationHarshness.Gui.TimeSignal;

/// <summary>
/// Implements IPrintable so the whole signal view can be drawn into a caller's Graphics and bounds.
/// </summary>
internal class TimeSignalControl : UserControl, IPrintable
{
    /// <summary>
    /// Equals the road speed channel, which the rest of the class addresses with the literal 2.
    /// </summary>
    public const int DefaultChannelIndex = 2;

    private const int AccelerometerChannelIndex = 0;

    private const int MicChannelIndex = 1;

    private const int RpmChannelIndex = 3;

    /// <summary>
    /// Width in pixels, on each side of a selection edge, within which a press grabs that edge and
    /// the cursor shows a split arrow.
    /// </summary>
    private const int EdgeTolerance = 10;

    private InterfaceManager interfaceManager;

    /// <summary>
    /// Written only by ScrollByAmount, as the start of the last scroll it requested.
    /// </summary>
    private double scrollStart;

    private VibrationController vibrationController;

    /// <summary>
    /// Set on mouse down from the press position relative to the selection edges. Pressing inside
    /// the selection sets this flag. The bands just left of the low edge and just right of the high
    /// edge set the edge flags. When low is left of high these cases don't overlap, and when none
    /// is true a new selection is drawn.
    /// </summary>
    private bool draggingSelection;

    private bool draggingHighEdge;

    private bool draggingLowEdge;

    /// <summary>
    /// Copy of the selection taken at mouse down. A non-null value means a left-button drag is in
    /// progress; mouse up sets it back to null.
    /// </summary>
    private RangeD dragStartRange;

    private UnitBase roadSpeedUnit;

    private PlaybackMarker playbackMarker;

    private TimeSignalContextMenu contextMenu;

    /// <summary>
    /// Mutated in place and never replaced, so SelectedRange hands callers the live instance and
    /// they see every later change.
    /// </summary>
    private readonly RangeD selection = new RangeD();

    private bool selectionFixed;

    private System.ComponentModel.IContainer components;

    private NoiseVibrationHarshness.Gui.SignalViewGearChange signalView;

    /// <summary>
    /// Raised from a click on the playback marker with rpm, road speed and gear number (each 0 when
    /// not available) and the cursor's screen position.
    /// </summary>
    public event Action<double, double, int, Point> PlaybackMarkerClicked;

    public event Action<bool> ContextMenuToggled;

    /// <summary>
    /// Answers the context menu's request for the last valid save directory.
    /// </summary>
    public event Func<string> LabelRequested;

    /// <summary>
    /// Set by SetSelection to a fresh range from the selection's low to high, which also becomes
    /// the playback marker's value range.
    /// </summary>
    public RangeD VisibleRange { get; private set; }

    public int Page { get; set; }

    public int PrintHeight { get; set; }

    public TimeSignalControl(Action<Func<ISignalHistorySavable>> saveHandler)
    {
        InitializeComponent();
        InitializeContextMenu(saveHandler);
        // Reads the road speed unit from the common options when they are registered, otherwise
        // leaves it null; SetRoadSpeedUnit treats null as "no unit yet".
        roadSpeedUnit = SimpleIoC.Current.CanResolve<MelnoZa.Common.Interfaces.ICommonOptions>() ? ((Unit)SimpleIoC.Current.Resolve<MelnoZa.Common.Interfaces.ICommonOptions>().Option("unit.roadspeed").Value).Base : null;
    }

    public void SetVibrationController(VibrationController controller)
    {
        vibrationController = controller;
    }

    public void Print(Graphics graphics, Rectangle bounds)
    {
        // Time markers are invalidated afterwards, inside finally, so the view repaints even when
        // printing throws.
        try
        {
            signalView.Print(graphics, bounds);
        }
        finally
        {
            if (signalView.Marker.OfType<NoiseVibrationHarshness.Gui.TimeSignal.SignalViewMarkers.SignalTimeMarker>().Any())
            {
                signalView.Invalidate();
            }
        }
    }

    public void ApplySettings(IVibrationSettings settings)
    {
        contextMenu.SetSettings(settings);
    }

    /// <summary>
    /// Stores the manager and gives it to the context menu, then builds the axes and channels. Each
    /// axis is added in the same order as its channel index, so axis i belongs to channel i. Axes 0
    /// and 1 (accelerometer, microphone) sit on the left with fixed scales. Axes 2 and 3 (road
    /// speed, rpm) sit on the right in red and blue with autoscaling.
    /// </summary>
    public void AttachInterfaceManager(InterfaceManager manager)
    {
        interfaceManager = manager;
        contextMenu.Host = interfaceManager;
        Pen pen = Pens.Black;
        signalView.BorderStyle = BorderStyle.None;
        signalView.BackColor = Color.White;
        signalView.Title.Visible = false;
        signalView.LabelX.Visible = false;
        signalView.LabelY.Visible = false;
        signalView.Padding = new Padding(0);
        signalView.MouseMode = MouseModes.Custom | MouseModes.PointInspection;
        // Overrides the two channels set in InitializeComponent.
        signalView.ChannelCount = 4;
        // With no unit known yet, this threshold gives the accelerometer a provisional symmetric
        // range; RefreshSignals recomputes it from the signal's unit.
        double threshold = GraphScales.GetYAxisThresholdValueForSignalHistory(null);
        signalView.AxesY.Add(true, LeftRightAlignment.Left, pen.Color);
        signalView.Channel[AccelerometerChannelIndex].AxisYIndex = 0;
        signalView.Channel[AccelerometerChannelIndex].Visible = true;
        signalView.Channel[AccelerometerChannelIndex].AutoScaleY = false;
        signalView.Channel[AccelerometerChannelIndex].RangeY = new RangeD(0.0 - threshold, threshold);
        signalView.Channel[AccelerometerChannelIndex].Pen = pen;
        // The microphone pen uses random palette color 1 blended 75% toward black, and the same
        // color is given to its axis.
        pen = new Pen(RandomColors.GetColor(1).Lerp(Color.Black, 0.75f));
        signalView.AxesY.Add(true, LeftRightAlignment.Left, pen.Color);
        signalView.Channel[MicChannelIndex].AxisYIndex = 1;
        signalView.Channel[MicChannelIndex].Visible = true;
        signalView.Channel[MicChannelIndex].AutoScaleY = false;
        signalView.Channel[MicChannelIndex].RangeY = new RangeD(0.0, 0.004);
        signalView.Channel[MicChannelIndex].Pen = pen;
        signalView.AutoScale = true;
        signalView.AxesY.Add(true, LeftRightAlignment.Right, new Font(new FontFamily("Arial"), 10f, FontStyle.Bold, GraphicsUnit.Pixel), Color.Red, ContentAlignment.MiddleLeft, false);
        signalView.AxesY.Add(true, LeftRightAlignment.Right, new Font(new FontFamily("Arial"), 10f, FontStyle.Bold, GraphicsUnit.Pixel), Color.Blue, ContentAlignment.MiddleLeft, false);
        signalView.Channel[2].AxisYIndex = 2;
        signalView.Channel[2].RangeY = new RangeD(0.0, 255.0);
        signalView.Channel[2].Visible = true;
        signalView.Channel[2].AutoScale = true;
        signalView.Channel[2].Text = Resources.RoadSpeedLabel;
        signalView.Channel[2].Pen = Pens.Red;
        signalView.Channel[RpmChannelIndex].AxisYIndex = 3;
        signalView.Channel[RpmChannelIndex].RangeY = new RangeD(0.0, 20000.0);
        signalView.Channel[RpmChannelIndex].Visible = true;
        signalView.Channel[RpmChannelIndex].AutoScale = true;
        signalView.Channel[RpmChannelIndex].Text = Resources.RpmText;
        signalView.Channel[RpmChannelIndex].Pen = Pens.Blue;
    }

    /// <summary>
    /// Pulls the current aggregated signals from the history into the four channels. The rpm and
    /// road speed ranges come from the vibration controller, so SetVibrationController must have
    /// been called.
    /// </summary>
    public void RefreshSignals()
    {
        ISignalHistory signalHistory = interfaceManager.SignalHistory;
        Signal aggregatedAccelerometerSignal = signalHistory.AggregatedAccelerometerSignal;
        Signal aggregatedMicSignal = signalHistory.AggregatedMicSignal;
        ConfigureSignalChannel(AccelerometerChannelIndex, aggregatedAccelerometerSignal, GraphScales.GetYAxisThresholdValueForSignalHistory(aggregatedAccelerometerSignal?.UnitY));
        ConfigureSignalChannel(MicChannelIndex, aggregatedMicSignal, GraphScales.GetYAxisThresholdValueForSignalHistory(aggregatedMicSignal?.UnitY));
        signalView.Channel[RpmChannelIndex].RangeY = new RangeD(0.0, vibrationController.RpmRange);
        signalView.Channel[2].RangeY = new RangeD(0.0, vibrationController.RoadSpeedRangeUpperBound);
        signalView.Channel[2].Signal = signalHistory.RoadSpeedSignal;
        signalView.Channel[RpmChannelIndex].Signal = signalHistory.RpmSignal;
        signalView.UpdateGearChange(signalHistory.GearSignal);
        // Extends the history's range so it reaches the latest signal time. For example, range
        // 10..20 with maximum time 25 becomes 10..25. With maximum time 15 the Max with 0 keeps
        // 10..20.
        if (interfaceManager.SignalHistory.Range != null)
        {
            RangeD rangeD = new RangeD(interfaceManager.SignalHistory.Range);
            rangeD.High += Math.Max(0.0, interfaceManager.SignalHistory.MaximumSignalTime - rangeD.High);
            signalView.RangeX = rangeD;
        }
        RefreshSafe();
    }

    /// <summary>
    /// Scrolls to the last length seconds of the first channel that has a signal; First throws when
    /// no channel has one. With signal 0..100 and length 30, the scroll starts at 70 with length
    /// 30. With length 150, it starts at Max(0, -50) = 0 with length Min(150, 100) = 100.
    /// </summary>
    public void ScrollByAmount(double length)
    {
        RefreshSignals();
        double low = signalView.Channel.First((ISignalViewChannel x) => x.Signal != null).Signal.RangeX.Low;
        double high = signalView.Channel.First((ISignalViewChannel x) => x.Signal != null).Signal.RangeX.High;
        double scrollLength = Math.Min(length, high - low);
        scrollStart = Math.Max(low, high - length);
        interfaceManager.ScrollData(scrollStart, scrollLength);
    }

    public void AddMarker(NoiseVibrationHarshness.SignalHistory.SignalMark mark)
    {
        NoiseVibrationHarshness.Gui.TimeSignal.SignalViewMarkers.SignalTimeMarker item = new NoiseVibrationHarshness.Gui.TimeSignal.SignalViewMarkers.SignalTimeMarker(mark)
        {
            SetLineForeColor = Color.Green
        };
        signalView.Marker.Add(item);
        Refresh();
    }

    /// <summary>
    /// Snapshotting the matches with ToArray lets markers be removed without changing the
    /// collection under the enumeration; every marker whose mark is Equal is removed.
    /// </summary>
    public void RemoveMarker(NoiseVibrationHarshness.SignalHistory.SignalMark mark)
    {
        foreach (NoiseVibrationHarshness.Gui.TimeSignal.SignalViewMarkers.SignalTimeMarker item in signalView.Marker.OfType<NoiseVibrationHarshness.Gui.TimeSignal.SignalViewMarkers.SignalTimeMarker>().Where((NoiseVibrationHarshness.Gui.TimeSignal.SignalViewMarkers.SignalTimeMarker x) => x.SignalMark.Equals(mark)).ToArray())
        {
            signalView.Marker.Remove(item);
        }
        Refresh();
    }

    /// <summary>
    /// Reapplies the current selection so the markers follow it; does nothing while selectionFixed
    /// is set.
    /// </summary>
    public void RefreshSelection()
    {
        SetSelection(selection.Low, selection.High);
    }

    /// <summary>
    /// Either marker may not exist yet, because SetSelection creates them lazily, so null entries
    /// are skipped.
    /// </summary>
    public void SetMarkersVisible(bool visible)
    {
        List<IVisible> list = new List<IVisible>();
        list.Add(GetLineMarker());
        list.Add(GetPlaybackMarker());
        foreach (IVisible item in list)
        {
            if (item != null)
            {
                item.Visible = visible;
            }
        }
    }

    /// <summary>
    /// The selected time region of the recording.
    /// </summary>
    public RangeD SelectedRange => selection;

    /// <summary>
    /// While prevented, the selected region stays fixed: <see cref="SetSelection"/> leaves it as it is.
    /// </summary>
    public void RetractAndPreventRangeChangeEventsFromHaving(bool prevent)
    {
        selectionFixed = prevent;
    }

    /// <summary>
    /// Stores the range, then moves the yellow line marker to low, creating it on first use. After
    /// that it fills the playback marker with the rpm and road speed at low and resyncs the time
    /// markers.
    /// </summary>
    public void SetSelection(double low, double high)
    {
        if (selectionFixed)
            return;
        selection.Low = low;
        selection.High = high;
        FixedLineMarker lineMarker = GetLineMarker();
        if (lineMarker == null)
        {
            lineMarker = new FixedLineMarker(low)
            {
                LineColor = Color.Yellow
            };
            signalView.Marker.Add(lineMarker);
        }
        else
        {
            lineMarker.Position = low;
        }
        // The history must be the concrete SignalHistory type or this cast throws.
        NoiseVibrationHarshness.SignalHistory.SignalHistory signalHistory = (NoiseVibrationHarshness.SignalHistory.SignalHistory)interfaceManager.SignalHistory;
        // With no signals at all, this returns before the playback marker, the time markers and
        // the refresh are touched.
        if (signalHistory.Signal.All((Signal s) => s == null))
        {
            return;
        }
        playbackMarker = GetPlaybackMarker();
        if (playbackMarker == null)
        {
            // The delegate reads Capturing each time it is called, so the marker tracks capture
            // state without being updated.
            playbackMarker = new PlaybackMarker(delegate
            {
                return interfaceManager.Capturing;
            });
            signalView.Marker.Add(playbackMarker);
        }
        IReadOnlyCollection<NoiseVibrationHarshness.SignalHistory.SignalMark> signalMarkers;
        try
        {
            VisibleRange = new RangeD(low, high);
            playbackMarker.ValueRange = VisibleRange;
            playbackMarker.Unit = roadSpeedUnit;
            // Both readouts are reset to 0, so they stay 0 when low lies after the end of a
            // signal.
            playbackMarker.Rpm = 0u;
            playbackMarker.Value = 0u;
            if (signalHistory.RpmSignal.RangeX.Includes(low))
            {
                // Takes the sample one past the index ConvertX returns for low. An
                // ArgumentOutOfRangeException from any of these lookups ends the block early, and
                // readouts not yet set keep their zero.
                int index = signalHistory.RpmSignal.ConvertX(low) + 1;
                playbackMarker.Rpm = (uint)signalHistory.RpmSignal.Data[index].Y;
            }
            else if (low < signalHistory.RpmSignal.RangeX.Low)
            {
                playbackMarker.Rpm = (uint)signalHistory.RpmSignal.Data.FirstOrDefault().Y;
            }
            if (signalHistory.RoadSpeedSignal.RangeX.Includes(low))
            {
                int roadSpeedIndex = signalHistory.RoadSpeedSignal.ConvertX(low) + 1;
                playbackMarker.Value = (uint)signalHistory.RoadSpeedSignal.Data[roadSpeedIndex].Y;
            }
            else if (low < signalHistory.RoadSpeedSignal.RangeX.Low)
            {
                playbackMarker.Value = (uint)signalHistory.RoadSpeedSignal.Data.FirstOrDefault().Y;
            }
        }
        catch (ArgumentOutOfRangeException)
        {
        }
        signalMarkers = signalHistory.SignalMarkers;
        // Markers are only re-added when the count differs. Existing time markers are removed
        // first, then every mark is added again.
        if (signalView.Marker.Count((Marker m) => m is NoiseVibrationHarshness.Gui.TimeSignal.SignalViewMarkers.SignalTimeMarker) != signalMarkers.Count)
        {
            foreach (NoiseVibrationHarshness.Gui.TimeSignal.SignalViewMarkers.SignalTimeMarker oldMarker in signalView.Marker.OfType<NoiseVibrationHarshness.Gui.TimeSignal.SignalViewMarkers.SignalTimeMarker>().ToArray())
            {
                signalView.Marker.Remove(oldMarker);
            }
            foreach (NoiseVibrationHarshness.SignalHistory.SignalMark item in signalMarkers)
            {
                signalView.Marker.Add(new NoiseVibrationHarshness.Gui.TimeSignal.SignalViewMarkers.SignalTimeMarker(item)
                {
                    SetLineForeColor = Color.Green
                });
            }
        }
        RefreshSafe();
    }

    public void StepForward()
    {
        if (!interfaceManager.Capturing)
        {
            interfaceManager.SignalHistory.Forward();
            double start = interfaceManager.SignalHistory.CurrentSignalMarker.Start;
            interfaceManager.ScrollData(start);
        }
    }

    public void StepBack()
    {
        if (!interfaceManager.Capturing)
        {
            interfaceManager.SignalHistory.Back();
            double start = interfaceManager.SignalHistory.CurrentSignalMarker.Start;
            interfaceManager.ScrollData(start);
        }
    }

    /// <summary>
    /// Resets the rpm range when a controller exists, clears the manager's selection and the plot,
    /// and hides the accelerometer and microphone axes. RefreshSignals shows them again through
    /// ConfigureSignalChannel.
    /// </summary>
    public void ClearView()
    {
        if (vibrationController != null)
        {
            signalView.Channel[RpmChannelIndex].RangeY = new RangeD(0.0, vibrationController.RpmRange);
        }
        interfaceManager.ClearCurrentSelection();
        signalView.Clear();
        signalView.AxesY[0].Visible = (signalView.AxesY[1].Visible = false);
    }

    /// <summary>
    /// Safe to call from any thread. With a handle and a foreign thread it reposts itself with
    /// BeginInvoke; on the UI thread, or before a handle exists, it sets the range directly. The
    /// plot picks the range up on the next RefreshSignals or ClearView.
    /// </summary>
    internal void SetRpmRange(double rpm)
    {
        if (this.IsHandleCreated && this.InvokeRequired)
        {
            this.BeginInvoke((MethodInvoker)delegate
            {
                SetRpmRange(rpm);
            });
        }
        else if (!base.InvokeRequired && vibrationController != null)
        {
            vibrationController.RpmRange = (float)rpm;
        }
    }

    /// <summary>
    /// Uses the same thread handling as SetRpmRange; it stores the upper bound and passes the
    /// speed's unit on, which refreshes the selection when the unit changed.
    /// </summary>
    internal void SetRoadSpeed(VehicleSpeed speed)
    {
        if (this.IsHandleCreated && this.InvokeRequired)
        {
            this.BeginInvoke((MethodInvoker)delegate
            {
                SetRoadSpeed(speed);
            });
        }
        else if (!base.InvokeRequired && vibrationController != null)
        {
            vibrationController.RoadSpeedRangeUpperBound = (float)speed.Value;
            SetRoadSpeedUnit(speed.Units);
        }
    }

    /// <summary>
    /// unit is dereferenced only when a unit is already stored; a changed unit reaches the playback
    /// marker through RefreshSelection.
    /// </summary>
    internal void SetRoadSpeedUnit(UnitBase unit)
    {
        // A null stored unit counts as different. roadSpeedUnit stays null when no common
        // options are registered.
        if (roadSpeedUnit == null || unit.Name != roadSpeedUnit.Name)
        {
            roadSpeedUnit = unit;
            RefreshSelection();
        }
    }

    /// <summary>
    /// Wires the menu's end of export to ContextMenuToggled and its start of export to a
    /// synchronous run on the UI thread. Its save directory request goes to LabelRequested and its
    /// opening goes to OnContextMenuOpening.
    /// </summary>
    private void InitializeContextMenu(Action<Func<ISignalHistorySavable>> saveHandler)
    {
        contextMenu = new TimeSignalContextMenu(saveHandler);
        contextMenu.EndExport += new System.Action<bool>(OnContextMenuToggled);
        contextMenu.StartExport += new Action<Action>(InvokeOnUiThread);
        contextMenu.GetLastValidSaveDirectory += new Func<string>(OnLabelRequested);
        contextMenu.Opening += new CancelEventHandler(OnContextMenuOpening);
        signalView.ContextMenuStrip = contextMenu;
    }

    private void OnContextMenuToggled(bool toggled)
    {
        ContextMenuToggled?.Invoke(toggled);
    }

    private string OnLabelRequested()
    {
        if (LabelRequested != null)
        {
            return LabelRequested();
        }
        // Returns an empty string when nobody subscribed.
        return string.Empty;
    }

    /// <summary>
    /// Items are disabled first, so every early return leaves the menu with them disabled.
    /// </summary>
    private void OnContextMenuOpening(object sender, EventArgs e)
    {
        TimeSignalContextMenu menu = sender as TimeSignalContextMenu;
        if (menu == null || menu.SourceControl == null)
        {
            return;
        }
        menu.DisableItems();
        ISignalViewChannel channel = signalView.Channel.FirstOrDefault((ISignalViewChannel x) => x.Signal != null);
        if (channel == null || channel.Signal == null)
        {
            return;
        }
        Point point = menu.SourceControl.PointToClient(Cursor.Position);
        // LimitToScreen changes only points outside the plot, so a mismatch means the click was
        // outside it.
        if (point != signalView.LimitToScreen(point))
        {
            return;
        }
        // Converts the click into signal coordinates of channel 0.
        PointD pointD = signalView.ClientToSignal(0, point);
        menu.ClickPoint = pointD;
        menu.SelectedMarker = FindMarkerAt(point);
        // The click counts as within data when the signal has a nonzero span and the click is at
        // or before its end. Export needs no capture running, a current selection, and a selection
        // that overlaps the signal.
        bool clickWithinData = channel.Signal.RangeX.Length > 0.0 && channel.Signal.RangeX.High >= menu.ClickPoint.X;
        bool exportEnabled = !interfaceManager.Capturing && interfaceManager.CurrentSelection != null && channel.Signal.RangeX.Intersects(selection);
        // Axis 1 is visible only when a microphone signal is present, as set by
        // ConfigureSignalChannel.
        bool visible = signalView.AxesY[1].Visible;
        menu.SaveInProgressChanged(clickWithinData);
        menu.SetExportEnabled(exportEnabled, visible);
        menu.RebuildChannelMenu();
        if (clickWithinData && menu.SelectedMarker != null)
        {
            menu.InitialDirectoryProvider(true);
        }
    }

    /// <summary>
    /// Axis and channel visibility follow whether a signal exists. A signal whose peak exceeds the
    /// threshold is autoscaled; otherwise the scale is fixed at plus or minus threshold. With
    /// threshold 2, a peak of 1.5 gives -2..2, and a peak of 3 autoscales.
    /// </summary>
    private void ConfigureSignalChannel(int index, Signal signal, double threshold)
    {
        signalView.Channel[index].AxisYIndex = index;
        signalView.AxesY[index].Visible = (signalView.Channel[index].Visible = signal != null);
        if (signal != null)
        {
            if (signal.RangeY.High > threshold)
            {
                signalView.Channel[index].AutoScale = true;
                signalView.Channel[index].AutoScaleY = true;
            }
            else
            {
                signalView.Channel[index].AutoScaleY = false;
                signalView.Channel[index].RangeY = new RangeD(0.0 - threshold, threshold);
            }
        }
        signalView.Channel[index].Signal = signal;
    }

    /// <summary>
    /// Posts Refresh to the UI thread without waiting when called from another thread with a
    /// handle; otherwise it refreshes inline.
    /// </summary>
    private void RefreshSafe()
    {
        if (base.IsHandleCreated && base.InvokeRequired)
        {
            base.BeginInvoke(new MethodInvoker(Refresh));
        }
        else if (!base.InvokeRequired)
        {
            Refresh();
        }
    }

    /// <summary>
    /// Returns the last time marker in collection order whose last drawn bounds contain the point,
    /// so a later marker wins on overlap. Returns null if none matches or none has been drawn yet.
    /// </summary>
    private NoiseVibrationHarshness.Gui.TimeSignal.SignalViewMarkers.SignalTimeMarker FindMarkerAt(Point location)
    {
        NoiseVibrationHarshness.Gui.TimeSignal.SignalViewMarkers.SignalTimeMarker signalTimeMarker = null;
        foreach (NoiseVibrationHarshness.Gui.TimeSignal.SignalViewMarkers.SignalTimeMarker item in signalView.Marker.OfType<NoiseVibrationHarshness.Gui.TimeSignal.SignalViewMarkers.SignalTimeMarker>())
        {
            if (item.LastDrawnLocation != null && item.LastDrawnLocation.Contains(location))
            {
                signalTimeMarker = item;
            }
        }
        return signalTimeMarker;
    }

    /// <summary>
    /// SetSelection creates at most one line marker and one playback marker, so taking the first of
    /// each type finds the only one.
    /// </summary>
    private FixedLineMarker GetLineMarker()
    {
        return signalView.Marker.OfType<FixedLineMarker>().FirstOrDefault();
    }

    private PlaybackMarker GetPlaybackMarker()
    {
        return signalView.Marker.OfType<PlaybackMarker>().FirstOrDefault();
    }

    /// <summary>
    /// The selection changes only during a left-button drag while neither capturing nor playing;
    /// the cursor is updated on every move.
    /// </summary>
    private void OnSignalViewMouseMove(object sender, MouseEventArgs e)
    {
        if (!interfaceManager.Capturing && !interfaceManager.Playing && dragStartRange != null && e.Button == MouseButtons.Left)
        {
            UpdateSelectionFromDrag(sender as SignalView, e);
            Refresh();
        }
        UpdateCursor(e);
    }

    /// <summary>
    /// Works in signal units measured from the press. Moving the whole selection shifts the start
    /// range by the mouse offset: 10..20 pressed at 15 and now at 18 gives 13..23. An edge drag
    /// keeps the opposite edge fixed, and Min/Max let it cross over: dragging the low edge of
    /// 10..20 to 25 gives 20..25. A new selection spans press to pointer.
    /// </summary>
    private void UpdateSelectionFromDrag(SignalView view, MouseEventArgs e)
    {
        Point mouseDownPos = view.MouseDownPos;
        Point location = e.Location;
        if (mouseDownPos != location)
        {
            double currentX = view.XAxis.ScreenToSignalX(location.X);
            double mouseDownX = view.XAxis.ScreenToSignalX(mouseDownPos.X);
            if (draggingSelection)
            {
                selection.Low = currentX - mouseDownX + dragStartRange.Low;
                selection.High = currentX - mouseDownX + dragStartRange.High;
            }
            else if (draggingLowEdge)
            {
                selection.Low = Math.Min(dragStartRange.High, currentX);
                selection.High = Math.Max(dragStartRange.High, currentX);
            }
            else if (draggingHighEdge)
            {
                selection.Low = Math.Min(dragStartRange.Low, currentX);
                selection.High = Math.Max(dragStartRange.Low, currentX);
            }
            else
            {
                selection.Low = Math.Min(mouseDownX, currentX);
                selection.High = Math.Max(mouseDownX, currentX);
            }
            // The selection is pulled back inside the axis by setting low to the axis start or end
            // and restoring the drag start length. For a new selection that is the length of the
            // previous selection.
            if (selection.Low < view.XAxis.RangeX.Low)
            {
                selection.Low = view.XAxis.RangeX.Low;
                selection.Length = dragStartRange.Length;
            }
            else if (selection.Low > view.XAxis.RangeX.High)
            {
                selection.Low = view.XAxis.RangeX.High;
                selection.Length = dragStartRange.Length;
            }
            // The selection field above has already changed even while selectionFixed is set; only
            // the marker update is skipped then.
            RefreshSelection();
        }
    }

    /// <summary>
    /// Cursor priority: an active drag decides first, then a hit on the playback marker, then a
    /// position inside the selection, then the edge bands, then the default.
    /// </summary>
    private void UpdateCursor(MouseEventArgs e)
    {
        double mouseX = signalView.XAxis.ScreenToSignalX(e.X);
        if (dragStartRange != null)
        {
            if (draggingSelection)
            {
                Cursor = VelbebexCursors.HandClosed;
            }
            else if (draggingLowEdge || draggingHighEdge)
            {
                Cursor = Cursors.VSplit;
            }
            else
            {
                Cursor = Cursors.Default;
            }
        }
        else if (playbackMarker != null && playbackMarker.HitTest(e))
        {
            Cursor = Cursors.Default;
        }
        else if (mouseX > selection.Low && mouseX < selection.High)
        {
            Cursor = VelbebexCursors.HandOpen;
        }
        else if (e.X > signalView.XAxis.SignalToScreenX(selection.Low) - EdgeTolerance && e.X < signalView.XAxis.SignalToScreenX(selection.High) + EdgeTolerance)
        {
            Cursor = Cursors.VSplit;
        }
        else
        {
            Cursor = Cursors.Default;
        }
    }

    /// <summary>
    /// Any button stops playback first; only a left press while not capturing goes further.
    /// </summary>
    private void OnSignalViewMouseDown(object sender, MouseEventArgs e)
    {
        if (interfaceManager.Playing)
        {
            interfaceManager.Stop(false);
        }
        if (!interfaceManager.Capturing && e.Button == MouseButtons.Left)
        {
            // A hit on the playback marker never starts a drag. The event fires only with a
            // subscriber and a marker position inside the rpm signal's range; otherwise the click
            // does nothing.
            if (playbackMarker != null && playbackMarker.HitTest(e))
            {
                if (PlaybackMarkerClicked != null)
                {
                    XYSignalD rpmSignal = interfaceManager.SignalHistory.RpmSignal;
                    double x = playbackMarker.RangeX.Low;
                    if (rpmSignal != null && !rpmSignal.RangeX.Excludes(x))
                    {
                        // All values are read at the marker's start. Rpm is 0 for an empty signal,
                        // and road speed and gear stay 0 when their signals don't cover that
                        // point.
                        int rpm = ((rpmSignal.DataLength != 0) ? (int)rpmSignal.GetY(x) : 0);
                        int roadSpeed = 0;
                        int gearNumber = 0;
                        XYSignalD roadSpeedSignal = interfaceManager.SignalHistory.RoadSpeedSignal;
                        if (roadSpeedSignal != null && roadSpeedSignal.DataLength != 0 && roadSpeedSignal.RangeX.Includes(x))
                        {
                            roadSpeed = (int)interfaceManager.SignalHistory.RoadSpeedSignal.GetY(x);
                        }
                        if (interfaceManager.SignalHistory.GearSignal != null)
                        {
                            gearNumber = interfaceManager.SignalHistory.GearAt(x);
                        }
                        PlaybackMarkerClicked(rpm, roadSpeed, gearNumber, Cursor.Position);
                        RefreshSelection();
                        return;
                    }
                }
            }
            else
            {
                // Copied, so later edits to selection during the drag don't change the reference
                // range.
                dragStartRange = new RangeD(selection);
                int lowEdgeX = signalView.XAxis.SignalToScreenX(selection.Low);
                int highEdgeX = signalView.XAxis.SignalToScreenX(selection.High);
                draggingSelection = e.X > lowEdgeX && e.X < highEdgeX;
                draggingLowEdge = e.X > lowEdgeX - EdgeTolerance && e.X < lowEdgeX;
                draggingHighEdge = e.X < highEdgeX + EdgeTolerance && e.X > highEdgeX;
                UpdateCursor(e);
            }
        }
    }

    /// <summary>
    /// Applies the last drag step and ends the drag. A selection running past the axis end is slid
    /// back so it ends there with the drag start length: axis 0..60, length 10 and high 63 give
    /// 50..60.
    /// </summary>
    private void OnSignalViewMouseUp(object sender, MouseEventArgs e)
    {
        if (!interfaceManager.Capturing && !interfaceManager.Playing && dragStartRange != null && e.Button == MouseButtons.Left)
        {
            SignalView view = sender as SignalView;
            UpdateSelectionFromDrag(view, e);
            if (view != null && selection.High > view.XAxis.RangeX.High)
            {
                selection.Low = view.XAxis.RangeX.High - dragStartRange.Length;
                selection.Length = dragStartRange.Length;
                RefreshSelection();
            }
            dragStartRange = null;
            // The manager scrolls to the new selection only while the history reports an active
            // signal.
            if (interfaceManager.SignalHistory.SignalActive)
            {
                ScrollToSelection();
            }
            UpdateCursor(e);
            Refresh();
        }
    }

    /// <summary>
    /// Passes the selection's low edge and its span to the manager.
    /// </summary>
    private void ScrollToSelection()
    {
        if (!interfaceManager.Capturing && selection != null)
        {
            double length = selection.High - selection.Low;
            interfaceManager.ScrollData(selection.Low, length);
        }
    }

    /// <summary>
    /// Runs the action synchronously, blocking the caller until the UI thread finishes it, unlike
    /// the BeginInvoke calls elsewhere.
    /// </summary>
    private void InvokeOnUiThread(Action action)
    {
        if (InvokeRequired)
        {
            Invoke(action);
            return;
        }
        action();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            components?.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Designer-style defaults: two stacked channels, no mouse mode and an x range of 0..1, most of
    /// which AttachInterfaceManager overrides. The three mouse handlers that drive the selection
    /// are attached here.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TimeSignalControl));
        BrivaVik.Controls.Grid grid = new BrivaVik.Controls.Grid();
        RangeD rangeD = new RangeD();
        signalView = new NoiseVibrationHarshness.Gui.SignalViewGearChange();
        SuspendLayout();
        signalView.AutoScale = false;
        signalView.AutoScaleX = false;
        signalView.AutoScaleY = false;
        signalView.BackColor = SystemColors.Control;
        signalView.BorderStyle = BorderStyle.FixedSingle;
        signalView.ChannelBackColor = Color.White;
        signalView.ChannelCount = 2;
        signalView.ChannelLayout = ChannelLayouts.Stacked;
        resources.ApplyResources(signalView, "_signalHistoryCompleteSignal");
        grid.Color = Color.LightGray;
        grid.DashStyle = DashStyle.Solid;
        grid.Visible = true;
        signalView.Grid = grid;
        signalView.GridVisible = true;
        signalView.MasterYAxis = 0;
        signalView.MouseMode = MouseModes.None;
        signalView.MouseZooming = ScrollBars.None;
        signalView.Name = "_signalHistoryCompleteSignal";
        rangeD.High = 1.0;
        rangeD.Length = 1.0;
        rangeD.Low = 0.0;
        signalView.RangeX = rangeD;
        signalView.ShowXAxis = true;
        signalView.ShowYAxis = false;
        signalView.Signal = null;
        signalView.XAxisColor = SystemColors.ControlText;
        signalView.MouseDown += new MouseEventHandler(OnSignalViewMouseDown);
        signalView.MouseMove += new MouseEventHandler(OnSignalViewMouseMove);
        signalView.MouseUp += new MouseEventHandler(OnSignalViewMouseUp);
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(signalView);
        Name = "TimeSignalUserControl";
        ResumeLayout(false);
    }
}
