/*
 * Code-behind for one library maths channel lozenge, built as a button. It stores the view model
 * from the data context and uses it to run the edit command on a double-click and to flip the
 * Active flag on a checkbox click.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Velbebex.ViewModels.MathsChannels;

namespace GarraRio.Wpf.MathsChannels
{
  /// <summary>
  /// Interaction logic for MathLibraryChannelView.xaml
  /// </summary>
  internal sealed partial class MathLibraryChannelView : System.Windows.Controls.Primitives.ButtonBase, System.Windows.Markup.IComponentConnector
  {
    /// <summary>
    /// Set only when the data context is this view model type; any other new context keeps the
    /// previous value.
    /// </summary>
    private MathLibraryChannelViewModel _viewModel;

    public MathLibraryChannelView()
    {
      InitializeComponent();
      DataContextChanged += ChildView_OnDataContextChanged;
    }

    private void VirtualChannelLozenge_OnMouseDoubleClick(Object sender, MouseButtonEventArgs e)
    {
      if (_viewModel == null)
      {
        return;
      }
      _viewModel.EditCommand.Execute(null);
    }

    private void CheckBoxCheck_OnClick(Object sender, MouseButtonEventArgs e)
    {
      // True becomes false; false or null becomes true.
      _viewModel.Active = _viewModel.Active == true ? false : true;
      // Marking the click handled keeps it from reaching further handlers along the route.
      e.Handled = true;
    }

    private void ChildView_OnDataContextChanged(Object sender, DependencyPropertyChangedEventArgs e)
    {
      if ((!(e.NewValue is MathLibraryChannelViewModel mathLibraryChannelViewModel)))
      {
        return;
      }
      _viewModel = mathLibraryChannelViewModel;
    }
  }
}
