#nullable enable

namespace GarraRio.Wpf.OptionsPanel;

/// <summary>
/// Interaction logic for ActionOptionsPanelView.xaml
/// </summary>
internal sealed partial class ActionOptionsPanelView
{
    /// <summary>
    /// Only builds the layout from ActionOptionsPanelView.xaml; there is no extra behaviour.
    /// </summary>
    public ActionOptionsPanelView()
    {
        this.InitializeComponent();
    }
}
