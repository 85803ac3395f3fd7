/*
 * Turns a left click on the trigger options toolbar into the view model's ShowPanel command. A
 * press sets a flag, leaving the control clears it, and a release runs the command only while the
 * flag is set. A press that starts elsewhere, or is dragged off the toolbar, therefore does
 * nothing. The view model comes from the latest DataContext.
 */
namespace GarraRio.Wpf.Toolbars;
using System.Windows;
using System.Windows.Input;
using Velbebex.ViewModels.Toolbars;

internal sealed partial class TriggerOptionsToolbarView
{
    private TriggerOptionsToolbarViewModel? toolbarData;
    private bool isMouseOver;

    public TriggerOptionsToolbarView()
    {
        this.InitializeComponent();
        this.DataContextChanged += this.OnDataContextChanged;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Any other DataContext type leaves this null, so a completed click requires a
        // TriggerOptionsToolbarViewModel context.
        this.toolbarData = e.NewValue as TriggerOptionsToolbarViewModel;
    }

    private void HandlePreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        if (!this.isMouseOver)
        {
            return;
        }

        this.toolbarData!.ShowPanel.Execute(null);

        // Marking the release handled keeps it from reaching child controls, and clearing the flag
        // makes the next command need a fresh press.
        e.Handled = true;
        this.isMouseOver = false;
    }

    private void HandlePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        this.isMouseOver = true;
    }

    private void HandleMouseLeave(object sender, MouseEventArgs e)
    {
        // Leaving between press and release cancels the pending click.
        this.isMouseOver = false;
    }
}
