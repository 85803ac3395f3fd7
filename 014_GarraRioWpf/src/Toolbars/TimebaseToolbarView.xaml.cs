/*
 * Runs the view model's ShowPanel command when a click on the time base text follows a press that
 * began over the control. A preview mouse-down sets a flag, leaving the control clears it, and the
 * click handler acts only while the flag is set, then resets it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Velbebex.ViewModels.Toolbars;
namespace GarraRio.Wpf.Toolbars;
internal sealed partial class TimebaseToolbarView : UserControl
{
    private TimebaseToolbarViewModel viewModel;
    private bool isUpDownButtonClick;
    public TimebaseToolbarView()
    {
        this.InitializeComponent();
        this.DataContextChanged += new DependencyPropertyChangedEventHandler(this.OnDataContextChanged);
    }
    private void OnTimeBaseTextClicked(object sender, MouseButtonEventArgs eventArgs)
    {
        if (isUpDownButtonClick)
        {
            this.viewModel.ShowPanel.Execute(null);
            isUpDownButtonClick = false;
            // Marking the event handled stops it from routing further once the panel command has
            // run.
            eventArgs.Handled = true;
        }
    }

    private void OnTimeBasePreviewMouseDown(object sender, MouseButtonEventArgs eventArgs)
    {
        isUpDownButtonClick = true;
    }

    private void OnTimeBasePreviewMouseLeave(object sender, MouseEventArgs eventArgs)
    {
        isUpDownButtonClick = false;
    }
    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs eventArgs)
    {
        // A data context of any other type leaves the field null.
        this.viewModel = eventArgs.NewValue as TimebaseToolbarViewModel;
    }
}
