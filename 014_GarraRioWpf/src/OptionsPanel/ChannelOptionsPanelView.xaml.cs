/*
 * Code-behind for a channel options panel that forwards tab selection to its view model's Selected
 * and Unselected commands and reports when the manage-probes content no longer fits. Load and
 * resize events funnel into one height check, which finds named parts in the visual tree and
 * writes its result to the view model. The view model is captured on DataContext change, which
 * must come before the other handlers run.
 */
#nullable enable
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ConverterSupport;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.OptionsPanel;
using GarraRio.Wpf.Controls;

namespace GarraRio.Wpf.OptionsPanel;

internal sealed partial class ChannelOptionsPanelView
{
    /// <summary>
    /// Set only when the DataContext becomes a ChannelOptionsPanelViewModel; the handlers below
    /// dereference it without a null check.
    /// </summary>
    private ChannelOptionsPanelViewModel? viewModel;

    private readonly Localizer localizer =
        VelbebexIoC.Default.Resolve<Localizer>("GarraRioLocalizer");

    public ChannelOptionsPanelView()
    {
        this.InitializeComponent();

        this.DataContextChanged += this.OnDataContextChanged;
        this.Unloaded += this.ChannelOptionsPanelView_Unloaded;
    }

    private void OptionsPanelTabItemSelected(object sender, RoutedEventArgs e)
    {
        this.viewModel!.Selected.Execute(null);
    }

    private void OptionsPanelTabItemUnselected(object sender, RoutedEventArgs e)
    {
        this.viewModel!.Unselected.Execute(null);
    }
    
    /// <summary>
    /// Resizes of the panel and of the fixed manage-probes view all recompute the cut-off flag, so
    /// it tracks either layout change.
    /// </summary>
    private void OptionPanelControlSizeChanged(object sender,
        SizeChangedEventArgs e)
    {
        this.SetIsManageProbesWithinCutOff();
    }
    
    private void FixedManageProbesView_OnLoaded(object sender, RoutedEventArgs e)
    {
        this.SetIsManageProbesWithinCutOff();
    }
    
    private void FixedManageProbesView_OnSizeChanged(object sender,
        SizeChangedEventArgs e)
    {
        this.SetIsManageProbesWithinCutOff();
    }
    
    private void SetIsManageProbesWithinCutOff()
    {
        ContentControl? secondaryProbeOptionsView = VisualTreeSearch.FindDescendantByName<ContentControl>(this, "PART_SecondaryProbeOptionsView");
        DockPanel? channelOptionsDockPanel = VisualTreeSearch.FindDescendantByName<DockPanel>(this, "PART_ChannelOptionsDockPanel");
        Border? optionsPanelTabHeader = VisualTreeSearch.FindDescendantByName<Border>(this, "PART_OptionsPanelTabHeader"); 
        ContentControl? primaryProbeOptionsChannelStatusView = VisualTreeSearch.FindDescendantByName<ContentControl>(this, "PART_PrimaryProbeOptionsChannelStatusView"); 
        ContentControl? primaryProbeOptionsView = VisualTreeSearch.FindDescendantByName<ContentControl>(this, "PART_PrimaryProbeOptionsView");
        ContentControl? secondaryProbeOptionsChannelStatusView = VisualTreeSearch.FindDescendantByName<ContentControl>(this, "PART_SecondaryProbeOptionsChannelStatusView");
        // Until every named part exists in the visual tree, the method returns and the view
        // model's flag keeps its last value.
        if (optionsPanelTabHeader is null ||
            primaryProbeOptionsChannelStatusView is null ||
            primaryProbeOptionsView is null ||
            secondaryProbeOptionsChannelStatusView is null ||
            secondaryProbeOptionsView is null || channelOptionsDockPanel is null ||
            secondaryProbeOptionsView is null)
        {
            return;
        }

        double maximumHeightOfAllScrollableProbeControls =
            this.SecondaryProbeOptionsViewMinimumHeight(
                primaryProbeOptionsView.ActualHeight,
                secondaryProbeOptionsView.ActualHeight);

        // Example: status views of 30 and 30 with a probe view of 200 request the spacing constant
        // plus 260.
        double totalScrollablePanelHeightRequested =
            ManageProbesButtonSpacingAndMargins +
            primaryProbeOptionsChannelStatusView.ActualHeight +
            secondaryProbeOptionsChannelStatusView.ActualHeight +
            maximumHeightOfAllScrollableProbeControls;

        // Example: a 500-high dock panel under a 40-high tab header leaves 460, so the flag is set
        // once the request exceeds 460.
        double totalHeightAvailable = channelOptionsDockPanel.ActualHeight -
                                      optionsPanelTabHeader.ActualHeight;

        bool isManageProbesCutOff = totalScrollablePanelHeightRequested >
                                         totalHeightAvailable;

        this.viewModel!.IsManageProbesWithinScrollablePanelCutOff =
            isManageProbesCutOff;
    }
    
    /// <summary>
    /// Picks the primary view's height when positive, else the secondary's, else 6; primary 0 and
    /// secondary 40 gives 40.
    /// </summary>
    private double SecondaryProbeOptionsViewMinimumHeight(double primaryProbeOptionsViewActualHeight,
        double secondaryProbeOptionsViewActualHeight)
    {
        double minimumHeight;
        double defaultMinimumHeight = 6;
        
        if (primaryProbeOptionsViewActualHeight > 0)
        {
            minimumHeight = primaryProbeOptionsViewActualHeight;
        }
        else if (secondaryProbeOptionsViewActualHeight > 0)
        {
            minimumHeight = secondaryProbeOptionsViewActualHeight;
        }
        else
        {
            minimumHeight = defaultMinimumHeight;
        }

        return minimumHeight;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // The localized title is formatted with an empty channel argument.
        this.Title = string.Format(this.localizer.GetString("ChannelTitle"), string.Empty);
        // The previous view model is told it is unselected before being replaced.
        if (this.viewModel is not null)
        {
            this.viewModel.Unselected.Execute(null);
        }

        // For any other DataContext type, the previous reference stays in the field.
        if (e.NewValue is not ChannelOptionsPanelViewModel viewModel)
        {
            return;
        }

        this.viewModel = viewModel;
        this.ChannelName = viewModel.ChannelName;
        // Forces a layout pass so the named parts and their sizes are available to later height
        // checks.
        this.UpdateLayout();
    }
    
    private void ChannelOptionsPanelView_Unloaded(object sender, RoutedEventArgs e)
    {
        // Unloading returns the tab control to its first tab.
        this.ChannelOptionsTabControl.SelectedIndex = 0;
    }
}
