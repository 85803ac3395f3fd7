/*
 * Draws grouped vibration magnitudes as bars against two vertical axes, one for accelerometer
 * values and one for microphone values, and lets the user work with them by mouse. OnDataChanged
 * rebuilds one caption label per group, and PaintBars lays out each group's bars, recording every
 * bar rectangle so the mouse handlers can hit-test them. A left click on a bar or caption shows a
 * magnitude tooltip. A left press on either axis starts a drag that stretches or shrinks that axis
 * range, through OnMouseMove and OffsetReferenceRangeY, until the button is released. ScaleChanged
 * and DragStateChanged report the drag as it moves and when it starts and ends.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TorleLia.SimpleControls;
using Velbebex.Common;
using Velbebex.Common.Controls;
using Velbebex.Common.ExtensionMethods;
using MelnoZa.Common;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Vibrations;
using NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph;
using BrivaVik.Controls;
using BrivaVik.Ranges;

internal class VibrationBarGraphView : BarGraphView<Vibration>
{
    /// <summary>
    /// Diameter in pixels of each colored key dot, which is also the horizontal step between
    /// neighbouring dots.
    /// </summary>
    private const int IndicatorSize = 10;
    private readonly VibrationCustomToolTip _magnitudeTooltip = new VibrationCustomToolTip();
    /// <summary>
    /// True when the drag in progress belongs to the microphone axis, false for the accelerometer
    /// axis.
    /// </summary>
    private bool _isRectMoving;
    /// <summary>
    /// Last mouse position seen during a drag; each move is measured against it.
    /// </summary>
    private Point _previousMovingPoint;
    private bool _isMoving;

    /// <summary>
    /// Current accelerometer axis range, starting at 0 to 0.5 and changed by dragging that axis.
    /// </summary>
    private RangeD _accerlRangeYMovedOffset = new RangeD(0, 0.5);
    private RangeD _micRangeYMovedOffset = new RangeD(0, 0.5);

    private Action _rectMoved;
    private Action<bool> _moveEnded;
    /// <summary>
    /// Raised on every mouse move during an axis drag that changes the vertical position.
    /// </summary>
    public event Action ScaleChanged
    {
        add => _rectMoved += value;
        remove => _rectMoved -= value;
    }

    /// <summary>
    /// Raised with false when an axis drag starts and with true when it ends.
    /// </summary>
    public event Action<bool> DragStateChanged
    {
        add => _moveEnded += value;
        remove => _moveEnded -= value;
    }

    public RangeD AccelRange
    {
        get => _accerlRangeYMovedOffset;
        set => SetRangeYMovedOffset(value, false);
    }

    public RangeD MicRange
    {
        get => _micRangeYMovedOffset;
        set => SetRangeYMovedOffset(value, true);
    }

    private Color _logoColor;
    /// <summary>
    /// Color for bars and keys that are math results; microphone math results use it darkened
    /// halfway toward black.
    /// </summary>
    public Color MathColor
    {
        get => _logoColor;
        set => _logoColor = value;
    }

    /// <summary>
    /// Regroups Data by Group on every access, so each read returns a fresh list in first-seen
    /// group order.
    /// </summary>
    private IList<IGrouping<int, BarGraphData<Vibration>>> DataByGroup => Data.GroupBy(x => x.Group).ToList();

    public VibrationBarGraphView()
    {
        MathColor = Color.LightGreen;
        MicAxisY.UsePrefix = AccelAxisY.UsePrefix = true;
        MinimumAxisWidth = 30;
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        // Hovering a caption label or a drawn bar shows the help cursor and skips drag handling,
        // so the stored drag point is not advanced while over them.
        bool onTopPaintArea = DataLabels.Any(x => x.ClientRectangle.Contains(e.Location))
                              || BarRectangles.Any(x => x.Value.Contains(e.Location));
        if (onTopPaintArea)
        {
            Cursor = Cursors.Help;
        }
        else
        {
            if (_isMoving)
            {
                // The raw pixel difference is passed on as a percentage, so a 10 px move downwards
                // stretches the range by 10%.
                int offset = e.Y - _previousMovingPoint.Y;
                if (offset != 0)
                {
                    OffsetReferenceRangeY(offset);
                    _rectMoved?.Invoke();
                }
                _previousMovingPoint = new Point(e.X, e.Y);
            }
            Cursor = Cursors.Default;
        }
        base.OnMouseMove(e);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        // Only the left button ends a drag, and the end is reported only if a drag was actually
        // running.
        if (e.Button == MouseButtons.Left)
        {
            bool wasMoving = _isMoving;
            _isMoving = false;
            if (wasMoving)
            {
                _moveEnded?.Invoke(true);
            }
        }
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        _magnitudeTooltip.Hide();
        if (e.Button == MouseButtons.Left)
        {
            // A hit on a bar is checked before a hit on a caption label, so a bar wins when both
            // contain the point.
            Vibration clickedCaption = DataLabels.Where(x => x.ClientRectangle.Contains(e.Location)).Select(x => x.Tag).FirstOrDefault();
            // When no bar contains the point, the default pair has a null Key and the caption and
            // axis branches are tried instead.
            KeyValuePair<BarGraphData<Vibration>, Rectangle> dataAndRect = BarRectangles.SingleOrDefault(x => x.Value.Contains(e.Location));
            var data = dataAndRect.Key;
            if (data != null)
            {
                _magnitudeTooltip.Hide();
                var cursorLocation = Cursor.Position;
                // The tooltip is placed at the horizontal centre of the clicked bar, at the
                // cursor's screen height.
                var rectLocation = PointToScreen(dataAndRect.Value.Location);
                rectLocation.Offset(dataAndRect.Value.Width / 2, 0);
                var showLocation = new Point(rectLocation.X, cursorLocation.Y);
                _magnitudeTooltip.Show(showLocation, data,
                    (data.IsMic ? MicAxisY : AccelAxisY).Unit.ToString(data.Value));
            }
            else if (clickedCaption != null)
            {
                _magnitudeTooltip.Hide();
                _magnitudeTooltip.Show(clickedCaption, this, Cursor.Position, true);
            }
            else
            {
                // Clicking either axis starts a drag; if the point is inside both axes, the
                // microphone axis is dragged.
                bool clickedAxisY = new Rectangle(AccelAxisY.Location, AccelAxisY.Size).Contains(e.Location);
                bool clickedMicAxisY = new Rectangle(MicAxisY.Location, MicAxisY.Size).Contains(e.Location);
                bool clickedAxis = clickedAxisY ||clickedMicAxisY;

                if (clickedAxis)
                {
                    Cursor.Current = VelbebexCursors.HandClosed;

                    _isMoving = true;
                    _isRectMoving = clickedMicAxisY;
                    _previousMovingPoint = new Point(e.X, e.Y);
                    _moveEnded?.Invoke(false);
                }
                _magnitudeTooltip.Hide();
            }
            // The base class sees only left-button presses.
            base.OnMouseDown(e);
        }
    }

    protected override void PaintGrid(PaintEventArgs e, Rectangle drawingRect)
    {
        // Draws five lines from the bottom upward in fifths, so the top edge gets no line; with
        // bottom 200 and height 100 they fall at y 200, 180, 160, 140 and 120.
        for (int i = 0; i < 5; i++)
        {
            Pen pen = Pens.Black;
            int y = drawingRect.Bottom - (i * drawingRect.Height / 5);
            e.Graphics.DrawLine(pen, drawingRect.Left, y, drawingRect.Right, y);
        }
    }

    protected override void PaintKeys(PaintEventArgs e)
    {
        var graphics = e.Graphics;
        // Only the first group supplies key dots, one per item, in that group's item order.
        var graphDataGroup = DataByGroup.FirstOrDefault();
        int accelIndicatorOffset = 0;
        int micIndicatorOffset = 0;
        if (graphDataGroup == null)
        {
            return;
        }
         
        foreach (var data in graphDataGroup)
        {
            Color color = data.IsMathResult
                ? data.IsMic ? MathColor.Lerp(Color.Black, 0.5f) : MathColor
                : data.Color;

            if (data.IsMic)
            {
                // Microphone dots sit just above the microphone axis and run left to right, one
                // dot width apart.
                graphics.FillEllipse(new SolidBrush(color), new Rectangle(MicAxisY.Location.X + micIndicatorOffset, MicAxisY.Location.Y - IndicatorSize, IndicatorSize, IndicatorSize));
                micIndicatorOffset += IndicatorSize;
            }
            else
            {
                graphics.FillEllipse(new SolidBrush(color), new Rectangle(AccelAxisY.Location.X + accelIndicatorOffset, AccelAxisY.Location.Y - IndicatorSize, IndicatorSize, IndicatorSize));
                accelIndicatorOffset += IndicatorSize;
            }
        }
    }

    protected override void PaintBars(PaintEventArgs e, Rectangle drawingRect)
    {
        // Rectangles are rebuilt on each paint so that hit-testing matches what was last drawn;
        // with no data the list stays empty.
        BarRectangles.Clear();
        if (Data.Count == 0)
        {
            return;
        }
        var graphDataGroups = DataByGroup;
        int groupCount = graphDataGroups.Count;
        //One graph length
        float graphGroupLength = (float)drawingRect.Width / groupCount;
        //Our grapgh bar width is 80% of graph group length
        //That is amplitude and overall display
        //But our real bar width is that 80% of graph group length again divide by bar counts
        //That means if a graph group has only one graph data (amplitude),
        //width of bar will be 80% of graph group length
        //otherwise it will be equal division
        foreach (var group in graphDataGroups.Select((d, i) => new { Number = i, Bars = d.ToList() }))
        {
            // The bars share 80% of the group slot; with width 400 and two groups the slot is 200,
            // so two bars are each (int)(200 * 0.8 / 2) = 80 px wide.
            int barWidth = (int)(graphGroupLength * 0.8 / group.Bars.Count);
            // Roughly a tenth of the slot is left empty on each side of the group, truncated to
            // whole pixels.
            int groupGap = (int)((1 - 0.8) / 2 * graphGroupLength);
            int drawingX = (int)(graphGroupLength * group.Number) + groupGap;
            // Captions are drawn in full only if the widest bar text fits inside the bar width
            // minus 2 px.
            bool isTextAllCanBeDrawn = MeasureBarTextMax(e.Graphics, DataCaptionFont).Width < barWidth - 2;

            for (int itemIndex = 0; itemIndex < group.Bars.Count; itemIndex++)
            {
                BarGraphData<Vibration> graphData = group.Bars[itemIndex];
                Color color = graphData.IsMathResult
                    ? graphData.IsMic ? MathColor.Lerp(Color.Black, 0.5f) : MathColor
                    : graphData.Color;

                double graphValue = graphData.Value;
                if (double.IsNaN(graphValue))
                {
                    // NaN values draw nothing and get no rectangle, so they cannot be clicked or
                    // shown in the tooltip.
                    continue;
                }
                // Bars in a group are placed left to right with a 1 px gap between them.
                int startX = drawingRect.Left + drawingX + (barWidth + 1) * itemIndex;

                var axis = graphData.IsMic ? MicAxisY : AccelAxisY;
                // Maps the value linearly onto the axis range; with range 0 to 0.5, height 100 and
                // bottom 110, a value of 0.25 gives 110 - 50 = 60.
                int startY = (int)System.Math.Round(drawingRect.Bottom - ((graphValue - axis.Range.Low) * drawingRect.Height / axis.Range.Length), 0);
                // Values outside the range are clamped to between 0 and the bottom, so the bar
                // never has a negative height.
                startY = startY < 0 ? 0 : startY > drawingRect.Bottom ? drawingRect.Bottom : startY;

                Rectangle barRect;
                bool isMathResult = false;

                if (graphData.ValueWidth >= 1 && !double.IsNaN(graphData.Value))
                {
                    barRect = new Rectangle(startX, startY, barWidth, drawingRect.Bottom - startY);
                }
                else
                {
                    //if ValueWidth between 0.0 and 1.0, the bar becomes narrower
                    int endX = startX + (int)System.Math.Round(barWidth * graphData.ValueWidth);
                    barRect = new Rectangle(startX, startY, (endX - startX), drawingRect.Bottom - startY);
                    isMathResult = true;
                }

                BarRectangles.Add(graphData, barRect);
                PaintBar(e, graphData.Value, color, barRect, isTextAllCanBeDrawn,
                    graphData.CounterValue, graphData.CounterOver, isMathResult, DataCaptionFont, graphData.IsMic);

                // While the tooltip is open, each repaint pushes every bar's current value to it
                // so it tracks live data.
                if (_magnitudeTooltip.Visible)
                {
                    _magnitudeTooltip.UpdateMagnitude(graphData, axis.Unit.ToString(graphData.Value));
                }
            }
        }
    }

    protected override void OnDataChanged(object sender, EventArgs e)
    {
        try
        {
            //Suspend layouting 
            LayoutSuspended = true;
            //Remove key titles
            if (DataLabels != null && DataLabels.Length > 0)
            {
                foreach (var label in DataLabels)
                {
                    SimpleControls.Remove(label);
                }
            }

            //re-generate key titles
            DataLabels = new SimpleLabelEx<Vibration>[DataByGroup.Count];
            for (int sg = 0; sg < DataLabels.Length; sg++)
            {
                string caption = DisplaySimpleTitles
                    ? DataByGroup[sg].First().SmallCaption
                    : DataByGroup[sg].First().Caption;

                var graphLabel = new SimpleLabelEx<Vibration>(this, caption, Font)
                {
                    Tag = DataByGroup[sg].First().Tag,
                    TextAlign = ContentAlignment.TopCenter,
                };
                DataLabels[sg] = graphLabel;
            }
        }
        finally
        {
            //Resume layouting
            LayoutSuspended = false;
        }

        //When layouting is suspedned, invalidate to be shown.
        Invalidate();
    }
    /// <summary>
    /// Stores the range and also sends it to the matching base-class axis range, so both setters
    /// take effect on the graph.
    /// </summary>
    private void SetRangeYMovedOffset(RangeD range, bool isMic)
    {
        if (isMic)
        {
            _micRangeYMovedOffset = range;
            MicRangeY = range;
        }
        else
        {
            _accerlRangeYMovedOffset = range;
            AccelRangeY = range;
        }
    }

    private void OffsetReferenceRangeY(int offsetPercent)
    {
        // Works on a new RangeD built from the range of the axis being dragged, then assigns it
        // back through the property setter.
        RangeD rangeD = new RangeD(_isRectMoving ? _micRangeYMovedOffset : AccelRange);
        double offsetRate = offsetPercent / 100d;
        if (offsetPercent > 0)
        {
            // Dragging down stretches the range length; a range of 0 to 0.5 dragged 10 px becomes
            // 0.55 long.
            rangeD.Length = rangeD.Length * (1 + offsetRate);
        }
        else
        {
            // Dragging up lowers High by the same percentage but not below the unit's threshold; a
            // High of 0.5 dragged 10 px up becomes 0.45 unless the threshold is larger.
            double offsetHigh = Math.Max(rangeD.High * (1 + offsetRate), GraphScales.GetFftGraphLowThreshold(_isRectMoving ? MicAxisY.Unit : AccelAxisY.Unit));
            // A result that is zero or negative is ignored and the previous High is kept.
            rangeD.High = offsetHigh > 0 ? offsetHigh : rangeD.High;
        }
        if (_isRectMoving)
        {
            MicRange = rangeD;
        }
        else
        {
            AccelRange = rangeD;
        }
    }
}
