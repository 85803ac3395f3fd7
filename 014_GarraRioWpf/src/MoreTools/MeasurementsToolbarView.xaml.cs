/*
 * Builds the measurements toolbar control, labels it, and stores its view model whenever the
 * DataContext becomes a MeasurementsToolbarViewModel.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Velbebex.ViewModels.MoreTools.Toolbar;
using Velbebex.Resources;

namespace GarraRio.Wpf.MoreTools;

internal sealed partial class MeasurementsToolbarView : UserControl, IComponentConnector
{
    private MeasurementsToolbarViewModel mViewModel;

    public MeasurementsToolbarView()
    {
        InitializeComponent();
        // Because the handler is subscribed here, any later DataContext change, including one
        // inherited from a parent, updates the stored view model.
        DataContextChanged += TheView_DataContextChanged;
        Measurements.LabelResourceId = "ToolbarMeasurementsTitle";
    }

    public void SetViewModel(MeasurementsToolbarViewModel viewModel)
    {
        mViewModel = viewModel;
    }

    private void TheView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // A null or differently typed DataContext is ignored, so the earlier view model stays
        // stored.
        if (e.NewValue is MeasurementsToolbarViewModel viewModel)
        {
            SetViewModel(viewModel);
        }
    }
}
