using System.Diagnostics.CodeAnalysis;

namespace GarraRio.Wpf.Graph
{
  /// <summary>
  /// Interaction logic for RulersMeasurementView.xaml
  /// </summary>
  internal sealed partial class RulersMeasurementView
  {
    /// <summary>
    /// The rulers list has no code-behind logic; its content comes from the XAML.
    /// </summary>
    public RulersMeasurementView()
    {
      InitializeComponent();
    }
  }
}
