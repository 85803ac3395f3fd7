using GarraRio.Wpf.Controls.Buttons;

namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
  using System.Windows;
  using System.Windows.Markup;
  using GarraRio.ApplicationServices;
  using GarraRio.Wpf.Controls.ToolsPanel;

  /// <summary>
  /// Interaction logic for WaveformManagerToolsPanelView.xaml
  /// </summary>
  internal sealed partial class WaveformManagerToolsPanelView
  {
    #region Constructors and Finalizers

    /// <summary>
    /// Initializes a new instance of the <see cref="WaveformManagerToolsPanelView" /> class.
    /// </summary>
    public WaveformManagerToolsPanelView()
    {
      // InitializeComponent must come first so that the WaveformManager field refers to the button
      // declared in the XAML before it is used.
      this.InitializeComponent();
      // This line gives the button its label through a resource id; moving it above
      // InitializeComponent would dereference a null field.
      this.WaveformManager.LabelResourceId = ResourceServices.WAVEFORM_MANAGER_TOOL_TITLE;
    }

    #endregion
  }
}
