/*
 * Sets up a signal view with a blue Y axis on the left and a red one on the right. The strobe
 * signal is shown on channel 0 against the left axis and the vibration signal on channel 1 against
 * the right. Setting either signal turns auto scaling back on and rescales at once; the getters
 * always return null.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BrivaVik.Controls;
using BrivaVik.Signals;

namespace PropshaftBalancing.Controls
{
    public class VibrationStrobeSignalView : SignalView
    {
        public VibrationStrobeSignalView()
        {
            AxesY.Add(true, LeftRightAlignment.Left, SystemFonts.DefaultFont, Color.Blue, ContentAlignment.MiddleRight);
            AxesY.Add(true, LeftRightAlignment.Right, SystemFonts.DefaultFont, Color.Red, ContentAlignment.MiddleLeft);
            // Four channels are allocated, but only channels 0 and 1 are configured here.
            ChannelCount = 4;
            Channel[0].Pen.Color = Color.DarkBlue;
            Channel[0].AxisYIndex = 0;
            Channel[0].Visible = true;
            Channel[1].Pen.Color = Color.Red;
            Channel[1].AxisYIndex = 1;
            Channel[1].Visible = true;
            MouseMode = MouseModes.ZoomShiftX;
            MouseZooming = ScrollBars.Both;
            AutoScaleX = true;
            AutoScale = true;
        }
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool RequiresStrobe { get { return Channel[0].Visible; } set { Channel[0].Visible = value; } }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SignalF VibrationSignal { get { return null; } set { AutoScaleX = true; AutoScale = true; Channel[1].Signal = value; autoScaleNow(); } }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SignalF StrobeSignal { get { return null; } set { AutoScaleX = true; AutoScale = true;  Channel[0].Signal = value; autoScaleNow(); } }
    }
}
