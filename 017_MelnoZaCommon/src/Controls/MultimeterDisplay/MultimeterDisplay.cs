/*
 * Shows a single voltage reading as centred text over a background that is either a pass/fail fill
 * or a silver-to-white gradient. SetVoltage stores the reading, and each paint first fills the
 * whole client area and then draws the reading's text, so the background never covers the text.
 * The designer-visible properties choose the colors, the threshold and whether the pass/fail fill
 * is used.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using BrivaVik.Units;


namespace MelnoZa.Common.Controls.MultimeterDisplay
{
    public class MultimeterDisplay : UserControl
    {
        /// <summary>
        /// Null until SetVoltage is first called; while null, the gradient is drawn and no text
        /// appears.
        /// </summary>
        SIDerivedUnit _currentValue;
        
        public MultimeterDisplay()
        {
            // Opaque with AllPaintingInWmPaint skips the separate background erase, which works
            // because DrawBackground clears and fills the full area itself; DoubleBuffer keeps the
            // repaint from flickering.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
        }


        Color _clrThresholdPassed = Color.Green;


        [
        Browsable(true),
        DefaultValue(typeof(System.Drawing.Color), "Green"),
        Category("Appearance"),
        Description("The passed color of the control.")
        ]
        public Color ColorThresholdPassed
        {
            get
            {
                return _clrThresholdPassed;
            }
            set
            {
                _clrThresholdPassed = value;
            }
        }

        Color _clrThresholdFailed = Color.Red;

        [
        Browsable(true),
        DefaultValue(typeof(System.Drawing.Color), "Red"),
        Category("Appearance"),
        Description("The failed color of the control.")
        ]
        public Color ColorThresholdFailed
        {
            get
            {
                return _clrThresholdFailed;
            }
            set
            {
                _clrThresholdFailed = value;
            }
        }

        bool _boolUseThresholdDraw = true;

        [
        Browsable(true),
        DefaultValue(true),
        Category("Behavior"),
        Description("Use a pass fail colors.")
        ]
        public bool UseThresholdDraw
        {
            get 
            { 
                return _boolUseThresholdDraw; 
            }
            set 
            { 
                _boolUseThresholdDraw = value; 
            }
        }

        double _dblVoltageThreshold = 5;

        [
        Browsable(true),
        DefaultValue(5.0),
        Category("Behavior"),
        Description("The threshold in volts where above is a pass and below is a fail")
        ]
        public double VoltageThreshold
        {
            get
            {
                return _dblVoltageThreshold;
            }
            set
            {
                _dblVoltageThreshold = value;
            }
        }

        public void SetVoltage(double value)
        {
            // Wraps the raw number in a Voltage so DrawText can rely on that unit's ToString for
            // the displayed text.
            _currentValue = new Voltage(value);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            DrawBackground(e.Graphics);
            DrawText(e.Graphics);
            
            base.OnPaint(e);
        }

        void DrawBackground(Graphics g)
        {
            g.Clear(BackColor);

            // The fill needs a reading to compare, so with no value yet the gradient branch runs
            // even when UseThresholdDraw is true.
            if (UseThresholdDraw && _currentValue != null)
            {
                var rect = new Rectangle(0, 0, Width, Height);

                // The comparison is strict: with the default threshold of 5, a value of 5.0 gets
                // the failed color and 5.01 the passed one.
                using(var brush = new SolidBrush((_currentValue.Value > VoltageThreshold) ? ColorThresholdPassed : ColorThresholdFailed))
                {
                    g.FillRectangle(brush, rect);
                }
            }
            else
            {
                var rect = new Rectangle(0, 0, Width, Height);
                using (var brush = new System.Drawing.Drawing2D.LinearGradientBrush(
                    rect, Color.Silver, Color.White,
                    System.Drawing.Drawing2D.LinearGradientMode.Vertical))
                {
                    g.FillRectangle(brush, rect);
                }
            }
        }

        void DrawText(Graphics g)
        {
            if (_currentValue != null)
            {
                string value = _currentValue.ToString();

                SizeF sizeF = g.MeasureString(value, Font);

                using (var brush = new SolidBrush(ForeColor))
                {
                    // Centres the text from its measured size: in a control 120 wide, text 50 wide
                    // starts at 120/2 - 50/2 = 35.
                    g.DrawString(value, Font, brush,
                        (int)((Width / 2f) - (sizeF.Width / 2f)),
                        (int)((Height / 2f) - (sizeF.Height / 2f)));
                }
            }
        }
    }
}
