/*
 * Code-behind that only loads the view's markup in its constructor.
 */
namespace GarraRio.Wpf.Triggers.Properties.LogicTrigger;

internal sealed partial class LogicTriggerThresholdModeView
{
    public LogicTriggerThresholdModeView()
    {
        this.InitializeComponent();
    }
}
