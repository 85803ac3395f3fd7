/*
 * Turns a left-button press followed by a release on this control into running the view model's
 * ShowPanel command. The data context is cached when it is a ChannelGroupViewModel. A flag records
 * the press, so a release with no earlier press, or one after mouse capture was lost, does
 * nothing.
 */
using Velbebex.ViewModels.ChannelOptions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GarraRio.Wpf.ChannelOptions
{
    internal sealed partial class ChannelGroupView : UserControl
    {
        private ChannelGroupViewModel viewmodel;
        private bool isLeftDown;

        public ChannelGroupView() => this.InitializeComponent();

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Data contexts of any other type are ignored, and the previously cached view model is
            // kept.
            if (!(e.NewValue is ChannelGroupViewModel channelGroup))
            {
                return;
            }

            this.viewmodel = channelGroup;
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.isLeftDown = true;
        }

        private void OnMouseLeftButtonUpPerhaps(object sender, MouseButtonEventArgs e)
        {
            if (this.isLeftDown == false)
            {
                return;
            }

            // This needs a ChannelGroupViewModel data context to have been set before the first
            // press, because viewmodel is otherwise null here.
            this.viewmodel.ShowPanel.Execute(null);
            e.Handled = true;
            this.isLeftDown = false;
        }

        private void OnLostMouseCapture(object sender, MouseEventArgs e)
        {
            this.isLeftDown = false;
        }
    }
}
