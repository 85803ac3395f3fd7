/*
 * Draws a vertical RPM gauge for a balancing run. A bar's height shows CurrentRPM against a
 * tolerance band around DesiredRPM, a narrow column fills with PercentageComplete, the band limits
 * appear as text, and sensor status messages sit at the bottom. Callers only set properties. A 500
 * ms timer invalidates the control, so each value shows up at the next repaint rather than when it
 * is set. OnResize computes the gauge rectangle and line positions that the paint helpers read,
 * and the DesiredRPM and DesiredRPMRange setters recompute the band limits. Each paint swaps the
 * failure-message brush between red and yellow, which makes those messages flash.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Diagnostics;

namespace PropshaftBalancing.Controls
{
    /// <summary>
    /// Balancing Run Control - displays current Rpm
    /// </summary>
    public class BalancingRunControl : Control, INotifyPropertyChanged
    {
        /// <summary>
        /// Red fill, used for the out-of-band state and as one of the two colours _signalFillColor
        /// alternates between.
        /// </summary>
        private readonly SolidBrush _BrushFillError = new SolidBrush(Color.Red);

        /// <summary>
        /// Black brush for labels and OK messages; the constructor also builds _PenBlack from it.
        /// </summary>
        private readonly SolidBrush _BrushFillMessage = new SolidBrush(Color.Black);

        private readonly SolidBrush _BrushFillWarning = new SolidBrush(Color.Yellow);

        private readonly Pen _PenBlack;

        /// <summary>
        /// 12-pixel bold Arial, used for every text the control draws.
        /// </summary>
        private readonly Font _fontNoSignal;

        /// <summary>
        /// Fraction of the bar height, from its top, where the upper band line sits.
        /// CreateBackGroundDisplay also uses it for the bar's left edge as a fraction of Width.
        /// drawCurrentRPM uses 1 minus it as that line's pixel height above the bar bottom.
        /// </summary>
        private const float BarPositionYPercentage = 0.25f;

        /// <summary>
        /// Fraction of the bar height, from its top, where the lower band line sits; 1 minus it
        /// gives that line's height above the bar bottom.
        /// </summary>
        private const float BarHeightPercentage = 0.65f;

        /// <summary>
        /// Width of the Control
        /// </summary>
        private const int ControlWidth = 12;

        /// <summary>
        /// Upper band limit, DesiredRPM plus half of DesiredRPMRange, kept so painting need not
        /// recompute it.
        /// </summary>
        private double topRPMValueWithOffset;

        private double bottomRPMValueWithOffset;

        /// <summary>
        /// Gauge outline in client pixels, set only by CreateBackGroundDisplay; drawCurrentRPM and
        /// drawFilledRect take their vertical extent from it.
        /// </summary>
        private System.Drawing.Rectangle _bgRect;

        /// <summary>
        /// Brush for failure messages; OnPaint swaps it between red and yellow on every paint.
        /// </summary>
        private SolidBrush _signalFillColor;

        /// <summary>
        /// End points of the line that is higher on screen, the one drawBackGroundDisplay labels
        /// with the top limit.
        /// </summary>
        private System.Drawing.PointF[] _bottomLine;

        /// <summary>
        /// End points of the line that is lower on screen, labelled with the bottom limit.
        /// </summary>
        private System.Drawing.PointF[] _rpmLine;

        /// <summary>
        /// Raised when a property value changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Progress value; drawPercentageComplete scales it by the column height divided by 100, so
        /// 100 fills the column.
        /// </summary>
        private int _PercentageComplete;

        private int _CurrentRPM;

        private int _DesiredRPM = 3500;

        /// <summary>
        /// Width of the tolerance band; half of it goes on each side of DesiredRPM.
        /// </summary>
        private int _DesiredRPMRange = 250;

        private bool _StrobeSignalValid;

        private bool _RequiresStrobe;

        private bool _VibrationSignalValid;

        /// <summary>
        /// Initializes a new instance of the class BalancingRunControl
        /// </summary>
        public BalancingRunControl()
        {
            _PenBlack = new Pen(_BrushFillMessage);
            // Starts on red so the first OnPaint swaps it to yellow.
            _signalFillColor = _BrushFillError;

            _fontNoSignal = new Font(new FontFamily("Arial"), 12, FontStyle.Bold, GraphicsUnit.Pixel);

            // The setter also recomputes the band limits, giving 3625 and 3375 with the default
            // range of 250.
            this.DesiredRPM = 3500;
            CalculateRPMAccuracyBandForDesiredRPM();

            // Repaints the control twice a second. These ticks are what make property changes
            // visible, and they also drive the flashing of failure messages.
            Timer timer = new Timer();
            timer.Interval = 500;
            timer.Tick += new EventHandler(OnTimerTick);
            timer.Start();

            // 1 RPM lies below the band, so the control starts with a near-empty red bar until a
            // real value arrives.
            this.CurrentRPM = 1;
        }

        #region public properties
        /// <summary>
        /// Percentage Complete
        /// </summary>
        [Browsable(false)]
        public int PercentageComplete
        {
            get { return _PercentageComplete; }
            set { _PercentageComplete = value; }
        }

        /// <summary>
        /// Current RPM Value
        /// </summary>
        [Browsable(false)]
        public int CurrentRPM
        {
            get
            {
                return _CurrentRPM;
            }
            set
            {
                // Only stores the value; the gauge catches up at the next 500 ms timer tick.
                _CurrentRPM = value;
            }
        }

        /// <summary>
        /// Desired RPM
        /// </summary>
        [Browsable(false)]
        public int DesiredRPM
        {
            get
            {
                return _DesiredRPM;
            }
            set
            {
                _DesiredRPM = value;
                // Keeps the derived band limits in step, since painting reads only those fields.
                CalculateRPMAccuracyBandForDesiredRPM();
            }
        }

        /// <summary>
        /// Range of RPM variance over which the balancing can be done successfully
        /// </summary>
        [Browsable(false)]
        public int DesiredRPMRange
        {
            get
            {
                return _DesiredRPMRange;
            }
            set
            {
                _DesiredRPMRange = value;
                // The half range uses integer division, so a range of 251 still gives plus and
                // minus 125.
                CalculateRPMAccuracyBandForDesiredRPM();
            }
        }

        /// <summary>
        /// Indicates whether signal form the optical switch is valid
        /// </summary>
        [Browsable(false)]
        public bool StrobeSignalValid
        {
            get
            {
                return _StrobeSignalValid;
            }
            set
            {
                _StrobeSignalValid = value;
            }
        }

        /// <summary>
        /// Indicates whether strobe is required
        /// </summary>
        [Browsable(false)]
        public bool RequiresStrobe
        {
            get
            {
                return _RequiresStrobe;
            }
            set
            {
                // When false, OnPaint skips the optical-switch message entirely.
                _RequiresStrobe = value;
            }
        }

        /// <summary>
        /// Indicates whether the vibration sensor signal is valid or not
        /// </summary>
        [Browsable(false)]
        public bool VibrationSignalValid
        {
            get
            {
                return _VibrationSignalValid;
            }
            set
            {
                _VibrationSignalValid = value;
            }
        }

        private BorderStyle _BorderStyle = BorderStyle.FixedSingle;
        /// <summary>
        /// Border of the control
        /// </summary>
        public BorderStyle BorderStyle
        {
            get
            {
                return _BorderStyle;
            }
            set
            {
                _BorderStyle = value;
                // CreateParams is read only when the window handle is created, so the handle is
                // rebuilt for the new border style to take effect.
                RecreateHandle();
                Invalidate();
            }
        }

        #endregion public properties
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // FixedSingle ORs a bit into Style and Fixed3D ORs one into ExStyle; None adds
                // nothing and keeps the base parameters.
                switch (_BorderStyle)
                {
                    case BorderStyle.FixedSingle:
                        cp.Style |= 0x800000;
                        break;
                    case BorderStyle.Fixed3D:
                        cp.ExStyle |= 0x20000;
                        break;
                }
                return cp;
            }
        }

        #region protected methods

        /// <summary>
        /// method to create the background display for the control as well as initialize the class fields to 
        /// draw the control properly even before calling paint event, in case displaying control contents are 
        /// to be drawn in any place outside paint event handler.
        /// </summary>
        protected void CreateBackGroundDisplay()
        {
            // Example with a 200 x 300 control: bar width 100, top 30, height 240 and left 50,
            // giving _bgRect (50, 30, 100, 240).
            var barWidth = (Width * 0.5f);
            var barY = (Height * 0.10f);
            var barHeight = (Height * 0.90f) - barY;
            var barX = (Width * BarPositionYPercentage);

            _bgRect = new System.Drawing.Rectangle((int)Math.Round(barX), (int)Math.Round(barY), (int)Math.Round(barWidth), (int)Math.Round(barHeight)); ;

            var lineTop = new System.Drawing.PointF[2];
            lineTop[0].X = barX;
            // In the 200 x 300 example this line lies at y = 240 * 0.25 + 30 = 90.
            lineTop[0].Y = (barHeight * BarPositionYPercentage) + barY;
            lineTop[1].X = barWidth + barX;
            lineTop[1].Y = (barHeight * BarPositionYPercentage) + barY;

            var lineBottom = new System.Drawing.PointF[2];
            lineBottom[0].X = barX;
            // Same example: y = 240 * 0.65 + 30 = 186.
            lineBottom[0].Y = (barHeight * BarHeightPercentage) + barY;
            lineBottom[1].X = barWidth + barX;
            lineBottom[1].Y = (barHeight * BarHeightPercentage) + barY;

            // lineTop, the higher line, goes into _bottomLine and lineBottom into _rpmLine;
            // drawBackGroundDisplay labels them with the top and bottom limits to match.
            this._bottomLine = lineTop;
            this._rpmLine = lineBottom;
        }

        /// <summary>
        /// Event handler for OnResize event.
        /// </summary>
        /// <param name="e">EventArgs</param>
        protected override void OnResize(EventArgs e)
        {
            // Geometry must be recomputed before repainting, because the draw helpers read _bgRect
            // and the line arrays, which stay unset until the first resize.
            CreateBackGroundDisplay();
            this.Invalidate();
            base.OnResize(e);
        }

        /// <summary>
        /// Event handler for OnPaint event.
        /// </summary>
        /// <param name="e">PaintEventHandler</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Custom drawing is skipped only when both sides are under 10 pixels; a control small
            // in just one direction is still drawn.
            if (Width < 10 && Height < 10)
            {
                base.OnPaint(e);
                return;
            }

            try
            {
                // With the 500 ms timer, this toggle makes failure messages alternate colour twice
                // a second.
                _signalFillColor = _signalFillColor.Color == _BrushFillError.Color ? _BrushFillWarning : _BrushFillError;

                // Sets user painting with no background erase and with double buffering, which
                // limits flicker from the frequent timer repaints.
                this.SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
                e.Graphics.Clear(Color.Gray);
                DrawBackground(e.Graphics);
                // The RPM bar is painted before the outline, band lines and labels, so those stay
                // visible on top of it.
                drawCurrentRPM(e.Graphics);
                drawBackGroundDisplay(e.Graphics);
                drawCurrentRPMText(e.Graphics);
                drawRPM(e.Graphics);
                if (RequiresStrobe)
                {
                    drawStrobeSignalStatus(e.Graphics);
                }
                DrawVibrationSignalStatus(e.Graphics);

                base.OnPaint(e);
            }
            catch (System.Exception ex)
            {
                // The exception is logged and then rethrown, so it still reaches the caller's
                // paint handling.
                Velbebex.Common.Tracer.WriteLine(TraceLevel.Info, "Exception = " + ex.ToString(), true);
                throw;
            }

        }

        /// <summary>
        /// Invokes events bound to the PropertyChanged event
        /// </summary>
        /// <param name="propertyName">Name of the property that was changed</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion protected methods

        #region private methods
        /// <summary>
        /// Calculates the top rpm range value and the bottom rpm range value
        /// </summary>
        private void CalculateRPMAccuracyBandForDesiredRPM()
        {
            // Example: DesiredRPM 3500 and range 250 give a top of 3625 and a bottom of 3375.
            topRPMValueWithOffset = DesiredRPM + (DesiredRPMRange / 2);
            bottomRPMValueWithOffset = DesiredRPM - (DesiredRPMRange / 2);
        }

        private void DrawBackground(Graphics g)
        {
            System.Drawing.Rectangle background = new System.Drawing.Rectangle(0, 0, this.Width, this.Height);
            LinearGradientBrush gradientBrush = new LinearGradientBrush(background, Color.Silver, Color.Gray, LinearGradientMode.Vertical);
            g.FillRectangle(gradientBrush, background);
        }

        private void drawBackGroundDisplay(Graphics g)
        {
            string BottomText = getBottomText();
            string TopText = getTopText();

            g.DrawRectangle(_PenBlack, _bgRect);
            g.DrawLine(_PenBlack, _bottomLine[0], _bottomLine[1]);
            g.DrawLine(_PenBlack, _rpmLine[0], _rpmLine[1]);
            // Each label sits 2 pixels right of its line's end and 8 pixels above it, so the
            // 12-pixel text lines up with the line.
            g.DrawString(TopText, _fontNoSignal, _BrushFillMessage, _bottomLine[1].X + 2, _bottomLine[1].Y - 8);
            g.DrawString(BottomText, _fontNoSignal, _BrushFillMessage, _rpmLine[1].X + 2, _rpmLine[1].Y - 8);
        }

        private void drawCurrentRPMText(Graphics graphics)
        {
            // The RPM readout goes near the top edge, starting at 45% of the width.
            int textX = (int)Math.Round(Width * 0.45);
            int textY = (int)Math.Round(Height * 0.01);
            string rpmText = string.Format(MelnoZa.Common.Properties.Resources.PropshaftAcceleration_RPM, this.CurrentRPM);
            graphics.DrawString(rpmText, _fontNoSignal, _BrushFillMessage, textX, textY);
        }

        private void drawPercentageComplete(Graphics graphics, Rectangle rect)
        {
            // Yoffset + (Total height - height) 
            int filledRectHeight = (int)Math.Round((double)(((float)rect.Height / 100) * this.PercentageComplete)) - 1;
            // Example: a column height of 240 at 50% gives round(2.4 * 50) - 1 = 119 pixels, so
            // the fill starts at rect.Y + 121 and grows up from the bottom.
            int filledRectYOffset = rect.Y + (rect.Height - filledRectHeight);

            // The fill is inset 1 pixel from the left so it stays inside the outline drawn by
            // drawFilledRect.
            Rectangle filledRect = new Rectangle(rect.X + 1, filledRectYOffset, rect.Width - 1, filledRectHeight);
            // The gradient spans the whole column rather than just the fill, so a given height
            // always shows the same shade as the fill grows.
            LinearGradientBrush gradientBrush = new LinearGradientBrush(
                    new Rectangle(rect.X + 1, rect.Y, rect.Width - 1, rect.Height),
                    Color.Green,
                    Color.LightGreen,
                    LinearGradientMode.Vertical);

            graphics.FillRectangle(gradientBrush, filledRect);

            int textX = (int)Math.Round(Width * 0.01);
            int textY = (int)Math.Round(Height * 0.01);
            string completeText = string.Format(MelnoZa.Common.Properties.Resources.PropshaftAcceleration_ToComplete, this.PercentageComplete);
            graphics.DrawString(completeText, _fontNoSignal, _BrushFillMessage, textX, textY);
        }

        private System.Drawing.Rectangle drawFilledRect(Graphics graphics)
        {
            // The left edge and the width are both 5% of Width, and the column shares the gauge's
            // top and height; with Width 200 it is (10, 30, 10, 240).
            var w = (int)Math.Round(Width * 0.05);
            var H = _bgRect.Height;
            var y = _bgRect.Y;
            var x = (int)Math.Round(Width * 0.05);

            var rectangle = new Rectangle(x, y, w, H);

            graphics.DrawRectangle(_PenBlack, x, y, w, H);

            return rectangle;
        }

        private void drawRPM(Graphics g)
        {
            // The column outline is drawn first, and its rectangle then bounds the progress fill.
            var rect = drawFilledRect(g);
            drawPercentageComplete(g, rect);
        }

        private string getBottomText()
        {
            // The limit is truncated to int before formatting.
            return string.Format(MelnoZa.Common.Properties.Resources.Caption_RPM, (int)bottomRPMValueWithOffset);
        }

        private string getTopText()
        {
            return string.Format(MelnoZa.Common.Properties.Resources.Caption_RPM, (int)topRPMValueWithOffset);
        }

        private void drawCurrentRPM(Graphics g)
        {
            int currentbarHeight = 0;

            // if rpmValue is in accepted tolerance level draw it across the band
            // else draw close to either the top rpm value display or bottom rpm value display
            if (CurrentRPM <= topRPMValueWithOffset && CurrentRPM >= bottomRPMValueWithOffset)
            {
                // In band, heights run from the lower line (35% of the bar height) to the upper
                // line (75%). With height 240, start is 84 and delta1 is 96. At 3500 RPM in
                // 3375–3625, delta2 = 125 / 250 = 0.5, so the bar is 84 + 48 = 132 pixels.
                int barPixelStart = (int)(_bgRect.Height * (1 - BarHeightPercentage));
                int delta1 = (int)(_bgRect.Height * (1 - BarPositionYPercentage)) - barPixelStart;

                double delta2 = (double)(CurrentRPM - bottomRPMValueWithOffset) / DesiredRPMRange;

                currentbarHeight = (int)(barPixelStart + (delta1 * delta2));
            }
            else if (CurrentRPM < bottomRPMValueWithOffset)
            {
                int barPixelStart = 0;
                int barPixelEnd = (int)(_bgRect.Height * (1 - BarHeightPercentage));

                int delta1 = barPixelEnd - barPixelStart;

                // Below the band the height falls logarithmically from the lower line toward zero.
                // With a bottom of 3375, 3374 RPM gives log 1 = 0 and the full 84 pixels, while 1
                // RPM gives a ratio near 1 and a height near 0.
                double delta2 = Math.Log(bottomRPMValueWithOffset - CurrentRPM) / Math.Log(bottomRPMValueWithOffset);

                currentbarHeight = (int)(barPixelEnd - (delta1 * delta2));

            }
            else if (CurrentRPM > topRPMValueWithOffset)
            {
                int barPixelStart = (int)(_bgRect.Height * (1 - BarPositionYPercentage));
                int barPixelEnd = _bgRect.Height;

                int delta1 = barPixelEnd - barPixelStart;

                // Above the band, each RPM over the top limit adds delta1 / 400 pixels: with
                // height 240, 3825 RPM gives 180 + 60 * 0.5 = 210.
                double delta2 = (double)(CurrentRPM - topRPMValueWithOffset) / 400;

                currentbarHeight = (int)(barPixelStart + (delta1 * delta2));

                // Capped at the full bar height, which is reached at 400 RPM over the limit.
                currentbarHeight = currentbarHeight <= _bgRect.Height ? currentbarHeight : _bgRect.Height;
            }

            // A zero height becomes 2 pixels, so some bar always shows.
            currentbarHeight = currentbarHeight != 0 ? currentbarHeight : currentbarHeight + 2;

            // Heights count up from the bar bottom, so the rectangle's top is the bottom edge
            // minus the height, moved 1 pixel down.
            int barYOffset = _bgRect.Y + (_bgRect.Height - currentbarHeight);

            var barRect = new Rectangle(_bgRect.X, barYOffset + 1, _bgRect.Width, currentbarHeight);
            LinearGradientBrush gradientBrush;
            // These comparisons are strict, unlike the inclusive band test above, so an RPM
            // exactly on a limit is placed by the band formula but filled red.
            if (CurrentRPM < topRPMValueWithOffset && CurrentRPM > bottomRPMValueWithOffset)
            {
                gradientBrush = new LinearGradientBrush(
                                barRect,
                                Color.Green,
                                Color.Honeydew,
                                LinearGradientMode.Vertical
                );
            }
            else
            {
                gradientBrush = new LinearGradientBrush(
                        barRect,
                        Color.DarkRed,
                        Color.Red,
                        LinearGradientMode.Vertical
                        );
            }

            g.FillRectangle(gradientBrush, barRect);
        }

        private void DrawVibrationSignalStatus(Graphics g)
        {
            System.Drawing.Brush fontBrush;
            System.String statusText;
            if (!VibrationSignalValid)
            {
                statusText = MelnoZa.Common.Properties.Resources.Message_VibrationSensorSignalFail;
                fontBrush = _signalFillColor;
            }
            else
            {
                statusText = MelnoZa.Common.Properties.Resources.Message_VibrationSensorSignalOk;
                fontBrush = _BrushFillMessage;
            }

            // The text is measured so its bottom lands 5% of Height above the control's bottom
            // edge.
            SizeF textSize = g.MeasureString(statusText, this._fontNoSignal);

            g.DrawString(statusText, _fontNoSignal, fontBrush, 0, (Height - (Height * 0.05f)) - textSize.Height);
        }

        private void drawStrobeSignalStatus(Graphics g)
        {
            System.Drawing.SolidBrush fontBrushColor;
            System.String stringText;
            if (!StrobeSignalValid)
            {
                stringText = MelnoZa.Common.Properties.Resources.Message_OpticalSwitchFail;
                fontBrushColor = _signalFillColor;
            }
            else
            {
                stringText = MelnoZa.Common.Properties.Resources.Message_OpticalSwitchOk;
                fontBrushColor = _BrushFillMessage;
            }

            // The optical-switch message starts where the vibration message ends, so it is drawn
            // below it, in the lowest 5% of the control.
            var yPoint = Height - (Height * 0.05f);

            g.DrawString(stringText, _fontNoSignal, fontBrushColor, 0, yPoint);
        }

        /// <summary>
        /// Event handler for timer tick event
        /// Forces the control to Invalidate() and refresh as rapidly as it can while
        /// running on the same UI thread as the program using control
        /// </summary>
        private void OnTimerTick(Object a, EventArgs b)
        {
            // Only invalidates; the repaint follows later through the message loop on the UI
            // thread.
            Invalidate();
        }

        #endregion private methods
    }
}
