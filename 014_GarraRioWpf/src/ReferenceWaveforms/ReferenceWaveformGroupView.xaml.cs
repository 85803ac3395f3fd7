/*
 * Runs the view model's ShowPanel command when a mouse press starts on the group border and is
 * released without the pointer leaving the border first. The view model is cached from each
 * DataContext change.
 */
using Velbebex.ViewModels.ReferenceWaveforms;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GarraRio.Wpf.ReferenceWaveforms
{
  internal sealed partial class ReferenceWaveformGroupView : UserControl
  {
    private ReferenceWaveformGroupViewModel _referenceWaveformVM;
    /// <summary>
    /// Cleared when the pointer leaves the border or after the command runs, so a release without a
    /// press on the border does nothing.
    /// </summary>
    private bool _mouseIsOverBorder = false;

    /// <remarks>Implicit Constructor required => do not remove</remarks>
    public ReferenceWaveformGroupView()
    {
      InitializeComponent();

      DataContextChanged += OnRefWaveformGroupViewModelChanged;
    }

    private void OnReferenceWaveformGroupMouseUp(object sender, MouseButtonEventArgs e)
    {
      if (_mouseIsOverBorder)
      {
        _referenceWaveformVM.ShowPanel.Execute(null);
        _mouseIsOverBorder = false;
        e.Handled = true;
      }
    }

    private void OnGroupBorderMouseDown(object sender, MouseButtonEventArgs e)
    {
      _mouseIsOverBorder = true;
    }

    private void OnGroupBorderMouseLeave(object sender, MouseEventArgs e)
    {
      _mouseIsOverBorder = false;
    }

    private void OnRefWaveformGroupViewModelChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // A DataContext of any other type leaves the earlier view model cached.
      if (e.NewValue is ReferenceWaveformGroupViewModel newViewModel)
      {
        _referenceWaveformVM = newViewModel;
      }
    }
  }
}
