using NoiseVibrationHarshness.SignalHistory;
using BrivaVik;
using BrivaVik.Controls;
using BrivaVik.Ranges;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace NoiseVibrationHarshness.Gui.TimeSignal.SignalViewMarkers {


    /// <summary>
    /// Type declaration for a list of rectangles.
    /// </summary>
    public class RectangleList : List<Rectangle> {
        public bool Contains(Point pt) {
            // True if the point falls in any rectangle; an empty list always gives false.
            return this.Any(rect => rect.Contains(pt));
        }
    }


    /// <summary>
    /// A movable line on a SignalView.
    /// </summary>
    public class SignalTimeMarker : VerticalLine, IDisposable {
        private const int marker_size = 10;     // Height of the marker rectangle.
        private readonly RangeD rangeY = new RangeD(double.NegativeInfinity, double.PositiveInfinity);      // Range for the vertical line position.
        private readonly Font marker_font = new Font(new FontFamily("Arial"), 10, FontStyle.Bold, GraphicsUnit.Pixel);
        private Pen lineColor;                      // Pen used to draw this widget.
        private Brush brush;                        // Brush used to fill this widget.
        private readonly Brush color = new SolidBrush(Color.Red);
        private bool alreadyDisposed;               // IDisposable protection in case this is disposed more than once.
        private SignalMark signalMark;
        private RectangleList mLastDrawnLocation;       // List of rectangles that were drawn for this control.
        private readonly double time;


        /// <summary>
        /// The signal time to display on the SignalView.
        /// </summary>
        public double Time { get { return time; } }
        public SignalMark SignalMark { get => signalMark; private set => signalMark = value; }
        public RectangleList LastDrawnLocation { get => mLastDrawnLocation; set => mLastDrawnLocation = value; }


        /// <summary>
        /// Constructs this class.
        /// </summary>
        public SignalTimeMarker(SignalMark mkr) : base(mkr.Start)
        {
            SignalMark = mkr;
            time = mkr.Start;
            lineColor = new Pen(Color.Black);
            brush = new SolidBrush(Color.Black);
        }


        /// <summary>
        /// Destructor to avoid leaking memory.
        /// </summary>
        ~SignalTimeMarker()
        {
            Dispose(false);
        }


        /// <summary>
        /// Sets the line color.
        /// </summary>
        public Color SetLineForeColor
        {
            set
            {
                lineColor.Dispose();
                brush.Dispose();

                foreColor = value;
                lineColor = new Pen(foreColor);
                brush = new SolidBrush(foreColor);
            }
        }


        /// <summary>
        /// IDisposable dispose function.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Returns the difference in signal time between the specified time and this object's time.
        /// </summary>
        /// <param name="time">
        /// Time of the other signal in seconds.</param>
        /// <returns>Difference between the specified time and this object's time.
        /// </returns>
        public double DeltaToTime(double time)
        {
            return Math.Abs(Time - time);
        }


        /// <summary>
        /// Paints this class.
        /// </summary>
        /// <param name="args">Paint event arguments.</param>
        /// <param name="screen">Marker screen arguments.</param>
        protected override void OnPaint(PaintEventArgs args, MarkerScreenArgs screen)
        {
            // This is cleared first so that a NaN time leaves no rectangles from an earlier paint
            // behind.
            LastDrawnLocation = null;

            var g = args.Graphics;

            if (double.IsNaN(Time))
            {
                return;
            }

            // Three rectangles are recorded: the line, the upper tab and the time label.
            var rects = new RectangleList(){ Capacity = 3 };
            var x = screen.FromSignalX(Time);
            // The time is shown with two decimals, for example 1.2345 shows as "1.23".
            var str = string.Format("{0:n2}", Time);
            SizeF m = g.MeasureString(str, marker_font);
            RangeI ySize = screen.FromSignalY(rangeY);

            // The line starts 50 pixels plus one text height below the top and ends one text
            // height above the bottom. The label box sits in the gap at the bottom.
            Point point = new Point(x, (int)(50 + m.Height));
            Point point2 = new Point(x, (int)(ySize.High - m.Height));

            g.DrawLine(lineColor, point2, point);

            // Place holder rectangle for the line.
            var rc = new Rectangle(point.X, point.Y, 1, point2.Y - point.Y);
            rects.Add(rc);

            // ///////////////////////
            // Upper/starting rectangle
            rc = new Rectangle(point.X, point.Y, 5, marker_size);
            g.FillRectangle(brush, rc);
            rects.Add(rc);

            // ///////////////////////////////
            // Time at the bottom of the graph
            rc = new Rectangle(x - (int)(m.Width / 2), (int)(ySize.High - m.Height), (int)m.Width, (int)m.Height);
            Point pt = new Point(rc.X, rc.Y);
            g.DrawRectangle(lineColor, rc);
            g.DrawString(str, marker_font, color, pt);
            rects.Add(rc);

            LastDrawnLocation = rects;
        }


        /// <summary>
        /// Disposes of the resources used by this object.
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(bool disposing)
        {
            if (!alreadyDisposed)
            {
                // The flag is set before releasing, so a second call, or an exception during
                // release, never disposes twice.
                alreadyDisposed = true;
                if (disposing)
                {
                    // The font and the red brush belong to this object alone, so they are released
                    // here with the pens.
                    lineColor.Dispose();
                    brush.Dispose();
                    marker_font.Dispose();
                    color.Dispose();
                }
            }
        }
    }
}
