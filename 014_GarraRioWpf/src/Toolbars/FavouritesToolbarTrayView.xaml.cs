/*
 * When its data context becomes a FavouritesToolbarTrayViewModel, the view keeps that view model
 * and sets the FavouritesToolbar item template selector from a resource stored under a fixed key.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Velbebex.ViewModels.Toolbars;
using GarraRio.Wpf.Controls.ToolsPanel;
namespace GarraRio.Wpf.Toolbars;
internal sealed partial class FavouritesToolbarTrayView : UserControl
{
    private FavouritesToolbarTrayViewModel viewModel;
    private const string FavouritesToolBarItemTemplateSelectorKey = "FavouritesToolBarItemTemplateSelector";
    public FavouritesToolbarTrayView()
    {
        this.InitializeComponent();
        this.DataContextChanged += new DependencyPropertyChangedEventHandler(this.OnDataContextChanged);
    }
    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs eventArgs)
    {
        // Any other data context, including null, is ignored, so the earlier view model and
        // selector stay in place.
        if (eventArgs.NewValue is not FavouritesToolbarTrayViewModel viewModel)
        {
            return;
        }

        this.viewModel = viewModel;

        var itemTemplateSelector = FindResource(FavouritesToolBarItemTemplateSelectorKey) as DataTemplateSelector;

        // FindResource throws when the key is absent, so null here means the resource exists but
        // is not a DataTemplateSelector.
        if (itemTemplateSelector is null)
        {
            throw new MissingFieldException(FavouritesToolBarItemTemplateSelectorKey);
        }

        FavouritesToolbar.ItemTemplateSelector = itemTemplateSelector;
    }
}
