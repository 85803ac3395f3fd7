/*
 * Opens a mask group's panel on a press, but only once the control has already seen a mouse-up and
 * the pointer has not left since. A mouse-up arms the selected flag and leaving the control
 * disarms it. A press while armed runs the view model's ShowPanel command, so a first click only
 * arms.
 */
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Velbebex.Common.Types;
using Velbebex.Common.Types.Drawing;
using Velbebex.ViewModels.Masks;

namespace GarraRio.Wpf.Masks;

/// <summary>
/// Interaction logic for MaskGroupView.xaml
/// </summary>
internal partial class MaskGroupView
{
    public MaskGroupView()
    {
        this.InitializeComponent();

        this.DataContextChanged += this.OnDataContextChanged;
    }

    private MaskGroupViewModel? viewModel;

    private bool selected;

    private void PreviewOnMouseButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (!this.selected)
        {
            return;
        }

        this.viewModel.ShowPanel.Execute(null);
        e.Handled = true;
        // Resetting the flag means each armed state opens the panel once.
        this.selected = false;
    }

    private void PreviewOnMouseUp(object sender, MouseButtonEventArgs e) => this.selected = true;

    private void OnPreviewMouseLeave(object sender, MouseEventArgs e) => this.selected = false;

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (this.DataContext is not MaskGroupViewModel viewModel)
        {
            return;
        }

        this.viewModel = viewModel;
    }
}
