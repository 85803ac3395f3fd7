/*
 * Chooses the data template for a probe parent-button view model by its runtime type, looking the
 * template up by resource key from the container element's reachable resources.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions.Probes;

internal sealed class ProbeButtonSelector : DataTemplateSelector
{
    public override DataTemplate? SelectTemplate(object? item, DependencyObject? container)
    {
        DataTemplate? template = null;

        // When the item matches a known type, the container must be a FrameworkElement, or the
        // dereferences below throw.
        var frameworkElement = container as FrameworkElement;

        if (item is Velbebex.ViewModels.ChannelOptions.Probes.BuiltInOrIntelligentProbeParentButtonViewModel or Velbebex.ViewModels.ChannelOptions.Probes.IntelligentX1ProbeParentButtonViewModel)
        {
            template = frameworkElement!.FindResource("ButtonQuickAccessItemStyle") as DataTemplate;
        }

        if (item is Velbebex.ViewModels.ChannelOptions.Probes.X1ProbeParentButtonViewModel)
        {
            template = frameworkElement!.FindResource("MenuItemX1ParentStyle") as DataTemplate;
        }

        if (item is Velbebex.ViewModels.ChannelOptions.Probes.CustomProbeParentButtonViewModel)
        {
            template = frameworkElement!.FindResource("MenuItemCustomProbeStyle") as DataTemplate;
        }

        // Null for unmatched items, or when the found resource is not a DataTemplate.
        return template;
    }
}
