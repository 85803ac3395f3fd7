using GarraRio.Wpf.Controls.Buttons;

namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
  using System.Windows;
  using System.Windows.Markup;
  using Velbebex.Services;
  using GarraRio.Wpf.Controls.ToolsPanel;

  /// <summary>
  /// Interaction logic for WaveformLibraryToolsPanelView.xaml
  /// </summary>
  internal sealed partial class WaveformLibraryToolsPanelView
  {
    #region Constructors and Finalizers

    /// <summary>
    /// Initializes a new instance of the <see cref="WaveformLibraryToolsPanelView" /> class.
    /// </summary>
    public WaveformLibraryToolsPanelView()
    {
      // This must run first, because the WaveformLibrary field stays null until
      // InitializeComponent creates the named button.
      this.InitializeComponent();
      // The label text comes from a resource id set here in code rather than in the markup;
      // setting it before InitializeComponent would fail on the null field.
      this.WaveformLibrary.LabelResourceId = ResourceServices.WAVEFORM_LIBRARY_READER_TITLE;
    }

    #endregion
  }
}
