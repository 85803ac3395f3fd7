using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace PropshaftBalancing.Controls
{
    /// <summary>
    /// View the FFT signal and the cursor position (shows current Y values for each cursor)
    /// </summary>
    public class FFTSignalView : BrivaVik.Controls.SignalView
    {

        /// <summary>
        /// Initializes a new instance of the class FFTSignalView
        /// </summary>
        public FFTSignalView() : base()
        {
            //Create an extra Y axis so that we can display the current Y value of the cursors
            base.AxesY.Add(true, LeftRightAlignment.Left, SystemFonts.DefaultFont, Color.Blue, ContentAlignment.MiddleRight);
            // A second Y axis on the right, in red, alongside the blue left axis used by the
            // channel.
            base.AxesY.Add(true, LeftRightAlignment.Right, SystemFonts.DefaultFont, Color.Red, ContentAlignment.MiddleLeft);

            base.ChannelCount = 1;

            base.Channel[0].Pen.Color = Color.Blue;
            // The single channel is bound to the left (blue) axis, index 0.
            base.Channel[0].AxisYIndex = 0;
            base.Channel[0].Visible = true;

            this.Text = PropshaftBalancing.Properties.Resources.CaptionAveragedVibSignal;

            base.MouseMode = BrivaVik.Controls.MouseModes.zoom;
            base.MouseZooming = ScrollBars.Both;

            // Auto-scaling on both axes is enabled from the start.
            base.AutoScaleX = true;             //Don't install the cursors and allow auto scaling of X axes
            base.AutoScale = true;
        }

        /// <summary>
        /// Get or set the FFT signal. Once this is found, allow autoscaling of the Y axes and with the X axes
        /// unlimited.
        /// </summary>
        [Browsable(false)]
        public BrivaVik.Signals.SignalF FFTSignal
        {
            get
            {
                return null;
            }
            set
            {
                // The scaling flags are set again before the signal is attached, and autoScaleNow
                // is called afterwards, so every new signal is rescaled immediately.
                base.AutoScaleX = true;
                base.AutoScale = true;
                base.Channel[0].Signal = value;
                base.autoScaleNow();
            }
        }
    }
}
