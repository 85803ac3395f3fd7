/*
 * Draws the RPM value, or an error message when the value is NaN, centred in the control. The text
 * is rendered to an off-screen bitmap and copied with enabled or disabled image attributes
 * depending on Enabled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MelnoZa.Common.Controls
{
    public class RpmMeter : UserControl
    {
        public RpmMeter()
        {
            // With Opaque set, no background is painted for the control, so OnPaint clears the
            // whole surface itself.
            SetStyle(ControlStyles.UserPaint |
                     ControlStyles.Opaque |
                     ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.DoubleBuffer,
                     true);
        }

        #region Publics

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.DefaultValue(0.0)]
        [System.ComponentModel.Description("RPM Value")]
        public double Rpm
        {
            get { return mRpm; }
            // Only the field is stored, and the displayed text changes on the next paint.
            set { mRpm = value; }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Description("RPM display unit")]
        public string DisplayUnit
        {
            get { return mDisplayUnit; }
            set { mDisplayUnit = value; }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Description("Error message")]
        public string ErrorMessage
        {
            get { return mErrorMsg; }
            set { mErrorMsg = value; }
        }

        private double mRpm = 0.0;
        private string mDisplayUnit = "RPM";
        private string mErrorMsg = MelnoZa.Common.Properties.Resources.Caption_Not_Detected;

        #endregion Publics

        protected override void OnPaint(PaintEventArgs e)
        {
            using (Bitmap canvas = new Bitmap(Width, Height))
            {
                using (Graphics g = Graphics.FromImage(canvas))
                {
                    g.Clear(BackColor);
                    // The value is truncated toward zero and the unit follows a space. For
                    // example, 1234.9 with unit RPM gives "1234 RPM".
                    string text = double.IsNaN(Rpm) ? ErrorMessage : String.Format("{0} " + DisplayUnit, (int)Rpm);
                    SizeF sz = g.MeasureString(text, Font);

                    // Centring example: a width of 200 and a text width of 80 give x = 100 - 40 =
                    // 60. Text wider than the control gives a negative x and is clipped on both
                    // sides.
                    int x = (int)((Width / 2f) - (sz.Width / 2));
                    int y = (int)((Height / 2f) - (sz.Height / 2));
                    using (SolidBrush b = new SolidBrush(ForeColor))
                        g.DrawString(text, Font, b, x, y);
                }

                // The bitmap is copied pixel for pixel. Only the attributes object differs between
                // the enabled and disabled states.
                e.Graphics.DrawImage(
                    canvas,
                    new Rectangle(0, 0, Width, Height),
                    0, 0, Width, Height,
                    GraphicsUnit.Pixel,
                    Enabled ? Velbebex.Common.Controls.ColourMatricies.EnabledImageAttributes : Velbebex.Common.Controls.ColourMatricies.DisabledImageAttributes);
            }
        }
    }
}
