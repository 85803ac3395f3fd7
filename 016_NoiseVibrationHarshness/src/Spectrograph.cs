/*
 * Draws a waterfall spectrogram in a Windows Forms control. A series of FFT spectra is stacked
 * diagonally from a back slice at the top to a front slice at the bottom, with a frequency axis
 * under the front slice, a time axis along the diagonal and magnitude scales beside the back
 * slice. Callers push slices through UpdateResults and set the axis ranges through the range
 * properties; each change rebuilds one cached bitmap in CreateImage, which Print and OnPaint copy
 * to the screen, building it first if none exists. Mouse drags change zoom factors and a diagonal
 * pan ratio, clear the polyline cache and redraw; tag labels recorded while drawing serve tooltips
 * and raise VibrationClicked. innerSync guards range and zoom reads, outerSync guards the data
 * list, image, cache and drag changes, and dictionarySync guards the label rectangles.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Vibrations;

using Velbebex.Automotive.DSP;
using Velbebex.Common;
using Velbebex.Common.Controls;
using Velbebex.Common.ExtensionMethods;
using MelnoZa.Common;
using MelnoZa.Common.Controls;
using BrivaVik;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;

using ColorExtensions = Velbebex.Common.ExtensionMethods.ColorExtensions;
using IEnumerableTools = QuavoRix.IEnumerableTools;
using ToolTip = MelnoZa.Common.Controls.ToolTip.ToolTip;

using vaacr = NoiseVibrationHarshness.AnalyserUnit.VibrationAnalyserAllChannelResults;

internal partial class Spectrograph: UserControl, IPrintable
{
    #region Private Constants

    /// <summary>
    /// Tick intervals on the bottom frequency axis: 10 intervals give 11 ticks, from 0 to the
    /// visible high frequency.
    /// </summary>
    private const Int32 horizontalBarCount = 10;

    /// <summary>
    /// Intervals on the magnitude scales beside the back slice; the time diagonal also draws this
    /// many ticks.
    /// </summary>
    private const Int32 verticalBarCount = 5;

    /// <summary>
    /// Divisor for the x step of the time ticks along the diagonal; it equals verticalBarCount, so
    /// the ticks stay on the diagonal line.
    /// </summary>
    private const Int32 rightMarginBarCount = 5;

    /// <summary>
    /// Not read by the drawing code.
    /// </summary>
    private const Int32 bottomMarginBarCount = 4;

    /// <summary>
    /// Divisor for the y step of the time ticks and for the time label values along the diagonal.
    /// </summary>
    private const Int32 leftMarginBarCount = 5;

    /// <summary>
    /// Starting pan ratio. It places the back slice 85% of the free width to the right and the
    /// front slice 15%, so the time axis starts on the right side.
    /// </summary>
    private const Single defaultHorizontalRatio = 0.85f;

    #endregion

    #region Private Structures

    /// <summary>
    /// Key of minMaxPlotCache: one cached polyline per channel and slice data range.
    /// </summary>
    [DebuggerDisplay("{Channel} : {RangeD}")]
    private readonly struct SpectrumCacheKey
    {
        public readonly Int32 Channel;

        public readonly RangeD Range;

        public SpectrumCacheKey(Int32 channel, RangeD range)
        {
            // Zero-initialises every field first, because a struct constructor must assign all
            // fields before it returns.
            this = new SpectrumCacheKey();
            Channel = channel;
            Range = range;
        }

        public override Int32 GetHashCode()
        {
            // Multiplication binds tighter than XOR, so this is (Channel * 397) ^ range hash; for
            // channel 2 that is 794 XOR the range hash, and a null range adds 0.
            return Channel * 397 ^ (Range != null ? Range.GetHashCode() : 0);
        }
    }

    #endregion

    #region Public Delegates

    /// <summary>
    /// Raised with the vibration whose tag label was clicked on the plot.
    /// </summary>
    public delegate void VibrationClickedHandler(Control sender, Vibration vibration);

    #endregion

    #region Public Events

    public event VibrationClickedHandler VibrationClicked;

    #endregion

    #region Public Properties

    public Int32 Page { get; set; }

    public Int32 PrintHeight { get; set; }

    /// <summary>
    /// Bottom-axis range, stored in magnitudeRange; CreateImage scales it by verticalZoom to get
    /// the visible part.
    /// </summary>
    public RangeD FrequencyRange
    {
        get
        {
            lock (innerSync)
                return magnitudeRange;
        }
        set
        {
            // The visible upper limit is read before the range changes and written back after, so
            // verticalZoom is recomputed against the new range. For example, high 1000 at zoom 0.5
            // shows 500; a new high of 2000 then gives zoom 0.25, and a new high of 200 gives 2.5,
            // clamped to 1.
            lock (outerSync)
            {
                RangeD temp = VisibleFrequencyRange;
                magnitudeRange = value;
                VisibleFrequencyRange = temp;
                minMaxPlotCache.Clear();
                // BeginInvoke needs a window handle, so before the handle exists only the stored
                // range changes.
                if (IsHandleCreated)
                {
                    CreateImage();
                    BeginInvoke(new MethodInvoker(Refresh));
                }
            }
        }
    }

    /// <summary>
    /// Always starts at 0 and ends at verticalZoom times the full high; it is null while no
    /// frequency range is set.
    /// </summary>
    public RangeD VisibleFrequencyRange
    {
        get
        {
            return FrequencyRange == null ? null : new RangeD(0, verticalZoom * FrequencyRange.High);
        }
        set
        {
            // Only value.High is used. The ratio is clamped to 0.1..1, so the view never exceeds
            // the full range nor narrows below a tenth of it; a null value resets the zoom to 1.
            if (FrequencyRange != null && value != null)
                verticalZoom = (Single)Math.Min(1, Math.Max(0.1, value.High / FrequencyRange.High));
            else
                verticalZoom = 1;
        }
    }

    /// <summary>
    /// Magnitude range for the acceleration scale: the stored range with its Length multiplied by
    /// horizontalZoom, so zoom 2 doubles the span shown.
    /// </summary>
    public RangeD LeftAxisRange
    {
        get
        {
            lock (outerSync)
            {
                if (spectrumTime == null)
                    return null;

                // The range is cloned so that scaling the length never changes the stored
                // spectrumTime.
                RangeD result = spectrumTime.Clone();
                result.Length *= horizontalZoom;
                return result;
            }
        }
        set
        {
            lock (outerSync)
            {
                spectrumTime = value;
                // A newly set range always starts unzoomed.
                horizontalZoom = 1;
                minMaxPlotCache.Clear();
                if (IsHandleCreated)
                {
                    CreateImage();
                    BeginInvoke(new MethodInvoker(Refresh));
                }
            }
        }
    }

    /// <summary>
    /// Magnitude range for the non-acceleration scale, built from order and orderZoom in the same
    /// way as LeftAxisRange.
    /// </summary>
    public RangeD RightAxisRange
    {
        get
        {
            lock (outerSync)
            {
                if (order == null)
                    return null;

                RangeD result = order.Clone();
                result.Length *= orderZoom;
                return result;
            }
        }
        set
        {
            lock (outerSync)
            {
                order = value;
                orderZoom = 1;
                minMaxPlotCache.Clear();
                if (IsHandleCreated)
                {
                    CreateImage();
                    BeginInvoke(new MethodInvoker(Refresh));
                }
            }
        }
    }

    /// <summary>
    /// Returns a copy taken under dictionarySync, so the UI thread can enumerate the labels while
    /// CreateImage clears and refills the original.
    /// </summary>
    private Dictionary<Vibration, RectangleF> vibrationLabelsMap
    {
        get
        {
            Dictionary<Vibration, RectangleF> result;
            lock (dictionarySync)
                result = new Dictionary<Vibration, RectangleF>(vibrationLabels.Distinct().ToDictionary(x => x.Key, x => x.Value));

            return result;
        }
    }

    #endregion

    #region Private Fields

    /// <summary>
    /// Slices currently shown, each holding a peak result for markers and per-channel FFT results;
    /// the index of the first decides the unit, markers and sample scale.
    /// </summary>
    private readonly List<vaacr> peakFftAllChannelResultsForCurrentDisplayMode = new();

    /// <summary>
    /// Polylines already reduced to one point per pixel. The key holds only channel and data range,
    /// so every change of zoom, range, size or pan must clear this cache.
    /// </summary>
    private readonly Dictionary<SpectrumCacheKey, PointF[]> minMaxPlotCache = new();

    private readonly Object innerSync = new();

    private readonly Object outerSync = new();

    private readonly Object dictionarySync = new();

    /// <summary>
    /// Screen rectangle of each drawn tag label, keyed by vibration and rebuilt on every
    /// CreateImage.
    /// </summary>
    private readonly Dictionary<Vibration, RectangleF> vibrationLabels = new();

    private readonly ToolTip vibrationLabelToolTip = new();

    /// <summary>
    /// Bitmap the size of the control, drawn by CreateImage and copied by Print; OnResize disposes
    /// it so the next build matches the new size.
    /// </summary>
    private Image backgroundImage;

    private RangeD magnitudeRange;

    private RangeD spectrumTime;

    private RangeD order;

    /// <summary>
    /// Column of acceleration-scale labels; a vertical drag there changes horizontalZoom. Set by
    /// DrawVerticalScaleBar.
    /// </summary>
    private RectangleF zoomHorizontalZoneBounds = RectangleF.Empty;

    /// <summary>
    /// Column of the other magnitude labels; a vertical drag there changes orderZoom.
    /// </summary>
    private RectangleF zoomVerticalZoneBounds = RectangleF.Empty;

    /// <summary>
    /// Strip below the front slice's frequency axis; a horizontal drag there changes verticalZoom.
    /// </summary>
    private RectangleF panZoneBounds = RectangleF.Empty;

    private Single verticalZoom = 1;

    private Single horizontalZoom = 1;

    private Single orderZoom = 1;

    /// <summary>
    /// Pan ratio that places the back slice (ratio) and front slice (1 - ratio) within the free
    /// width; a ratio above 0.5 puts the time axis on the right.
    /// </summary>
    private Single sizeToReset = defaultHorizontalRatio;

    private Single savedHorizontalTimeRatio = 1.0f;

    /// <summary>
    /// Plot area inside fixed margins, set in OnResize; the slices and the time diagonal fit in it.
    /// </summary>
    private Rectangle bounds;

    /// <summary>
    /// Drag anchors. Point.Empty means no drag of that kind is in progress, and OnMouseUp resets
    /// all three.
    /// </summary>
    private Point panStartPoint;

    private Point horizonZoomPoint;

    private Point verticalZoomPoint;

    /// <summary>
    /// Zoom factor at drag start; each move computes the new zoom from it and not from the previous
    /// move.
    /// </summary>
    private Single savedZoom;

    /// <summary>
    /// Time span of all current slices; each slice's data range start is placed on the diagonal
    /// relative to it.
    /// </summary>
    private RangeD defaultSpectrumRange;

    /// <summary>
    /// Tells which label column started the drag through verticalZoomPoint: true for the
    /// non-acceleration column.
    /// </summary>
    private Boolean isSelectedOrderVertical;

    /// <summary>
    /// Units found during the last scale-bar drawing; OnMouseMove passes them to GraphScales to
    /// limit zooming in.
    /// </summary>
    private SIUnitBase unitBaseSpectrumTime;

    private SIUnitBase unitBaseSpectrumOrder;

    private System.ComponentModel.IContainer components;

    #endregion

    #region Constructor

    public Spectrograph()
    {
        InitializeComponent();
    }

    #endregion

    #region Public methods

    /// <summary>
    /// The list is copied, but the slices themselves are not. When data.Count equals yoffset the
    /// call waits for the lock; otherwise it tries once and drops the update if a redraw or drag
    /// holds outerSync. Only the bitmap is rebuilt; nothing here invalidates the control.
    /// </summary>
    public void UpdateResults(List<vaacr> data, Int32 yoffset, RangeD xSpectrumRange)
    {
        if (Monitor.TryEnter(outerSync, data.Count == yoffset ? Timeout.Infinite : 0))
        {
            peakFftAllChannelResultsForCurrentDisplayMode.Clear();
            peakFftAllChannelResultsForCurrentDisplayMode.AddRange(data);
            // Time span of the slices, used to place them along the diagonal and to label the time
            // axis.
            defaultSpectrumRange = xSpectrumRange;

            minMaxPlotCache.Clear();
            CreateImage();
            Monitor.Exit(outerSync);
        }
    }

    public void ClearResults()
    {
        lock (outerSync)
        {
            peakFftAllChannelResultsForCurrentDisplayMode.Clear();
            minMaxPlotCache.Clear();

            // The pan ratio returns to its default, so the next data set starts at the standard
            // perspective.
            sizeToReset = defaultHorizontalRatio;
            CreateImage();
        }
    }

    /// <summary>
    /// Scales the cached bitmap into r. The source rectangle is the full control size, and the
    /// image attributes follow Enabled.
    /// </summary>
    public void Print(Graphics g, Rectangle r)
    {
        lock (outerSync)
        {
            if (backgroundImage == null)
                CreateImage();

            // CreateImage leaves the image null while the size is zero or a range is missing, and
            // then nothing is drawn.
            if (backgroundImage != null)
                g.DrawImage(backgroundImage, r, 0, 0, Width, Height, GraphicsUnit.Pixel,
                    Enabled ? ColourMatricies.EnabledImageAttributes : ColourMatricies.DisabledImageAttributes);
        }
    }

    #endregion

    #region Protected methods

    protected override void OnMouseDown(MouseEventArgs a)
    {
        if (a.Button == MouseButtons.Left)
        {
            // A press on a tag label starts no drag, so the matching mouse-up only raises
            // VibrationClicked.
            foreach (RectangleF labelRectangleF in vibrationLabelsMap.Values)
            {
                if (labelRectangleF.Contains(a.Location))
                    return;
            }

            // Zones are tested in this order: both label columns, then the frequency strip, then
            // the plot area. The first match decides the kind of drag.
            if (zoomHorizontalZoneBounds.Contains(a.Location))
            {
                verticalZoomPoint = a.Location;
                savedZoom = horizontalZoom;
                Cursor = VelbebexCursors.HandClosed;
                this.isSelectedOrderVertical = false;
            }
            else if (zoomVerticalZoneBounds.Contains(a.Location))
            {
                verticalZoomPoint = a.Location;
                savedZoom = orderZoom;
                Cursor = VelbebexCursors.HandClosed;
                this.isSelectedOrderVertical = true;
            }
            else if (panZoneBounds.Contains(a.Location))
            {
                horizonZoomPoint = a.Location;
                savedZoom = verticalZoom;
                Cursor = VelbebexCursors.HandClosed;
            }
            else if (bounds.Contains(a.Location))
            {
                // Pan drags start from the current ratio, so consecutive drags add up.
                savedHorizontalTimeRatio = sizeToReset;
                panStartPoint = a.Location;
                Cursor = VelbebexCursors.HandClosed;
            }
        }

        base.OnMouseDown(a);
    }

    protected override void OnResize(EventArgs a)
    {
        lock (outerSync)
        {
            backgroundImage?.Dispose();
            minMaxPlotCache.Clear();
            backgroundImage = null;
            // Margins are 45 px left, 30 top, 60 right and 25 bottom.
            bounds = new Rectangle(45, 30, Width - 105, Height - 55);

            // A third of the plot height is the depth of the stack. At 800x400 the bounds are
            // 695x345, barLength is 115, each slice is 580x230, and the 115 px left over in both
            // directions is the diagonal shift between back and front slices.
            var barLength = bounds.Height / 3;
            barSize = new Size(bounds.Width - barLength, barLength * 2);
        }

        Invalidate();
        base.OnResize(a);
    }

    protected override void OnPaint(PaintEventArgs a)
    {
        base.OnPaint(a);
        // Painting only copies the bitmap; all drawing happens in CreateImage.
        Print(a.Graphics, new Rectangle(0, 0, Width, Height));
    }

    private Size barSize;
    protected override void OnMouseMove(MouseEventArgs a)
    {
        if (panStartPoint != Point.Empty)
        {
            lock (outerSync)
            {
                //pan horizontal
                sizeToReset = Math.Min(1.5f, Math.Max(-0.5f, savedHorizontalTimeRatio + (4 * (panStartPoint.X - a.X) / (Single)barSize.Width)));
                minMaxPlotCache.Clear();
                RefreshImageDelayed();
            }
        }
        else if (verticalZoomPoint != Point.Empty) //zoom vertical
        {
            lock (outerSync)
            {
                // Requiring a.Y above the column bottom keeps the divisor negative and non-zero.
                if (horizonZoomPoint.Y != a.Y && a.Y < zoomHorizontalZoneBounds.Bottom && !isSelectedOrderVertical)
                {
                    RangeD oldRange = LeftAxisRange * savedZoom;
                    // The zoom scales by start distance over current distance from the column
                    // bottom. With the bottom at 260 and a start at 160, moving to 210 doubles the
                    // zoom (a wider range, zooming out), and moving to 60 halves it.
                    horizontalZoom = savedZoom * (verticalZoomPoint.Y - zoomHorizontalZoneBounds.Bottom) / (a.Y - zoomHorizontalZoneBounds.Bottom);
                    // Widening is always accepted. Narrowing is kept only while oldRange.High is
                    // above the low threshold GraphScales gives for the unit; otherwise the zoom
                    // returns to its start value.
                    if (savedZoom < horizontalZoom || oldRange.High > GraphScales.GetFftGraphLowThreshold(unitBaseSpectrumTime))
                    {
                        minMaxPlotCache.Clear();
                        RefreshImageDelayed();
                    }
                    else
                        horizontalZoom = savedZoom;
                }
                else if (horizonZoomPoint.Y != a.Y && a.Y < zoomVerticalZoneBounds.Bottom && isSelectedOrderVertical)
                {
                    RangeD oldRange = RightAxisRange * savedZoom;
                    // Same rule as above for the non-acceleration scale and orderZoom.
                    orderZoom = savedZoom * (verticalZoomPoint.Y - zoomVerticalZoneBounds.Bottom) / (a.Y - zoomVerticalZoneBounds.Bottom);
                    if (savedZoom < orderZoom || oldRange.High > GraphScales.GetFftGraphLowThreshold(unitBaseSpectrumOrder))
                    {
                        minMaxPlotCache.Clear();
                        RefreshImageDelayed();
                    }
                    else
                        orderZoom = savedZoom;
                }
            }
        }
        else if (horizonZoomPoint != Point.Empty) //zoom horizontal
        {
            lock (outerSync)
            {
                if (horizonZoomPoint.X != a.X && a.X > panZoneBounds.Left)
                {
                    // The ratio uses distances from the strip's left edge: with the edge at 62, a
                    // start at 362 and the mouse at 662, the zoom halves and shows half the
                    // frequencies.
                    verticalZoom = savedZoom * (horizonZoomPoint.X - panZoneBounds.Left) / (a.X - panZoneBounds.Left);
                    // Same 0.1..1 clamp as the VisibleFrequencyRange setter.
                    verticalZoom = Math.Min(1, Math.Max(0.1f, verticalZoom));
                    minMaxPlotCache.Clear();
                    RefreshImageDelayed();
                }
            }
        }
        else
        {
            // Without a drag, moving only updates the tooltip and the cursor shape.
            SetLabelToolTipText(a.Location);
        }
    }

    protected override void OnMouseUp(MouseEventArgs a)
    {
        // Every label under the pointer raises VibrationClicked, so overlapping labels raise it
        // once each.
        foreach (KeyValuePair<Vibration, RectangleF> vibrationLabelMap in vibrationLabelsMap)
        {
            if (vibrationLabelMap.Value.Contains(a.Location))
            {
                OnSelectVibrationForReport(vibrationLabelMap.Key);
                continue;
            }
        }

        // Clearing all anchors ends whatever drag was in progress.
        horizonZoomPoint = verticalZoomPoint = panStartPoint = Point.Empty;
        SetLabelToolTipText(a.Location);
        base.OnMouseUp(a);
    }

    #endregion

    #region Private methods

    private void OnSelectVibrationForReport(Vibration vibration)
    {
        VibrationClicked?.Invoke(this, vibration);
    }

    /// <summary>
    /// Renders axes, scales, tag labels, marker bands and the stacked spectra into backgroundImage.
    /// Any exception is caught and traced, leaving the image as far as it was drawn.
    /// </summary>
    private void CreateImage()
    {
        RangeD xAxesDisplayRange, timeRange, rangeRpm;

        try
        {
            if (Height == 0 || Width == 0 || this.magnitudeRange == null
                || this.spectrumTime == null)
                return;

            // Ranges and zoom factors are snapshotted under innerSync, so the drawing below uses
            // one consistent set.
            lock (innerSync)
            {
                xAxesDisplayRange = magnitudeRange * verticalZoom;
                timeRange = spectrumTime.Clone();
                timeRange.Length *= horizontalZoom;
                rangeRpm = order.Clone();
                rangeRpm.Length *= orderZoom;
            }

            lock (outerSync)
            {
                if (backgroundImage == null)
                    backgroundImage = new Bitmap(Width, Height);

                lock (dictionarySync)
                {
                    // Labels are collected again during this drawing, so hit-tests match the
                    // current image.
                    vibrationLabels.Clear();
                }

                using (var bg = Graphics.FromImage(backgroundImage))
                {
                    #region Draw

                    bg.FillRectangle(Brushes.White, 0, 0, Width, Height);

                    // Back slice's top-left and front slice's top-left corners. At 800x400 with
                    // ratio 0.85 these are (142, 30) and (62, 145).
                    var location = new Point((Int32)((bounds.Width - barSize.Width) * sizeToReset) + bounds.Left, bounds.Y);
                    var location2 = new Point((Int32)((bounds.Width - barSize.Width) * (1f - sizeToReset)) + bounds.Left, bounds.Bottom - barSize.Height);

                    // Without slices, or with a zero-length range, only the axes are drawn; a null
                    // defaultSpectrumRange leaves the time labels out.
                    if (peakFftAllChannelResultsForCurrentDisplayMode == null || peakFftAllChannelResultsForCurrentDisplayMode.Count <= 0 ||
                        timeRange.Length == 0 || this.magnitudeRange.Length == 0)
                    {
                        Draw(bg, location, location2, null, timeRange, null, null, null, null);
                        return;
                    }

                    IVibrationAnalyserAllChannelResults firstFftData = peakFftAllChannelResultsForCurrentDisplayMode[0].PeakFftAllChannelResultForCurrentDisplayMode;
                    Draw(bg, location, location2, xAxesDisplayRange, timeRange, rangeRpm, defaultSpectrumRange, firstFftData.FrequencyUnit, IEnumerableTools.NotNull(peakFftAllChannelResultsForCurrentDisplayMode[0].FftResultsForCurrentDisplayMode));

                    SizeF imageSize = SizeF.Empty;

                    Single maxHeight = 0;

                    Dictionary<Vibration, PointF> markerPointCache = null;
                    Single scaleForFftGraph = Single.NaN;
                    // Spectra and markers are computed with their baseline at y = Height. This
                    // shift moves that baseline to the bottom of the back slice, with x = 0 at its
                    // left edge.
                    bg.TranslateTransform(location.X, -Height + barSize.Height + bounds.Top);

                    xAxesDisplayRange = FrequencyUnitConverter.RpmToHz(xAxesDisplayRange, firstFftData.FrequencyUnit);
                    // Samples per pixel. If ConvertX gives bin 2048 for the visible high frequency
                    // and the slice is 580 px wide, each pixel covers about 3.53 samples; a
                    // visible high above the spectrum's range uses the whole spectrum.
                    scaleForFftGraph = (Single)(xAxesDisplayRange.High > firstFftData.Spectrum.RangeX.High ? firstFftData.Spectrum.Length : firstFftData.Spectrum.ConvertX(xAxesDisplayRange.High)) / barSize.Width;
                    // One flag per marker index, so each tag label is drawn only once, at the
                    // first slice where its marker is in range.
                    Boolean[] paintedBefore = new Boolean[firstFftData.MarkerPoints.Length];
                    for (Int32 ii = 0; ii < peakFftAllChannelResultsForCurrentDisplayMode.Count; ii++)
                    {
                        IVibrationAnalyserAllChannelResults peakFftAllChannelResult = peakFftAllChannelResultsForCurrentDisplayMode[ii].PeakFftAllChannelResultForCurrentDisplayMode;
                        SignalF spectrumToDraw = peakFftAllChannelResult.Spectrum;
                        // Once a slice has too few samples to fill the width, drawing stops for it
                        // and every later slice.
                        if ((barSize.Width - 1) * scaleForFftGraph > spectrumToDraw.Data.Length)
                            return;

                        // Slice position in time: 0 is the back slice and 1 the front. With a span
                        // of 10–20 s, a slice starting at 15 s gets 0.5; slices outside 0..1 are
                        // skipped.
                        Single fftLocationRatio = (Single)((peakFftAllChannelResult.DataRange.Low - defaultSpectrumRange.Low) / defaultSpectrumRange.Length);
                        if (fftLocationRatio < 0 || fftLocationRatio > 1)
                            continue;

                        Single location1 = fftLocationRatio * (location2.Y - location.Y);
                        Single imageSizeX = fftLocationRatio * (location2.X - location.X);
                        SpectrumMarkerPoints[] markerPoints = peakFftAllChannelResult.MarkerPoints;
                        if (markerPointCache == null)
                            markerPointCache = new Dictionary<Vibration, PointF>();

                        // Acceleration units take the left-axis range and others the right-axis
                        // range, matching the scales DrawVerticalScaleBar labels.
                        RangeD range = AccelerationUnitConverter.IsAcceleration(peakFftAllChannelResult.UnitBase) ? timeRange : rangeRpm;
                        for (Int32 j = 0; j < markerPoints.Length; j++)
                        {
                            // Markers above the visible frequency, at or below 0.001, or past the
                            // spectrum's end get no point, label or band.
                            if (markerPoints[j].Frequency > xAxesDisplayRange.High || markerPoints[j].Frequency <= 0.001 || markerPoints[j].Frequency > spectrumToDraw.RangeX.High)
                                continue;

                            // Marker position in the shifted space. The slice's own offset is
                            // added by hand, because its translation is applied only later for the
                            // spectra.
                            PointF p2 = new PointF(markerPoints[j].Frequency * (Single)(barSize.Width / xAxesDisplayRange.Length) + imageSizeX, (Single)(location1 + Height - Math.Max(0, spectrumToDraw.GetValue(markerPoints[j].Frequency) - range.Low) * (barSize.Height / range.Length)));
                            using (Pen pen1 = new Pen(RandomColors.GetColor(j), 1))
                            {
                                if (!paintedBefore[j])
                                {
                                    paintedBefore[j] = true;
                                    String tagId = markerPoints[j].TagId;

                                    using (Font fontForMarkerText = new Font(new FontFamily("Arial"), Width < 800 ? 10 : 12, FontStyle.Bold, GraphicsUnit.Pixel))
                                    {
                                        imageSize = bg.MeasureString(tagId, fontForMarkerText);

                                        // The label sits 10 px below the slice's top and is
                                        // centred on the marker.
                                        RectangleF rectangle = new RectangleF(p2.X - imageSize.Width / 2, Height - barSize.Height + location1 + 10, imageSize.Width, imageSize.Height);

                                        using (SolidBrush solidBrush = new SolidBrush(RandomColors.GetColor(j)))
                                            bg.DrawString(tagId, fontForMarkerText, solidBrush, rectangle);

                                        // The rectangle is moved by the same shift as the
                                        // transform and grown by 3 px, so clicks and tooltips
                                        // hit-test in control coordinates with some slack.
                                        rectangle.Offset(location.X, -Height + barSize.Height + bounds.Top);
                                        rectangle.Inflate(3, 3);
                                        lock (dictionarySync)
                                            vibrationLabels.Add(markerPoints[j].Key, rectangle);
                                    }
                                }

                                #region Vertical spectrum temporary lines

                                // Guide lines from the marker up to its label are drawn only for
                                // the first and last slices.
                                if (ii == 0 || ii == peakFftAllChannelResultsForCurrentDisplayMode.Count - 1)
                                {
                                    using (Pen pen2 = new Pen(Color.FromArgb(35, RandomColors.GetColor(j))))
                                        bg.DrawLine(pen2, p2, new PointF(p2.X, Height - barSize.Height + location1 + 10 + imageSize.Height + 5));
                                }

                                Vibration key = markerPoints[j].Key;
                                // When the previous slice had a point for this vibration, a
                                // translucent band plus two edges joins it to this one; maxHeight
                                // holds the previous slice's depth offset.
                                if (markerPointCache.TryGetValue(key, out PointF pointF))
                                {
                                    using (SolidBrush solidBrush = new SolidBrush(Color.FromArgb(35, RandomColors.GetColor(j))))
                                    {
                                        PointF[] points =
                                            {
                                                pointF,
                                                p2,
                                                new PointF(p2.X, Height - barSize.Height + imageSize.Height + 5 + location1 + 10),
                                                new PointF(pointF.X, Height - barSize.Height + imageSize.Height + 5 + 10 + maxHeight)
                                            };
                                        bg.FillPolygon(solidBrush, points);
                                    }
                                    bg.DrawLine(pen1, pointF.X, pointF.Y, p2.X, p2.Y);
                                    bg.DrawLine(pen1, pointF.X, Height - barSize.Height + imageSize.Height + 10 + 5 + maxHeight, p2.X, Height - barSize.Height + imageSize.Height + 5 + location1 + 10);
                                }

                                markerPointCache[key] = p2;
                                #endregion
                            }
                        }

                        // Saved as the previous depth for the next slice's bands.
                        maxHeight = location1;
                        bg.TranslateTransform(imageSizeX, location1);
                        var oldMode = bg.SmoothingMode;
                        bg.SmoothingMode = SmoothingMode.AntiAlias;
                        foreach (IVibrationAnalyserAllChannelResults fftData in peakFftAllChannelResultsForCurrentDisplayMode[ii].FftResultsForCurrentDisplayMode)
                        {
                            if (fftData == null)
                                continue;

                            PointF[] data = GetMinMaxData(AccelerationUnitConverter.IsAcceleration(fftData.UnitBase) ? timeRange : rangeRpm, fftData.Spectrum, scaleForFftGraph, fftData.DataRange, fftData.ChannelIndex);

                            // Filling with the back colour first hides whatever earlier-drawn
                            // slices lie behind this outline.
                            using (SolidBrush brush = new SolidBrush(BackColor))
                                bg.FillPolygon(brush, data);

                            // Fading by (1 - ratio) / 1.5: the back slice is 2/3 of the way to the
                            // back colour, the front slice keeps full channel colour.
                            using (Pen pen1 = new Pen(ColorExtensions.Lerp(RandomColors.GetColor(fftData.ChannelIndex), BackColor, (1f - fftLocationRatio) / 1.5f)))
                                bg.DrawLines(pen1, data);
                        }
                        bg.SmoothingMode = oldMode;
                        // The slice's offset is undone so the next slice starts again from the
                        // shared shift.
                        bg.TranslateTransform(-imageSizeX, -location1);
                    }
                    #endregion
                }
            }
        }
        catch (Exception exception)
        {
            Tracer.WriteException(TraceLevel.Error, "Spectrograph.OnPaint", exception, true);
        }
    }

    /// <summary>
    /// Returns one point per pixel, each the level from the ILevels Max call over the samples in
    /// that pixel's span. Points are cached by channel and data range alone, so callers must clear
    /// the cache whenever magnitude range, scale or height change.
    /// </summary>
    private PointF[] GetMinMaxData(RangeD plotItemMagnitudeRange, SignalF plotItem, Single scale, RangeD dataPosition, Int32 channel)
    {
        SpectrumCacheKey key = new SpectrumCacheKey(channel, dataPosition);
        if (!minMaxPlotCache.TryGetValue(key, out PointF[] result))
        {
            // Two extra points at Height + 1 close the outline along the baseline, so FillPolygon
            // covers the area under the curve.
            PointF[] points = new PointF[barSize.Width + 2];
            for (Int32 ii = 0; ii < barSize.Width; ii++)
            {
                if (ii * scale >= plotItem.Data.Length)
                    break;

                // With scale 3.53, pixel 10 starts at sample 35 and spans 3 samples; a scale below
                // 1 still spans one sample.
                Single max = Velbebex.SimpleIoC.Current.Resolve<NorleFen.Performance.ILevels>().Max((Int32)(ii * scale), (Int32)Math.Max(1, scale), plotItem.Data);
                // Values below the range low are drawn on the baseline.
                max = Math.Max(0, max - (Single)plotItemMagnitudeRange.Low);
                points[ii + 1] = new PointF(ii, Height - max * (Single)(barSize.Height / plotItemMagnitudeRange.Length));
            }

            points[barSize.Width + 1] = new PointF(barSize.Width - 2, Height + 1);
            points[0] = new PointF(1, Height + 1);
            result = points;
            minMaxPlotCache[key] = result;
        }

        return result;
    }

    /// <summary>
    /// Draws the frequency axis under the front slice, the magnitude scales via
    /// DrawVerticalScaleBar and the time diagonal. It also sets panZoneBounds; the scale bar sets
    /// the two label zones.
    /// </summary>
    private void Draw(Graphics g, Point location1, Point location2, RangeD magnitudeRangeInHerts, RangeD timeRange, RangeD magnitudeRangeInM1, RangeD defaultSpectrumRange, UnitBase unitBase,
    IEnumerable<IVibrationAnalyserAllChannelResults> fftDatas)
    {
        using (Pen mainPen = new Pen(Color.Black))
        using (Pen thinPen = new Pen(Color.Gainsboro))
        using (SolidBrush textBrush = new SolidBrush(Color.Black))
        {
            // Above 0.5 the back slice is shifted right, so the time diagonal and magnitude axes
            // go on the right side.
            Boolean leftSideIsForTime = sizeToReset > .5;
            using (Font font = new Font(FontFamily.GenericSansSerif, 8F, FontStyle.Regular))
            {
                g.DrawLine(mainPen, location2.X, bounds.Bottom + 1, location2.X + barSize.Width, bounds.Bottom + 1);
                panZoneBounds = new RectangleF(location2.X, bounds.Bottom, barSize.Width, Height - bounds.Bottom);

                for (Int32 i = 0; i <= horizontalBarCount; i++)
                {
                    Int32 x = location2.X + i * barSize.Width / horizontalBarCount;
                    Int32 y = bounds.Bottom + 1;
                    g.DrawLine(mainPen, x, y, x, y + 4);

                    if (magnitudeRangeInHerts != null)
                    {
                        // Labels run from 0 to the range high in tenths, with two decimals and the
                        // unit symbol; the range low is not used.
                        String magnitudeFor = $"{i * magnitudeRangeInHerts.High / horizontalBarCount:#0.00} {unitBase.Symbol}";

                        SizeF labelSize = g.MeasureString(magnitudeFor, font);
                        // Labels whose centre is more than 10 px outside the control are dropped;
                        // the rest are pushed inside the edges.
                        if (x - labelSize.Width / 2 > -10 && x + labelSize.Width / 2 < Width + 10)
                            g.DrawString(magnitudeFor, font, textBrush,
                                Math.Min(Math.Max(2, x - labelSize.Width / 2), Width - labelSize.Width), y + 5);
                    }
                }

                DrawVerticalScaleBar(mainPen, thinPen, textBrush, g, font, location1, location2, leftSideIsForTime, timeRange, magnitudeRangeInM1, fftDatas);

                Int32 location2Left = leftSideIsForTime ? barSize.Width : 0;
                // The time diagonal joins the front and back slice corners on the chosen side.
                g.DrawLine(mainPen, location2.X + location2Left, bounds.Bottom, location1.X + location2Left, location1.Y + barSize.Height);

                for (Int32 i = 0; i < verticalBarCount; i++)
                {
                    // Ticks are interpolated along the diagonal, starting at the front corner; the
                    // loop stops one short of the back corner.
                    Int32 x = (Int32)(location2.X + location2Left - i * (location2.X - location1.X) / (Single)rightMarginBarCount + 1);
                    Int32 y = (Int32)(bounds.Bottom + i * (location1.Y - location2.Y) / (Single)leftMarginBarCount);
                    g.DrawLine(mainPen, x, y, x + (leftSideIsForTime ? 4 : -4), y);

                    if (defaultSpectrumRange == null)
                        continue;

                    // Times count down from the front. With a span of 10–20 s the labels read
                    // 20.0, 18.0, 16.0, 14.0 and 12.0 s; negative times are not labelled.
                    Double time = (leftMarginBarCount - i) * (defaultSpectrumRange.Length / leftMarginBarCount) + defaultSpectrumRange.Low;

                    if (time < 0)
                        continue;

                    String magnitudeFor = $"{time:0.0} s";

                    SizeF labelSize = g.MeasureString(magnitudeFor, font);

                    if (leftSideIsForTime)
                        g.DrawString(magnitudeFor, font, textBrush, x + 5, y - labelSize.Height / 2);
                    else
                        g.DrawString(magnitudeFor, font, textBrush, x - 5 - labelSize.Width, y - labelSize.Height / 2);
                }
            }
        }
    }

    /// <summary>
    /// Draws the grid on the back slice, the two magnitude label columns, channel colour dots and
    /// zero lines. It also sets both label drag zones and the units used for zoom limits.
    /// </summary>
    private void DrawVerticalScaleBar(Pen mainPen, Pen thinPen, SolidBrush textBrush, Graphics g, Font font, Point location1, Point location2, Boolean leftSideIsForTime, RangeD magnitudeRangeInHerts, RangeD magnitudeRangeInM1, IEnumerable<IVibrationAnalyserAllChannelResults> fftDatas)
    {
        // With no channel results the grid, labels and zones are left as they were.
        if (fftDatas == null)
            return;

        SIUnitBase[] units = fftDatas.ToArray().Select(x => x.UnitBase).ToArray();

        Int32 boundsTop = bounds.Y;
        Int32 fftImageSizeTop = boundsTop + barSize.Height;

        Int32 fftImageSizeY2 = bounds.Bottom - barSize.Height;
        Int32 magnitudeRangeInHertsY2 = bounds.Bottom;

        Int32 magnitudeRangeInHertsLabelX = location1.X + barSize.Width;
        Int32 timeLabelX = location1.X;

        // Main vertical axis of the back slice: its right edge when the time axis is on the right,
        // else its left; backEdgeX and frontCornerX are the opposite back edge and the front
        // corner.
        Int32 timeLabelTopForBarGraph = leftSideIsForTime ? magnitudeRangeInHertsLabelX : timeLabelX;
        Int32 frontCornerX = leftSideIsForTime ? location2.X : location2.X + barSize.Width;
        Int32 backEdgeX = leftSideIsForTime ? timeLabelX : magnitudeRangeInHertsLabelX;
        Int32 hertsLabelTopForBarGraph = leftSideIsForTime ? timeLabelTopForBarGraph + 5 : timeLabelTopForBarGraph - 5;

        Int32 hertsLabelX = hertsLabelTopForBarGraph;
        Int32 timeLabelX2 = leftSideIsForTime ? timeLabelTopForBarGraph + 5 : timeLabelTopForBarGraph - 5;
        g.DrawLine(thinPen, frontCornerX, magnitudeRangeInHertsY2, frontCornerX, fftImageSizeY2);
        g.DrawLine(mainPen, timeLabelTopForBarGraph, fftImageSizeTop, timeLabelTopForBarGraph, boundsTop);
        g.DrawLine(thinPen, backEdgeX, fftImageSizeTop, backEdgeX, boundsTop);

        List<TextLabel> labels = new List<TextLabel>();
        // The first acceleration unit labels the left ("Highlighted") column and the first other
        // unit the second column; either column is left out when its unit or range is missing.
        unitBaseSpectrumTime = units.FirstOrDefault(x => AccelerationUnitConverter.IsAcceleration(x));
        unitBaseSpectrumOrder = units.FirstOrDefault(x => !AccelerationUnitConverter.IsAcceleration(x));
        Boolean hasLeftLabels = magnitudeRangeInHerts != null && unitBaseSpectrumTime != null;
        Boolean hasRightLabels = magnitudeRangeInM1 != null && unitBaseSpectrumOrder != null;
        Single maxLeftLabelWidth = 0;
        for (Int32 i = 0; i <= verticalBarCount; i++)
        {
            Int32 barY = boundsTop + barSize.Height - i * barSize.Height / verticalBarCount;

            g.DrawLine(thinPen, backEdgeX, barY, (leftSideIsForTime ? timeLabelTopForBarGraph - 1 : timeLabelTopForBarGraph + 1), barY);
            // Each grid line continues diagonally down to the front corner, shifted by the stack
            // depth.
            g.DrawLine(thinPen, backEdgeX, barY, frontCornerX, barY - barSize.Height + bounds.Height);

            if (i == 0)
                continue;

            g.DrawLine(mainPen, timeLabelTopForBarGraph, barY, timeLabelTopForBarGraph + (leftSideIsForTime ? 4 : -4), barY);

            Int32 timeLabelTop = timeLabelX2;
            if (hasLeftLabels)
            {
                // Values go from low + length/5 up to the high. A range of 0–50 gives 10, 20, 30,
                // 40 and 50; i = 0 only draws the grid line.
                Double hz = i * magnitudeRangeInHerts.Length / verticalBarCount + magnitudeRangeInHerts.Low;
                String magnitudeFor = NumericFormatter.FormatValue(unitBaseSpectrumTime.Create(hz));

                SizeF labelSize = g.MeasureString(magnitudeFor, font);
                maxLeftLabelWidth = Math.Max(maxLeftLabelWidth, labelSize.Width);

                Single labelOrdinate = barY - labelSize.Height / 2;
                Int32 labelAbscissa = leftSideIsForTime ? hertsLabelX : hertsLabelX - (Int32)labelSize.Width;
                labels.Add(new TextLabel(new Point(labelAbscissa, (Int32)labelOrdinate), magnitudeFor, true, labelSize));

                // The second column starts past this row's first label, so the two columns sit
                // side by side.
                timeLabelTop += leftSideIsForTime ? (Int32)labelSize.Width : -(Int32)labelSize.Width;
            }

            if (hasRightLabels)
            {
                Double time = i * magnitudeRangeInM1.Length / verticalBarCount + magnitudeRangeInM1.Low;
                String magnitudeFor = NumericFormatter.FormatValue(unitBaseSpectrumOrder.Create(time));

                SizeF labelSize = g.MeasureString(magnitudeFor, font);

                Single labelOrdinate = barY - labelSize.Height / 2;
                timeLabelTop = leftSideIsForTime ? timeLabelTop : timeLabelTop - (Int32)labelSize.Width;
                labels.Add(new TextLabel(new Point(timeLabelTop, (Int32)labelOrdinate), magnitudeFor, false, labelSize));
            }
        }

        Int32 labelsLeft = 0;
        Int32 leftInLeft = 0;
        Int32 rightInRight = 0;

        if (labels.Any(x => x.Highlighted))
        {
            labelsLeft = labels.Where(x => x.Highlighted).Min(x => x.Location.X);
        }

        if (labels.Any(x => !x.Highlighted))
        {
            leftInLeft = labels.Where(x => !x.Highlighted).Min(x => x.Location.X);
            rightInRight = labels.Where(x => !x.Highlighted).Max(x => x.Location.X);
        }

        // After the loop the second column is aligned at one x: its right-most start when on the
        // right, its left-most otherwise.
        Int32 hertsLabelLocationForBarGraph = leftSideIsForTime ? hertsLabelX : labelsLeft;
        Int32 timeLabelLocationForBarGraph = leftSideIsForTime ? rightInRight : leftInLeft;

        List<Tuple<RectangleF, Color, Boolean>> barRectangles = new();
        SizeF legendMarkerSize = new SizeF(10, 10);
        foreach (IVibrationAnalyserAllChannelResults fftData in fftDatas.ToArray())
        {
            Color color = RandomColors.GetColor(fftData.ChannelIndex);
            Boolean isAcceleration = AccelerationUnitConverter.IsAcceleration(fftData.UnitBase);
            Int32 existedBarRectanglesCount = barRectangles.Count(x => x.Item3 == isAcceleration);
            // Legend dots sit 20 px above the plot, one 10 px step per channel of the same kind,
            // starting at the matching label column.
            Int32 xBarPosition = (isAcceleration ? hertsLabelLocationForBarGraph : timeLabelLocationForBarGraph) + existedBarRectanglesCount * 10;
            PointF barLocation = new PointF(xBarPosition, boundsTop - 20);
            RectangleF barRectangle = new RectangleF(barLocation, legendMarkerSize);

            barRectangles.Add(new Tuple<RectangleF, Color, Boolean>(barRectangle, color, isAcceleration));
        }

        Single totlalLengthOfColorBar = barRectangles.Where(x => x.Item3).Sum(x => x.Item1.Width);
        // On the right side the second column must clear the acceleration dots by 5 px. With
        // timeLabelX2 at 600 and three dots, it is moved to 635 together with its dots.
        Int32 minimumRightLabelX = timeLabelX2 + (Int32)totlalLengthOfColorBar + 5;
        if (leftSideIsForTime && timeLabelLocationForBarGraph < minimumRightLabelX)
        {
            List<Tuple<RectangleF, Color, Boolean>> tuple2Rectangles = barRectangles.Where(x => !x.Item3).ToList();
            List<Tuple<RectangleF, Color, Boolean>> shiftedRectangles = barRectangles.ToList();
            shiftedRectangles.Clear();

            foreach (Tuple<RectangleF, Color, Boolean> tuple2Rectangle in tuple2Rectangles)
            {
                Single d = minimumRightLabelX - tuple2Rectangle.Item1.X;
                RectangleF rectangleF = new RectangleF(new PointF(tuple2Rectangle.Item1.X + d, tuple2Rectangle.Item1.Y), tuple2Rectangle.Item1.Size);

                shiftedRectangles.Add(new Tuple<RectangleF, Color, Boolean>(rectangleF, tuple2Rectangle.Item2, tuple2Rectangle.Item3));
            }

            barRectangles.RemoveAll(x => !x.Item3);
            barRectangles.AddRange(shiftedRectangles);
            timeLabelLocationForBarGraph = minimumRightLabelX;
        }

        foreach (TextLabel label in labels)
        {
            PointF location = new PointF(label.Highlighted ? label.Location.X : timeLabelLocationForBarGraph, label.Location.Y);
            g.DrawString(label.Text, font, textBrush, location);
        }

        // Dots are drawn only when both scales are shown, since they tell which channel belongs to
        // which column.
        if (hasLeftLabels && hasRightLabels)
        {
            foreach (Tuple<RectangleF, Color, Boolean> barRectangle in barRectangles)
            {
                g.FillEllipse(new SolidBrush(barRectangle.Item2), barRectangle.Item1);
            }
        }

        Int32 scaleHeight = Math.Abs(boundsTop - fftImageSizeTop);

        if (labels.Any(x => x.Highlighted))
        {
            Single scaleForHertsLabel = labels.Where(x => x.Highlighted).Select(x => x.TextSize.Width).Max();
            // Each drag zone is as wide as its widest label and as tall as the back slice.
            zoomHorizontalZoneBounds = new RectangleF(hertsLabelLocationForBarGraph, boundsTop, scaleForHertsLabel, scaleHeight);
        }
        else
            zoomHorizontalZoneBounds = RectangleF.Empty;

        if (labels.Any(x => !x.Highlighted))
        {
            Single scaleForTimeLabel = labels.Where(x => !x.Highlighted).Select(x => x.TextSize.Width).Max();
            zoomVerticalZoneBounds = new RectangleF(timeLabelLocationForBarGraph, boundsTop, scaleForTimeLabel, scaleHeight);
        }
        else
            zoomVerticalZoneBounds = RectangleF.Empty;

        using Pen boundsPen = new Pen(Color.Black);
        if (hasLeftLabels)
        {
            RectangleF[] horizontalScaleRectangles = labels.Where(x => x.Highlighted).Select(x => new RectangleF(x.Location, x.TextSize)).ToArray();
            // y of the zero value: for a range of -10..40 and a 230 px slice, zero lies 184 px
            // below the top. A short line marks it unless it would cross a label.
            Single y1 = (Single)(boundsTop + barSize.Height - (0 - magnitudeRangeInHerts.Low) / magnitudeRangeInHerts.Length * barSize.Height);
            RectangleF location3Bounds = new RectangleF(new PointF(hertsLabelTopForBarGraph, y1), new SizeF(zoomHorizontalZoneBounds.Width / 2, 1));
            if (!horizontalScaleRectangles.Any(location3Bounds.IntersectsWith))
            {
                if (leftSideIsForTime)
                    g.DrawLine(boundsPen, new PointF(hertsLabelTopForBarGraph, y1), new PointF(hertsLabelTopForBarGraph + zoomHorizontalZoneBounds.Width / 2, y1));
                else
                    g.DrawLine(boundsPen, new PointF(hertsLabelTopForBarGraph, y1), new PointF(hertsLabelTopForBarGraph - zoomHorizontalZoneBounds.Width / 2, y1));
            }
        }

        if (hasRightLabels)
        {
            RectangleF[] rectangleFsForVertical = labels.Where(x => !x.Highlighted).Select(x => new RectangleF(x.Location, x.TextSize)).ToArray();
            Single y = (Single)(boundsTop + barSize.Height - (0 - magnitudeRangeInM1.Low) / magnitudeRangeInM1.Length * barSize.Height);
            // Right edge of the left-most second-column label, used as the zero line's start when
            // the column is on the left.
            Single maxDataWidth = labels.Where(x => !x.Highlighted).OrderBy(x => x.Location.X).Select(x => x.Location.X + x.TextSize.Width).FirstOrDefault();
            PointF timeLabelLocationPoint = leftSideIsForTime ? new PointF(rightInRight, y) : new PointF(maxDataWidth, y);
            RectangleF location4Bounds = new RectangleF(timeLabelLocationPoint, new SizeF(zoomVerticalZoneBounds.Width / 2, 1));
            if (!rectangleFsForVertical.Any(location4Bounds.IntersectsWith))
            {
                if (leftSideIsForTime)
                    g.DrawLine(boundsPen, timeLabelLocationPoint, new PointF(rightInRight + zoomVerticalZoneBounds.Width / 2, y));
                else
                    g.DrawLine(boundsPen, timeLabelLocationPoint, new PointF(maxDataWidth - zoomVerticalZoneBounds.Width / 2, y));
            }
        }
    }

    private void RefreshImageDelayed()
    {
        // BeginInvoke needs a window handle, so no redraw is done before the handle exists.
        if (IsHandleCreated)
        {
            // OnMouseMove already holds outerSync while it changes the zoom, pan and cache, so
            // the lock is taken again at once; a redraw on another thread makes the drag wait.
            if (Monitor.TryEnter(outerSync))
            {
                try
                {
                    CreateImage();
                    BeginInvoke(new MethodInvoker(Refresh));
                }
                finally
                {
                    Monitor.Exit(outerSync);
                }
            }
        }
    }

    /// <summary>
    /// Shows the tooltip of the tag label under the pointer; otherwise it hides it and picks a
    /// cursor by zone, in the same order as OnMouseDown.
    /// </summary>
    private void SetLabelToolTipText(Point location)
    {
        foreach (KeyValuePair<Vibration, RectangleF> pair in vibrationLabelsMap)
        {
            var vibration = pair.Value;
            if (!vibration.Contains(location))
                continue;

            Cursor = Cursors.Help;
            // The tooltip is offset by the cursor height so it does not cover the label.
            vibrationLabelToolTip.Show(pair.Key.ToolTipHeader, pair.Key.ToolTipText, this, new Point(location.X, location.Y + Cursor.Size.Height));
            return;
        }

        vibrationLabelToolTip.Hide();
        // Both label columns zoom vertically, so they share the up-down cursor.
        if (zoomHorizontalZoneBounds.Contains(location) || zoomVerticalZoneBounds.Contains(location))
        {
            Cursor = Cursors.SizeNS;
            return;
        }

        if (panZoneBounds.Contains(location))
        {
            Cursor = Cursors.SizeWE;
            return;
        }

        if (bounds.Contains(location))
        {
            Cursor = VelbebexCursors.HandOpen;
            return;
        }

        Cursor = Cursors.Default;
    }

    #endregion

    #region Codde generated methods and fields

    /// <summary>
    /// Disposes the designer container; the tooltip and bitmap are not released here.
    /// </summary>
    protected override void Dispose(Boolean disposing)
    {
        if (disposing)
        {
            if (components != null) components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Designer setup: white background and double buffering, which also applies to the control's
    /// own paint handling.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Spectrograph));
        this.SuspendLayout();
        // 
        // $this
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.Color.White;
        this.DoubleBuffered = true;
        this.Name = "Spectrograph";
        this.ResumeLayout(false);

    }

    #endregion
}
