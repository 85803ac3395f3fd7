using Velbebex.ViewModels.ReferenceWaveforms;
using System.Windows.Controls;

namespace GarraRio.Wpf.ReferenceWaveforms
{
  /// <summary>
  /// Interaction logic for ReferenceWaveformAddSectionView.xaml
  /// </summary>
  internal sealed partial class ReferenceWaveformAddSectionView : UserControl
  {
    /// <remarks>Implicit Constructor required => do not remove</remarks>
    public ReferenceWaveformAddSectionView()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Chains to the parameterless constructor so the XAML is loaded before the view model becomes
    /// the data context.
    /// </summary>
    public ReferenceWaveformAddSectionView(ReferenceWaveformAddSectionViewModel addSectionViewModel)
      : this()
    {
      DataContext = addSectionViewModel;
    }
  }
}
