/*
 * A WinForms control that plots one or more signals against a shared X range and a Y range per
 * signal, and lets the user drag to zoom. Signals live in an observable list whose add, remove and
 * change events resize the per-signal arrays, recompute automatic ranges and invalidate. Painting
 * builds a GraphicsPath per sample-array signal and caches it until the next invalidation; other
 * signal types draw themselves. Range objects report changes back through handlers that switch
 * automatic scaling off and raise the public range events. Mouse down, move and up must come in
 * that order: down snapshots the control, moves paint a selection over the snapshot, and up
 * restores it and applies the selected range.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using BrivaVik;
using BrivaVik.Ranges;
using BrivaVik.Signals;

namespace MelnoZa.Common
{
    /// <summary>
    /// View state lives in fields shared by the mouse, range and paint handlers. rngX, rngY, paths
    /// and drawn are read on every paint, so the handlers that change them call Invalidate
    /// afterwards.
    /// </summary>
    public sealed class SimpleSignalView : Control
    {
        public enum AutoScaleMode { Free, Grow }

        public enum DrawTypes { Average, MinMax }

        private const DrawTypes DrawType = DrawTypes.MinMax;
        /// <summary>
        /// Distance in pixels the pointer must move from the press point, on either axis, before a
        /// left drag counts as a zoom selection. From (10,10), a move to (16,10) starts one, but a
        /// move to (15,14) does not.
        /// </summary>
        private const Int32 MS = 5; //Mouse Scroll

        /// <summary>
        /// Colors and pens are parallel: pens[k] is built from colors[k]. Signal k draws with
        /// pens[k % 5], so the sixth signal reuses the ForeColor pen.
        /// </summary>
        private readonly Color[] colors;
        private readonly Pen[] pens;
        /// <summary>
        /// Observable list of plotted signals whose events drive all per-signal array bookkeeping.
        /// Entries may be null, and the range and draw code skips them.
        /// </summary>
        private readonly ListOfChangeables<Signal> signalSet = new ListOfChangeables<Signal>();
        /// <summary>
        /// Marker positions in data units: vLines holds X values drawn as vertical lines, and
        /// hLines holds Y values on rngY[0] drawn as horizontal lines.
        /// </summary>
        private readonly List<Double> vLines = new List<Double>();
        private readonly List<Double> hLines = new List<Double>();

        /// <summary>
        /// Which axes a drag zooms. None turns drag zooming off entirely, because OnMouseMove then
        /// never sets scrolling.
        /// </summary>
        private ScrollBars mouseZooming;

        /// <summary>
        /// True from the moment a drag passes the MS threshold until mouse up; while it is set,
        /// click and double-click events are suppressed.
        /// </summary>
        private Boolean scrolling;
        /// <summary>
        /// start is the press point; finish is the release point, clamped to the client area.
        /// </summary>
        private Point start, finish;
        /// <summary>
        /// Snapshot of the control taken on mouse down. Drag feedback is drawn over copies of it,
        /// and on mouse up it is painted back and disposed.
        /// </summary>
        private Bitmap bitmap;

        /// <summary>
        /// drawn[k] says paths[k] is current for signal k. Both arrays are kept at the signal
        /// count, and drawn is cleared on every invalidation.
        /// </summary>
        private Boolean[] drawn = [];
        /// <summary>
        /// Automatic scaling flags. They are turned off when a range is set by the user or reports
        /// a change, and they are tested before ranges are recomputed from signal data.
        /// </summary>
        private Boolean autosRangeX = true, autosRangeY = true;
        private BorderStyle borderStyle = BorderStyle.FixedSingle;
        private RangeD rngX;
        /// <summary>
        /// One Y range per signal, index-aligned with signalSet. It always has at least one
        /// element, so rngY[0] exists for the RangeY property, mouse mapping and hLines even when
        /// there are no signals.
        /// </summary>
        private RangeD[] rngY;
        /// <summary>
        /// Per-draw scratch values computed in DrawSignal: drawingX is the pixel row of raw sample
        /// value 0, and scale is pixels per raw unit (negative for a positive ScaleY, since screen
        /// rows grow downward).
        /// </summary>
        private Double drawingX, scale;
        private Brush brush;
        private GraphicsPath[] paths = [];

        public SimpleSignalView()
        {
            DoubleBuffered = true;
            brush = new SolidBrush(ForeColor);
            // The handler is kept in a private event so the same delegate can be attached to and
            // detached from each per-signal Y range as signals come and go.
            rangeYItemChanged = signalSet_RangeChanged;
            // colors[0] follows ForeColor through OnForeColorChanged; the other colors are fixed.
            colors = [ForeColor, Color.Blue, Color.Red, Color.Yellow, Color.Green];
            pens = [new Pen(colors[0]), new Pen(colors[1]), new Pen(colors[2]), new Pen(colors[3]), new Pen(colors[4])];
            rngX = new RangeD();
            // rngX is created once and afterwards only updated in place through Set, so this
            // subscription lasts for the life of the control.
            rngX.Changed += RangeX1_Changed;
            // Starts with one Y range before any signal exists; the first signal added at index 0
            // reuses this object.
            rngY = [new RangeD()];
            rngY[0].Changed += rangeYItemChanged;
            signalSet.ItemAdded += new ItemEventHandler<Signal>(signalSet_ItemAdded);
            signalSet.ItemRemoved += new ItemEventHandler<Signal>(signalSet_ItemRemoved);
            signalSet.ItemChanged += new ItemEventHandler<Signal>(signalSet_ItemChanged);
        }

        /// <summary>
        /// Raised after the X range changes, once X auto-scaling has been turned off and a repaint
        /// requested. Exceptions thrown by subscribers are swallowed.
        /// </summary>
        public event EventHandler RangeXChanged;

        public event EventHandler RangeYChanged;

        /// <summary>
        /// Raised only for the signal at index 0, when it is added, removed or changed.
        /// </summary>
        public event EventHandler SignalChanged;

        private event EventHandler rangeYItemChanged;

        /// <summary>
        /// Write-only; the value is read on each mouse move and release, so it takes effect on the
        /// next drag.
        /// </summary>
        public ScrollBars MouseZooming
        {
            set
            { mouseZooming = value; }
        }

        public BorderStyle BorderStyle
        {
            set
            {
                borderStyle = value;
                // The border comes from CreateParams, which is read only when the window handle is
                // created, so the handle is recreated to apply the new style.
                RecreateHandle();
                Invalidate();
            }
        }

        [DefaultValue(null)]
        public Signal Signal
        {
            // Replaces the first signal if there is one, otherwise adds it; the list's events then
            // update the ranges and repaint.
            set
            {
                if (signalSet.Count > 0)
                {
                    signalSet[0] = value;
                }
                else
                {
                    signalSet.Add(value);
                }
            }
        }

        [Browsable(true)]
        public RangeD RangeX
        {
            // Copies the bounds into the existing rngX instead of storing value, so the Changed
            // subscription stays attached. X auto-scaling is turned off before the copy.
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                if (rngX != value)
                {
                    autosRangeX = false;
                    rngX.Set(value.Low, value.High);
                }
            }
        }

        [Browsable(true)]
        public RangeD RangeY
        {
            // Sets only rngY[0], the first signal's range; the other signals' Y ranges are
            // untouched.
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                if (rngY[0] != value)
                {
                    autosRangeY = false;
                    rngY[0].Set(value.Low, value.High);
                }
            }
        }

        [DefaultValue(true)]
        public Boolean AutoScaleX
        {
            // Turning it on refits X to the first signal immediately; turning it off keeps the
            // current range.
            set
            {
                if (autosRangeX == value)
                {
                    return;
                }

                autosRangeX = value;
                if (autosRangeX)
                {
                    UpdateRangeX();
                }
            }
        }

        [DefaultValue(true)]
        public Boolean AutoScaleY
        {
            // Turning it on refits each signal's Y range to its data inside the current X range.
            set
            {
                if (autosRangeY == value)
                {
                    return;
                }

                autosRangeY = value;
                if (autosRangeY)
                {
                    UpdateRangeY();
                }
            }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams res = base.CreateParams;
                // Adds the style bit matching borderStyle; BorderStyle.None adds nothing.
                switch (borderStyle)
                {
                    case BorderStyle.FixedSingle:
                    {
                        res.Style |= 0x800000; // WS_BORDER
                        break;
                    }

                    case BorderStyle.Fixed3D:
                    {
                        res.ExStyle |= 0x00020000; // WS_EX_CLIENTEDGE
                        break;
                    }
                }

                return res;
            }
        }

        protected override void OnMouseDown(MouseEventArgs args)
        {
            start = args.Location;
            // Each press snapshots the control as currently painted, so later drag feedback can be
            // composited without repainting the signals.
            bitmap = new Bitmap(ClientRectangle.Size.Width, ClientRectangle.Size.Height);
            DrawToBitmap(bitmap, ClientRectangle);
            base.OnMouseDown(args);
        }

        protected override void OnMouseMove(MouseEventArgs args)
        {
            if (args.Button == MouseButtons.Left)
            {
                if (mouseZooming != ScrollBars.None)
                {
                    if (bitmap != null)
                    {
                        // The first move past the threshold only switches into zooming; feedback
                        // starts with the next move.
                        if (!scrolling)
                        {
                            if (Math.Abs(args.X - start.X) > MS ||
                                Math.Abs(args.Y - start.Y) > MS)
                            {
                                scrolling = true;
                            }
                        }
                        else
                        {
                            // Feedback is drawn on a copy, so the snapshot stays clean and the
                            // previous selection disappears on each move.
                            Bitmap b = new Bitmap(bitmap);
                            Graphics g = Graphics.FromImage(b);
                            // Drawn straight to the screen rather than through Invalidate, so
                            // OnPaint does not run and the cached paths stay untouched during the
                            // drag.
                            Graphics graph = CreateGraphics();

                            Pen p = new Pen(SystemColors.Highlight);
                            Point first, second;

                            switch (mouseZooming)
                            {
                                case ScrollBars.Horizontal:
                                {
                                    // Horizontal zoom draws a bar at the pointer's row across the
                                    // dragged X extent, with 3-pixel ticks at each end.
                                    first = new Point(Math.Min(start.X, args.X), args.Y);
                                    second = new Point(Math.Max(start.X, args.X), args.Y);
                                    g.DrawLine(p, first.X, first.Y - 3, first.X, first.Y + 3);
                                    g.DrawLine(p, second.X, second.Y - 3, second.X, second.Y + 3);
                                    g.DrawLine(p, first, second);
                                    break;
                                }

                                case ScrollBars.Vertical:
                                {
                                    // Vertical zoom draws a bar at the pointer's column across the
                                    // dragged Y extent, with 3-pixel ticks at each end.
                                    first = new Point(args.X, Math.Min(start.Y, args.Y));
                                    second = new Point(args.X, Math.Max(start.Y, args.Y));
                                    g.DrawLine(p, first.X - 3, first.Y, first.X + 3, first.Y);
                                    g.DrawLine(p, second.X - 3, second.Y, second.X + 3, second.Y);
                                    g.DrawLine(p, first, second);
                                    break;
                                }

                                case ScrollBars.Both:
                                {
                                    // The rectangle is normalised from the two corners so any drag
                                    // direction works; it is filled at alpha 50 and then outlined.
                                    first = new Point(Math.Min(start.X, args.X), Math.Min(start.Y, args.Y));
                                    Size size = new Size(
                                        Math.Abs(start.X - args.X),
                                        Math.Abs(start.Y - args.Y));
                                    Rectangle rect = new Rectangle(first, size);
                                    Brush brush = new SolidBrush(Color.FromArgb(50, SystemColors.Highlight));
                                    g.FillRectangle(brush, rect);
                                    g.DrawRectangle(p, rect);
                                    break;
                                }
                            }

                            g.Dispose();
                            graph.DrawImageUnscaled(b, 0, 0);
                            b.Dispose();
                            graph.Dispose();
                        }
                    }
                }
            }

            base.OnMouseMove(args);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            // WinForms raises MouseClick before MouseUp, so after a zoom drag scrolling is still
            // true here and the click is swallowed; OnMouseUp clears the flag afterwards.
            if (!scrolling)
            {
                base.OnMouseClick(e);
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            // Double clicks that end a zoom drag are suppressed the same way.
            if (!scrolling)
            {
                base.OnMouseDoubleClick(e);
            }
        }

        protected override void OnMouseUp(MouseEventArgs args)
        {
            if (scrolling == true)
            {
                scrolling = false;

                Graphics graph = CreateGraphics();
                // Painting the snapshot back erases the selection feedback.
                graph.DrawImageUnscaled(bitmap, 0, 0);
                graph.Dispose();
                bitmap.Dispose();
                bitmap = null;

                finish = args.Location;
                // Clamping is needed because PointToValue throws for points outside the client
                // rectangle. A release past the left edge selects up to the left edge.
                if (finish.X < ClientRectangle.Left)
                {
                    finish.X = ClientRectangle.Left;
                }

                if (finish.X > ClientRectangle.Right)
                {
                    finish.X = ClientRectangle.Right;
                }

                if (finish.Y < ClientRectangle.Top)
                {
                    finish.Y = ClientRectangle.Top;
                }

                if (finish.Y > ClientRectangle.Bottom)
                {
                    finish.Y = ClientRectangle.Bottom;
                }

                // Both corners go through rngX and rngY[0]; Min and Max order them, so dragging
                // right-to-left or bottom-to-top gives the same range.
                PointD p1 = PointToValue(start);
                PointD p2 = PointToValue(finish);

                RangeD rx = new RangeD(Math.Min(p1.X, p2.X), Math.Max(p1.X, p2.X));
                RangeD ry = new RangeD(Math.Min(p1.Y, p2.Y), Math.Max(p1.Y, p2.Y));

                // When an applied range reports the change, its handler turns off auto-scaling for
                // that axis and invalidates.
                switch (mouseZooming)
                {
                    case ScrollBars.Horizontal:
                    {
                        rngX.Set(rx);
                        break;
                    }

                    case ScrollBars.Vertical:
                    {
                        rngY[0].Set(ry);
                        break;
                    }

                    case ScrollBars.Both:
                    {
                        rngX.Set(rx);
                        rngY[0].Set(ry);
                        break;
                    }
                }
            }

            base.OnMouseUp(args);
        }

        protected override void OnForeColorChanged(EventArgs e)
        {
            // Only slot 0 of the colors and pens and the error text brush follow ForeColor.
            colors[0] = ForeColor;
            pens[0] = new Pen(colors[0]);
            brush = new SolidBrush(ForeColor);
            base.OnForeColorChanged(e);
        }

        protected override void OnResize(EventArgs args)
        {
            // A size change moves every pixel position, so the view is invalidated, which also
            // marks the cached paths stale; with no first signal, nothing is requested here.
            if (signalSet.Count > 0)
            {
                if (signalSet[0] != null)
                {
                    Invalidate();
                }
            }

            base.OnResize(args);
        }

        protected override void OnInvalidated(InvalidateEventArgs e)
        {
            // Marks all cached paths stale, so the next paint rebuilds them against the current
            // ranges and size.
            ResetDrawn();
            base.OnInvalidated(e);
        }

        protected override void OnPaint(PaintEventArgs args)
        {
            // Signals paint in list order, so later ones cover earlier ones, and the marker lines
            // are drawn on top.
            for (Int32 i = 0; i < signalSet.Count; i++)
            {
                DrawSignal(i, args);
            }

            DrawLines(args);
            base.OnPaint(args);
        }

        protected override void OnPaintBackground(PaintEventArgs args)
        {
            base.OnPaintBackground(args);
        }

        private PointD PointToValue(Point point)
        {
            return PointToValue(point.X, point.Y);
        }

        private PointD PointToValue(Int32 x, Int32 y)
        {
            // Points on the right or bottom edge are accepted, so clamped release points map to
            // the ends of the ranges.
            if (x < ClientRectangle.Left || ClientRectangle.Right < x)
            {
                throw new ArgumentOutOfRangeException(nameof(x));
            }

            if (y < ClientRectangle.Top || ClientRectangle.Bottom < y)
            {
                throw new ArgumentOutOfRangeException(nameof(y));
            }

            Rectangle client = ClientRectangle;
            // X maps left to right from rngX.Low; Y is inverted because rows grow downward. With a
            // 200x100 client, X 0..50 and Y 0..10, pixel (40,25) gives X = 40*50/200 = 10 and Y =
            // (25-100)*10/(0-100) = 7.5.
            return new PointD(rngX.Low + ((x - client.Left) * rngX.Length) / client.Width, rngY[0].Low + ((y - client.Bottom) * rngY[0].Length) / (client.Top - client.Bottom));
        }

        private void UpdateRanges()
        {
            UpdateRangeX();
            UpdateRangeY();
        }

        private void UpdateRangeX()
        {
            // Fits the X range to the first signal's whole X range, and only while X auto-scaling
            // is on; other signals do not widen it.
            if (signalSet.Count > 0)
            {
                if (signalSet[0] != null)
                {
                    if (autosRangeX)
                    {
                        RangeD t = signalSet[0].RangeX;
                        rngX.Set(t.Low, t.High);
                        // Set can reach rngX's Changed handler, which clears autosRangeX.
                        // Restoring the flag keeps auto-scaling on after this automatic fit.
                        autosRangeX = true;
                    }
                }
            }
        }

        private void UpdateRangeY()
        {
            if (autosRangeY)
            {
                // Each rngY Set can reach signalSet_RangeChanged, which clears autosRangeY. The
                // loop does not test the flag, so every signal is still refitted, and the flag is
                // restored afterwards.
                for (Int32 i = 0; i < signalSet.Count; i++)
                {
                    UpdateRangeY(i);
                }

                autosRangeY = true;
            }
        }

        private void UpdateRangeY(Int32 index)
        {
            Signal s = signalSet[index];
            if (s != null)
            {
                // Fits against only the visible X interval. Null entries, signals with no X
                // overlap, and types other than Signal1 and XYSignal keep their current range.
                if (s.RangeX.Intersects(rngX))
                {
                    if (s is Signal1)
                    {
                        Signal1 s1 = (Signal1)signalSet[index];
                        RangeD old_rangeY = s1.GetRangeY(s1.RangeX.Intersection(rngX));
                        RangeD new_rangeRy;
                        // A flat segment would give a zero-length range and a division by zero in
                        // DrawSignal, so it is widened by 1 on each side: 3..3 becomes 2..4.
                        if (old_rangeY.Length == 0)
                        {
                            new_rangeRy = new RangeD(old_rangeY.Low - 1, old_rangeY.High + 1);
                        }
                        else
                        {
                            // Otherwise the range is padded by 5% on each side: 2..12 (length 10)
                            // becomes 1.5..12.5.
                            new_rangeRy = new RangeD(old_rangeY.Low - (old_rangeY.Length / 20), old_rangeY.High + (old_rangeY.Length / 20));
                        }

                        rngY[index].Set(new_rangeRy.Low, new_rangeRy.High);
                    }
                    else if (s is XYSignal)
                    {
                        XYSignal xys = (XYSignal)signalSet[index];
                        // Same fitting as above, applied to the XY signal's Y values within the
                        // visible X interval.
                        RangeD old_rangeY = xys.GetRangeY(xys.RangeX.Intersection(rngX));
                        RangeD new_rangeRy;
                        if (old_rangeY.Length == 0)
                        {
                            new_rangeRy = new RangeD(old_rangeY.Low - 1, old_rangeY.High + 1);
                        }
                        else
                        {
                            new_rangeRy = new RangeD(old_rangeY.Low - (old_rangeY.Length / 20), old_rangeY.High + (old_rangeY.Length / 20));
                        }

                        rngY[index].Set(new_rangeRy.Low, new_rangeRy.High);
                    }
                }
            }
        }

        private void signalSet_ItemChanged(Object sender, ItemEventArgs<Signal> e)
        {
            // Only the first signal's changes surface as SignalChanged. Any change refits both
            // ranges, subject to the auto flags, and repaints.
            if (e.Index == 0)
            {
                RaiseSignalChanged(e);
            }

            UpdateRanges();
            Invalidate();
        }

        private void signalSet_ItemRemoved(Object sender, ItemEventArgs<Signal> e)
        {
            if (e.Index == 0)
            {
                RaiseSignalChanged(e);
            }

            Int32 n = signalSet.Count;
            // The removed signal's range is unsubscribed first, so it cannot raise
            // RangeYChanged afterwards. The later ranges move down only when the list shrank; a
            // replacement (indexer set) keeps the count and ItemAdded refills the slot.
            rngY[e.Index].Changed -= rangeYItemChanged;
            if (n < rngY.Length)
                Array.Copy(rngY, e.Index + 1, rngY, e.Index, rngY.Length - e.Index - 1);
            // Math.Max(n, 1) keeps rngY[0] when the last signal goes; the next signal added at
            // index 0 reuses that object and subscribes to it again.
            Array.Resize(ref rngY, Math.Max(n, 1));
            Array.Resize(ref paths, n);
            Array.Resize(ref drawn, n);
            // The first signal may now be a different one, so X is refitted if auto-scaling is on.
            UpdateRangeX();
            Invalidate();
        }

        private void signalSet_ItemAdded(Object sender, ItemEventArgs<Signal> e)
        {
            Int32 t = e.Index;
            if (t == 0)
            {
                RaiseSignalChanged(e);
            }

            Int32 n = signalSet.Count;
            Array.Resize(ref paths, n);
            Array.Resize(ref drawn, n);
            if (autosRangeX)
            {
                UpdateRangeX();
            }

            // Index 0 keeps its existing range object, so bounds set through RangeY before any
            // signal was added stay unless Y auto-scaling refits them. Other indexes get a fresh
            // range.
            Array.Resize(ref rngY, n);
            if (t != 0)
            {
                rngY[e.Index] = new RangeD();
            }

            // Attached for each added index, so edits to this range turn Y auto-scaling off and
            // raise RangeYChanged.
            rngY[e.Index].Changed += rangeYItemChanged;
            if (autosRangeY)
            {
                UpdateRangeY(e.Index);
                // UpdateRangeY(index) can clear the flag through the range's Changed handler;
                // restoring it lets later signals still auto-fit.
                autosRangeY = true;
            }

            if (autosRangeX)
            {
                UpdateRangeX();
            }

            Invalidate();
        }

        private void ResetDrawn()
        {
            for (Int32 n = 0; n < drawn.Length; n++)
            {
                drawn[n] = false;
            }
        }

        private void RangeX1_Changed(Object sender, EventArgs e)
        {
            // Runs for any change to rngX, including automatic fits, which is why those fits
            // restore autosRangeX afterwards. The Y ranges are then refitted to the new visible X
            // interval if Y auto-scaling is on.
            autosRangeX = false;
            UpdateRangeY();
            Invalidate();
            try
            {
                // Exceptions from subscribers are discarded, so a failing handler cannot interrupt
                // range updates or painting.
                RangeXChanged?.Invoke(this, e);
            }
            catch (Exception) { }
        }

        private void signalSet_RangeChanged(Object sender, EventArgs e)
        {
            // Shared by every per-signal Y range: a change to any one of them turns Y auto-scaling
            // off for all signals.
            autosRangeY = false;
            Invalidate();
            try
            {
                RangeYChanged?.Invoke(this, e);
            }
            catch (Exception) { }
        }

        private void RaiseSignalChanged(EventArgs e)
        {
            // Repaints even when nobody subscribes to SignalChanged.
            Invalidate();
            try
            {
                SignalChanged?.Invoke(this, e);
            }
            catch (Exception) { }
        }

        private void DrawSignal(Int32 index, PaintEventArgs args)
        {
            Signal signal = signalSet[index];
            if (signal == null)
            {
                return;
            }

            if (signal.Data == null)
            {
                return;
            }

            // A missing path is created empty and marked stale so it is built below; an existing
            // path still marked drawn is reused as-is.
            if (paths[index] == null)
            {
                paths[index] = new GraphicsPath();
                drawn[index] = false;
            }
            else
            {
                if (drawn[index])
                {
                    args.Graphics.DrawPath(pens[index % pens.Length], paths[index]);
                    return;
                }
            }

            Rectangle client = ClientRectangle;
            // Maps raw sample v to pixel row drawingX + v*scale, which places OffsetY + ScaleY*v
            // on rngY[index]. With rows 0..100, range 0..10, OffsetY 0 and ScaleY 1, drawingX is
            // 100 and scale is -10, so v = 3 lands on row 70.
            drawingX = (Int32)(client.Bottom - ((rngY[index].Low - signal.OffsetY) * ((client.Top - client.Bottom) / (rngY[index].High - rngY[index].Low))));
            scale = signal.ScaleY * ((client.Top - client.Bottom) / (rngY[index].High - rngY[index].Low));
            if (Double.IsNaN(drawingX) || Double.IsInfinity(drawingX))
            {
                return;
            }

            // A zero-length Y range divides by zero and makes scale infinite or NaN, so the signal
            // is skipped rather than drawn with unusable coordinates.
            if (Double.IsNaN(scale) || Double.IsInfinity(scale))
            {
                return;
            }

            // SignalS, SignalI, SignalF and SignalD are drawn from a cached path. Any other
            // Signal1 draws itself within the control bounds, and non-Signal1 signals draw
            // themselves with explicit X and Y ranges; neither of those is cached, so they redraw
            // on every paint.
            if (signal is Signal1)
            {
                SignalS s;
                SignalI si;
                SignalF sf;
                SignalD sd;

                if (signal is SignalS)
                {
                    s = signal as SignalS;
                    if (s != null)
                    {
                        paths[index] = CreatePath(s, drawingX, scale);
                        // A null path means the signal has no visible overlap with rngX; drawn
                        // stays false, so the build is retried on the next paint.
                        if (paths[index] != null)
                        {
                            drawn[index] = paths[index] != null;
                            args.Graphics.DrawPath(pens[index % pens.Length], paths[index]);
                        }
                        else
                        {
                            drawn[index] = false;
                        }

                        return;
                    }
                }

                if (signal is SignalI)
                {
                    si = signal as SignalI;
                    if (si != null)
                    {
                        paths[index] = CreatePath(si, drawingX, scale);
                        if (paths[index] != null)
                        {
                            drawn[index] = paths[index] != null;
                            args.Graphics.DrawPath(pens[index % pens.Length], paths[index]);
                        }
                        else
                        {
                            drawn[index] = false;
                        }

                        return;
                    }
                }

                if (signal is SignalF)
                {
                    sf = signal as SignalF;
                    if (sf != null)
                    {
                        paths[index] = CreatePath(sf, drawingX, scale);
                        if (paths[index] != null)
                        {
                            drawn[index] = true;
                            args.Graphics.DrawPath(pens[index % pens.Length], paths[index]);
                        }
                        else
                        {
                            drawn[index] = false;
                        }

                        return;
                    }
                }

                if (signal is SignalD)
                {
                    sd = signal as SignalD;
                    if (sd != null)
                    {
                        paths[index] = CreatePath(sd, drawingX, scale);
                        if (paths[index] != null)
                        {
                            drawn[index] = true;
                            args.Graphics.DrawPath(pens[index % pens.Length], paths[index]);
                        }
                        else
                        {
                            drawn[index] = false;
                        }

                        return;
                    }
                }

                try
                {
                    signal.Draw(args.Graphics, ClientRectangle, args.ClipRectangle, pens[index % pens.Length], DrawingMethods.Fast);
                }
                catch (Exception e)
                {
                    // A drawing failure is written as text at the top-left corner instead of
                    // leaving OnPaint with an exception.
                    args.Graphics.DrawString(e.GetType().Name + ": " + e.Message, Font, brush, 0, 0);
                }
            }
            else
            {
                try
                {
                    signal.Draw(args.Graphics, ClientRectangle, rngX, rngY[index], args.ClipRectangle, pens[index % pens.Length], DrawingMethods.Fast);
                }
                catch (Exception e)
                {
                    args.Graphics.DrawString(e.GetType().Name + ": " + e.Message, Font, brush, 0, 0);
                }
            }
        }

        private GraphicsPath CreatePath(SignalS signal, Double offset, Double factor)
        {
            Rectangle r = new Rectangle(ClientRectangle.Location, ClientRectangle.Size);
            GraphicsPath g = new GraphicsPath();
            if (!signal.RangeX.Intersects(rngX))
            {
                return null;
            }

            // i is the visible part of the signal's X range; x1 is the matching span of sample
            // indexes, and xside is the matching span of pixel columns.
            RangeD i = signal.RangeX.Intersection(rngX);
            RangeI x1 = new RangeI(signal.ConvertX(i.Low), signal.ConvertX(i.High));
            RangeI xside = new RangeI((Int32)(r.Left + ((i.Low - rngX.Low) / rngX.Length) * (r.Right - r.Left)), (Int32)(r.Left + ((i.High - rngX.Low) / rngX.Length) * (r.Right - r.Left)));
            // A visible part narrower than one pixel column yields no path.
            if (xside.Length == 0)
            {
                return null;
            }

            RangeI xside2 = xside;
            // When there are more samples than pixel columns, each column gets a vertical stroke
            // from the minimum to the maximum of its samples, so peaks survive the decimation.
            if (x1.Length > xside.Length)
            {
                Int32 last = (Int32)(x1.Low + (xside2.Low - xside.Low) / xside2.Length * x1.Length);
                for (Int32 x = xside2.Low; x <= xside2.High; x++)
                {
                    Int32 t = last;
                    // last advances in proportion to the column. With 1000 samples over columns
                    // 0..100, column 0 ends at sample 1000/101 = 9 and column 1 at 2000/101 = 19.
                    last = (Int32)(x1.Low + ((x + 1 - xside.Low) * (Double)x1.Length) / (xside2.Length + 1));
                    // The samples from t to last are reduced to their value range by
                    // ArrayTools.Range, then mapped to pixel rows with offset and factor.
                    RangeD range = offset + (ArrayTools.Range(signal.Data, t, last) * factor);
                    Int32 low = (Int32)(range.Low);
                    Int32 high = (Int32)(range.High);
                    // When the two rows differ by 0 or 1, a vertical stroke would be too short to
                    // see, so a one-pixel horizontal stub is drawn instead. Each column starts its
                    // own figure, so columns are not joined.
                    if (high - low < 2 && high - low > -1)
                    {
                        g.StartFigure();
                        g.AddLine(r.Left + x, low, r.Left + x + 1, low);
                    }
                    else
                    {
                        g.StartFigure();
                        g.AddLine(r.Left + x, low, r.Left + x, high);
                    }
                }
            }
            else
            {
                // With no more samples than columns, samples are joined by straight segments;
                // beginX is the pixel column of the first sample.
                Int32 beginX = xside.Low + (Int32)((((Signal1)signal).ConvertX(x1.Low) - rngX.Low) / rngX.Length * xside.Length);
                // If the first sample is not at column 0 and an earlier sample exists, the builder
                // steps back one sample so the first segment enters from outside the visible
                // interval.
                if (beginX > 0)
                {
                    if (x1.Low > 0)
                    {
                        x1.Low--;
                        beginX = xside.Low + (Int32)((((Signal1)signal).ConvertX(x1.Low) - rngX.Low) / rngX.Length * xside.Length);
                    }
                }

                // Pixels between consecutive samples, taken from ScaleX relative to the visible X
                // length.
                Single stepLength = (Single)((xside.Length * ((Signal1)signal).ScaleX) / rngX.Length);
                // One extra sample past the end, clamped to the last index, lets the line reach
                // the right side of the visible interval.
                x1.High = Math.Min(signal.Data.Length - 1, x1.High + 1);
                Int32 lastB, lastA = beginX, lastBy, lastAy;
                lastAy = (Int32)(offset + signal.Data[x1.Low] * factor);
                // Each step adds one segment from the previous point to the next. Columns are
                // computed from beginX + x*stepLength rather than summed, so rounding does not
                // accumulate.
                for (Int32 x = 1; x < (Int32)(x1.Length + 1); x++)
                {
                    lastB = lastA;
                    lastA = beginX + (Int32)(x * stepLength);
                    lastBy = lastAy;
                    lastAy = (Int32)(offset + signal.Data[x1.Low + x] * factor);
                    g.AddLine(lastB, lastBy, lastA, lastAy);
                }
            }

            return g;
        }

        private GraphicsPath CreatePath(SignalI signal, Double offset, Double factor)
        {
            // Uses the same algorithm as the SignalS builder, applied to integer sample data.
            Rectangle r = new Rectangle(ClientRectangle.Location, ClientRectangle.Size);
            GraphicsPath g = new GraphicsPath();
            if (!signal.RangeX.Intersects(rngX))
            {
                return null;
            }

            RangeD i = signal.RangeX.Intersection(rngX);
            RangeI x1 = new RangeI(signal.ConvertX(i.Low), signal.ConvertX(i.High));
            RangeI xside = new RangeI((Int32)(r.Left + (((i.Low - rngX.Low) / rngX.Length) * (r.Right - r.Left))), (Int32)(r.Left + ((i.High - rngX.Low) / rngX.Length) * (r.Right - r.Left)));
            if (xside.Length == 0)
            {
                return null;
            }

            RangeI xside2 = xside;
            if (x1.Length > xside.Length)
            {
                Int32 last = (Int32)(x1.Low + (xside2.Low - xside.Low) / xside2.Length * x1.Length);
                for (Int32 x = xside2.Low; x <= xside2.High; x++)
                {
                    Int32 t = last;
                    last = (Int32)(x1.Low + ((x + 1 - xside.Low) * (Double)x1.Length) / (xside2.Length + 1));
                    RangeD range = offset + (ArrayTools.Range(signal.Data, t, last) * factor);
                    Int32 low = (Int32)(range.Low);
                    Int32 high = (Int32)(range.High);
                    if (high - low < 2 && high - low > -1)
                    {
                        g.StartFigure();
                        g.AddLine(r.Left + x, low, r.Left + x + 1, low);
                    }
                    else
                    {
                        g.StartFigure();
                        g.AddLine(r.Left + x, low, r.Left + x, high);
                    }
                }
            }
            else
            {
                Int32 beginX = xside.Low + (Int32)((((Signal1)signal).ConvertX(x1.Low) - rngX.Low) / rngX.Length * xside.Length);
                if (beginX > 0)
                {
                    if (x1.Low > 0)
                    {
                        x1.Low--;
                        beginX = xside.Low + (Int32)((((Signal1)signal).ConvertX(x1.Low) - rngX.Low) / rngX.Length * xside.Length);
                    }
                }

                Single stepLength = (Single)((xside.Length * ((Signal1)signal).ScaleX) / rngX.Length);
                x1.High = Math.Min(signal.Data.Length - 1, x1.High + 1);
                Int32 lastB, lastA = beginX, lastBy, lastAy;
                lastAy = (Int32)(offset + signal.Data[x1.Low] * factor);
                for (Int32 x = 1; x < (Int32)(x1.Length + 1); x++)
                {
                    lastB = lastA;
                    lastA = beginX + (Int32)(x * stepLength);
                    lastBy = lastAy;
                    lastAy = (Int32)(offset + signal.Data[x1.Low + x] * factor);
                    g.AddLine(lastB, lastBy, lastA, lastAy);
                }
            }

            return g;
        }

        private GraphicsPath CreatePath(SignalF signal, Double offset, Double factor)
        {
            // Uses the same algorithm while holding the signal object's lock, so code that locks
            // the same signal cannot change it mid-build. This decimation loop stops before the
            // last column.
            lock (signal)
            {
                Rectangle r = new Rectangle(ClientRectangle.Location, ClientRectangle.Size);
                GraphicsPath g = new GraphicsPath();
                if (!signal.RangeX.Intersects(rngX))
                {
                    return null;
                }

                RangeD i = signal.RangeX.Intersection(rngX);
                RangeI x1 = new RangeI(signal.ConvertX(i.Low), signal.ConvertX(i.High));
                RangeI xside = new RangeI((Int32)(r.Left + (i.Low - rngX.Low) * r.Width / rngX.Length), (Int32)(r.Left + (i.High - rngX.Low) * r.Width / rngX.Length));
                if (xside.Length == 0)
                {
                    return null;
                }

                RangeI xside2 = xside;
                if (x1.Length > xside.Length)
                {
                    Int32 last = (Int32)(x1.Low + ((xside2.Low - xside.Low) * x1.Length) / (xside2.Length + 1));
                    for (Int32 x = xside2.Low; x < xside2.High; x++)
                    {
                        Int32 t = last;
                        last = (Int32)(x1.Low + ((x + 1 - xside.Low) * (Double)x1.Length) / (xside2.Length + 1));
                        RangeD range = offset + (ArrayTools.Range(signal.Data, t, last) * factor);
                        Int32 low = (Int32)(range.Low);
                        Int32 high = (Int32)(range.High);
                        if (high - low < 2 && high - low > -1)
                        {
                            g.StartFigure();
                            g.AddLine(r.Left + x, low, r.Left + x + 1, low);
                        }
                        else
                        {
                            g.StartFigure();
                            g.AddLine(r.Left + x, low, r.Left + x, high);
                        }
                    }
                }
                else
                {
                    Int32 beginX = xside.Low + (Int32)((((Signal1)signal).ConvertX(x1.Low) - rngX.Low) / rngX.Length * xside.Length);
                    if (beginX > 0)
                    {
                        if (x1.Low > 0)
                        {
                            x1.Low--;
                            beginX = xside.Low + (Int32)((((Signal1)signal).ConvertX(x1.Low) - rngX.Low) / rngX.Length * xside.Length);
                        }
                    }

                    x1.High = Math.Min(signal.Data.Length - 1, x1.High + 1);
                    // Here the step is the column span divided by the sample span; 60 columns over
                    // 20 samples gives 3 pixels per segment.
                    Single stepLength = (Single)((xside.Length) / (Single)(x1.Length));
                    Int32 lastB, lastA = beginX, lastBy, lastAy;
                    lastAy = (Int32)(offset + signal.Data[x1.Low] * factor);
                    for (Int32 x = 1; x < x1.Length + 1; x++)
                    {
                        lastB = lastA;
                        lastA = beginX + (Int32)(x * stepLength);
                        lastBy = lastAy;
                        lastAy = (Int32)(offset + signal.Data[x1.Low + x] * factor);
                        g.AddLine(lastB, lastBy, lastA, lastAy);
                    }
                }

                return g;
            }
        }

        private GraphicsPath CreatePath(SignalD signal, Double offset, Double factor)
        {
            // Same as the SignalF builder for double samples, also under the signal's lock, except
            // that its decimation loop includes the last column, as the SignalS and SignalI
            // builders do.
            lock (signal)
            {
                Rectangle r = new Rectangle(ClientRectangle.Location, ClientRectangle.Size);
                GraphicsPath g = new GraphicsPath();
                if (!signal.RangeX.Intersects(rngX))
                {
                    return null;
                }

                RangeD i = signal.RangeX.Intersection(rngX);
                RangeI x1 = new RangeI(signal.ConvertX(i.Low), signal.ConvertX(i.High));
                RangeI xside = new RangeI((Int32)(r.Left + ((i.Low - rngX.Low) / rngX.Length) * (r.Right - r.Left)), (Int32)(r.Left + ((i.High - rngX.Low) / rngX.Length) * (r.Right - r.Left)));
                if (xside.Length == 0)
                {
                    return null;
                }

                RangeI xside2 = xside;
                if (x1.Length > xside.Length)
                {
                    Int32 last = (Int32)(x1.Low + (xside2.Low - xside.Low) / xside2.Length * x1.Length);
                    for (Int32 x = xside2.Low; x <= xside2.High; x++)
                    {
                        Int32 t = last;
                        last = (Int32)(x1.Low + ((x + 1 - xside.Low) * (Double)x1.Length) / (xside2.Length + 1));
                        RangeD range = offset + (ArrayTools.Range(signal.Data, t, last) * factor);
                        Int32 low = (Int32)(range.Low);
                        Int32 high = (Int32)(range.High);
                        if (high - low < 2 && high - low > -1)
                        {
                            g.StartFigure();
                            g.AddLine(r.Left + x, low, r.Left + x + 1, low);
                        }
                        else
                        {
                            g.StartFigure();
                            g.AddLine(r.Left + x, low, r.Left + x, high);
                        }
                    }
                }
                else
                {
                    Int32 beginX = xside.Low + (Int32)((((Signal1)signal).ConvertX(x1.Low) - rngX.Low) / rngX.Length * xside.Length);
                    if (beginX > 0)
                    {
                        if (x1.Low > 0)
                        {
                            x1.Low--;
                            beginX = xside.Low + (Int32)((((Signal1)signal).ConvertX(x1.Low) - rngX.Low) / rngX.Length * xside.Length);
                        }
                    }

                    x1.High = Math.Min(signal.Data.Length - 1, x1.High + 1);
                    Single stepLength = (Single)(xside.Length / (Single)(x1.Length));
                    Int32 lastB, lastA = beginX, lastBy, lastAy;
                    lastAy = (Int32)(offset + signal.Data[x1.Low] * factor);
                    for (Int32 x = 1; x < x1.Length + 1; x++)
                    {
                        lastB = lastA;
                        lastA = beginX + (Int32)(x * stepLength);
                        lastBy = lastAy;
                        lastAy = (Int32)(offset + signal.Data[x1.Low + x] * factor);
                        g.AddLine(lastB, lastBy, lastA, lastAy);
                    }
                }

                return g;
            }
        }

        private void DrawLines(PaintEventArgs args)
        {
            Graphics g = args.Graphics;
            Rectangle cl = args.ClipRectangle;
            Rectangle ct = ClientRectangle;
            IEnumerable<Single> v = vLines.Select(f => (Single)f);
            foreach (Single p in v)
            {
                // Only vertical markers inside rngX are considered, and only those whose column
                // falls inside the clip rectangle are drawn, over the clip height. With X 0..10
                // over 200 pixels, 2.5 lands on column 50.
                if (rngX.Includes(p))
                {
                    Int32 n = ct.Left + (Int32)((p - rngX.Low) * ct.Width / rngX.Length);
                    if (cl.Left <= n && cl.Right >= n)
                    {
                        g.DrawLine(Pens.Blue, n, cl.Top, n, cl.Bottom);
                    }
                }
            }

            IEnumerable<Single> h = hLines.Select(f => (Single)f);
            foreach (Single p in h)
            {
                // Horizontal markers are mapped on rngY[0], with rows growing downward, and have
                // no range test; values off the range land outside the client area and so fail the
                // clip test.
                Int32 n = ct.Bottom + (Int32)((p - rngY[0].Low) * (ct.Top - ct.Bottom) / rngY[0].Length);
                if (cl.Top <= n && cl.Bottom >= n)
                {
                    g.DrawLine(Pens.Red, cl.Left, n, cl.Right, n);
                }
            }
        }
    }
}
