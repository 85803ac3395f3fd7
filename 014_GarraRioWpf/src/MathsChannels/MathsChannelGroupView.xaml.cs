/*
 * Turns a press followed by a release inside the control's content into the view model's ShowPanel
 * command. The press is not counted if the mouse leaves the control before release. The view model
 * is taken from the DataContext whenever that changes.
 */
namespace GarraRio.Wpf.MathsChannels
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Velbebex.ViewModels.MathsChannels;
    using Wpf.Controls;

    internal sealed partial class MathsChannelGroupView : UserControl
    {
        private MathsChannelGroupViewModel viewModel;
        /// <summary>
        /// Set by a press and cleared by a leave or a completed click, so ShowPanel runs only when
        /// both press and release happen inside.
        /// </summary>
        private bool isConduit;

        public MathsChannelGroupView()
        {
            this.InitializeComponent();

            this.DataContextChanged += this.OnDataContextChanged;
        }

        private void OnContentPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.isConduit = true;
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            this.isConduit = false;
        }

        private void OnContentPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this.isConduit)
            {
                this.viewModel.ShowPanel.Execute(null);
                this.isConduit = false;
                // Marking the release handled stops it from reaching other handlers after the
                // panel command has run.
                e.Handled = true;
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A DataContext of another type leaves the earlier view model in place.
            if (e.NewValue is MathsChannelGroupViewModel viewModel)
            {
                this.viewModel = viewModel;
            }
        }
    }
}
