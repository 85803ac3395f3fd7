/*
 * Shows a status panel whose background pulses between two colours on a timer while capturing, or
 * blinks red and gray while an error is shown. Start and Stop switch capturing mode and the
 * caption. ShowError chooses the pulse settings (interval, step count and colour pair). OnTick
 * steps a shared index up and down and blends the two colours from it. OnPaint fills the
 * background and draws the caption. The setter and the tick handler share that state under one
 * lock, so ShowError can be called at any time, before or after Start.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MelnoZa.Common.Properties;

namespace MelnoZa.Common.Controls
{
    /// <summary>
    /// A simple notification control that pulses between Green and LimeGreen
    /// while capturing, also provides means of holding the
    /// notification in a Pulse Red state for Error Notification
    /// </summary>
    public class CapturingNotification : UserControl
    {
        #region Global Declarations

        /// <summary>
        /// Guards index, max, isContinuous and both colours, which the ShowError setter rewrites
        /// and OnTick reads on each tick.
        /// </summary>
        private readonly object pulseLock = new object();
        private readonly FontEXDrawable fontDrawable;
        private readonly Timer timer = new Timer();

        /// <summary>
        /// Direction of the pulse: true makes OnTick count index up toward max, false counts it
        /// back down toward 0.
        /// </summary>
        private bool isContinuous = true;

        private string displayString;

        // global colour switching variables
        private int index;
        /// <summary>
        /// Stays 0 until ShowError is first set, and the setter treats 0 as unconfigured. Because
        /// of that, the constructor's ShowError = false still applies the green pulse settings even
        /// though isError is already false.
        /// </summary>
        private int max;
        private Color startColour;
        private Color midColour;
        /// <summary>
        /// Set by Start and cleared by Stop; ShowError reads it to decide whether it may start or
        /// stop the shared timer.
        /// </summary>
        private bool capturing;
        private bool isError;

        private System.ComponentModel.IContainer components = null;
        #endregion

        #region Constructor

        /// <summary>
        /// The Constructor
        /// </summary>
        public CapturingNotification()
        {
            SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.Opaque |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.DoubleBuffer
                , true);
            InitializeComponent();
            // 26-pixel Arial, since FontEXDrawable builds its font in pixel units.
            fontDrawable = new FontEXDrawable(26);
            // The Windows Forms timer raises Tick on the UI thread, so OnTick can set BackColor
            // and call Refresh directly; the timer stays off until Start or ShowError = true
            // starts it.
            timer.Interval = 30;
            timer.Enabled = false;
            timer.Tick += OnTick;
            DisplayString = Resources.CapturingNotification_CapturingIdle_Idle;
            ShowError = false;
        }
        #endregion


        public bool ShowError
        {
            set
            {
                // Runs when the error state actually changes, or on the first call while max is
                // still 0; any other repeat call with the same value is ignored.
                if ((isError != value) || (max == 0))
                {
                    lock (pulseLock)
                    {
                        isError = value;
                        index = 0;
                        isContinuous = true;
                        if (isError)
                        {
                            // With max 1 the index swings 0→1→0, so every 350 ms tick alternates
                            // between pure Red (factor 0) and pure Gray (factor 1).
                            timer.Interval = 350;
                            max = 1;
                            midColour = Color.Red;
                            startColour = Color.Gray;
                            // While capturing, the timer is already running, so only its interval
                            // and colours change here.
                            if (!capturing) 
                                timer.Start();
                        }
                        else
                        {
                            timer.Interval = 30;
                            // Green pulse: 25 steps of 30 ms each way, so one sweep from Green to
                            // LimeGreen takes about 750 ms.
                            max = 25;
                            midColour = Color.Green;
                            startColour = Color.LimeGreen;
                            if (!capturing)
                            {
                                // When not capturing, an error that has just been cleared leaves
                                // no reason to animate, so the timer stops and the panel returns
                                // to idle gray.
                                timer.Stop();
                                BackColor = Color.Gray;
                            }
                        }
                    }
                }
            }
        }


        #region Public Properties
        [Category("Appearance"), Browsable(true), Description("The string to display"), DefaultValue("")]
        public string DisplayString
        {
            // While an error is shown, the caption is forced to "Error", whatever Start or Stop
            // stored in displayString.
            get { return isError ? "Error" : displayString; }
            set
            {
                displayString = value;
                Refresh();
            }
        }
        #endregion

        #region Public Methods

        public void Start()
        {
            capturing = true;
            // Writes the field, not the DisplayString property, so Refresh runs once below instead
            // of twice.
            displayString = Resources.CapturingNotification_Start_Capturing;
            // In error the timer is already blinking red, and restarting it is not needed.
            if (!isError)
                timer.Start();
            Refresh();
        }

        public void Stop()
        {
            capturing = false;
            displayString = Resources.CapturingNotification_CapturingIdle_Idle;
            // In error the timer keeps blinking; the Gray set below lasts only until the next
            // tick.
            if (!isError)
                timer.Stop();
            BackColor = Color.Gray;
            Refresh();
        }

        #endregion

        #region Private Methods

        protected override void OnPaint(PaintEventArgs pe)
        {
            DrawBackground(pe.Graphics);
            DrawText(pe.Graphics);
        }

        private void DrawBackground(Graphics graph)
        {
            // Width - 1 and Height - 1 keep the black border's right and bottom edges inside the
            // client area.
            var rect = new Rectangle(0, 0, Width - 1, Height - 1);

            using (var solidBrush = new SolidBrush(BackColor))
                graph.FillRectangle(solidBrush, rect);

            graph.DrawRectangle(Pens.Black, rect);
        }

        private void DrawText(Graphics graph)
        {
            float w = fontDrawable.StringWidth(graph, DisplayString);
            float h = fontDrawable.StringHeight(graph, DisplayString);
            float x = (Width / 2f) - (w / 2f);
            // This works out to 0, so the caption sits on the top edge, centred horizontally from
            // the measured width.
            float y = (h / 2f) - (h / 2f);
            var loc = new Point((int)x, (int)y);
            fontDrawable.Draw(graph, loc, DisplayString);
        }

        private void OnTick(object sender, System.EventArgs e)
        {
            lock (pulseLock)
            {
                // Moves index one step in the current direction. For example, in green mode with
                // isContinuous true, index goes 24 → 25.
                index += (isContinuous) ? 1 : -1;

                // Reaching either end reverses direction, so the index bounces 0…max…0 and never
                // runs past the ends.
                if ((index <= 0) || (index >= max))
                {
                    isContinuous = !isContinuous;
                }

                // factor 0 gives midColour and factor 1 gives startColour. In green mode, index 5
                // gives 5/25 = 0.2, which is 80% Green and 20% LimeGreen.
                float factor = (float)(index) / max;

                // Each channel is a linear blend whose result stays within 0–255, so the byte cast
                // cannot wrap.
                byte r = (byte)((startColour.R * factor) + (midColour.R * (1 - factor)));
                byte g = (byte)((startColour.G * factor) + (midColour.G * (1 - factor)));
                byte b = (byte)((startColour.B * factor) + (midColour.B * (1 - factor)));

                BackColor = Color.FromArgb(r, g, b);
                Refresh();
            }
        }

        #endregion

        #region Auto Generated Code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion
        #endregion
    }
}
