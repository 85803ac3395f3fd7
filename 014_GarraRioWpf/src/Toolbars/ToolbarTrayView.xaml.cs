/*
 * Rebuilds the tray whenever its data context becomes a ToolbarTrayViewModel. It creates a view
 * for each toolbar from a matching DataTemplate in this control's resources and adds a crash
 * generator toolbar when a feature flag is enabled.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ConverterSupport;
using Velbebex.Services.FeatureFlagging;
using Velbebex.ViewModels.Toolbars;
using GarraRio.Wpf.Controls;
namespace GarraRio.Wpf.Toolbars;
internal sealed partial class ToolbarTrayView : UserControl
{
    public ToolbarTrayView()
    {
        this.InitializeComponent();
    }
    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs eventArgs)
    {
        if (eventArgs.NewValue is not ToolbarTrayViewModel viewModel)
        {
            return;
        }

        ToolbarTray.Children.Clear();

        foreach (var toolbar in viewModel.Toolbars)
        {
            // A template matches only when its DataType is exactly the toolbar's runtime type, so
            // templates declared for base types never match.
            var template = Resources.Values.OfType<DataTemplate>()
                .FirstOrDefault(dt => (dt.DataType as Type) == toolbar.GetType());

            // Toolbars without a matching template, or whose template root is not a UserControl,
            // are left out.
            if (template?.LoadContent() is not UserControl toolbarView)
            {
                continue;
            }

            toolbarView.DataContext = toolbar;
            // Children are cleared before the toolbars are added, so a data context change
            // replaces the previous toolbars.
            ToolbarTray.Children.Add(toolbarView);
        }

        if (FeatureFlag.IsEnabled(StringVault.GetString(19209), false))
        {
            ToolbarTray.Children.Add(new CrashGeneratorToolbarControl());
        }
    }
}
