/*
 * Plot control that shows one test's voltage and current on two Y axes. ShowSignals rebuilds the
 * axes and both channels on every call, so it can be called again for each new capture or loaded
 * file.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using BrivaVik.Controls;
using BrivaVik.Ranges;
using BrivaVik.Signals;

[SuppressMessage("Globalization", "CA1303:Do not pass literals as localized parameters", Justification = "Nothing to localise here")]
internal class StarterTestSignalView : SignalView
{
    private int _masterYAxis;

    private ChannelLayouts layout;

    private Grid grid;

    private RangeD timeRange;

    public StarterTestSignalView()
    {
    }

    #region Properties

    /// <summary>
    /// Hides the base MasterYAxis and only stores the value here. The form's designer code sets
    /// both this property and the base one through a cast.
    /// </summary>
    public new int MasterYAxis
    {
        get => _masterYAxis;
        set => _masterYAxis = value;
    }

    public ChannelLayouts ChannelLayout
    {
        get => layout;
        set => layout = value;
    }

    public Grid GridSettings
    {
        get => grid;
        set => grid = value;
    }

    /// <summary>
    /// Like ChannelLayout and GridSettings, this only stores a value in this class, and ShowSignals
    /// does not read it.
    /// </summary>
    public RangeD SelectedRange
    {
        get => timeRange;
        set => timeRange = value;
    }

    #endregion
    #region Publics
    public void ShowSignals(Signal voltage, Signal current)
    {
        // Axis 0, on the left in blue, belongs to the voltage on channel 0. Axis 1, on the right
        // in red, belongs to the current on channel 1, matching the pen colours set below.
        AxesY.Clear();
        AxesY.Add(true, LeftRightAlignment.Left, SystemFonts.DefaultFont, Color.Blue, ContentAlignment.MiddleRight);
        AxesY.Add(true, LeftRightAlignment.Right, SystemFonts.DefaultFont, Color.Red, ContentAlignment.MiddleLeft);
        AutoScale = true;
        AutoScaleX = true;
        AutoScaleY = true;
        ChannelCount = 2;

        Channel[0].Pen.Color = Color.Blue;
        Channel[0].AxisYIndex = 0;
        Channel[0].Visible = true;
        Channel[0].AutoScaleY = true;

        Channel[1].Pen.Color = Color.Red;
        Channel[1].AxisYIndex = 1;
        Channel[1].Visible = true;
        Channel[1].AutoScaleY = true;

        AutoScaleX = true;
        MouseMode = MouseModes.Zoom;
        MouseZooming = ScrollBars.Both;

        this.Channel[0].Signal = voltage;
        Channel[1].Signal = current;
        this.Refresh();
    }

    #endregion
}
