/*
 * Builds the More Tools toolbar button and caches its view model from the DataContext, then runs
 * that view model's ShowPanel command on a preview mouse press.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Velbebex.ViewModels.MoreTools.Toolbar;
using Velbebex.Resources;

namespace GarraRio.Wpf.MoreTools;

internal sealed partial class MoreToolsToolbarView : UserControl, IComponentConnector
{
    private MoreToolsToolbarViewModel mViewModel;

    public MoreToolsToolbarView()
    {
        InitializeComponent();
        DataContextChanged += TheView_DataContextChanged;
        MoreToolsButton.LabelResourceId = "MoreToolsTitle";
    }

    /// <summary>
    /// This handler needs a MoreToolsToolbarViewModel to have reached the DataContext first. As a
    /// preview event, it runs before the button handles the press.
    /// </summary>
    private void OnButtonPreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        mViewModel.ShowPanel.Execute(null);
    }

    private void TheView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // A null or other DataContext value leaves the cached view model unchanged.
        if (e.NewValue is MoreToolsToolbarViewModel viewModel)
        {
            mViewModel = viewModel;
        }
    }
}
